using UnityEngine;

public class BalloonInput : MonoBehaviour {

	public bool smoothTransition = false;

	public float speed = 5;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float newGrav = Input.GetAxis("Horizontal") * speed;
		// Below 0.5 after scaling, gravity points straight down at speed/4 (speed 5 gives -1.25).
		if (Mathf.Abs (newGrav) < .5f) {
			Physics.gravity = new Vector3(0, (-speed/4f),0);
		} else {
			// Downward pull equals sideways pull, so gravity tilts at 45 degrees.
			Physics.gravity = new Vector3(newGrav, -Mathf.Abs(newGrav),0);
		}
	}
}
