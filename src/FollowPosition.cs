using UnityEngine;

/// <summary>
/// Copies another transform's position, in Update or in FixedUpdate when fix is set.
/// </summary>
public class FollowPosition : MonoBehaviour {

	public Transform follow;
	public bool following = false;

	public bool fix;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(following && !fix)
		{
			transform.position = follow.position;
		}
	}

	/// <summary>
	/// With fix set, following happens on the physics step, in step with physics-driven targets.
	/// </summary>
	void FixedUpdate()
	{
		if(following && fix)
		{
			transform.position = follow.position;
		}
	}
}
