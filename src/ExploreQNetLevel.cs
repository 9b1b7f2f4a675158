using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level for one study session. Each entry in atoms is a question, solved when the meter's field
/// lies within chargeCutoff of its targetCharge. Reset uses the research condition to choose
/// interactive play or a narrated worked example.
/// </summary>
public class ExploreQNetLevel : Level {

	public GameObject MainMenuToggle;
	public AL_Atom atom;

	public QuickAtomData[] atoms;
	public Vector3[] observationDirections;
	public float[] observationDistances;
	public int currentAtom;

	public ForceMeter forceMeter;
	public GameObject interactiveHelpCards;
	
	public EquationBalancer equation;
	public TextMesh[] goalText;
	public TextMesh chargeSign;
	public TextMesh goalChargeSign;

	public Camera equationCamera;

	public GameObject[] NarrativeOffElements;
	public GameObject[] InteractiveOffElements;
	public GameObject[] ObservationalOffElements;
	public GameObject ServerConnector;

	int _attempts;
	public TextMesh questionNumber;
	float lastLocationSave;

	/// <summary>
	/// Half-width of the win window around targetCharge. The bounds themselves do not count as a
	/// win.
	/// </summary>
	public float chargeCutoff = 0.3f;
	/// <summary>
	/// Field step the meter snaps to while it follows the cursor.
	/// </summary>
	public float moveGranularity = 0.1f;
	/// <summary>
	/// Fraction of the remaining gap covered each frame by the Lerp loops. At 0.025, 97.5% of the
	/// gap is left after each frame.
	/// </summary>
	public float spawnSmoothing = 0.025f;
	public Transform spawn;
	public Transform a;
	public GameObject atomHome;
	bool animating;
	public bool isFirstUpdate = true;

	/// <summary>
	/// CheckForWin tests E. E is refreshed only while the meter is visible, so it keeps its last
	/// value while the meter is hidden. r is half the world distance.
	/// </summary>
	public float r, q, E;

	// Use this for initialization
	void Start () {

		WELVEVELInput.instance.HideCursor(0, false);
	}
    
	// Update is called once per frame
	void Update () {
		
		if (isFirstUpdate)
		{
			isFirstUpdate = false;
		}

		#region debug controls
		// Editor debugger buttons
		if ((Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl) ) && Input.GetKeyDown (KeyCode.LeftArrow)) {
			PreviousAtom();
			StartCoroutine("SpawnAtom");
		}
		
		if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown (KeyCode.RightArrow) ) {
			NextAtom ();
			StartCoroutine("SpawnAtom");
		}
		
		if ((Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl) ) && Input.GetKeyDown (KeyCode.H)) {
			ToggleHelp();
		}
		#endregion
		
		// update the equation and partial charges
		if(forceMeter.isVisible)
			UpdateMeterAndEquation();
		else
			UpdateMeterAndEquation(1, 1, 40);

		// If not observational, allow the user to move the charge, dragging it and converting it to a position so they can plonk
		if(Game.instance.options.condition != ResearchCondition.Observational)
		{
			if(Game.instance.acceptInputs)
			{
				// Limits cursor logging to one entry per timeBetweenLogPulses seconds.
				if(Time.time - lastLocationSave > Game.instance.options.delayTimes.timeBetweenLogPulses)
				{
					if(WELVEVELData.instance != null)
						WELVEVELData.instance.Log(Game.instance.userID, "EQ_CursorLocation", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
					lastLocationSave = Time.time;
				}

				// The meter follows user 0, while log entries use mouseUser's position.
				Vector3 grabPos = WELVEVELInput.instance.users[0].position;
				grabPos = Camera.main.ScreenToWorldPoint(grabPos);
				// Flattens onto the atom's plane so the field distance is measured in x/y only.
				grabPos = new Vector3(grabPos.x, grabPos.y, atom.transform.position.z);
				PlaceMeter(grabPos, false, moveGranularity);
			}

			// check to see if we clicked
			if(WELVEVELInput.instance.users[0].click)
			{
				// A click while input is blocked (help, spawn, victory) is only logged. It is not
				// checked and does not count as an attempt.
				if(Game.instance.acceptInputs)
				{
					if(WELVEVELData.instance != null)
						WELVEVELData.instance.Log(Game.instance.userID, "EQ_AnswerSubmitted", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
					CheckForWin();
				}
				else
				{
					if(WELVEVELData.instance != null)
						WELVEVELData.instance.Log(Game.instance.userID, "EQ_AnswerSubmitFailed", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Convert an input position to one on a circle that has the same number of power units as the 
	/// </summary>
	/// <returns>The vector3.</returns>
	/// <param name="inputPosition">Input position.</param>
	/// <param name="inputGranularity">Input granularity.</param>
	public Vector3 SnapToE(Vector3 inputPosition, float inputGranularity)
	{
		// based on a wrangler for the distance from the student's mouse to the atom center, 
		float r = Vector3.Distance(atom.transform.position, inputPosition)/2;
		// get the starting field strength 
		float E = Game.instance.kMod * (atom.charge / (r*r));

		// pin it to a nearby whole number
		E = Mathf.Floor(E/inputGranularity)*	inputGranularity;
		// beyond the ring of one step the field floors to zero, which lies nowhere: use that ring
		if(E == 0)
			E = inputGranularity;

		// use the whole number to set a distance away from atom center
		float distance = Mathf.Sqrt((Game.instance.kMod * atom.charge) / E);

		// Using that charge's squared value (square because want to cancel out the r and negative from the original charge), 
		//find a position of the desired whole number field strength
		// normalize (mouse delta) plus (ray from atom), using the normalized version as a base to move in
		Vector3 direction = (inputPosition - atom.transform.position).normalized;
		// Distances are halved to get r and doubled back here. Example with kMod*charge = 8 and
		// granularity 0.1: world distance 3 gives r = 1.5 and E = 3.556. E is floored to 3.5,
		// which gives r = 1.512, so the meter sits at 3.024.
		Vector3 targetPosition = atom.transform.position + (direction * distance * 2);

		// return that new power.
		return targetPosition;
	}
		
	public void GoToMainMenu()
	{
		MainMenuToggle.gameObject.SetActive(!MainMenuToggle.gameObject.activeSelf);
	}
	
	public void PlaceMeter(Vector3 position)
	{
		PlaceMeter(position, false, moveGranularity);
	}

	public void PlaceMeter(Vector3 position, float granularity)
	{
		PlaceMeter(position, false, granularity);
	}

	public void PlaceMeter(Vector3 position, bool useLocalPosition)
	{
		PlaceMeter(position, useLocalPosition, moveGranularity);
	}

	public void PlaceMeter(Vector3 position, bool useLocalPosition, float granularity)
	{
		if(useLocalPosition)
			forceMeter.gameObject.transform.localPosition = SnapToE(position, granularity);
		else
			forceMeter.gameObject.transform.position = SnapToE(position, granularity);
	}

	public void UpdateMeterAndEquation()
	{
		// calculate new values
		r = Vector3.Distance(atom.transform.position, forceMeter.transform.position)/2;

		q =atom.charge;

		// E uses the unclamped charge. Only the q shown in the equation is limited to -7..7.
		E = Game.instance.kMod * (q / (r*r));

		q = Mathf.Clamp(q, -7, 7);
		
		UpdateMeterAndEquation(E, q, r);
	}

	
	/// <summary>
	/// Sends values straight to the display and leaves the r, q and E fields untouched.
	/// </summary>
	public void UpdateMeterAndEquation(float newE, float newQ, float newR)
	{
		forceMeter.meterValue = newE;
		forceMeter.UpdateMeter();
		
		
		equation.R = newR;
		equation.Q = newQ;
		equation.E = newE;
	}
	
	public bool CheckForWin()
	{
		// Clicks during the spawn animation return here without counting an attempt or logging.
		if(animating)
			return false;

		// Open interval. A target of 5 with cutoff 0.3 wins only for E strictly between 4.7 and
		// 5.3.
		if(E < atoms[currentAtom].targetCharge + chargeCutoff && E > atoms[currentAtom].targetCharge - chargeCutoff)
		{
			// Shows the exact target instead of the nearby value the learner reached.
			forceMeter.meterValue = atoms[currentAtom].targetCharge;
			forceMeter.UpdateMeter();

			equation.E = atoms[currentAtom].targetCharge;

			if(WELVEVELData.instance != null)
				WELVEVELData.instance.Log(Game.instance.userID, "EQ_CorrectAnswer", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
			// Correct and incorrect submissions both count toward the attempt total used for the
			// score.
			_attempts ++;
			StartCoroutine("DoAtomVictory");
			return true;
		}
		else
		{
			// This coroutine runs on Game, so this level's StopAllCoroutines in Reset does not
			// cancel it.
			Game.instance.StartCoroutine("DoTryAgain");
			if(WELVEVELData.instance != null)
				WELVEVELData.instance.Log(Game.instance.userID, "EQ_IncorrectAnswer", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
			_attempts ++;
			
			return false;
		}
	}
	
	// atom steps

	// observational: run through full workflow and performance, try to iterate state through the questions.
	IEnumerator DoInteraction()
	{
		// show the help in interactive
		yield return StartCoroutine("ShowHelp");

		// whatever atom is set as the default in the AtomLadder
		LoadAtom();
		yield return StartCoroutine("SpawnAtom");
		
		// let the player interact
		Game.instance.acceptInputs = true;

		forceMeter.Show();
	}

	// observational step 2: here's how you work out a problem by hand. first is the point that will work, then the amount due to proton count.
	IEnumerator WorkedExample()
	{
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_WorkedExampleStart", currentAtom.ToString());
		// figure out whatever the proper location is.
		float correctRadius = Mathf.Sqrt((Game.instance.kMod* atom.charge) / atoms[currentAtom].targetCharge);
		correctRadius *= 2;

		// calculate the point along this direction where the field strength is correct
		Vector3 directionToGo = new Vector3(1, 0, 0);
		// If there is no entry for this atom, the meter travels along +x.
		if(observationDirections.Length > currentAtom)
		{
			directionToGo = observationDirections[currentAtom];
		}

		directionToGo.Normalize();
		// z is cleared after normalizing, so a direction with a z component ends up shorter than
		// unit length.
		directionToGo.z = 0;

		// calculate the correct position along the line here
		Vector3 correctSpot = atom.transform.position + (directionToGo * correctRadius);
		correctSpot.z = atom.transform.position.z;
		
		// move the field by chunks
		for(int i = 0; i < observationDistances.Length; i++)
		{
			// calculate the correct spot as a multiple of the ideal amount of energy (the correct answer)
			Vector3 tempPosition = atom.transform.position + (directionToGo * (correctRadius * observationDistances[i]));
			tempPosition.z = atom.transform.position.z;
			// move the meter to the position slowly
			while(Vector3.SqrMagnitude(tempPosition - forceMeter.transform.position) > 1)
			{
				PlaceMeter(Vector3.Lerp(forceMeter.transform.position, tempPosition, spawnSmoothing), false, 0.00001f);
				yield return null;
			}
			// This final placement snaps to moveGranularity, so the meter may land slightly off
			// tempPosition.
			PlaceMeter(tempPosition);
			
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		}
		
		// move the field by exact amounts
		while(Vector3.SqrMagnitude(correctSpot - forceMeter.transform.position) > 1)
		{
			PlaceMeter(Vector3.Lerp(forceMeter.transform.position, correctSpot, spawnSmoothing), false, 0.00001f);
			yield return null;
		}
		PlaceMeter(correctSpot);
		// Floor snapping can leave the reading up to one granularity step below the target, so the
		// target value is set directly.
		forceMeter.meterValue = atoms[currentAtom].targetCharge;
		forceMeter.UpdateMeter();

		// wait
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_WorkedExampleEnd", currentAtom.ToString());

		// DoAtomVictory marks this atom won, then loads and spawns the next one.
		yield return StartCoroutine("DoAtomVictory");
	}
	
	// observational step 3, set the level, build all the atoms in order, and narrate each step.
	IEnumerator RunSimulation()
	{
		// No learner input is accepted for the whole observational run.
		Game.instance.acceptInputs = false;
		WELVEVELInput.instance.HideCursor();
		// show the help, and mute the advancement keys
		yield return StartCoroutine("ShowHelp");
		LoadAtom();
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		yield return StartCoroutine("SpawnAtom");
		
		// let the learner absorb concepts for a second before going through the atom
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBeforeWorkedExampleStarts);
		
		// go through all the atoms in order
		for(int i = 0; i < atoms.Length; i++)
		{
			// wait for atom to animate
			while(animating)
				yield return null;

			// show the field:
			forceMeter.Show();
			
			// do the current question
			yield return StartCoroutine("WorkedExample");
			// if the loop is at the end, bail out here: DoAtomVictory has already run WinGame
			if(isAllWin())
				yield break;
			// then make it from one to the next atom, with a gap in between.
			yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		}
		
		// after all the atoms, wait (this gives us a little time at the end to wave to the camera, make a facial expression, etc.)
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		
		yield return StartCoroutine("WinGame");
	}
	
	/// <summary>
	/// WinGame, do the victory dance.
	/// </summary>
	public IEnumerator WinGame()
	{
		if(WELVEVELData.instance != null)
		{
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_Attempts", _attempts.ToString());
			// With fewer than 4 attempts the divisor is fixed at 2.5. This also covers the
			// observational run, where attempts stay 0. Example with 5 atoms: 3 attempts scores
			// 200, and 10 attempts scores 50.
			if(_attempts < 4)
				WELVEVELData.instance.Log(Game.instance.userID, "EQ_Score", (100 * (atoms.Length/2.5f)).ToString());
			else
				WELVEVELData.instance.Log(Game.instance.userID, "EQ_Score", (100 * (atoms.Length/(float)_attempts)).ToString());
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_LevelComplete", "Session completed.");
		
			// ship game data to the server at this point.
			ServerConnector.GetComponent<DrasaRa.Api.Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), true);
			ServerConnector.GetComponent<DrasaRa.Api.Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), false);
		}

		Game.instance.acceptInputs = false;
		// do the breakup touchy feely with views and stuff
		yield return Game.instance.StartCoroutine("DoStageComplete");
		
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		Game.instance.NextSection();
	}
	
	IEnumerator DoAtomVictory()
	{
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_QuestionSolved", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
		// set the atom to win
		Game.instance.acceptInputs = false;
		// Marked won before DoVictory so isAllWin below sees this atom.
		atoms[currentAtom].isWin = true;
		
		// bask in the glory of winning with a victory.
		yield return Game.instance.StartCoroutine("DoVictory");

		if(isAllWin())
		{
			yield return StartCoroutine("WinGame");
		}
		else
		{
			// load next lesson
			NextAtom();
			yield return StartCoroutine("SpawnAtom");
		}
	}
	// simple animation to dump an atom into the world
	IEnumerator SpawnAtom()
	{
		Game.instance.acceptInputs = false; // make sure nobody's doing anything, since that leads to bad state management.
		
		// Blocks CheckForWin and holds RunSimulation's loop until the spawn finishes.
		animating = true;
		SpinCogs.instance.Play();
		forceMeter.Hide();
		
		Vector3 center = atomHome.transform.position;
		a.gameObject.SetActive(false);

		// disable all trailrenderers, because otherwise there's gonna be all these pointy lines poking across the screen
		foreach(GameObject electron in atom.electrons)
		{
				// A trail time of 0 clears the trails, so the jump to the spawn point draws no
				// streak. They are restored only after that jump.
				electron.transform.Find("electron").GetComponent<TrailRenderer>().time = 0;
		}
			
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
		
		
		a.position = spawn.position;
		
		if(Game.instance.sounds.pumpOutAtom != null)
			AudioSource.PlayClipAtPoint(Game.instance.sounds.pumpOutAtom, Camera.main.transform.position, Game.instance.options.FXVolume);
		
		SpinCogs.instance.Stop();
		a.gameObject.SetActive(true);
		foreach(GameObject electron in atom.electrons)
		{
			electron.transform.Find("electron").GetComponent<TrailRenderer>().time = 1.5f;
		}
		
		
		// spawn it from the wobbly spawn point into the home spot in the middle
		while(Vector3.Distance(a.position, center) > 1f)
		{
			a.position = Vector3.Lerp(a.position, center, spawnSmoothing);
			yield return null;
		}
		a.position = center;
		
		if(Game.instance.sounds.pumpOutAtomClickIntoPlace != null)
			AudioSource.PlayClipAtPoint(Game.instance.sounds.pumpOutAtomClickIntoPlace, Camera.main.transform.position, Game.instance.options.FXVolume);
		
		animating = false;
		
		forceMeter.Show();

		// In the observational condition, input stays off after spawning.
		if(Game.instance.options.condition != ResearchCondition.Observational)
			Game.instance.acceptInputs = true;
	}
	
	/// <summary>
	/// An empty atoms array counts as all won.
	/// </summary>
	public bool isAllWin()
	{
		for(int i = 0; i < atoms.Length; i ++)
		{
			if(!atoms[i].isWin)
				return false;
		}
		
		return true;
	}
	
	public void PreviousAtom()
	{
		if(isAllWin())
		{
			StartCoroutine("WinGame");
			return;
		}
		if(currentAtom > 0)
		{
			currentAtom--;
		}
		else
		{
			currentAtom = atoms.Length-1;
		}
		
		LoadAtom();
	}
	
	/// <summary>
	/// Wraps from the last atom to the first and does not skip atoms already won.
	/// </summary>
	public void NextAtom()
	{
		// first, check to see if that's a win:
		
		if(isAllWin())
		{
			StartCoroutine("WinGame");
			return;
		}
		if(currentAtom < atoms.Length-1)
		{
			currentAtom ++;
		}
		else
		{
			currentAtom = 0;
		}
		
		LoadAtom();
	}
	
	public override void Reset ()
	{
		base.Reset ();
		
		// Closes help first, which also stops ShowHelp and hides every card.
		if(interactiveHelpCards.activeInHierarchy)
			ToggleHelp();

		// Stops only coroutines on this component. Those started on Game keep running.
		StopAllCoroutines();

		if(Game.instance.sounds.labAmbience != null && Camera.main.gameObject.GetComponent<AudioSource>() != null)
		{
			Camera.main.gameObject.GetComponent<AudioSource>().clip = Game.instance.sounds.labAmbience;
			Camera.main.gameObject.GetComponent<AudioSource>().loop = true;
			Camera.main.gameObject.GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;
			Camera.main.gameObject.GetComponent<AudioSource>().Play();
		}

		// reset all the atoms to false
		for(int i = 0; i < atoms.Length; i ++)
		{
			atoms[i].isWin = false;
		}
		
		currentAtom = 0;

		// set everything up based on the game condition, because this will always be called as we enter the level
		
		if(Game.instance.options.condition == ResearchCondition.A)
		{
			// Condition A starts no sequence here.
		}
		else if(Game.instance.options.condition == ResearchCondition.Observational) // watch the professor do it piecemeal.
		{
			// shut off any elements that were visible
			foreach(GameObject element in ObservationalOffElements)
			{
				element.SetActive(false);
			}

			StartCoroutine("RunSimulation");
		}
		else if(Game.instance.options.condition == ResearchCondition.Interactive)
		{
			// shut off any elements that were visible
			foreach(GameObject element in InteractiveOffElements)
			{
				element.SetActive(false);
			}

			StartCoroutine("DoInteraction");
		}
		else if(Game.instance.options.condition ==ResearchCondition.Gamified)
		{
			// shut off any elements that were visible
			foreach(GameObject element in NarrativeOffElements)
			{
				element.SetActive(false);
			}

			StartCoroutine("DoInteraction");
		}
	}

	/// <summary>
	/// Loads the atom from a rack of atoms based on the current index
	/// </summary>
	public void LoadAtom()
	{
		LoadAtom(currentAtom);
	}

	/// <summary>
	/// Loads the atom from a rack of atoms based on an index
	/// </summary>
	/// <param name="atomToLoad">Atom to load based on an index</param>
	public void LoadAtom(int atomToLoad)
	{
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_QuestionStart", atomToLoad.ToString());

		questionNumber.text = (currentAtom+1) + " of " + atoms.Length;
		atom.protonCount = atoms[atomToLoad].numberOfProtons;
		atom.neutronCount = atoms[atomToLoad].numberOfNeutrons;
		atom.electronCount = atoms[atomToLoad].numberOfElectrons;

		atom.UpdateAtomSpheres();
		atom.UpdateChargeText();

		if(goalText != null)
		{
			// The sign goes in its own text. A zero target leaves it blank.
			if(atoms[atomToLoad].targetCharge > 0) // positive
			{
				goalChargeSign.text = "+";
			}
			else if(atoms[atomToLoad].targetCharge < 0) // negative
			{
				goalChargeSign.text = "-";
			}
			else
			{
				Debug.Log("ERROR: Can't reach a goal of 0!");
				goalChargeSign.text = string.Empty;
			}

			// The format gives at least two integer digits and three decimals, e.g. 5.5 becomes
			// "05.500". The loop fills goalText with all but the last character, giving "05.50".
			// goalText needs at least Length-1 entries, and the decimal separator follows the
			// current culture.
			string targetCharge = string.Format("{0:00.000}", Mathf.Abs(atoms[atomToLoad].targetCharge));
			for(int i = 0; i < targetCharge.Length-1; i ++)
			{
				goalText[i].text = string.Empty + targetCharge[i];
			}

			currentAtom = atomToLoad;
		}

	}
	
	public void ToggleHelp()
	{
		if(interactiveHelpCards.activeInHierarchy)
		{
			
			// clean up coroutine here:
			StopCoroutine("ShowHelp");
			
			// and turn off display elements
			for(int i = 0; i < interactiveHelpCards.transform.childCount; i ++)
			{
				interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
			}
			interactiveHelpCards.SetActive(false);
			
			Game.instance.acceptInputs = true;
			
		}
		else
		{
			// starts the coroutine
			StartCoroutine("ShowHelp");
			
		}
	}
	
	/// <summary>
	/// Leaves acceptInputs false. Callers or ToggleHelp turn input back on.
	/// </summary>
	public IEnumerator ShowHelp()
	{
		Game.instance.acceptInputs = false;
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_HelpStart", string.Empty);

		WELVEVELInput.instance.HideCursor();

		interactiveHelpCards.SetActive(true);

		// turn off all the cards, we're gonna wait for responses to come,
		for(int i = 0; i < interactiveHelpCards.transform.childCount; i ++)
		{
			// All cards start hidden so only one shows at a time.
			interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		for(int cardNumber = 0; cardNumber < interactiveHelpCards.transform.childCount; cardNumber ++)
		{
			Transform card = interactiveHelpCards.transform.GetChild(cardNumber);
			// the observational condition skips the third card
			if(cardNumber == 2 && Game.instance.options.condition == ResearchCondition.Observational)
				continue;
			// show the card
			card.gameObject.SetActive(true);
			// wait for the bare minimum time the design uses for reading instructions, otherwise a good mouse user (or perhaps someone abusing the system) could click right through.
			yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
			
			// wait for a click
			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click)
			{
				yield return null;
			}
			
			// hide the card
			card.gameObject.SetActive(false);
		}

		// turn the help container off
		interactiveHelpCards.SetActive(false);
		
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "EQ_HelpEnd", string.Empty);

		lastLocationSave = Time.time; // don't make it log that you hadn't moved, just sat, for the whole time help was on!	

		WELVEVELInput.instance.HideCursor();
		
		yield return null;
	}
	
}
