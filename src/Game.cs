/*
 * Game is a singleton that runs a sequence of Level sections. On the first Update it starts
 * LoadSection for currentSection and starts SetToken on the Sandbox component. LoadSection fades
 * out, turns off every level, clears objectsToBeDeleted, then activates and resets the chosen
 * level and fades back in. While it runs, changingSections blocks LoadSectionNum, NextSection and
 * PreviousSection. Shift-key shortcuts reset, step, jump, reload or quit, and log researcher
 * actions through WELVEVELData when it exists. The feedback coroutines play a clip and an
 * animation with acceptInputs held false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DrasaRa.Api;

/// <summary>
/// Game reads these settings through instance.options. The keypad keys keep every volume in the
/// range 0 to 1.
/// </summary>
[System.Serializable]
public class Options
{
    /// <summary>
    /// Compared with each Level's IsCondition before any section change except Reset and the first
    /// load, so a level in another condition is skipped or refused.
    /// </summary>
    public ResearchCondition condition;
    public bool TutorialMode;
    public DelayTimes delayTimes;
    /// <summary>
    /// Passed as the volume to PlayClipAtPoint for the success and failure clips, so a change takes
    /// effect at the next clip played.
    /// </summary>
    public float FXVolume = 0.5f;
    public float musicVolume = 0.5f;
    public float ambientVolume = 0.5f;
} 

/// <summary>
/// Clips are set in the inspector. Game plays only success and failure from this list, and checks
/// each one for null before playing it.
/// </summary>
[System.Serializable]
public class SoundList
{
    public AudioClip mouseDown;
    public AudioClip mouseUp;
    public AudioClip protonAppear;
    public AudioClip electronAppear;
    public AudioClip destroyParticle;
    public AudioClip addParticleToAtom;
    public AudioClip positiveCount;
    public AudioClip negativeCount;
    public AudioClip neutralCount;
    public AudioClip finishedCount;
    public AudioClip countStart;
    public AudioClip calculate;
    public AudioClip nextAtom;
    public AudioClip fieldMeterAppear;
    public AudioClip whoosh;
    public AudioClip success;
    public AudioClip failure;
    public AudioClip labAmbience;
    public AudioClip labAmbienceAlt;
    public AudioClip targetAppear;
    public AudioClip targetFade;
    public AudioClip fadeOut;
    public AudioClip fadeIn;
    public AudioClip failToAdvanceTextCard;
    public AudioClip zap;
    public AudioClip giggle;
    public AudioClip activateField;
    public AudioClip deactivateField;
    public AudioClip balloonStick;
    public AudioClip balloonRelease;
    public AudioClip dragStart;
    public AudioClip dragEnd;
    public AudioClip pumpOutAtom;
    public AudioClip pumpOutAtomClickIntoPlace;
}

[System.Serializable]
public class PrefabList
{

}

[System.Serializable]
public class QuickAtomData
{
    public int numberOfProtons = 0;
    public int numberOfElectrons = 0;
    public int numberOfNeutrons = 0;
    public float targetCharge = 0f;
    public bool isWin = false;
    
}

/// <summary>
/// Values are in seconds. Of these, Game reads only timeToShowFader.
/// </summary>
[System.Serializable]
public class DelayTimes
{
	public float timeToShowHelp = 5f;
	public float minTimeToShowHelp = 0.5f;
	public float delayBetweenQuestions = 1.0f;
	public float delayBetweenItemsWithinQuestion = 1.0f;
	public float delayBeforeWorkedExampleStarts = 2f;
	public float timeToShowFinalVector = 1.0f;
	public float timeToShowTraceVector = 1.0f;
	/// <summary>
	/// Pause in LoadSection between the fader's FadeOut finishing and the level swap. The default
	/// of 0.5 adds half a second of blank screen.
	/// </summary>
	public float timeToShowFader = 0.5f;
	public float countDelayBetweenGlows = 0.3f;
	public float timeToShowActiveUniverse = 5f;
	public float timeBetweenLogPulses = 0.1f;
}

public class Game : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake without checking for an existing value, so if several Game objects wake,
	/// the last one assigned is the one all static callers reach.
	/// </summary>
	public static Game instance;
    /// <summary>
    /// Sent as the first argument of each WELVEVELData.Log call here. SetToken replaces it with the
    /// Sandbox username after a successful login.
    /// </summary>
    public string userID = "test";
	public string displayName = "Test User";

	/// <summary>
	/// The array index is the section number. pretestSection and posttestSection are indexes into
	/// it, used by Shift+F2 and Shift+F3 only when they are less than levels.Length.
	/// </summary>
	public Level[] levels;
	public int pretestSection = 0;
	public int posttestSection = 0;

	public bool isMouseActive = true;
	/// <summary>
	/// The feedback coroutines clear this while they play. DoStageComplete sets it back to true,
	/// while DoVictory and DoTryAgain restore the value they found.
	/// </summary>
	public bool acceptInputs = true;

	public GameObject ServerConnector;
	/// <summary>
	/// Read only in OnEnable and OnDisable, so changing it while enabled leaves the log callback as
	/// it was at enable time.
	/// </summary>
	public bool PrintDebugsInGame = false;

	public bool isPaused = false;
	public float timeMod = 1f;
	public float kMod = 1.5f;

	public SoundList sounds;
	public PrefabList prefabs;

	public Options options;

	//Atoms
	public AL_AtomLevel atomLevel;

	//Debug
	public UnityEngine.UI.Text DebugPanel;

	/// <summary>
	/// Added to the loaded level's position. With (0,0,-10), a level at (20,0,0) puts the camera at
	/// (20,0,-10).
	/// </summary>
	public Vector3 cameraOffset = new Vector3(0, 0, -10f);

	public Animation victoryAnimation;
	public Animation tryAgainAnimation;
	public Animation stageCompleteAnimation;

	/// <summary>
	/// GarbageCollection destroys every child of this transform on each section load.
	/// </summary>
	public Transform objectsToBeDeleted;

	/// <summary>
	/// True from the start of LoadSection until just before FadeIn is started, so a new section
	/// change can be requested while the fade-in is still playing.
	/// </summary>
	private bool changingSections = false;
	/// <summary>
	/// Makes sure the first-load and login calls in Update run exactly once.
	/// </summary>
	private bool firstUpdate = true; 
	public int currentSection = 0;
	public int currentSubsection = 0;

	public TextMesh conditionTextDeleteMe;

	public Fader fader;
	
	/// <summary>
	/// Setting instance in Awake makes Game.instance usable from other components' Start methods.
	/// </summary>
	void Awake () {
        instance = this;
	}

    void OnEnable()
    {
        if (PrintDebugsInGame == true)
        {
            // Sends each Unity log message to PrintLogs, which overwrites DebugPanel, so only the
            // latest message is visible.
            Application.RegisterLogCallback(PrintLogs);
        }
    }
	void OnDisable()
    {
        if (PrintDebugsInGame == true)
        {
            // Passing null removes the callback registered in OnEnable.
            Application.RegisterLogCallback(null);
        }
    }

    void PrintLogs(string _logString, string _stackTrace, LogType type)
    {
        DebugPanel.text = _logString + " \\n " + _stackTrace;
    }


    // Use this for initialization
    void Start()
    {
        // The static customEpoch is set only when a WELVEVELData instance exists.
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.customEpoch = new DateTime(2013, 10, 1, 0, 0, 0, DateTimeKind.Utc);
        }
        // Copies the PlayerPrefs value stored under "SessionID" into the data instance and marks
        // sessionIDSet, so logging has an ID before SetToken replaces it.
        if (PlayerPrefs.GetString("SessionID") != null)
        {
            WELVEVELData.instance.sessionID = PlayerPrefs.GetString("SessionID");
            WELVEVELData.instance.sessionIDSet = true;
            Debug.Log("Session ID in player prefs is : " + WELVEVELData.instance.sessionID+"");
        }
        else
            Debug.Log("No session ID stored in player prefs.");
    }

    /// <summary>
    /// Logs in through the Sandbox on ServerConnector, waits a fixed four seconds, then copies the
    /// token, username and display name when the sign-in succeeded. sessionIDSet is raised only
    /// after all three are copied. It runs on the Sandbox, so GarbageCollection does not stop it.
    /// </summary>
    public IEnumerator SetToken()
    {
        yield return ServerConnector.GetComponent<Sandbox>().Login();
        Debug.Log("Arbitrary 4 second yield");
        yield return (new WaitForSeconds(4));
        // Stops without touching any value when no user is signed in, so the PlayerPrefs session
        // ID and the default userID stay.
        if (ServerConnector.GetComponent<Sandbox>().WebSessionObject.GetComponent<WebSession>().GetUser() == null) yield break;
        Debug.Log("Setting Authentication Information");
        WELVEVELData.instance.sessionID = ServerConnector.GetComponent<Sandbox>().ProvideToken();
        userID = ServerConnector.GetComponent<Sandbox>().ProvideUsername();
        displayName = ServerConnector.GetComponent<Sandbox>().ProvideDisplayName();
        WELVEVELData.instance.sessionIDSet = true; 
    }

	/// <summary>
	/// The coroutine is started by name, so StopAllCoroutines, for example from GarbageCollection
	/// during a section load, can end it before acceptInputs is restored.
	/// </summary>
	public void StageCompleteFeedback() {
		StartCoroutine("DoStageComplete");
	}

    public IEnumerator DoStageComplete()
    {
		// Without a stage animation, nothing happens at all: no sound, no input block and no web
		// log write.
		if(stageCompleteAnimation == null) {
            yield break;
        }
        
		Debug.Log("STAGE COMPLETE");
        acceptInputs = false; // block other inputs for now
        stageCompleteAnimation.gameObject.SetActive(true);
        stageCompleteAnimation.Play();
		
		if (sounds.success != null) {
            AudioSource.PlayClipAtPoint(sounds.success, Camera.main.transform.position, options.FXVolume);
        }

        // Polls once per frame until the animation ends. The inputs stay blocked for that whole
        // time.
        while (stageCompleteAnimation.isPlaying) {
            Debug.Log("STAGE COMPLETE is " + stageCompleteAnimation.isPlaying);
            yield return null;
        }
        acceptInputs = true; // resume normal input
        stageCompleteAnimation.gameObject.SetActive(false);
		
		// The web log is written only after the animation has finished and inputs are back on.
		if(WELVEVELData.instance != null) ServerConnector.GetComponent<Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), true);

        yield return null;
    }

    public void VictoryFeedback() {
        StartCoroutine("DoVictory");
    }

    public IEnumerator DoVictory()
    {
        // Saving the earlier value means a caller that had already disabled input still has it
        // disabled afterwards.
        bool previousInputState = Game.instance.acceptInputs;
        Game.instance.acceptInputs = false; // block other inputs for now

        if (sounds.success != null) {
            AudioSource.PlayClipAtPoint(sounds.success, Camera.main.transform.position, options.FXVolume);
        }

        if (victoryAnimation == null) {
            yield return null; // needed for function type IEnumerator
        } 
        else {
            victoryAnimation.gameObject.SetActive(true);
            victoryAnimation.Play();

            while (victoryAnimation.isPlaying) {
                yield return null;
            }

            victoryAnimation.gameObject.SetActive(false);
        }

        Game.instance.acceptInputs = previousInputState; // resume inputs based on how they're supposed to work
    }

    public void TryAgainFeedback() {
        StartCoroutine("DoTryAgain");
    }

    public IEnumerator DoTryAgain()
    {
        bool previousInputState = Game.instance.acceptInputs;
        Game.instance.acceptInputs = false; // block other inputs for now

        if (sounds.failure != null) {
            AudioSource.PlayClipAtPoint(sounds.failure, Camera.main.transform.position, options.FXVolume);
        }

        if (tryAgainAnimation == null) {
            yield return null; // needed for function type IEnumerator
        }
        else {
            tryAgainAnimation.gameObject.SetActive(true);

            // Animating backwards because we ended at the last frame and are using a Play() [not PlayQueued()] command!
            tryAgainAnimation["Take 001"].speed = -2;
            // Playback starts from the last frame at speed -2, so it runs backwards at double
            // speed. A clip 1 second long ends after 0.5 seconds.
            tryAgainAnimation["Take 001"].time = tryAgainAnimation["Take 001"].length;
            tryAgainAnimation.Play();

            while (tryAgainAnimation.isPlaying) {
                yield return null;
            }
        }

        Game.instance.acceptInputs = previousInputState; // resume inputs based on how they're supposed to work
    }

	// Update is called once per frame
	void Update () { 
        // Loading starts in the first Update rather than in Start, so the session restore in Start
        // has already run. Login runs alongside the first section load.
        if(firstUpdate) {
            StartCoroutine("LoadSection", currentSection);
            ServerConnector.GetComponent<Sandbox>().StartCoroutine(SetToken());
            firstUpdate = false;
        }

        // Shift+R resets the current level in place, with no fade and no logging.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
            if (Input.GetKeyDown(KeyCode.R)) {
                Debug.Log("TEST");
                levels[currentSection].Reset();
            }
        }

		// Shift+Up and Shift+Down log first, then step. The step itself may skip levels in another
		// condition, or do nothing while a load is in progress.
		if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
			if(Input.GetKeyDown(KeyCode.UpArrow)) {
                if (WELVEVELData.instance != null)
                {
                    WELVEVELData.instance.Log(instance.userID, "ResearcherPreviousSection", string.Empty);
                }
				PreviousSection();
			}
		}

		if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
			if(Input.GetKeyDown(KeyCode.DownArrow)) {
				if (WELVEVELData.instance != null)
				{
					WELVEVELData.instance.Log(instance.userID, "ResearcherNextSection", string.Empty);
				}
				NextSection();
			}
		}


        // Shift+F12 reloads the whole scene, which creates a new Game and runs Awake, Start and
        // the first-update load again.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.F12))
            {
				if (WELVEVELData.instance != null)
				{
					WELVEVELData.instance.Log(instance.userID, "NewSession", string.Empty);
				}
				Application.LoadLevel(Application.loadedLevel);
            }
        }

        // "SkipToLogin"
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
				if (WELVEVELData.instance != null)
				{
					WELVEVELData.instance.Log(instance.userID, "ResearcherSkipToLogin", string.Empty);
				}
				Debug.Log("SkipToLogin");
                // LoadSectionNum still applies its busy, range and condition checks to section 0.
                LoadSectionNum(0);
            }
        }

        // SkipToPretest
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            // The bounds check here also suppresses the log entry. LoadSectionNum would reject the
            // index anyway, but only after this point.
            if (Input.GetKeyDown(KeyCode.F2) && pretestSection < levels.Length)
            {
				if (WELVEVELData.instance != null)
				{
					WELVEVELData.instance.Log(instance.userID, "ResearcherSkipToPreTest", string.Empty);
				}
				Debug.Log("SkipToPre");
                LoadSectionNum(pretestSection);
            }
        }

        // SkipToPosttest
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.F3) && posttestSection < levels.Length)
            {
				if (WELVEVELData.instance != null)
				{
					WELVEVELData.instance.Log(instance.userID, "ResearcherSkipToPostTest", string.Empty);
				}
				Debug.Log("SkipToPost");
                LoadSectionNum(posttestSection);
            }
        }

        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
				if (WELVEVELData.instance != null)
				{
					WELVEVELData.instance.Log(instance.userID, "ResearcherQuit", string.Empty);
				}
				// StopAllCoroutines stops only coroutines on this component. SetToken runs on the
				// Sandbox and is not affected.
				StopAllCoroutines();
                Application.Quit();
            }
        }

		// Each press raises all three volumes by 0.1 and clamps them: 0.5 becomes 0.6, and 1.0
		// stays 1.0. Only ambientVolume is applied at once, to the camera's AudioSource.
		if(Input.GetKeyDown(KeyCode.KeypadPlus)) {
			instance.options.ambientVolume += 0.1f;
			instance.options.FXVolume += 0.1f;
			instance.options.musicVolume += 0.1f;
			
			instance.options.ambientVolume = Mathf.Clamp01(instance.options.ambientVolume);
			instance.options.FXVolume = Mathf.Clamp01(instance.options.FXVolume);
			instance.options.musicVolume = Mathf.Clamp01(instance.options.musicVolume);

			if(Camera.main.gameObject.GetComponent<AudioSource>() != null) {
                Camera.main.gameObject.GetComponent<AudioSource>().volume = instance.options.ambientVolume;
			}
		}
		if(Input.GetKeyDown(KeyCode.KeypadMinus)) {
			instance.options.ambientVolume -= 0.1f;
			instance.options.FXVolume -= 0.1f;
			instance.options.musicVolume -= 0.1f;
			
			instance.options.ambientVolume = Mathf.Clamp01(instance.options.ambientVolume);
			instance.options.FXVolume = Mathf.Clamp01(instance.options.FXVolume);
			instance.options.musicVolume = Mathf.Clamp01(instance.options.musicVolume);
			
			if(Camera.main.gameObject.GetComponent<AudioSource>() != null) {
                Camera.main.gameObject.GetComponent<AudioSource>().volume = instance.options.ambientVolume;
			}
		}

		// SetMainHand(0) is called again on every frame while Kinected is true.
		if (WELVEVELInput.instance.Kinected) // if a Kinect is hooked up to the game
		{
			WELVEVELInput.instance.SetMainHand(0);
		}
	}

    /// <summary>
    /// Stops every coroutine on this component, then destroys each child of objectsToBeDeleted.
    /// Destroy takes effect at the end of the frame, so the children remain in the Transform during
    /// the loop.
    /// </summary>
    public void GarbageCollection()
    {
        StopAllCoroutines();
         foreach (Transform child in objectsToBeDeleted)
        {
             Destroy(child.gameObject);
         }
    }
	
	/// <summary>
	/// Has no bounds check of its own. LoadSectionNum checks the index, while the first Update and
	/// Reset pass currentSection directly. The order matters: fade out, wait, swap and reset the
	/// level, clear the flag, then fade in.
	/// </summary>
	public IEnumerator LoadSection(int sectionToLoad) {
        changingSections = true;

		if (WELVEVELData.instance != null)
		{
			WELVEVELData.instance.Log(instance.userID, "LoadSection", levels[sectionToLoad].name);
		}

		// Ambient audio on the main camera stops before the fade and is not restarted here.
		if(Camera.main.gameObject.GetComponent<AudioSource>() != null) {
			Camera.main.gameObject.GetComponent<AudioSource>().Stop();
		}

		Debug.Log ("Loading Section "+sectionToLoad+".");

        // Yielding the Coroutine returned by fader.StartCoroutine waits until FadeOut finishes.
        yield return fader.StartCoroutine("FadeOut");

        yield return new WaitForSeconds(instance.options.delayTimes.timeToShowFader);

		// Turning every level off and then exactly one on leaves a single active section.
		for(int i = 0; i < levels.Length; i++) {
			levels[i].gameObject.SetActive(false);
		}

        //Destroying Every Object in the sections to be deleted slab and stopping all coroutines
        GarbageCollection();
        // This still runs after GarbageCollection has stopped this component's coroutines, because
        // the current coroutine continues until its next yield. That yield is the FadeIn started
        // on fader.
        Level tempObject2 = levels[sectionToLoad];
		tempObject2.gameObject.SetActive(true);
		Camera.main.transform.position = tempObject2.transform.position+cameraOffset;
		// Reset is called after the level is activated, so the level's own objects are active when
		// they are reset.
		tempObject2.Reset();

        changingSections = false;
        yield return fader.StartCoroutine("FadeIn");
    }

	/// <summary>
	/// A request is refused if a load is in progress, if the index is outside 0 to levels.Length-1,
	/// or if the level belongs to another condition. With 5 levels, a request for 5 or -1 only logs
	/// an error.
	/// </summary>
	public void LoadSectionNum(int sectionToLoad) {
        if (changingSections == true)
        {
            Debug.Log("Load Cancelled - Still changing sections");
            return;
        }

		if(sectionToLoad >= 0 && sectionToLoad < levels.Length) {
            if (!levels[sectionToLoad].IsCondition(instance.options.condition))
            {
                Debug.Log("Error: Trying to load section " + sectionToLoad + " which is not condition " + instance.options.condition + ".");
                return;
            }

			currentSection = sectionToLoad;
            currentSubsection = 0;
			StartCoroutine("LoadSection", currentSection);
		}
		else {
			Debug.Log("Error: Trying to load section "+sectionToLoad+" which does not exist.");
		}
	}
	/// <summary>
	/// Moves forward one index at a time and recurses past levels whose condition differs. If
	/// sections 2 and 3 belong to another condition, calling this from 1 loads 4.
	/// </summary>
	public void NextSection() {
        if (changingSections == true || currentSection >= levels.Length - 1)
            return;
			
		currentSection ++;
        currentSubsection = 0;
        if (!levels[currentSection].IsCondition(instance.options.condition))
        {
            NextSection();
            return;
        }
        StartCoroutine("LoadSection", currentSection);
    }
    /// <summary>
    /// Mirrors NextSection going backwards, skipping lower levels whose condition differs, and
    /// stops at index 0.
    /// </summary>
    public void PreviousSection()
    {
        if (changingSections == true || currentSection < 1)
            return;
			
		currentSection --;
        currentSubsection = 0;
        if (!levels[currentSection].IsCondition(instance.options.condition))
        {
            PreviousSection();
            return;
        }
        StartCoroutine("LoadSection", currentSection);
    }

    public bool ConfirmReset()
    {
		return true;
    }

    /// <summary>
    /// Goes back to section 0 without checking changingSections or the level's condition.
    /// </summary>
    public void Reset()
    {
        currentSection = 0;
		currentSubsection = 0;
        
        StartCoroutine("LoadSection", currentSection);
    }
}
