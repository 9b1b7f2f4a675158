/*
 * Runs an atom-charge level in which the atom's electrons are adjusted until its charge matches
 * each entry's target in atoms. Reset picks a flow by research condition. Observational runs
 * RunSimulation, which demonstrates every atom. Interactive and Gamified run DoInteraction, which
 * shows help, demonstrates the first numWorkedExamples atoms and then hands input to the player.
 * NonEmbodied moves straight to the next section. A Calculate press runs CountCharge, which
 * labels, stacks and tallies sign objects, and then DoCheckForWin, which marks the atom won;
 * NextAtom skips won atoms and starts DoWinGame once every atom is won. All flows are started by
 * name on this component, so Reset's StopAllCoroutines cancels them, and
 * Game.instance.acceptInputs is cleared during animations.
 */
using UnityEngine;
using System.Collections;

// Built on the generic level class
public class AL_AtomLevel : Level {
	
	// external references
	public GameObject poofPrefab;
	
	// level specific elements
	public QuickAtomData[] atoms;
	/// <summary>
	/// Index into atoms for the question on screen. NextAtom and PrevAtom wrap it at both ends and
	/// skip atoms already won.
	/// </summary>
	public int currentAtom;
	/// <summary>
	/// The single atom on screen. Its proton, neutron and electron counts are overwritten for each
	/// question rather than a new atom being made.
	/// </summary>
	public AL_Atom atom;
	/// <summary>
	/// Source of the flying electron in AutoAddElectron and its destination in AutoRemoveElectron.
	/// </summary>
	public AL_ElectronDragStart electronSpawnBox;
	/// <summary>
	/// Spawns the electron that leaves the atom in AutoRemoveElectron.
	/// </summary>
	public AL_ElectronDragStart electronSpawnAtom;
	
	// ui
	public GameObject MainMenuToggle;
	public GameObject MainMenuToggleText;
	public TextMesh goalChargeText;
	public TextMesh goalChargeTextSign;
	public TextMesh questionText;
	bool isStarted = false;
	
	// help
	public GameObject interactiveHelpCards;
	
	// Calculate
	public AL_CalculateButton calcButton;
	/// <summary>
	/// Sign objects made by LabelProtons and LabelElectrons. Entry i of each list sits in stacking
	/// row i, so a plus and a minus in the same row are counted as a neutral pair.
	/// </summary>
	public ArrayList plusSigns;
	public ArrayList minusSigns;
	public GameObject minusSignPrefab;
	public GameObject plusSignPrefab;
	public GameObject neutralSignPrefab;
	/// <summary>
	/// Offset added to every labelled particle's position, for plus, minus and neutral signs alike.
	/// </summary>
	public Vector3 plusOffset;
	public Vector3 minusOffset;
	/// <summary>
	/// Distance each sign is pushed from the particle along the line away from the main camera.
	/// </summary>
	public float plusMinusPadding = 0.5f;
	public Transform countProtonsStartTarget;
	public Transform countElectronsStartTarget;
	/// <summary>
	/// Step between stacked rows; row i sits at the start target plus this offset times (max rows
	/// minus i).
	/// </summary>
	public Vector3 countStorageTargetOffset;
	/// <summary>
	/// Seconds the tally pauses on each row in MoveToCountCharges.
	/// </summary>
	public float countSpeed = 0.5f;
	/// <summary>
	/// Largest distance a sign moves per frame in LineUpCharges.
	/// </summary>
	public float lineUpSpeed = 0.9f;
	public Transform countArrow;
	/// <summary>
	/// The arrow's start pose is recorded in Start. MoveToCountCharges uses it to place the arrow
	/// on each row, then parks the arrow beside the count text again.
	/// </summary>
	private Vector3 arrowStartPosition;
	private Quaternion arrowStartRot;
	public GameObject tubeEntryPoint;
	public GameObject ServerConnector;
	
	//gamify fix
	private int _attempts;
	
	private bool runOnce = false;
	/// <summary>
	/// Horizontal offset that parks the arrow beside countText while no tally is running.
	/// </summary>
	private float arrowOffset = -45f;
	
	// general game mode elements
	public int numWorkedExamples = 1;
	/// <summary>
	/// Objects switched per condition in Reset: Gamified turns its set on, while Observational and
	/// Interactive turn theirs off.
	/// </summary>
	public GameObject[] NarrativeOffElements;
	public GameObject[] InteractiveOffElements;
	public GameObject[] ObservationalOffElements;
	
	/// <summary>
	/// The lists exist before Start and Reset, so RemoveSigns and the Count checks work before any
	/// calculation.
	/// </summary>
	void Awake() {
		plusSigns = new ArrayList();
		minusSigns = new ArrayList();
	}
	
	// Use this for initialization
	void Start () {
		// Lines the arrow up with the count text's height, records that as the start pose, and
		// then parks it turned 180 degrees beside the text. runOnce keeps the parking to a single
		// time.
		if(countArrow != null) {
			countArrow.position = new Vector3(countArrow.position.x, atom.countText.transform.position.y, countArrow.position.z);
			arrowStartPosition = countArrow.position;
			arrowStartRot = countArrow.rotation;
			if(!runOnce) {
				countArrow.position = atom.countText.transform.position + new Vector3(arrowOffset, 0f, 0f);
				countArrow.Rotate(0f, 0f, 180f);
				runOnce = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!isStarted) {
			isStarted = true;
		}
		
		// Ctrl+H toggles help. Ctrl+Right and Ctrl+Left go through NextAtom and PrevAtom, so they
		// also skip won atoms and can start DoWinGame.
		if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
			if(Input.GetKeyDown(KeyCode.H)) {
				ToggleHelp();
			}
		}

		if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
			if(Input.GetKeyDown(KeyCode.RightArrow)) {
				NextAtom();
			}
		}
		
		if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				PrevAtom();
			}
		}
		
	}
	
	/// <summary>
	/// Stops this component's coroutines and clears every win flag before choosing a flow.
	/// Coroutines started on Game.instance are not stopped by StopAllCoroutines here.
	/// </summary>
	public override void Reset() {
		base.Reset ();
		plusSigns = new ArrayList();
		minusSigns = new ArrayList();
		StopAllCoroutines();
        for (int i = 0; i < atoms.Length; i++)
        {
            atoms[i].isWin = false;
        }
		
		currentAtom = 0;
		
		// After NextSection the rest of Reset still runs, including the ambient audio and the
		// placeholder atom.
		if(Game.instance.options.condition == ResearchCondition.NonEmbodied) {
			Game.instance.NextSection();
			Debug.Log("ENTERING NONEMBODIED MODE");
		} else if(Game.instance.options.condition == ResearchCondition.Observational) {
			foreach(GameObject go in ObservationalOffElements) {
				go.SetActive(false);
			}
			StartCoroutine("RunSimulation");
		} else if(Game.instance.options.condition == ResearchCondition.Interactive) {
			foreach(GameObject go in InteractiveOffElements) {
				go.SetActive(false);
			}
			StartCoroutine("DoInteraction");
		} else if(Game.instance.options.condition == ResearchCondition.Gamified) {
			foreach(GameObject go in NarrativeOffElements) {
				go.SetActive(true);
			}
			StartCoroutine("DoInteraction");
		}
		
		// The lab ambience loops on the main camera's AudioSource only when both the clip and that
		// source exist.
		if(Game.instance.sounds.labAmbience != null && Camera.main.gameObject.GetComponent<AudioSource>() != null) {
			Camera.main.gameObject.GetComponent<AudioSource>().clip = Game.instance.sounds.labAmbience;
			Camera.main.gameObject.GetComponent<AudioSource>().loop = true;
			Camera.main.gameObject.GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;
			Camera.main.gameObject.GetComponent<AudioSource>().Play();
		}
		
		// A fixed placeholder atom with "?" labels is shown until the first LoadAtom sets real
		// counts. It is one electron short of full, so the help cards can add one.
		atom.protonCount = 7;
		atom.neutronCount = 7;
		atom.electronCount = 6;
		atom.UpdateAtomSpheres();
		atom.countText.text = "?";
		atom.countTextSign.text = "?";
		goalChargeText.text = "?";
		goalChargeTextSign.text = "?";
	}
	
	/// <summary>
	/// Reloads the atom at currentAtom.
	/// </summary>
	public void LoadAtom() {
		LoadAtom(currentAtom);
	}
	
	/// <summary>
	/// Turns input off, logs completion and, when the logger exists, writes its web log twice, once
	/// with each flag value. It waits for Game's stage-complete routine and the question delay
	/// before moving to the next section.
	/// </summary>
	public IEnumerator DoWinGame() {
		Game.instance.acceptInputs = false;
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_LevelComplete", string.Empty);
		if(WELVEVELData.instance != null) {
			ServerConnector.GetComponent<DrasaRa.Api.Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), true);
			ServerConnector.GetComponent<DrasaRa.Api.Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), false);
		}
		yield return Game.instance.StartCoroutine("DoStageComplete");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		Game.instance.NextSection();
	}
	
	/// <summary>
	/// The start is logged even when every atom is already won. In that case the level ends through
	/// DoWinGame instead of loading anything.
	/// </summary>
	public void LoadAtom(int atomToLoad) {
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_QuestionStart", atomToLoad.ToString());
		if(isAllWin()) {
			StartCoroutine("DoWinGame");
			return;
		}
		atom.protonCount = atoms[atomToLoad].numberOfProtons;
		atom.neutronCount = atoms[atomToLoad].numberOfNeutrons;
		atom.electronCount = atoms[atomToLoad].numberOfElectrons;
		atom.UpdateAtomSpheres();
		if(goalChargeText != null && goalChargeTextSign != null) {
			// The sign is shown apart from the magnitude. For example, targetCharge -2 shows "2"
			// with "-", and 0 shows "0" with no sign.
			if(atoms[atomToLoad].targetCharge > 0f) {
				goalChargeText.text = atoms[atomToLoad].targetCharge.ToString();
				goalChargeTextSign.text = "+";
			} else if(atoms[atomToLoad].targetCharge == 0f) {
				goalChargeText.text = atoms[atomToLoad].targetCharge.ToString();
				goalChargeTextSign.text = string.Empty;
			} else {
				goalChargeText.text = Mathf.Abs(atoms[atomToLoad].targetCharge).ToString();
				goalChargeTextSign.text = "-";
			}
		}
		atom.countText.text = "?";
		atom.countTextSign.text = "?";
		
		// Clears the previous question's sign objects so the next tally starts empty.
		RemoveSigns();
		
		if(Game.instance.options.condition == ResearchCondition.Observational) {
			questionText.text = (atomToLoad + 1).ToString() + " of " + atoms.Length.ToString();
		} else if(atomToLoad < numWorkedExamples) {
			Debug.Log ("Enumerating Worked Examples");
			questionText.text = string.Empty;
		} else {
			questionText.text = (atomToLoad - numWorkedExamples + 1).ToString() + " of " + (atoms.Length - numWorkedExamples).ToString();
		}
	}
	
	/// <summary>
	/// Steps back one atom, wrapping from 0 to the last. It recurses past won atoms, and the
	/// isAllWin check first guarantees an unwon atom exists, so the recursion ends.
	/// </summary>
	public void PrevAtom() {
		if(isAllWin()) {
			StartCoroutine("DoWinGame");
			return;
		}
		if(currentAtom > 0) {
			currentAtom--;
		} else {
			currentAtom = atoms.Length - 1;
		}
		if(atoms[currentAtom].isWin) {
			PrevAtom();
			return;
		}
		LoadAtom();
	}
	
	/// <summary>
	/// Attempts and score are logged only here, when the final atom is won through NextAtom.
	/// </summary>
	public void NextAtom() {
		if(isAllWin()) {
			if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_Attempts", _attempts.ToString());
			// Score is the learner's atoms divided by Calculate presses, times 100. For example, 4
			// atoms solved in 8 attempts logs 50. Worked examples never pass through
			// DoCalculateButton, so they add no attempts and are not counted; no attempts logs 0.
			if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_Score", (_attempts > 0 ? 100f * ((float)(atoms.Length - numWorkedExamples)/(_attempts)) : 0f).ToString());
			
			StartCoroutine("DoWinGame");
			return;
		}
		// Wraps from the last index to 0. Like PrevAtom, it recurses past won atoms, and the
		// isAllWin check above ensures an unwon atom remains.
		if(currentAtom < atoms.Length - 1) {
			currentAtom++;
		} else {
			currentAtom = 0;
		}
		
		if(atoms[currentAtom].isWin) {
			NextAtom();
			return;
		}
		LoadAtom();
	}
	
	/// <summary>
	/// Returns true for an empty atoms array as well as when every entry is won.
	/// </summary>
	public bool isAllWin() {
		for(int i = 0; i < atoms.Length; i++) {
			if(atoms[i].isWin == false) {
				return false;
			}
		}
		return true;
	}

	public void GoToMainMenu()
	{
		// The toggle and its text are flipped separately, so each keeps its own visibility state.
		MainMenuToggle.gameObject.SetActive(!MainMenuToggle.gameObject.activeSelf); 
		MainMenuToggleText.gameObject.SetActive(!MainMenuToggleText.gameObject.activeSelf); 
	}

	/// <summary>
	/// Compares the atom's own charge with the target by exact equality and logs both as
	/// "C:charge|T:target". A match marks the atom won and plays Game's victory routine; a mismatch
	/// plays try-again. It does not advance: callers call NextAtom.
	/// </summary>
	public IEnumerator DoCheckForWin() {
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_CalculateComplete", "C:" + atom.charge.ToString() + "|T:" + atoms[currentAtom].targetCharge.ToString());
		if(atom.charge == atoms[currentAtom].targetCharge) {
			if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_CorrectAnswer", "C:" + atom.charge.ToString() + "|T:" + atoms[currentAtom].targetCharge.ToString());
			atoms[currentAtom].isWin = true;
			yield return Game.instance.StartCoroutine("DoVictory");
		} else {
			if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_IncorrectAnswer", "C:" + atom.charge.ToString() + "|T:" + atoms[currentAtom].targetCharge.ToString());
			yield return Game.instance.StartCoroutine("DoTryAgain");
		}
		yield return null;
	}

	/// <summary>
	/// When help is visible, stops the named ShowHelp coroutine and hides every card. Otherwise it
	/// restarts the sequence from the first card.
	/// </summary>
	public void ToggleHelp()
	{
		if(interactiveHelpCards.activeInHierarchy) {
			StopCoroutine("ShowHelp");
			for(int i = 0; i < interactiveHelpCards.transform.childCount; i++) {
				interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
			}
			interactiveHelpCards.SetActive(false);

        } else {
			StartCoroutine("ShowHelp");
		}
    }

	/// <summary>
	/// Player flow: input off, the help sequence, then one WorkedExample for each of the first
	/// numWorkedExamples atoms, loaded by index. Then card 5 is shown before input and the cursor
	/// return.
	/// </summary>
	public IEnumerator DoInteraction() {
		
		WELVEVELInput.instance.HideCursor();
		
		Game.instance.acceptInputs = false;
		yield return new WaitForSeconds(1f);
		
		yield return StartCoroutine("ShowHelp");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		
		for(int i = 0; i < numWorkedExamples; i++) {
			LoadAtom(i);
			yield return StartCoroutine("WorkedExample");
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		}
		
		WELVEVELInput.instance.HideCursor();
		interactiveHelpCards.SetActive(true);
		int cardNumber = 5;
		Transform card = interactiveHelpCards.transform.GetChild(cardNumber);
		card.gameObject.SetActive(true);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
		// A card stays up for at least minTimeToShowHelp. After that it waits until the mouse user
		// holds a click or PageDown is pressed.
		while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
			yield return null;
		}
		card.gameObject.SetActive(false);
		interactiveHelpCards.SetActive(false);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		if(Game.instance.options.condition != ResearchCondition.Observational) {
			Game.instance.acceptInputs = true;
			WELVEVELInput.instance.ShowCursor();
		}
		yield return null;
	}

	/// <summary>
	/// Starts the player's check by name, so Reset's StopAllCoroutines can cancel it.
	/// </summary>
	public void Calculate()
	{
		StartCoroutine("DoCalculateButton");
	}
	
	/// <summary>
	/// Tallies the charge, checks it, counts the attempt and advances only on a win. Input returns
	/// afterwards unless the condition is Observational.
	/// </summary>
	public IEnumerator DoCalculateButton() {
		Game.instance.acceptInputs = false;
		WELVEVELInput.instance.HideCursor();
		yield return StartCoroutine("CountCharge");
		yield return StartCoroutine("DoCheckForWin");
		_attempts++;
		if(atoms[currentAtom].isWin) {
			NextAtom();
		}
		if(Game.instance.options.condition != ResearchCondition.Observational) {
			Game.instance.acceptInputs = true;
			WELVEVELInput.instance.ShowCursor();
		}
	}
	
	/// <summary>
	/// Walks the help cards by child index: all are hidden, then cards 0, 1, 2 and 3 are shown in
	/// turn. Card 4 follows for Gamified and Interactive, and card 6 for Observational. Card 5 is
	/// left for DoInteraction.
	/// </summary>
	public IEnumerator ShowHelp() {
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_HelpStart", string.Empty);
		
		interactiveHelpCards.SetActive(true);
		for(int i = 0; i < interactiveHelpCards.transform.childCount; i++) {
			interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
		}
		int cardNumber = 0;
		Transform card = interactiveHelpCards.transform.GetChild(cardNumber);
		card.gameObject.SetActive(true);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
		while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
			yield return null;
		}
		card.gameObject.SetActive(false);
		cardNumber++;
		// next card
		card = interactiveHelpCards.transform.GetChild(cardNumber);
		card.gameObject.SetActive(true);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
		// Card 1 demonstrates adding one electron to the placeholder atom from Reset. Under
		// NonEmbodied neither branch runs, so the card only waits out the minimum time.
		if(Game.instance.options.condition == ResearchCondition.Observational) {
			yield return StartCoroutine("AutoAddElectron");
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
				yield return null;
			}
		} else if(Game.instance.options.condition == ResearchCondition.Gamified || Game.instance.options.condition == ResearchCondition.Interactive) {
			yield return StartCoroutine("AutoAddElectron");
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
				yield return null;
			}
		}
		card.gameObject.SetActive(false);
		cardNumber++;
		// next card
		card = interactiveHelpCards.transform.GetChild(cardNumber);
		card.gameObject.SetActive(true);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
		// Card 2 demonstrates taking an electron back out with AutoRemoveElectron.
		if(Game.instance.options.condition == ResearchCondition.Observational) {
			yield return StartCoroutine("AutoRemoveElectron");
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
				yield return null;
			}
		} else if(Game.instance.options.condition == ResearchCondition.Gamified || Game.instance.options.condition == ResearchCondition.Interactive) {
			yield return StartCoroutine("AutoRemoveElectron");
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
				yield return null;
			}
		}
		card.gameObject.SetActive(false);
		cardNumber++;
		// next card
		card = interactiveHelpCards.transform.GetChild(cardNumber);
		card.gameObject.SetActive(true);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
		while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
			yield return null;
		}
		card.gameObject.SetActive(false);
		if(Game.instance.options.condition == ResearchCondition.Gamified || Game.instance.options.condition == ResearchCondition.Interactive) {
			cardNumber = 4;
			card = interactiveHelpCards.transform.GetChild(cardNumber);
			card.gameObject.SetActive(true);
			yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
				yield return null;
			}
			card.gameObject.SetActive(false);
		}
		if(Game.instance.options.condition == ResearchCondition.Observational) {
			cardNumber = 6;
			card = interactiveHelpCards.transform.GetChild(cardNumber);
			card.gameObject.SetActive(true);
			yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold && !Input.GetKeyDown(KeyCode.PageDown)) {
				yield return null;
			}
			card.gameObject.SetActive(false);
		}
		interactiveHelpCards.SetActive(false);
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_HelpEnd", string.Empty);
	}
	
	#region sparkles
		
	/// <summary>
	/// Runs the tally animation alone, without a win check or an attempt count.
	/// </summary>
	public void StartCountCharge() {
		StartCoroutine("CountCharge");
	}
	
	/// <summary>
	/// Tallies rows from the top down. Row i holding both a plus and a minus is a neutral pair; a
	/// plus alone adds 1 and a minus alone subtracts 1. With 7 protons and 6 electrons, rows 0 to 5
	/// are neutral and row 6 gives "1" with "+". This number is only displayed: DoCheckForWin
	/// compares the atom's own charge.
	/// </summary>
	IEnumerator MoveToCountCharges() {
		int tempCharge = 0;
		// Without both start targets the method does nothing, so no count is shown.
		if(countProtonsStartTarget != null && countElectronsStartTarget != null) {
			int counterPositionMax =  Mathf.Max(plusSigns.Count, minusSigns.Count);
			Vector3 arrowNewPosition = new Vector3(arrowStartPosition.x, countProtonsStartTarget.position.y, arrowStartPosition.z) + (countStorageTargetOffset * counterPositionMax);
			countArrow.transform.position = arrowNewPosition;
			countArrow.rotation = arrowStartRot;
			// The loop body runs once and then breaks.
			while(true) {
				// for first part each spark goes to each counters center
				for(int i = 0; i < counterPositionMax; i++) {
					// At i = 0 the arrow sits at the start target plus offset times max rows, the
					// same spot LineUpCharges gives stacking row 0. Each step moves it one row
					// lower, onto row i.
					arrowNewPosition = new Vector3(arrowStartPosition.x, countProtonsStartTarget.position.y, arrowStartPosition.z) + (countStorageTargetOffset * (counterPositionMax - i));
					countArrow.transform.rotation = arrowStartRot;
					countArrow.transform.position = arrowNewPosition;
					if(plusSigns.Count > i && minusSigns.Count > i) {
						if(Game.instance.sounds.neutralCount != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.neutralCount, transform.position, Game.instance.options.FXVolume);
					} else if(plusSigns.Count > i) {
						tempCharge++;
						if(Game.instance.sounds.positiveCount != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.positiveCount, transform.position, Game.instance.options.FXVolume);
					} else if(minusSigns.Count > i) {
						tempCharge--;
						if(Game.instance.sounds.negativeCount != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.negativeCount, transform.position, Game.instance.options.FXVolume);
					}
					if(atom.countText != null) {
						if(tempCharge == 0) {
							atom.countText.text = tempCharge.ToString();
							atom.countTextSign.text = string.Empty;
						} else if(tempCharge > 0){
							atom.countText.text = tempCharge.ToString();
							atom.countTextSign.text = "+";
						} else {
							atom.countText.text = Mathf.Abs(tempCharge).ToString();
							atom.countTextSign.text = "-";
						}
					}
					yield return new WaitForSeconds(countSpeed);
				}
				break;
			}
			countArrow.position = arrowStartPosition;
			countArrow.position = atom.countText.transform.position + new Vector3(arrowOffset, 0f, 0f);
			// The arrow's rotation was reset to its start pose for the tally, so turning 180
			// degrees restores the parked orientation set in Start.
			countArrow.Rotate(0f, 0f, 180f);
			if(Game.instance.sounds.finishedCount != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.finishedCount, transform.position, Game.instance.options.FXVolume);
			
			foreach(GameObject sphere in atom.eCountSpheres) {
				sphere.SetActive(false);
			}
			yield return null;
		}
	}
	
	#endregion sparkles

	#region calculate
	
	/// <summary>
	/// Destroys the tracked plus and minus objects and empties both lists. Neutral "zero" signs are
	/// not held in these lists.
	/// </summary>
	public void RemoveSigns() {
		if(plusSigns.Count > 0) {
			for(int i = 0; i < plusSigns.Count; i++) {
				Destroy((GameObject)plusSigns[i]);
			}
			plusSigns.Clear();
		}
		if(minusSigns.Count > 0) {
			for(int i = 0; i < minusSigns.Count; i++) {
				Destroy((GameObject)minusSigns[i]);
			}
			minusSigns.Clear();
		}
	}
	
	/// <summary>
	/// Two phases. First every sign flies to the tube entry point until its squared distance is 0.1
	/// or less. Then each moves to its stacking row, and once all have arrived they are snapped
	/// exactly into place.
	/// </summary>
	IEnumerator LineUpCharges() {
		bool isAllLinedUp = false;
		int i = 0;
		int maxElements = Mathf.Max(plusSigns.Count, minusSigns.Count);
		// Row 0 is the top. For example, with 7 rows and an offset of (0,1,0), row 0 is 7 units
		// above the start target and row 6 is 1 unit above it. A shorter list fills from the top
		// down.
		Vector3 topPointProtons = (maxElements * countStorageTargetOffset) + countProtonsStartTarget.position;
		Vector3 topPointElectrons = (maxElements * countStorageTargetOffset) + countElectronsStartTarget.position;
		if(Game.instance.sounds.whoosh != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.whoosh, Camera.main.transform.position, Game.instance.options.FXVolume);
		while(!isAllLinedUp) {
			Vector3 tempPos = tubeEntryPoint.transform.position;
			isAllLinedUp = true;
			for(i = 0; i < maxElements; i++) {
				if(plusSigns.Count > i) {
					GameObject tempObject = plusSigns[i] as GameObject;
					if(Vector3.SqrMagnitude(tempObject.transform.position - tempPos) > 0.1f) {
						tempObject.transform.position = Vector3.MoveTowards(tempObject.transform.position, tempPos, lineUpSpeed);
						isAllLinedUp = false;
					}
				}
				if(minusSigns.Count > i) {
					GameObject tempObject = minusSigns[i] as GameObject;
					if(Vector3.SqrMagnitude(tempObject.transform.position - tempPos) > 0.1f) {
						tempObject.transform.position = Vector3.MoveTowards(tempObject.transform.position, tempPos, lineUpSpeed);
						isAllLinedUp = false;
					}
				}
			}
			yield return null;
		}
		isAllLinedUp = false;
		while(!isAllLinedUp) {
			isAllLinedUp = true;
			for(i = 0; i < maxElements; i++) {
				if(plusSigns.Count > i) {
					GameObject tempObject = plusSigns[i] as GameObject;
					Vector3 tempPositionVector = topPointProtons - (countStorageTargetOffset * (i));
					if(Vector3.SqrMagnitude(tempObject.transform.position - tempPositionVector) > 0.1f) {
						tempObject.transform.position = Vector3.MoveTowards(tempObject.transform.position, tempPositionVector, lineUpSpeed);
						isAllLinedUp = false;
					} else {
						tempObject.transform.position = tempPositionVector;
					}
				}
				if(minusSigns.Count > i) {
					GameObject tempObject = minusSigns[i] as GameObject;
					Vector3 tempPositionVector = topPointElectrons - (countStorageTargetOffset * (i));
					if(Vector3.SqrMagnitude(tempObject.transform.position - tempPositionVector) > 0.1f) {
						tempObject.transform.position = Vector3.MoveTowards(tempObject.transform.position, tempPositionVector, lineUpSpeed);
						isAllLinedUp = false;
					} else {
						tempObject.transform.position = tempPositionVector;
					}
				}
			}
			yield return null;
		}
		for(i = 0; i < plusSigns.Count; i++) {
			GameObject tempObject = plusSigns[i] as GameObject;
			tempObject.transform.position = topPointProtons - (countStorageTargetOffset * (i));
		}
		for(i = 0; i < minusSigns.Count; i++) {
			GameObject tempObject = minusSigns[i] as GameObject;
			tempObject.transform.position = topPointElectrons - (countStorageTargetOffset * (i));
		}
		yield return null;
	}
	
	/// <summary>
	/// Places one plus sign per proton, in proton order. atom.protons must therefore have at least
	/// protonCount entries. The signs go under Game.instance.objectsToBeDeleted.
	/// </summary>
	IEnumerator LabelProtons() {
		for(int i = 0; i < atom.protonCount; i++) {
			Vector3 tempPosition = atom.protons[i].transform.position + plusOffset;
			tempPosition += (tempPosition - Camera.main.transform.position).normalized * plusMinusPadding;
			GameObject tempObject = Instantiate(plusSignPrefab, tempPosition, Quaternion.identity) as GameObject;
			tempObject.name = "plus";
			tempObject.transform.parent = Game.instance.objectsToBeDeleted;
			plusSigns.Add(tempObject);
			if(Game.instance.sounds.protonAppear != null)  AudioSource.PlayClipAtPoint(Game.instance.sounds.protonAppear, transform.position, Game.instance.options.FXVolume);
			yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		}
	}
	
	/// <summary>
	/// Same as LabelProtons, but with minus signs for electrons. It reads atom.electrons up to
	/// electronCount.
	/// </summary>
	IEnumerator LabelElectrons() {
		for(int i = 0; i < atom.electronCount; i++) {
			Vector3 tempPosition = atom.electrons[i].transform.position + plusOffset;
			tempPosition += (tempPosition - Camera.main.transform.position).normalized * plusMinusPadding;
			GameObject tempObject = Instantiate(minusSignPrefab, tempPosition, Quaternion.identity) as GameObject;
			tempObject.name = "minus";
			tempObject.transform.parent = Game.instance.objectsToBeDeleted;
			minusSigns.Add(tempObject);
			if(Game.instance.sounds.electronAppear != null)  AudioSource.PlayClipAtPoint(Game.instance.sounds.electronAppear, transform.position, Game.instance.options.FXVolume);
			yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		}
	}
	
	/// <summary>
	/// Neutral signs are parented like the others but not added to any list, so RemoveSigns and the
	/// tally ignore them.
	/// </summary>
	IEnumerator LabelNeutrons() {
		for(int i = 0; i < atom.neutronCount; i++) {
			Vector3 tempPosition = atom.neutrons[i].transform.position + plusOffset;
			tempPosition += (tempPosition - Camera.main.transform.position).normalized * plusMinusPadding;
			GameObject tempObject = Instantiate(neutralSignPrefab, tempPosition, Quaternion.identity) as GameObject;
			tempObject.name = "zero";
			tempObject.transform.parent = Game.instance.objectsToBeDeleted;
			yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		}
	}
	
	/// <summary>
	/// Electrons are paused so their positions hold while being labelled, and old signs are cleared
	/// first. Labelling runs electrons first, then protons, then the stacking and then the tally.
	/// Input is not turned back on here: callers restore it.
	/// </summary>
	IEnumerator CountCharge() {
		Game.instance.acceptInputs = false;
		calcButton.GetComponent<Renderer>().material.mainTexture = calcButton.downTexture;
		atom.countText.text = "?";
		atom.countTextSign.text = "?";
		atom.PauseElectrons(true);
		RemoveSigns();
		if(Game.instance.sounds.countStart != null) {
			AudioSource.PlayClipAtPoint(Game.instance.sounds.countStart, transform.position, Game.instance.options.FXVolume);
			// Waits for the full start clip before labelling begins.
			yield return new WaitForSeconds(Game.instance.sounds.countStart.length);
		}
		yield return StartCoroutine("LabelElectrons");
		yield return StartCoroutine("LabelProtons");
		yield return new WaitForSeconds(1f);
		if(Game.instance.sounds.calculate != null)  AudioSource.PlayClipAtPoint(Game.instance.sounds.calculate, transform.position, Game.instance.options.FXVolume);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		yield return StartCoroutine("LineUpCharges");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		yield return StartCoroutine("MoveToCountCharges");
		atom.countText.gameObject.SetActive(true);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		atom.PauseElectrons(false);
		// The calculate button's texture shows pressed from the start of the count until this
		// point.
		atom.GrowElectrons(false);
		calcButton.GetComponent<Renderer>().material.mainTexture = calcButton.upTexture;
	}
	
	#endregion calculate

	#region worked examples
	
	/// <summary>
	/// Checks the atom once, then moves its charge toward the target one electron at a time,
	/// recounting and rechecking after each step. Each added electron lowers the charge by 1. For
	/// example, a neutral atom with target -1 needs one AutoAddElectron before DoCheckForWin marks
	/// it won. No attempts are counted here.
	/// </summary>
	public IEnumerator WorkedExample() {
		
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_WorkedExampleStart", currentAtom.ToString());
		
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBeforeWorkedExampleStarts);
		
		yield return StartCoroutine("CountCharge");
		yield return StartCoroutine("DoCheckForWin");
		if(atoms[currentAtom].isWin) {
			NextAtom();
		}
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		while(atom.charge > atoms[currentAtom].targetCharge) {
			yield return StartCoroutine("AutoAddElectron");
			yield return StartCoroutine("CountCharge");
			yield return StartCoroutine("DoCheckForWin");
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		}
		while(atom.charge < atoms[currentAtom].targetCharge) {
			yield return StartCoroutine("AutoRemoveElectron");
			yield return StartCoroutine("CountCharge");
			yield return StartCoroutine("DoCheckForWin");
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		}
		
		if(WELVEVELData.instance != null) WELVEVELData.instance.Log(Game.instance.userID, "AL_WorkedExampleEnd", currentAtom.ToString());
		
		// Clears the demo's signs. If the atom was won, NextAtom loads the next one or ends the
		// level.
		RemoveSigns();
		if (atoms[currentAtom].isWin)
		{
			NextAtom();
		}
	}
	
	/// <summary>
	/// Observational flow: input stays off throughout. Atom 0 is loaded here, and each later atom
	/// is loaded by the NextAtom that WorkedExample calls after a win.
	/// </summary>
	public IEnumerator RunSimulation() {
		
		Game.instance.acceptInputs = false;
		WELVEVELInput.instance.HideCursor();
		yield return new WaitForSeconds(1f);
		
		yield return StartCoroutine("ShowHelp");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		
		LoadAtom(0);
		
		// One worked example runs per atom, so all atoms are demonstrated before the last one's
		// NextAtom starts DoWinGame.
		for(int i = 0; i < atoms.Length; i++) {
			Debug.Log(atoms.Length.ToString());
			yield return StartCoroutine("WorkedExample");
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		}
		
		yield break;
	}
	
	/// <summary>
	/// Spawns an electron at the atom's centre and refreshes the spheres. It then moves the
	/// electron 8% of the remaining distance toward the spawn box each frame (10 units becomes 9.2
	/// after one frame) until it is within 1 unit, and destroys it. This method itself does not
	/// change electronCount.
	/// </summary>
	public IEnumerator AutoRemoveElectron() {
		GameObject tempElectron = electronSpawnAtom.Spawn();
		if(Game.instance.sounds.electronAppear != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.electronAppear, Camera.main.transform.position, Game.instance.options.FXVolume);
		tempElectron.transform.position = atom.transform.position;
		yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		atom.UpdateAtomSpheres();
		yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		while(true) {
			if(Vector3.Distance(tempElectron.transform.position, electronSpawnBox.transform.position) < 1f) {
				break;
			}
			tempElectron.transform.position = Vector3.Lerp(tempElectron.transform.position, electronSpawnBox.transform.position, 0.08f);
			yield return null;
		}
		if(Game.instance.sounds.destroyParticle != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.destroyParticle, Camera.main.transform.position, Game.instance.options.FXVolume);
		Destroy(tempElectron);
		yield return null;
	}
	
	/// <summary>
	/// Flies a new electron from the spawn box to the atom the same way. electronCount rises by one
	/// and the spheres are rebuilt only after the flying object arrives and is destroyed.
	/// </summary>
	public IEnumerator AutoAddElectron() {
		GameObject tempElectron = electronSpawnBox.Spawn();
		tempElectron.transform.position = electronSpawnBox.transform.position;
		if(Game.instance.sounds.electronAppear != null) AudioSource.PlayClipAtPoint(Game.instance.sounds.electronAppear, Camera.main.transform.position, Game.instance.options.FXVolume);
		yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		while(true) {
			if(Vector3.Distance(tempElectron.transform.position, atom.transform.position) < 1f) {
				break;
			}
			tempElectron.transform.position = Vector3.Lerp(tempElectron.transform.position, atom.transform.position, 0.08f);
			yield return null;
		}
		yield return new WaitForSeconds(Game.instance.options.delayTimes.countDelayBetweenGlows);
		Destroy(tempElectron);
		if(Game.instance.sounds.addParticleToAtom != null)  AudioSource.PlayClipAtPoint(Game.instance.sounds.addParticleToAtom, Camera.main.transform.position, Game.instance.options.FXVolume);
		atom.electronCount++;
		atom.UpdateAtomSpheres();
		yield return null;
	}
	
	#endregion worked examples
	
}
