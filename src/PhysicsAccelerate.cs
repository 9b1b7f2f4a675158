using UnityEngine;

/// <summary>
/// Both callbacks are empty, so attaching this changes nothing.
/// </summary>
public class PhysicsAccelerate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
