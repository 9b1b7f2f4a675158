/*
 * Pulls an object toward target while shrinking it toward minScale, then destroys it half a second
 * after Start.
 */
using UnityEngine;

public class ShrinkMoveToTarget : MonoBehaviour {
	public Transform target;
	public Vector3 minScale = Vector3.zero;
	public float moveRate = 0.8f;
	public float shrinkRate = 0.4f;

	public float cutoff = 1;
	// Use this for initialization
	private void Start () {
		Destroy(this.gameObject, 0.5f);
	}
	
	// Update is called once per frame
	private void Update () {
		if(target != null)
		{
			// By default each frame covers 80% of the remaining distance, so the pace depends on
			// the frame rate.
			transform.position = Vector3.Lerp(transform.position, target.position, moveRate);
			transform.localScale = Vector3.Lerp(transform.localScale, minScale, shrinkRate);
		}
	}
}
