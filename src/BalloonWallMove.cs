/*
 * Moves a balloon along the x axis between a negative limit and a wall, driven by the mouse, by a
 * tracked right arm, or by a scripted path in the Observational condition. UpdateBalloonPosition
 * is the per-frame entry point and needs InitBalloon to have recorded the start position first.
 * Each input path runs the same stick toggle on the stuck and crossOver flags and reports every
 * change through SendMessageUpwards("StickBalloon", ...). The level's StickBalloon handler calls
 * StickToWall back to detach or reattach the balloon model. DistanceToWall and GetYPosition expose
 * the balloon's state to the level.
 */
using UnityEngine;
using System.Collections;

public class BalloonWallMove : MonoBehaviour {

	public GameObject electrons;
	public GameObject microBalloon;
	public GameObject balloonModel;
	/// <summary>
	/// It is also the divisor in DistanceToWall, so it must not be zero.
	/// </summary>
	public float wallDistance; //The distance of the moving wall.
	float startWallDistance;
	public float negativeMoveDistance; //The distance the wall can also move in the negative direction
	public float kinectArmLengthCorrection = 0.1f; //a correction if your arm cannot stretch all the way
	public float horizontalArmThreshold;

	public float crossOverThresh = 0.1f;

	Vector3 balloonStartPos;

	bool initialized = false;
	bool stuck = false;
	/// <summary>
	/// Arms the stick toggle. It is true at start and after Reset, cleared whenever a toggle fires,
	/// and set again only once the balloon comes back near the start, so holding the balloon at the
	/// wall toggles it just once.
	/// </summary>
	bool crossOver = true;

	public Transform balloonWallTarget;
	public Transform balloonShoulderTarget;
	public bool isDrag;

	Vector3 posA = Vector3.zero;
	/// <summary>
	/// The target the Observational path eases toward each frame; ObserveBalloonToWall rewrites it
	/// on a timer.
	/// </summary>
	Vector3 posB = Vector3.zero;

	/// <summary>
	/// This should run as late as possible during Level loading
	/// </summary>
	public void InitBalloon()
	{
		// The guard keeps the first recorded start position when InitBalloon runs again, as it
		// does when the level's intro replays after a reset.
		if (!initialized)
		{
			balloonStartPos = transform.position;
			startWallDistance = Mathf.Abs(balloonStartPos.x - wallDistance);
		}
		initialized = true;
	}

	public void Update()
	{
		if (!Game.instance.acceptInputs) {
			return;
		}
		if(Game.instance.options.condition == ResearchCondition.Observational)
		{
			return;
		}

	}

	public void UpdateBalloonPosition()
	{
		//	This does most of the work
		if (!Game.instance.acceptInputs) {
			return;
		}

		// The scripted path starts only once: crossOver is true on the first call, so the
		// coroutine launches and crossOver is cleared. After that the balloon moves 0.8 *
		// deltaTime of the remaining way toward posB each frame.
		if (Game.instance.options.condition == ResearchCondition.Observational)
		{
			if(crossOver)
			{
				StartCoroutine("UpdateBalloonViaWaypoints");
			}
			crossOver = false;
			transform.position = Vector3.Lerp(transform.position, posB, Time.deltaTime*0.8f);
			return;
		}

		// Arm tracking is used only when a tracker instance exists, reports a connection, has a
		// skeleton for user 0 and is not in mouse mode; otherwise the mouse drives the balloon.
		if(WELVEVELInput.instance != null && WELVEVELInput.instance.Kinected && WELVEVELInput.instance.users[0].localSkeleton != null && !WELVEVELInput.instance.mouseMode)
		{
			MoveBalloonViaKinect(gameObject);
		}
		else
		{
			Rect screenRect = new Rect (0, 0, Screen.width, Screen.height);
			Rect gameRect = new Rect ();
			// gameRect spans both limits on each side of the start. With negativeMoveDistance 2
			// and wallDistance 4 it is 12 wide, from start.x - 6 to start.x + 6, and the clamp
			// below narrows the result to start.x - 2 .. start.x + 4.
			float dist = negativeMoveDistance + wallDistance;
			gameRect.width = dist*2;
			gameRect.height = 0;
			gameRect.x = balloonStartPos.x-(gameRect.width/2);
			gameRect.y = balloonStartPos.y-(gameRect.height/2);

			Vector2 relCoords = WELVEVELInput.relativeRectPosition (new Vector2 (Input.mousePosition.x, Input.mousePosition.y), screenRect, gameRect, false);
			transform.position = new Vector3( Mathf.Clamp(relCoords.x, balloonStartPos.x - negativeMoveDistance, balloonStartPos.x + wallDistance), balloonStartPos.y, balloonStartPos.z);

			// Reaching start + wallDistance while armed sends StickBalloon(true). Pulling back to
			// within crossOverThresh * wallDistance of the start re-arms the toggle: 0.4 with the
			// default 0.1 and a wall at 4. The next touch of the wall then sends
			// StickBalloon(false).
			if (!stuck && crossOver)
			{
				if(transform.position.x >= (balloonStartPos.x + wallDistance))
				{
					SendMessageUpwards("StickBalloon", true);
					crossOver = false;
					stuck = true;
				}
			}

			if (!crossOver)
			{
				if (transform.position.x <= (balloonStartPos.x + (crossOverThresh * wallDistance)))
				{
					crossOver = true;
				}
			}

			if (crossOver && stuck)
			{
				if (transform.position.x  >= (balloonStartPos.x + wallDistance))
				{
					SendMessageUpwards("StickBalloon", false);
					print("this workin");
					stuck = false;
					crossOver = false;
				}
			}

		}
	}


	IEnumerator UpdateBalloonViaWaypoints()
	{
		// Makes three complete wall visits of 14 seconds each, waits one more second, then waits
		// on Game's victory coroutine before advancing the section.
		yield return StartCoroutine("ObserveBalloonToWall");
		yield return StartCoroutine("ObserveBalloonToWall");
		yield return StartCoroutine("ObserveBalloonToWall");
		yield return new WaitForSeconds(1F);
		yield return Game.instance.StartCoroutine("DoVictory");
		Game.instance.NextSection ();
	}

	IEnumerator ObserveBalloonToWall()
	{
		posA = this.transform.position;
		// One visit is four timed legs: to the wall (4 s), stick, to the shoulder target (3 s),
		// back to the wall (4 s), release, then back to the start (3 s). The movement itself
		// happens in UpdateBalloonPosition.
		posB = balloonStartPos + new Vector3(wallDistance, 0, 0);

		yield return new WaitForSeconds (4);
		SendMessageUpwards ("StickBalloon", true);

		posB = balloonShoulderTarget.position;

		yield return new WaitForSeconds(3);

		posB = balloonStartPos + new Vector3(wallDistance, 0, 0);

		yield return new WaitForSeconds (4);
		SendMessageUpwards ("StickBalloon", false);

		posB = balloonStartPos;

		yield return new WaitForSeconds (3);
	}


	void MoveBalloonViaKinect(GameObject obj)
	{
		float armExtension = 0;
		float armLength = WELVEVELInput.instance.users[0].armLength;
		// The arm counts only when the hand is less than horizontalArmThreshold below the right
		// shoulder; otherwise the balloon stays where it is.
		if(WELVEVELInput.instance.users[0].localSkeleton.RightShoulder.y - WELVEVELInput.instance.users[0].localSkeleton.RightHand.y < horizontalArmThreshold)
		{
			Vector3 handX = Vector3.Scale(WELVEVELInput.instance.users [0].localSkeleton.RightHand, new Vector3(1,0,0));
			Vector3 shoulderX = Vector3.Scale(WELVEVELInput.instance.users [0].localSkeleton.RightShoulder, new Vector3(1,0,0));



			armExtension = Vector3.Distance(shoulderX, handX) / armLength;
			// Horizontal reach as a fraction of arm length, scaled by (1 + correction) and by
			// wallDistance. For example, extension 0.5, correction 0.1 and wall 4 give 2.2, added
			// to start.x - negativeMoveDistance.
			Vector3 reachOffset = new Vector3(((armExtension+ armExtension*kinectArmLengthCorrection) * wallDistance), 0, 0);
			Vector3 startMinusNeg = balloonStartPos - new Vector3(negativeMoveDistance, 0, 0);
			Vector3 newPos = startMinusNeg + reachOffset;

			// A Lerp factor of 1 returns the target itself, so the balloon jumps straight to the
			// clamped arm position.
			obj.transform.position = Vector3.Lerp(obj.transform.position, new Vector3( Mathf.Clamp(newPos.x, balloonStartPos.x - negativeMoveDistance, balloonStartPos.x + wallDistance), balloonStartPos.y, balloonStartPos.z), 1);

		
			if (!stuck && crossOver)
			{
				if(transform.position.x >= (balloonStartPos.x + wallDistance))
				{
					SendMessageUpwards("StickBalloon", true);
					crossOver = false;
					stuck = true;
				}
			}
			
			if (!crossOver)
			{
				if (transform.position.x <= (balloonStartPos.x + (crossOverThresh * wallDistance)))
				{
					crossOver = true;
				}
			}
			
			if (crossOver && stuck)
			{
				if (transform.position.x  >= (balloonStartPos.x + wallDistance))
				{
					SendMessageUpwards("StickBalloon", false);
					stuck = false;
					crossOver = false;
				}
			}

		}
	}
	
	/// <summary>
	/// Setting the parent to null keeps the model's world position, so it stays at the wall while
	/// this object keeps following input. Reparenting makes it move with this object again.
	/// </summary>
	public void StickToWall(bool val)
	{
		if(val)
		{
			balloonModel.transform.parent = null;
		}else{
			balloonModel.transform.parent = gameObject.transform;
		}
	}

	public float GetYPosition()
	{
		return electrons.transform.position.y;
	}


	public void Movement(Vector3 maxPos) {
		transform.Translate( new Vector3( 0.0f, Input.GetAxis("Vertical") * 5.0f, 0.0f) );

		if(transform.position.y < maxPos.y) {
			transform.position = new Vector3(transform.position.x, maxPos.y + 1, transform.position.z);
		}
	}

	/// <summary>
	/// Returns -1 at the start position and 0 at the wall. With wallDistance 4, a balloon 2 units
	/// toward the wall gives 0.5 - 1 = -0.5; past the negative limit, values approach -2.
	/// </summary>
	public float DistanceToWall() {
		float distance = (transform.position.x - balloonStartPos.x);
		distance /= wallDistance;
		distance = -1f + Mathf.Clamp(distance, -1f, 1f);
		return distance;
	}

	void DoDrag()
	{
		//convert mouse coords to world coords
		Vector3 dragPoint = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
		                                               Input.mousePosition.y,
		                                               -Camera.main.transform.position.z + balloonStartPos.z));


		transform.position = new Vector3( Mathf.Clamp(dragPoint.x, balloonStartPos.x - negativeMoveDistance, balloonStartPos.x + wallDistance), balloonStartPos.y, balloonStartPos.z);

		if (!stuck && crossOver)
		{
			if(transform.position.x >= (balloonStartPos.x + wallDistance))
			{
				SendMessageUpwards("StickBalloon", true);
				crossOver = false;
				stuck = true;
			}
		}
		
		if (!crossOver)
		{
			if (transform.position.x <= (balloonStartPos.x + (crossOverThresh * wallDistance)))
			{
				crossOver = true;
			}
		}
		
		if (crossOver && stuck)
		{
			if (transform.position.x  >= (balloonStartPos.x + wallDistance))
			{
				SendMessageUpwards("StickBalloon", false);
				print("this workin");
				stuck = false;
				crossOver = false;
			}
		}
	}



	/// <summary>
	/// This should run on level Reset
	/// </summary>
	public void Reset()
	{
		// Does nothing before InitBalloon, because balloonStartPos is only meaningful after it.
		// The StickBalloon(false) message also lets the receiver clear its own stuck state.
		if (initialized)
		{
			transform.position = balloonStartPos;
			balloonModel.transform.position = transform.position;
			balloonModel.transform.parent = gameObject.transform;
			SendMessageUpwards("StickBalloon", false);
			stuck = false;
			crossOver = true;
		}
	}
}
