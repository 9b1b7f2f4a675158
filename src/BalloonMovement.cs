/*
 * Moves the balloon vertically within minMax of its start height. In Kinect mode it follows the
 * first user's right hand relative to their head; otherwise it follows the mouse's screen height.
 * Each frame it derives vertical speed from the position change, shifts the micro balloon
 * sideways, and plays a rub sound when speed and cooldown allow. It also feeds a 10-frame average
 * speed to the hair strands.
 */
using UnityEngine;

public class BalloonMovement : MonoBehaviour {
	
	public float minMax; //how far it can move in either direction from center
	public float balloonMovementRate = 0.1f;

	public float electronMovementSpeedModifier = 1;
	public float microBalloonMoveSpeed = 5;

	public float speedModifier = 1;
	
	private Vector3 balloonStartPos;
	private float balloonStart; //used if we're only moving in one direction
	
	public GameObject[] hairTips;
	public GameObject[] hairStrands;
	
	public GameObject microBalloon;
	public GameObject balloonEdge; //hair tips below this height touch the balloon
	
	private float[] recentSpeeds;
	private float avgSpeed;
	
	private Vector3 displacement;
	private Vector3 lastPosition;
	
	public float minTimeBetweenRubSounds = 1;
	public float rubSoundVelocity = 1.65f;
	
	// Movement control fields
	public bool x;
	public bool y;
	private float lastRubSound;
	private int speedIndex;
	// Use this for initialization
	void Start () {
		// Ring buffer of the last 10 absolute speeds, with speedIndex as the write index.
		recentSpeeds = new float[10];
		balloonStartPos = this.gameObject.transform.position;
		
		// If neither x nor y is set, balloonStart stays 0, so the clamp in UpdateBalloonPosition
		// centres on zero rather than the start height.
		if(x) {
			balloonStart = balloonStartPos.x;
		} else if(y) {
			balloonStart = balloonStartPos.y;
		}
		lastPosition = this.transform.position;
		lastRubSound = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		
		UpdateBalloonPosition();		
		
		// Shifts by microBalloonMoveSpeed times this frame's vertical change; speed 5 and a rise
		// of 0.2 move it 1 unit along x.
		microBalloon.transform.position += new Vector3(microBalloonMoveSpeed * (this.transform.position.y - lastPosition.y), 0, 0);
		
		// lastPosition is only overwritten further down, so here it still holds the previous
		// frame's position, giving units per second.
		float balloonVelocity = (this.transform.position.y - lastPosition.y) / Time.deltaTime;
				
		// Needs the cooldown to have elapsed and speed above rubSoundVelocity in either direction;
		// a drop of 2 units per second passes the 1.65 default.
		if(Time.time > lastRubSound + minTimeBetweenRubSounds && Mathf.Abs(balloonVelocity) > rubSoundVelocity)
		{
			if(Game.instance.sounds.balloonStick != null)
				AudioSource.PlayClipAtPoint(Game.instance.sounds.balloonStick, Camera.main.transform.position, Game.instance.options.FXVolume);
			
			lastRubSound = Time.time;
		}
		
		recentSpeeds[speedIndex] = Mathf.Abs (balloonVelocity);
		lastPosition = this.transform.position;
		
		
		// Sums all 10 slots, so during the first 9 frames the average still includes the zeros the
		// array started with.
		avgSpeed = 0;
		for( int i = 0; i < recentSpeeds.Length; i ++ ) {
			avgSpeed += recentSpeeds[i];
		}
		
		speedIndex ++;
		if( speedIndex >= recentSpeeds.Length ) {
			speedIndex = 0;
		}
		
		// For example, slots summing to 5 give avgSpeed 0.5.
		avgSpeed = avgSpeed / recentSpeeds.Length;
		
		foreach( GameObject hair in hairStrands ) {
			// Strands get the smoothed unsigned speed, while tips below the edge get the signed
			// per-frame velocity, so brushing follows direction.
			hair.SendMessage( "SetSpeed", avgSpeed * electronMovementSpeedModifier );
		}
		
		foreach( GameObject hair in hairTips ) {
			if( hair.transform.position.y < (balloonEdge.transform.position.y) ) {
				hair.SendMessage("BrushHair", balloonVelocity * speedModifier);
			}
		}
	}
	
	void UpdateBalloonPosition () {
		if(Game.instance.acceptInputs) {
			
			// Kinect path runs only when Kinected is true and mouseMode is false; with no skeleton
			// the balloon keeps its last position.
			if (WELVEVELInput.instance.Kinected && !WELVEVELInput.instance.mouseMode) {
				if(WELVEVELInput.instance.users[0].localSkeleton != null) {
					
					Rect absoluteHead = new Rect();
					// Box side is half the head-to-shoulder-centre distance, so hand travel scales
					// with the user's apparent size; its y sits half a box above the head.
					absoluteHead.height = Vector3.Distance(WELVEVELInput.instance.users[0].localSkeleton.Head, WELVEVELInput.instance.users[0].localSkeleton.CenterShoulders) / 2;
					absoluteHead.width = absoluteHead.height;
					absoluteHead.y = WELVEVELInput.instance.users[0].localSkeleton.Head.y + (absoluteHead.height / 2);
					absoluteHead.x = WELVEVELInput.instance.users[0].localSkeleton.Head.x;
					
				
					Rect relativeTarget = new Rect();
					relativeTarget.height = minMax;
					relativeTarget.width = 0;
					
					relativeTarget.x = balloonStartPos.x - minMax;
					// -minMax to keep it centered always
					relativeTarget.y = balloonStartPos.y + minMax;
					
					// Only the y of the mapped right-hand position is used, clamped to within
					// minMax of balloonStart.
					Vector2 relativeLoc = WELVEVELInput.relativeRectPosition(WELVEVELInput.instance.users[0].localSkeleton.RightHand, absoluteHead, relativeTarget);
					this.transform.position = new Vector3(balloonStartPos.x, Mathf.Clamp(relativeLoc.y, balloonStart - minMax, balloonStart + minMax), balloonStartPos.z);
	
				}
			} else {
			
				// Maps the pointer from the whole screen into a target rect 2*minMax tall, centred
				// on the start height; minMax 1 spans start-1 to start+1.
				Rect absoluteScreen = new Rect(0, 0, Screen.width, Screen.height);
				
				Rect relativeTarget = new Rect();
				relativeTarget.height = minMax * 2;
				relativeTarget.width = 0;
				
				relativeTarget.x = balloonStartPos.x - relativeTarget.height;
				// -minMax to keep it centered always
				relativeTarget.y = balloonStartPos.y - (relativeTarget.height/2);
				
		
				Vector2 relativeLoc = WELVEVELInput.relativeRectPosition(new Vector2(Input.mousePosition.x, Input.mousePosition.y), absoluteScreen, relativeTarget, false);
				
				this.transform.position = new Vector3(balloonStartPos.x, Mathf.Clamp(relativeLoc.y, balloonStart - minMax, balloonStart + minMax), balloonStartPos.z);
			}
		}
	}
}
