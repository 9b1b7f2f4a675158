using UnityEngine;

/// <summary>
/// A strand or tip of the hair the balloon rubs on. BalloonMovement sends every strand SetSpeed with
/// the balloon's average speed, and the strand sways faster and wider with it; it sends the tips
/// under the balloon BrushHair with the balloon's signed velocity, and the tip tilts that way, then
/// settles back.
/// </summary>
public class HairStrand : MonoBehaviour {

	public float swayAngle = 10; // degrees of sway at speed 1 and above
	public float brushAngle = 5; // degrees of tilt a unit of brushing velocity adds
	public float maxTilt = 30;
	public float settleRate = 0.9f; // share of the tilt kept each frame

	float speed;
	float swayPhase;
	float tilt;
	Quaternion startRotation;

	void Awake () {
		startRotation = transform.localRotation;
	}

	// Update is called once per frame
	void Update () {
		swayPhase += speed * Time.deltaTime;
		tilt *= settleRate;
		float sway = Mathf.Sin(swayPhase) * swayAngle * Mathf.Clamp01(speed);
		transform.localRotation = startRotation * Quaternion.Euler(0, 0, sway + tilt);
	}

	public void SetSpeed (float newSpeed) {
		speed = newSpeed;
	}

	public void BrushHair (float velocity) {
		tilt = Mathf.Clamp(tilt + velocity * brushAngle, -maxTilt, maxTilt);
	}
}
