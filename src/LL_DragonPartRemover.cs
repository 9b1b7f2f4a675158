using UnityEngine;

public class LL_DragonPartRemover : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Takes no arguments and is not called in these files, which suits an animation event or a
	/// SendMessage call at the end of an explode clip.
	/// </summary>
	void RemoveMe()
	{
		gameObject.SetActive (false);
	}
}
