using UnityEngine;

public class LL_DragonTarget : MonoBehaviour {

	public LL_Dragon dragon;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Forwards a spark hit on this target to the dragon.
	/// </summary>
	public void OnSpark()
	{
		dragon.OnSpark ();
	}
}
