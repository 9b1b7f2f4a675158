using UnityEngine;

public class FH_ResetButton : MonoBehaviour {
	public FieldHockeyLevel level;
	// Use this for initialization
	void Start () {
		if(level == null)
  		{
			// When the field is left unset in the editor, the parent object is taken as the level;
			// a missing parent still leaves level null and clicks will then fail.
			level = transform.parent.GetComponent<FieldHockeyLevel>();
			if(level == null)
			{
			Debug.Log("ERROR: Level not set and parent is not level.");
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
  
  void OnMouseUp()
  {
    level.Reset();
  }
}
