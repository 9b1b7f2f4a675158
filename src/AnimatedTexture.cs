using UnityEngine;

/// <summary>
/// Steps the renderer's texture through frames at _fps frames a second; at 0 it holds still.
/// SpinCogs ramps _fps between 0 and _maxFps.
/// </summary>
public class AnimatedTexture : MonoBehaviour {

	public Texture2D[] frames;
	public int _fps = 0;
	public int _maxFps = 30;

	int currentFrame;
	float frameTime;

	// Update is called once per frame
	void Update () {
		if (_fps <= 0 || frames.Length == 0) return;
		frameTime += Time.deltaTime;
		if (frameTime >= 1f / _fps) {
			frameTime = 0;
			currentFrame = (currentFrame + 1) % frames.Length;
			GetComponent<Renderer>().material.mainTexture = frames[currentFrame];
		}
	}
}
