/*
 * Runs a Unity level in which two charged particles sit on the screen and the code shows the force
 * between them. Each frame, UpdateEquation computes E = kMod·q·q2/r² from the atoms' charges and
 * their distance in the xy plane. UpdateVectors then draws that value as two opposing arrows, and
 * UpdateMeterNumber shows it on a digit meter. Reset picks a flow by research condition: Treatment
 * leaves at once, Observational runs RunSimulation, and Interactive and Gamified run
 * DoInteraction. Both coroutines play help cards, then scripted worked examples. The shared index
 * currentAtom selects both the question in questions and its worked example in workedExamples.
 * ToggleUniverseActive flips universe.isFrozen, which Update and CheckForDoneButton read to drive
 * the buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
/// <summary>
/// One question. LoadAtom copies the proton, electron and neutron counts from atom1 and atom2 onto
/// the two on-screen atoms.
/// </summary>
[System.Serializable]
public class ET_Questions
{
    public QuickAtomData atom1;
    public QuickAtomData atom2;
    public float targetValue;
    /// <summary>
    /// Reset clears this flag. DoInteraction skips the worked example for a question that has it
    /// set.
    /// </summary>
    public bool isWin; 
    /// <summary>
    /// Set once the universe runs while this question is current. Once set, it enables the next
    /// button, and once every question has it, the done button.
    /// </summary>
    public bool hasBeenActivated;
}

[System.Serializable]
public class ET_WorkedExampleData
{
    /// <summary>
    /// Waypoints that WorkedExample drags atom1's handle through, in order. WorkedExample
    /// overwrites each z with the handle's z before moving, so only x and y matter.
    /// </summary>
    public Vector3[] falsePositions;
}

/// <summary>
/// Level controller that owns the question flow, the force readouts and the timed demonstration
/// coroutines for the two-particle scene.
/// </summary>
public class ET_ExploreTwoParticles : Level 
{
    public GameObject MainMenuToggle;
    public GameObject MainMenuToggleText;

    /* Load In the Field and Components of Field */
    public ET_Atom atom1;
    /// <summary>
    /// Each atom sits under a parent holding an ET_DragIon and a Rigidbody. Positioning and
    /// velocity resets go through that parent, not the atom itself.
    /// </summary>
    public ET_Atom atom2;
  
    private ET_DragIon atomHandle1;
    private ET_DragIon atomHandle2;
    
    public AM_ArrowParameters arrow1;
    public AM_ArrowParameters arrow2;
    
	/// <summary>
	/// Scale from E to arrow length. UpdateVectors stretches each arrow to |E| times this value.
	/// </summary>
	public float HowLongIsAOneUnitVector = 50f;
	public float fidgitRoom = 0.05f;

	public GameObject _DragonCanvas;

	public GameObject background;
	public Texture2D backgroundImage_off;
    public Texture2D backgroundImage_on;
    
    private GameObject leftArrow;
    private GameObject rightArrow;    

    public ET_Questions[] questions;
    /// <summary>
    /// How many worked examples DoInteraction plays. It is also the index of the first question
    /// handed to the user afterwards.
    /// </summary>
    public int numberOfWorkedExamples = 1;

    /// <summary>
    /// Distance per frame passed on in WorkedExample. It doubles as the arrival tolerance: the move
    /// loop stops once the handle is within this distance of its target.
    /// </summary>
    public float speed;
    
    private bool isFirstUpdate = true;

    /// <summary>
    /// Index into both questions and workedExamples, so workedExamples needs an entry for every
    /// index that reaches WorkedExample.
    /// </summary>
    public int currentAtom;

    public GameObject interactiveHelpCards;

    public TextCardButton activateButton;
    public TextCardButton nextButton;
    public TextCardButton doneButton;

    public TextMesh questionNumberText;
 
    public ET_Universe universe;
 
    public ET_WorkedExampleData[] workedExamples;

    public EquationBalancer equation;
  
    /* Extra Variables for My Sanity */
    float r, q, q2, E;
    /// <summary>
    /// Time of the last cursor-position log entry. Update uses it to throttle logging to one pulse
    /// per timeBetweenLogPulses.
    /// </summary>
    public float lastLocationSave;
    
    /*Educational Game Lib Variables*/
    public GameObject[] NarrativeOffElements;
    /// <summary>
    /// Objects switched off by Reset for the matching research condition.
    /// </summary>
    public GameObject[] InteractiveOffElements;
    public GameObject[] ObservationalOffElements;
    
    /* Introduced to fix the Arrow rendering offset. */
    private Vector3 arrowOffset = new Vector3(0, 0, 2);
    
	public void Awake()
	{
		// Calling Start here sets atomHandle1 and atomHandle2 before Reset, which reads them.
		// Unity still calls Start itself later, so the start positions are captured again.
		Start();
	}

    /*Educational Game Lib*/
   	public  void  Start()
    {
    	// The drag handles are the ET_DragIon components on each atom's parent.
    	atomHandle1 = atom1.transform.parent.gameObject.GetComponent<ET_DragIon>();
        atomHandle2 = atom2.transform.parent.gameObject.GetComponent<ET_DragIon>();
        
        // Reset restores the handles to these start positions, and LoadAtom passes them to
        // SetRandomPosition.
        atomHandle1.startPosition = atomHandle1.transform.position;
        atomHandle2.startPosition = atomHandle2.transform.position;
        
        lastLocationSave = Time.time;
    }

	public override void Reset() // Called afterall Awakes, but on Update before Start!
	{
		

        // Clearing both flags makes CheckForDoneButton disable the next and done buttons until
        // questions are run again.
        for (int i = 0; i < questions.Length; i++)
        {
             questions[i].isWin = false;
             questions[i].hasBeenActivated = false;
        }
			
        atomHandle1.transform.position = atomHandle1.startPosition;
		atomHandle2.transform.position = atomHandle2.startPosition;

        universe.isFrozen = true;

        base.Reset();
        
             /*Starting the Ambient Music*/
        if (Game.instance.sounds.labAmbience != null && Camera.main.gameObject.GetComponent<AudioSource>() != null)
        {
            Camera.main.gameObject.GetComponent<AudioSource>().clip = Game.instance.sounds.labAmbience;
            Camera.main.gameObject.GetComponent<AudioSource>().loop = true;
            Camera.main.gameObject.GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;
            Camera.main.gameObject.GetComponent<AudioSource>().Play();
        }
        
        // Coroutines below are started by string name, so renaming RunSimulation or DoInteraction
        // breaks this dispatch silently.
        if (Game.instance.options.condition == ResearchCondition.Treatment)
        {
            Game.instance.NextSection();

        }
        else if (Game.instance.options.condition == ResearchCondition.Observational)
        {
         foreach (GameObject g in  ObservationalOffElements)
         	g.SetActive(false);
            StartCoroutine("RunSimulation");
        } 
        else if(Game.instance.options.condition == ResearchCondition.Interactive)
        {
          foreach (GameObject g in  InteractiveOffElements)
         	g.SetActive(false);
            StartCoroutine("DoInteraction");
        }
        else if(Game.instance.options.condition == ResearchCondition.Gamified)
        {
          foreach (GameObject g in  NarrativeOffElements)
         	g.SetActive(false);
            StartCoroutine("DoInteraction");
        }
    }
    
    public void GoToMainMenu()
    {
    // Each call flips the active state of both objects, so a second call undoes the first.
    MainMenuToggle.gameObject.SetActive(!MainMenuToggle.gameObject.activeSelf);
    MainMenuToggleText.gameObject.SetActive(!MainMenuToggleText.gameObject.activeSelf);
    }
    
    // Update is called once per frame
    public void Update()
    {     
        if (isFirstUpdate)
        {
            // On the first frame the start positions are captured again after the scene has
            // settled, and E is computed before UpdateVectors needs it.
            atomHandle1.startPosition = atomHandle1.transform.position;
            atomHandle2.startPosition = atomHandle2.transform.position;

            UpdateEquation();

            isFirstUpdate = false;
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKeyDown(KeyCode.RightArrow))
                NextAtom();
        }

        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // Ctrl+Left steps back one question. From question 0 the value becomes -1, the
                // clamp returns it to 0, and the first question is reloaded with fresh positions.
                currentAtom--;

                currentAtom = Mathf.Clamp(currentAtom, 0, questions.Length);

                LoadAtom();
            }
        }
        
        if (universe.isFrozen)
        {
            // The activate button texture and the SpinCogs preview are kept in step with the
            // frozen state every frame, not only when the state changes.
            activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.upTexture;
            // Toggle the Interactive Menu preview if it's playing.
            if(SpinCogs.instance.play){
            	SpinCogs.instance.Stop();
            }
        }
        else
        {
            activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.downTexture;
            if(!SpinCogs.instance.play){
	            SpinCogs.instance.Play();
	        }
        }

     	// Order matters: UpdateEquation refreshes E, which UpdateVectors and the two meter updates
     	// then read.
     	UpdateEquation();
        
        UpdateVectors();
       
        CheckForDoneButton();

        UpdateMeterNumber(atom1.VectorText, E);
        UpdateMeterNumber(atom2.VectorText, E);
        
        /*Logging*/
        if (Time.time - lastLocationSave > Game.instance.options.delayTimes.timeBetweenLogPulses &&
            Game.instance.acceptInputs)
        {
          // Logging is skipped when no WELVEVELData instance exists. lastLocationSave still
          // advances, so pulses stay spaced.
          if(WELVEVELData.instance != null){
          	WELVEVELData.instance.Log(Game.instance.userID, "ET_CursorLocation", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
          }
            lastLocationSave = Time.time;
        }
    }
    
    
    public void NextAtom()
    {        
        // The universe is frozen before the question changes, so the next question starts stopped.
        if (!universe.isFrozen)
            ToggleUniverseActive();

        currentAtom++;

        // Past the last question the index is pinned back and the level ends instead of loading.
        // For example, with 3 questions, currentAtom goes 2 → 3, is set back to 2, and NextSection
        // runs.
        if (currentAtom > questions.Length - 1)
        {
            currentAtom = questions.Length - 1;
            NextSection();
            return;
        }
        
        LoadAtom();
    }

    void CheckForDoneButton()
    {
        // While the universe runs, the current question is marked as tried. Once marked, it stays
        // marked until Reset.
        if (!universe.isFrozen)
            questions[currentAtom].hasBeenActivated = true;

        if (questions[currentAtom].hasBeenActivated)
        {
            nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.upTexture;
            nextButton.GetComponent<TextCardButton>().canClick = true;
        }
        else
        {
            nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.downTexture;
            nextButton.GetComponent<TextCardButton>().canClick = false;
        }


        // allWin ends up true only when every question's hasBeenActivated is set. isWin is not
        // consulted here.
        bool allWin = true;
        
        for (int i = 0; i < questions.Length; i++)
        {
            if (!questions[i].hasBeenActivated)
            {
                allWin = false;
                break;
            }
        }

        if (allWin)
        {
            doneButton.GetComponent<Renderer>().material.mainTexture = doneButton.upTexture;
            doneButton.GetComponent<TextCardButton>().canClick = true;
        }
        else
        {
            doneButton.GetComponent<Renderer>().material.mainTexture = doneButton.downTexture;
            doneButton.GetComponent<TextCardButton>().canClick = false;
        }
    }


    public void NextSection()
    {
        // Freezing first stops the simulation before Game moves on.
        universe.isFrozen = true;
        Game.instance.NextSection();
    }


    public void UpdateVectors()
    {
        Vector3 v1 = new Vector3(atom1.transform.position.x, atom1.transform.position.y, 0);
        Vector3 v2 = new Vector3(atom2.transform.position.x, atom2.transform.position.y, 0);

        // First call: both arrows are built at the atoms with a zero look vector, which normalizes
        // to zero, and are left unpositioned. The else branch aims and sizes them from the next
        // frame on.
        if (arrow1 == null || arrow2 == null)
        {
            GameObject arrow = CreateArrow(atom1.transform.position, Vector3.zero, E * HowLongIsAOneUnitVector, false);
            
            arrow1 = arrow.GetComponent<AM_ArrowParameters>();
       
            // Note: The line above creates an arrow with origin at atom1 and destination at atom1 
            // The line below uses CreateArrow function to fill arrow1 variable and to create an arrow 
            // with origin at atom2 and destination at atom2
    
            arrow = CreateArrow(atom2.transform.position, Vector3.zero, E * HowLongIsAOneUnitVector, false);

            arrow2 = arrow.GetComponent<AM_ArrowParameters>();
        }
        else
        {
	     
           // When E is exactly 0, such as with a neutral atom, both arrows are hidden. They
           // reappear on the first frame E is nonzero.
           if (E == 0) {
   			arrow1.gameObject.SetActive(false);
   			arrow2.gameObject.SetActive(false);
   			
           } else if (!(arrow1.gameObject.activeInHierarchy) || !(arrow2.gameObject.activeInHierarchy)) {
   			arrow1.gameObject.SetActive(true);
   			arrow2.gameObject.SetActive(true);
   		}
   			/* BIG NOTE: Since arrow IS the vector AND we're drawing vectors pointing the way the force 
			is acting on each particle --- we need to offset the arrow from the location of the particle itself */

   		arrow1.transform.position = v1 + arrowOffset;
   		arrow2.transform.position = v2 + arrowOffset;

            Vector3 deltaPosition = (v1 - v2);
            // The target sits along v1 − v2 scaled by E, so the sign of E sets direction. With
            // like charges E > 0 and arrow1 points away from atom2; with opposite charges it
            // points toward atom2. arrow2 always mirrors arrow1.
            Vector3 lookVector = v1 + (deltaPosition.normalized * (100 * E * HowLongIsAOneUnitVector));

            arrow1.LookAt(lookVector);

            lookVector = v2 + (deltaPosition.normalized * (-100 * E * HowLongIsAOneUnitVector));
  
            arrow2.LookAt(lookVector);
            
            

            // Length uses |E|, because direction was already set by LookAt.
            arrow1.Stretch(Mathf.Abs(E) * HowLongIsAOneUnitVector);
            arrow2.Stretch(Mathf.Abs(E) * HowLongIsAOneUnitVector);
            
            
            // These assignments keep the atoms' own z plus arrowOffset, which is (0, 0, 2), and
            // replace the flattened positions set above. This is the position that stays.
            arrow1.transform.position = atom1.transform.position + arrowOffset;
   			arrow2.transform.position = atom2.transform.position + arrowOffset;
   			
        }
    }

    public void UpdateEquation()
    {
        // Charges are read fresh every call, so charge changes made by LoadAtom show up
        // immediately.
        q = atom1.charge;
        q2 = atom2.charge;

        equation.Q = q;
        equation.Q2= q2;
        
        
        // z is dropped, so r is the distance in the xy plane only.
        Vector3 v1 = new Vector3(atom1.transform.position.x, atom1.transform.position.y, 0);
        Vector3 v2 = new Vector3(atom2.transform.position.x, atom2.transform.position.y, 0);
        
        // calculate r
        r = (v1 - v2).magnitude;

        equation.R = r;
        
        // calculate E
        E = Game.instance.kMod * ((q*q2) / (r*r));
        
        // The equation display receives twice E. For the example above it shows −1, while the
        // arrows and meters use −0.5.
        equation.E = E*2;
        
    }

    /*Added to Assist in making the Arrows + Traces. Note that the Prefab Arrow has to Start With these too.*/
    public GameObject CreateArrow(Vector3 arrowPosition, Vector3 lookVector, float length, bool isTrace)
    {
        // The "3dArrow" prefab is loaded from Resources and parented under Game's
        // objectsToBeDeleted. Trace arrows get the trace material and shift one unit along +z. The
        // arrow is aimed at arrowPosition + 100·length·direction and stretched to
        // |length|·HowLongIsAOneUnitVector.
        GameObject arrow = (GameObject)Instantiate(Resources.Load("3dArrow"), arrowPosition, Quaternion.identity);
        arrow.transform.parent = Game.instance.objectsToBeDeleted;
        
        if (isTrace)
        {
            arrow.name = "TraceArrow";
            arrow.GetComponent<AM_ArrowParameters>().TraceMaterial();
            arrow.transform.position += Vector3.forward;
        }
        else
        {
            arrow.name = "Arrow";
        }

        arrow.GetComponent<AM_ArrowParameters>().LookAt(arrowPosition + (100 * lookVector.normalized * length));
        arrow.GetComponent<AM_ArrowParameters>().Stretch(Mathf.Abs(length) * HowLongIsAOneUnitVector);

        return arrow;
    }

/*Educational Game Lib Overridden Functions*/
	public  IEnumerator  RunSimulation()
     {
         // Observational flow, with input blocked and the cursor hidden. After the help cards,
         // each question is visited in order: a simulated next-button press, LoadAtom, a pause,
         // the worked example, another pause. Afterwards the index is pinned to the last question
         // and WinGame runs.
         Game.instance.acceptInputs = false;
         
       WELVEVELInput.instance.HideCursor();
         
         yield return StartCoroutine("ShowHelp");

         currentAtom = 0;

         while (currentAtom < questions.Length)
         {

             // BUTTON CLICK / Going to the Next Atom.
             nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.downTexture;
             if (Game.instance.sounds.dragEnd != null)
                 AudioSource.PlayClipAtPoint(Game.instance.sounds.dragEnd, Camera.main.transform.position, Game.instance.options.FXVolume);
             yield return new WaitForSeconds(0.25f);
             nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.upTexture;

             LoadAtom(currentAtom);

             yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);

             yield return StartCoroutine("WorkedExample");

             yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);

             currentAtom++;
         }
         currentAtom = questions.Length - 1;
         
         yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);

         WinGame();

     }
   
	 public  IEnumerator  DoInteraction()
     {
         // Interactive and Gamified flow. The first numberOfWorkedExamples questions, counted from
         // the current currentAtom, are demonstrated. Then control goes to the user on the
         // question at index numberOfWorkedExamples.
         Debug.Log("Interactive Mode Started.");
         WELVEVELInput.instance.HideCursor();
         Game.instance.acceptInputs = false;
         yield return StartCoroutine("ShowHelp");

         for (int i = 0; i < numberOfWorkedExamples; i++)		// play k workedexamples
         {
             Debug.Log("Queueing Worked Example " + i);

             // A question already marked as won is skipped without a demonstration, but it still
             // uses one of the numberOfWorkedExamples iterations.
             if (questions[currentAtom].isWin) // is this question already solved (isWin = true), skip the worked example and move forward to the next question.
             {
                 Debug.Log("Atom #" + currentAtom + " is already a win.");
                 currentAtom += 1;
                 continue;
             }

             // BUTTON CLICK / Going to the Next Atom.
             nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.downTexture;
             if (Game.instance.sounds.dragEnd != null)
                 AudioSource.PlayClipAtPoint(Game.instance.sounds.dragEnd, Camera.main.transform.position, Game.instance.options.FXVolume);
             yield return new WaitForSeconds(0.25f);
             nextButton.GetComponent<Renderer>().material.mainTexture = nextButton.upTexture;
             
             LoadAtom();
             
             yield return StartCoroutine("WorkedExample");   //doing the worked example

             yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);

             currentAtom += 1;
         }

         // The index is set outright, not taken from the loop. With numberOfWorkedExamples 1, the
         // user starts on index 1, labelled "2 of N".
         currentAtom = numberOfWorkedExamples;
         Debug.Log("Starting Question " + currentAtom);
         LoadAtom();
         
         // Input and the cursor come back only outside the Observational condition.
         if (Game.instance.options.condition != ResearchCondition.Observational)
         {
             WELVEVELInput.instance.ShowCursor();
             Game.instance.acceptInputs = true;
         }
         
         yield return null;
     }

    public IEnumerator WorkedExample()
   {
   // Logging
   if(WELVEVELData.instance != null)
   	{
   // Every worked example writes a start and an end log entry keyed by the question index.
   WELVEVELData.instance.Log(Game.instance.userID, "ET_WorkedExampleStart", currentAtom.ToString());
   	}

       WELVEVELInput.instance.HideCursor();

       for (int j = 0; j < workedExamples[currentAtom].falsePositions.Length; j++)	// animate k positions
       {
           // The universe is frozen before each drag, so the field stays still while the handle
           // moves.
           universe.isFrozen = true;
           workedExamples[currentAtom].falsePositions[j].z = atomHandle1.transform.position.z;

           Debug.Log("Worked Example moving to location " + j + " : " + workedExamples[currentAtom].falsePositions[j]);

           if (Game.instance.sounds.dragStart != null)
               AudioSource.PlayClipAtPoint(Game.instance.sounds.dragStart, Camera.main.transform.position, Game.instance.options.FXVolume);

           // Each frame passes a step of length speed toward the target to atomHandle1.cc.Move.
           // The loop exits only once the measured distance falls to speed or below.
           while (Vector3.Distance(atomHandle1.transform.position, workedExamples[currentAtom].falsePositions[j]) > speed)	// move k steps
           {
               Debug.Log("Moving closer to false position " + j + " : " + workedExamples[currentAtom].falsePositions[j] + " from " + atomHandle1.transform.position);

               Vector3 moveDelta =
                   (workedExamples[currentAtom].falsePositions[j] - atomHandle1.transform.position);

               atomHandle1.cc.Move(moveDelta.normalized * speed);		// now moving atom1
               
               yield return null;
           }

           Debug.Log("Worked Example at location " + j + " : " + workedExamples[currentAtom].falsePositions[j]);

           if (Game.instance.sounds.dragEnd != null)
               AudioSource.PlayClipAtPoint(Game.instance.sounds.dragEnd, Camera.main.transform.position, Game.instance.options.FXVolume);

           // Pause at each waypoint before heading to the next one.
           yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
       }

   	   // toggle universe active
       ToggleUniverseActive();

       yield return new WaitForSeconds(Game.instance.options.delayTimes.timeToShowActiveUniverse);

	   // toggle universe inactive
       ToggleUniverseActive();
       
       //Logging
       if(WELVEVELData.instance != null){
       WELVEVELData.instance.Log(Game.instance.userID, "ET_WorkedExampleEnd", currentAtom.ToString());
       }

       yield return null;
   }
  
	public void LoadAtom(int atomToLoad)
    {
    // Logging that we're changing atoms - loading Question
    if (WELVEVELData.instance != null){
    // Loads question atomToLoad. It logs the start, shows a 1-based "k of N" label, and copies
    // both atoms' particle counts. It refreshes the atom visuals and zeroes the parents' Rigidbody
    // velocities, then updates currentAtom.
    WELVEVELData.instance.Log(Game.instance.userID, "ET_QuestionStart", atomToLoad.ToString());
    }
    	
        questionNumberText.text = (atomToLoad + 1).ToString() + " of " + questions.Length;

        atom1.protonCount = questions[atomToLoad].atom1.numberOfProtons;
        atom1.electronCount = questions[atomToLoad].atom1.numberOfElectrons;
        atom1.neutronCount = questions[atomToLoad].atom1.numberOfNeutrons;
        atom1.UpdateAtomSpheres();
        atom1.UpdateChargeText();
        atom1.transform.parent.GetComponent<Rigidbody>().velocity = Vector3.zero;

        atom2.protonCount = questions[atomToLoad].atom2.numberOfProtons;
        atom2.electronCount = questions[atomToLoad].atom2.numberOfElectrons;
        atom2.neutronCount = questions[atomToLoad].atom2.numberOfNeutrons;
        atom2.UpdateAtomSpheres();
        atom2.UpdateChargeText();
        atom2.transform.parent.GetComponent<Rigidbody>().velocity = Vector3.zero;

        // E is recomputed here from the new charges but the old positions. The distance catches up
        // on the next Update.
        UpdateEquation();

        //UpdateParticles
        currentAtom = atomToLoad;

        // Each parent is moved to whatever SetRandomPosition returns for its handle's stored start
        // position.
        atom1.transform.parent.transform.position = atom1.transform.parent.GetComponent<ET_DragIon>().SetRandomPosition(atom1.transform.parent.GetComponent<ET_DragIon>().startPosition);
        atom2.transform.parent.transform.position = atom2.transform.parent.GetComponent<ET_DragIon>().SetRandomPosition(atom2.transform.parent.GetComponent<ET_DragIon>().startPosition);

        // Clears the mouse user's clickHold flag when the question changes.
        WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold =false;

        if (Game.instance.sounds.nextAtom != null)
            AudioSource.PlayClipAtPoint(Game.instance.sounds.nextAtom, Camera.main.transform.position, Game.instance.options.FXVolume);

        // BroadcastMessage calls any Reset method on the universe object and all its children.
        universe.BroadcastMessage("Reset");
    }

    public void LoadAtom()
    {
        // Reloads the question at currentAtom.
        LoadAtom(currentAtom);
    }

    public void UpdateMeterNumber(TextMesh[] numbers, float meterValue)
    {
        // Expects seven slots: 0–5 hold digits or symbols, and 6 holds the sign. A value of 0
        // leaves the sign slot empty.
        if (meterValue < 0)
            numbers[6].text = "-";
        else if (meterValue > 0)
            numbers[6].text = "+";
        else // some divide by zero in the python rendered this 
            numbers[6].text = string.Empty;


        // Magnitudes above 99.998 switch to a three-digit mantissa with a red "E" and exponent.
        if (Mathf.Abs(meterValue) > 99.998) // receeding horizon ---
        {
            // set the exponent to "E"
            string s = string.Format("{0:00.000}", Mathf.Abs(meterValue));

            numbers[0].text = string.Empty + s[0];
            numbers[1].text = string.Empty + s[1];
            numbers[2].text = ".";
            numbers[3].text = string.Empty + s[2];

            numbers[4].fontSize = 40;
            numbers[4].text = "E";
            numbers[4].GetComponent<Renderer>().material.color = Color.red;

            // set the exponent to show #E#E#
            numbers[5].GetComponent<Renderer>().material.color = Color.red;

            float x = Mathf.Abs(meterValue);
            // Example: 12345.6 gives s "12345.600", so the digits show 1, 2, '.', 3. x % 100 is
            // 45.6, powerString is "12300", and the exponent slot shows 3 (12.3E3).
            string powerString = string.Empty + (x - (x % 100));
            
            numbers[5].text = string.Empty + (powerString.Length-2);
        }
        else
        {

            // Example: 3.14159 formats to "03.1416". The loop fills slots 0–5 with 0, 3, '.', 1,
            // 4, 1 and drops the last character. It also overwrites the "E" that the large branch
            // may have left in slot 4.
            string s = string.Format("{0:00.0000}", Mathf.Abs(meterValue));

            numbers[4].GetComponent<Renderer>().material.color = Color.yellow;
            numbers[5].GetComponent<Renderer>().material.color = Color.yellow;
            
            numbers[4].fontSize = 60;

            for (int i = 0; i < s.Length - 1; i++)
            {
                numbers[i].text = string.Empty + s[i];
            }
        }
    }

    public IEnumerator ShowHelp()
    {
      // Shows each child of interactiveHelpCards in turn with input blocked. A card stays up for
      // at least minTimeToShowHelp and then until the mouse user's click flag is true.
      if (WELVEVELData.instance != null)
      	WELVEVELData.instance.Log(Game.instance.userID, "ET_HelpStart", string.Empty);
    	
        Game.instance.acceptInputs = false;

        interactiveHelpCards.SetActive(true);

        // All cards are hidden first, so only the one being walked through is visible.
        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++)
        {
            interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
        }
      
        foreach (Transform card in interactiveHelpCards.transform)
        {
            card.gameObject.SetActive(true);
			
            yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

            // If a click is still registered when the minimum time ends, the card advances at
            // once.
            while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click)
            {
                yield return null;
            }
            card.gameObject.SetActive(false);
        }

        interactiveHelpCards.SetActive(false);
        if (WELVEVELData.instance != null)
        WELVEVELData.instance.Log(Game.instance.userID, "ET_HelpEnd", string.Empty);

        yield return null;
    }

    public void ToggleUniverseActive()
    {
        // Flips the frozen state. Stopping broadcasts "Stop" and uses the up texture and the off
        // background. Starting broadcasts "Play" and uses the down texture and the on background.
        // The matching sound plays in each case.
        if (!universe.isFrozen)
        {
            universe.isFrozen = true;
            universe.BroadcastMessage("Stop");

            if (Game.instance.sounds.deactivateField != null)
                AudioSource.PlayClipAtPoint(Game.instance.sounds.deactivateField, Camera.main.transform.position, Game.instance.options.FXVolume);

            activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.upTexture;
            background.GetComponent<Renderer>().material.mainTexture = backgroundImage_off;

        }
        else
        {

            universe.isFrozen = false;
            universe.BroadcastMessage("Play");

            if (Game.instance.sounds.activateField != null)
                AudioSource.PlayClipAtPoint(Game.instance.sounds.activateField, Camera.main.transform.position, Game.instance.options.FXVolume);

            activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.downTexture;
            background.GetComponent<Renderer>().material.mainTexture = backgroundImage_on;

        }
    }

    public void WinGame()
    {
        // Started by name, so the coroutine keeps running after this method returns.
        StartCoroutine("DoWinGame");
    }

    public IEnumerator DoWinGame()
    {
    if(WELVEVELData.instance != null){
    // Logs completion and blocks input. It waits for Game's DoStageComplete, which runs on Game's
    // own object, pauses, then advances the section. Input is restored except in the Observational
    // condition.
    WELVEVELData.instance.Log(Game.instance.userID, "ET_LevelComplete", string.Empty);
    }
    	
        Game.instance.acceptInputs = false;

        yield return Game.instance.StartCoroutine("DoStageComplete");

        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
       
        Game.instance.NextSection();

        if (Game.instance.options.condition != ResearchCondition.Observational)
            Game.instance.acceptInputs = true;

        yield return null;

    }
}
