using UnityEngine;
using System.Collections;

/// <summary>
/// A user's cursor; WELVEVELInput places and shows it. Hover, started by name from the buttons'
/// OnHover, pulses it: it swells and shrinks back over a few frames.
/// </summary>
public class WELVEVELCursor : MonoBehaviour {

	public float hoverScale = 1.5f;
	public int hoverFrames = 6;

	Vector3 restScale;
	bool isHovering;

	void Awake () {
		restScale = transform.localScale;
	}

	// A stopped pulse leaves the cursor at rest.
	void OnDisable () {
		isHovering = false;
		transform.localScale = restScale;
	}

	// OnHover comes every frame the pointer stays on a button, so a running pulse is not restarted.
	// The scale rises to hoverScale halfway through and falls back by the last frame.
	public IEnumerator Hover () {
		if (isHovering) yield break;
		isHovering = true;
		for (int i = 1; i < hoverFrames; i++) {
			transform.localScale = restScale * (1 + (hoverScale - 1) * (1 - Mathf.Abs(2f * i / hoverFrames - 1)));
			yield return null;
		}
		transform.localScale = restScale;
		isHovering = false;
	}
}
