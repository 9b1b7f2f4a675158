/*
 * Runs the balloon-and-wall level. On the first Update after Start or Reset it plays an intro that
 * shows help cards, initializes the balloon and opens the microscope view. Each frame after that,
 * it places the micro balloon from the balloon's DistanceToWall, pushes the wall electrons by the
 * vertical gap, and lets the balloon process input. StickBalloon receives the stick and release
 * state. A release unlocks the next button, which NextSection requires.
 */
using UnityEngine;
using System.Collections;

public class InductionLevel : Level {
	#region Classes and custom types

	#endregion

	#region variables for unity
	public GameObject camera, microscopeView, wallAtoms,microBalloon;
	public Transform microBalloonElectrons;
	public BalloonWallMove balloon;
	public FollowPosition hand;
	public PushWallElectrons wallElectrons;
	public AnimationClip viewerAnimation;
	public GameObject interactiveHelpCards;
	public bool canMoveOn;
	public TextCardButton nextButton;
	public GameObject Popup_Wall, Popup_Balloon;
	#endregion

	#region private variables
	/// <summary>
	/// stuck mirrors the balloon's stick state and stops Update from moving the micro balloon.
	/// started makes the intro run once per reset. introFinished gates all per-frame work.
	/// </summary>
	bool stuck = false, introFinished = false, started = false;
	Vector3 m_microBalloonStart;
	Vector3 microBalloonWallDistanceInit;
	#endregion

	#region public variables
	public float forcePushMagnitude = 40;

	#endregion

	#region MonoBehavior functions
	// Use this for initialization
	void Start () {

		// The micro balloon's far end of travel; HandleMicroBalloon interpolates between it and
		// the wall atoms.
		m_microBalloonStart = microBalloon.transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if (!started) {
			started = true;
			StartCoroutine ("IntroAnimation");
			if(WELVEVELData.instance != null)
			{
				WELVEVELData.instance.Log(Game.instance.userID, "IL_LevelStart", string.Empty);
			}
		}		
		// Animate Balloon and Electrons
		if (introFinished) {

			if(!stuck)
				HandleMicroBalloon();
			HandleMicroElectrons();
			balloon.UpdateBalloonPosition ();
			
			
			if(Input.GetKeyUp (KeyCode.PageUp) || Input.GetKeyUp (KeyCode.PageDown))
			{
				NextSection();
			}
		}
	}

	public void NextSection()
	{
		Debug.Log ("NextSection Called");
		if (canMoveOn) {
			if(WELVEVELData.instance != null)
			{
				WELVEVELData.instance.Log(Game.instance.userID, "IL_LevelComplete", string.Empty);
			}
			Game.instance.NextSection ();
		} else if (Game.instance.sounds.failToAdvanceTextCard != null) {
			AudioSource.PlayClipAtPoint(Game.instance.sounds.failToAdvanceTextCard, Camera.main.transform.position, Game.instance.options.FXVolume);
		}
	}
	#endregion

	#region custom functions
	public IEnumerator ShowCards()
	{
		WELVEVELInput.instance.ShowCursor();
		interactiveHelpCards.SetActive (true);

		foreach (Transform card in interactiveHelpCards.transform) {
			card.gameObject.SetActive(true);
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
			
			// Each card stays up until the mouse user holds a click or PageDown is pressed in that
			// frame.
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown))
			{
				yield return null;
			}
			card.gameObject.SetActive(false);
		}
		
		interactiveHelpCards.SetActive (false);
		
		WELVEVELInput.instance.HideCursor ();
	}

	IEnumerator IntroAnimation()
	{
		Debug.Log ("starting intro anim in scene 12");
		Game.instance.acceptInputs = false;

		yield return StartCoroutine ("ShowCards");

		// introFinished is set only after this call, so UpdateBalloonPosition never runs before
		// the balloon's start position exists.
		balloon.InitBalloon ();

		microscopeView.GetComponent<Animation>() [viewerAnimation.name].speed = 1.0f;
		microscopeView.GetComponent<Animation>().Play (viewerAnimation.name);
		yield return new WaitForSeconds (1.0f);
		introFinished = true;
		Game.instance.acceptInputs = true;

		Popup_Wall.GetComponent<Animation>().Play ("BloopIn");
		yield return new WaitForSeconds (0.25f);
		Popup_Balloon.GetComponent<Animation>().Play ("BloopIn");

		yield return new WaitForSeconds (3f);

		Popup_Wall.GetComponent<Animation>().Play ("BloopOut");
		Popup_Balloon.GetComponent<Animation>().Play ("BloopOut");
	}

	public void StickBalloon(bool val) {
		stuck = val;
		if (val) {
			if (Game.instance.sounds.balloonStick != null) {
				AudioSource.PlayClipAtPoint(Game.instance.sounds.balloonStick, Camera.main.transform.position, Game.instance.options.FXVolume);
			}
		} else {
			if (Game.instance.sounds.balloonRelease != null) {
				AudioSource.PlayClipAtPoint(Game.instance.sounds.balloonRelease, Camera.main.transform.position, Game.instance.options.FXVolume);
			}
		}
		balloon.StickToWall(stuck);
		Vector3 microToWallDistance = wallAtoms.transform.position - m_microBalloonStart;
		if(stuck) {
			// The start plus the full start-to-wall offset is the wall atoms' position, so a stuck
			// micro balloon sits on the wall.
			microBalloon.transform.position = m_microBalloonStart + microToWallDistance;
		}else{
			HandleMicroBalloon();
		}
		if(!val)
		{
			// canMoveOn becomes true only on a release, so the player must stick and then free the
			// balloon before NextSection advances.
			this.canMoveOn = true;
			this.nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.upTexture;
			nextButton.canClick = true;
		}
	}

	void HandleMicroBalloon()
	{
		Vector3 microToWallDistance = wallAtoms.transform.position - m_microBalloonStart;
		float lerpT = balloon.DistanceToWall();
		// lerpT -1 (balloon at start) gives wall - offset = m_microBalloonStart, and lerpT 0
		// (balloon at wall) gives the wall itself.
		microBalloon.transform.position = (lerpT * microToWallDistance) + wallAtoms.transform.position;
	}

	void HandleMicroElectrons()
	{
		float distance = Mathf.Abs(balloon.GetYPosition() - wallAtoms.transform.position.y);
		// Push falls off with the gap to the power 1.5. A gap of 4 gives 40 / 8 = 5 with the
		// default magnitude.
		distance = forcePushMagnitude / Mathf.Pow(distance, 1.5f);
		wallElectrons.PushElectrons(distance);
	}

	/// <summary>
	/// Resets the level to its initial state
	/// </summary>
	public override void Reset()
	{
		stuck = false;
		started = false;
		introFinished = false;
		wallElectrons.Reset();
		balloon.Reset();
		// This must come after balloon.Reset, whose StickBalloon(false) message would otherwise
		// leave canMoveOn true.
		canMoveOn = false;
		this.nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.downTexture;
		nextButton.canClick = false;
		foreach (Transform card in interactiveHelpCards.transform) {
			card.gameObject.SetActive (false);
		}
		if (Game.instance.sounds.labAmbience != null && Camera.main.gameObject.GetComponent<AudioSource> () != null) {
			Camera.main.gameObject.GetComponent<AudioSource>().clip = Game.instance.sounds.labAmbience;
			Camera.main.gameObject.GetComponent<AudioSource>().loop = true;
			Camera.main.gameObject.GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;
			Camera.main.gameObject.GetComponent<AudioSource>().Play();
		}

		microscopeView.GetComponent<Animation>().Play(viewerAnimation.name);
		// Playing at speed 0 holds the microscope animation on its first frame until
		// IntroAnimation sets speed 1.
		microscopeView.GetComponent<Animation>() [viewerAnimation.name].speed = 0.0f;

		Popup_Balloon.transform.localScale = Vector3.zero;
		Popup_Wall.transform.localScale = Vector3.zero;
	}
	#endregion
}
