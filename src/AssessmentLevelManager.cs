/*
 * Steps through an array of AssessmentLevel objects, activating the current one and deactivating
 * the one it leaves. On each change it resets the shared line drawer and arrow maker and reapplies
 * the level's settings. The arrow keys and an on-screen Submit button move between levels, and
 * submits are throttled by delayBetweenSubmits. Changes are logged through WELVEVELData when it
 * exists. While the pointer is over the Submit or Reset button, drawing input is turned off so
 * clicking a button does not also draw.
 */
using UnityEngine;

public class AssessmentLevelManager : MonoBehaviour {
	public static AssessmentLevelManager instance;
	public LineDraw lineDraw;
	public AS_ArrowMaker arrowMaker;
	
	int currentLevel = 0;
	public AssessmentLevel[] levels;
	
	public GameObject mainCam;
	public float verticalSubmitPos;
	public float horizontalSubmitPos;
	public float verticalResetPos;
	public float horizontalResetPos;
	
	public TextMesh instructionText;
	
	//debugging
	bool firstRun = true;

	public float delayBetweenSubmits = 0.5f;
	public float lastSubmit;
	
	//inspection
	public GameObject dots;
	public Camera thisCamera;
	int targetCounter = 1;
	
	private string[] instructions = new string[10];
	private int[] dotOrder = new int[7];

	AudioClip audioFile;

	/// <summary>
	/// Awake runs before any Start, so arrowMaker and lineDraw must already be assigned in the
	/// Inspector.
	/// </summary>
	void Awake () {
		AcceptInputs(true);
	}
	
	void Start () {
		// instance must be set before the first level's Reset, which reaches the arrow maker and
		// line drawer through it.
		instance = this;

		lastSubmit = Time.time;
		levels[currentLevel].gameObject.SetActive(true);
		levels [currentLevel].Reset ();
	}

	public void AcceptInputs(bool val) {
		arrowMaker.clickable = val;
		lineDraw.clickable = val;
	}
	
	void Update () {	
		if (firstRun) {
			firstRun = false;
		}

		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			PreviousLevel();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "AS_InstructorPrevious", currentLevel + "");
			}
		}
		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			SwitchLevel();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "AS_InstructorNext", currentLevel + "");
			}
		}
	}
	
	void SwitchLevel() {
		lastSubmit = Time.time;
		
		if (currentLevel > -1 && WELVEVELData.instance != null) {
			WELVEVELData.instance.Log(Game.instance.userID, "AS_QuestionEnd", currentLevel + "");
		}

		levels[currentLevel].gameObject.SetActive(false);
		currentLevel ++;
		// Advancing past the last level wraps to 0. With 5 levels, index 4 is followed by 0.
		if (currentLevel >= levels.Length)  {
			currentLevel = 0;
		}
		
		levels[currentLevel].gameObject.SetActive(true);
		
		if (WELVEVELData.instance != null) {
			WELVEVELData.instance.Log(Game.instance.userID, "AS_QuestionStart", currentLevel + "");
		}
		Reset();
	}
	
	void PreviousLevel() {
		// Unlike SwitchLevel, stepping back stops at level 0 instead of wrapping, and it does not
		// touch lastSubmit.
		if (currentLevel > 0) {
			levels[currentLevel].gameObject.SetActive(false);
			currentLevel --;
			levels[currentLevel].gameObject.SetActive(true);
			Reset();
		}
	}
	
	
	void ConnectDots()  {
		if (Input.GetMouseButton(0)) {
			RaycastHit hit;
			string expectedDotName = targetCounter.ToString();
			// Tests the segment between the newest and previous drawn points. A hit on the dot
			// named after targetCounter ("1", then "2", …) destroys it and advances the target, so
			// dots must be crossed in numeric order.
			if (Physics.Linecast(lineDraw.GetPoint(1), lineDraw.GetPoint(2), out hit)) {
				if (hit.collider.gameObject.name == expectedDotName) {
					Destroy(hit.collider.gameObject);
					print ("we crossed a dot!");
					targetCounter++;
				}
			}
		}
		
	}
	
	void FreePlay() {
	}
	
	void Acceleration(int direction)  {
	}
	
	/// <summary>
	/// Drawings are cleared first. The level's Reset then reapplies its arrow and line settings,
	/// since arrowMaker.Reset leaves the mode unchanged.
	/// </summary>
	void Reset ()  {
		lineDraw.Reset(); 
		arrowMaker.Reset(); 
		levels[currentLevel].Reset();
		
		Cursor.visible = true;
	}

	void OnGUI() {
		string msg = "Start Test";
		if (thisCamera.gameObject.activeSelf) {
			// The rectangle's x comes from Screen.height and its y from Screen.width. For example,
			// verticalSubmitPos 0.5 on a 1920x1080 screen puts the left edge at x 540.
			Rect submitButton = new Rect(Screen.height * verticalSubmitPos, Screen.width * horizontalSubmitPos, 80, 40);

			if (currentLevel > 0) {
				msg = "Submit";
			}
			else {
				msg = "Start Test";
			}

			if (GUI.Button(submitButton, msg)) {
				// Time.time must pass lastSubmit plus the delay. With 0.5, a click within half a
				// second of the last level change is ignored.
				if (Time.time > lastSubmit + delayBetweenSubmits) {
					SwitchLevel();
				}
			}
			Rect resetButton = new Rect(Screen.height * verticalResetPos, Screen.width * horizontalResetPos, 80, 40);
			if (GUI.Button(resetButton, "Reset")) {
				Reset();
				if (WELVEVELData.instance != null) {
					WELVEVELData.instance.Log(Game.instance.userID, "AS_Reset", currentLevel + "");
				}
			}
			// Checked on every OnGUI event, so input re-enables as soon as the pointer leaves both
			// rectangles.
			if (submitButton.Contains(Event.current.mousePosition) || resetButton.Contains(Event.current.mousePosition)) {
				AcceptInputs(false);
			}
			else {
				AcceptInputs(true);
			}
		}
	}
}
