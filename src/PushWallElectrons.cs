/*
 * Lowers this object from its Start position by a scaled push capped at maxDistance, easing toward
 * that target on each call.
 */
using UnityEngine;

public class PushWallElectrons : MonoBehaviour {

	private Vector3 startPos;
	private bool init;
	public float closenessThreshold;
	public float movementSpeed = 1.0f;
	public float maxDistance = 10;

	// Use this for initialization
	void Start () {
		init = true;
		startPos = transform.position;
	}
	
	public void PushElectrons(float dist) {
		dist *= closenessThreshold;
		Vector3 movement = new Vector3(0, Mathf.Max(-dist, -maxDistance), 0.0f);
		transform.position = Vector3.Lerp(transform.position, startPos + movement, Time.deltaTime * movementSpeed);
	}

	public float GetYPosition() {
		return transform.position.y;
	}

	public void Reset()
	{
		// Reset works only after Start has recorded startPos.
		if (init)
		{
			transform.position = startPos;
		}
	}
}
