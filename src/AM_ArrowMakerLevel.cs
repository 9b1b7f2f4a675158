/*
 * Runs a level in which field arrows are drawn around a shared atom display. For each question it
 * loads the atom and places a target at a distance derived from the atom's charge and the target
 * charge. It then either shows the correct arrow or waits for the user's arrow and compares the
 * two within a tolerance. Reset clears the win flags and picks a flow by research condition; each
 * coroutine flow shows help cards, loops LoadAtom, SpawnAtom and a per-question coroutine, then
 * ends in DoWinGame or another Reset. The coroutines share currentAtom, currentVector, the attempt
 * counter and the win flags stored in questions, which IsAllWin both reads and sets. Arrows come
 * from CreateArrow and live under Game.instance.objectsToBeDeleted until each tail position ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AM_ArrowMakerLevel : Level
{
    //Required interface references
    public GameObject               traceArrow;         //represents the target field line
    public GameObject               currentArrow;       //an in-progress arrowMaker arrow (as opposed to traceArrow)
    public AM_ArrowMaker            arrowMaker;         //the arrow creation game object
    public GameObject               goalText;           //text mesh representing target charge
    private bool                    isStarted           = false;
    /// <summary>
    /// World-space length per unit of arrow length: CreateArrow stretches an arrow to |length|
    /// times this, so a length of 2 at the default 50 gives 100.
    /// </summary>
    public float                    HowLongIsAOneUnitVector = 50f;
    /// <summary>
    /// Start index of DoInteraction's trace loop, and the count of leading questions that
    /// UpdateQuestionText leaves unnumbered outside the observational condition.
    /// </summary>
    public int                      numberOfWorkedTraceAtoms = 1;
    /// <summary>
    /// How many questions after the leading ones DoInteraction plays through TraceVector before it
    /// switches to DrawFromScratch.
    /// </summary>
    public int                      numberOfTraceAtoms = 1;
    public bool                     balanceEquation = true;
    public DelayTimes               delayTimes;
    public EquationBalancer         equation;
    /// <summary>
    /// Tolerance for CompareArrows: heads and tails must each lie strictly closer than this in x
    /// and y, so the default 5 accepts offsets just under 5 units.
    /// </summary>
    public float                    fidgitRoom = 5.0f;
    public VectorQuestion[]         questions;
    public AL_Atom                  atom;
    /// <summary>
    /// Index into questions, shared by every coroutine; LoadAtom, the question loops and NextAtom
    /// move it.
    /// </summary>
    public int                      currentAtom;
    /// <summary>
    /// Index of the tail position being played in the current question; UpdateQuestionText reads it
    /// for the second part of the number.
    /// </summary>
    public int                      currentVector;
    public AM_VectorStart           target;
    public SmallMeter               meter;
    public TextMesh                 questionNumber;
    public GameObject               quadrantHint;
    public GameObject               ServerConnector;
    /// <summary>
    /// Counts every submitted arrow, right or wrong, in TraceVector and DrawFromScratch; DoWinGame
    /// turns it into a score and Reset zeroes it.
    /// </summary>
    private int                     _attempts;
    public GameObject               interactiveHelpCards;
    public GameObject[]             NarrativeOffElements;
    public GameObject[]             InteractiveOffElements;
    public GameObject[]             ObservationalOffElements;
    /// <summary>
    /// Fraction of the remaining distance SpawnAtom covers each frame; it must lie above 0 and at
    /// most 1, since at 0 the slide loop never ends and at 1 it arrives in one frame.
    /// </summary>
    public float                    spawnSmoothing      = 0.1f;
    private int                     loopCutoff          = 0;
    /// <summary>
    /// SpawnAtom's slide starts from this position.
    /// </summary>
    public Transform                spawn;
    public Transform                a;
    private bool                    animating           = false;


    // Use this for initialization
    void Start () {
	
    }

    /// <summary>
    /// Pressing D calls arrowMaker.Draw() at any time, independent of the question coroutines;
    /// isStarted is set on the first frame.
    /// </summary>
    void Update()
    {
        if (!isStarted)
        {
            isStarted = true;
        }
        if (Input.GetKeyDown("d"))
        {
            arrowMaker.Draw();
        }
    }

    /// <summary>
    /// Loads question atomNumber's particle counts into the shared atom display and resets the
    /// per-vector index. It first runs IsAllWin, which can flag questions as won; when everything
    /// is won it starts DoWinGame and loads nothing. An out-of-range index only logs an error and
    /// leaves currentAtom unchanged.
    /// </summary>
    public void LoadAtom(int atomNumber)
    {
        if (IsAllWin()) { WinGame(); return; }
        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_QuestionStart", atomNumber.ToString()); }

        if (meter!=null)
        {
            meter.meterValue = 0;
        }
        // Hides any quadrant hint that CompareArrows showed for the previous question.
        quadrantHint.SetActive(false);

        if (atomNumber < questions.Length)
        {
            Debug.Log("Loading Atom: " + atomNumber);

            currentAtom = atomNumber;
            currentVector = 0;

            // The counts are written first because UpdateAtomSpheres and UpdateChargeText rebuild
            // the display from them.
            atom.electronCount = questions[atomNumber].atom.numberOfElectrons;
            atom.protonCount = questions[atomNumber].atom.numberOfProtons;
            atom.neutronCount = questions[atomNumber].atom.numberOfProtons;
            atom.UpdateAtomSpheres();
            atom.UpdateChargeText();
            UpdateQuestionText();
        }
        else
        {
            Debug.Log("ERROR: Atom " + atomNumber + " > array length (" + questions.Length + ")");
        }
    }

    /// <summary>
    /// Numbering is "question.vector of total". Outside the observational condition, worked
    /// questions show no number and the rest are counted from 1. For example, with 1 worked
    /// question, currentAtom 3 and vector 0 shows "3.1", out of the questions.Length -
    /// numberOfWorkedTraceAtoms numbered ones.
    /// </summary>
    public void UpdateQuestionText()
    {
        if (Game.instance.options.condition == ResearchCondition.Observational)
        {
            questionNumber.text = (currentAtom + 1) + "." + (currentVector + 1) + " of " + questions.Length;
        }
        else
        {
            if (currentAtom < numberOfWorkedTraceAtoms)
            {
                questionNumber.text = string.Empty;
            }
            else
            {
                questionNumber.text = (currentAtom - numberOfWorkedTraceAtoms + 1) + "." + (currentVector + 1) + " of " + (questions.Length - numberOfWorkedTraceAtoms);
            }
        }
    }

    /// <summary>
    /// Interactive and gamified flow: help cards, then traced questions, then questions drawn from
    /// scratch until IsAllWin holds, then the level ends. Inputs and cursor stay off while cards
    /// show and come back on before each run of questions. Coroutines are started by name, so
    /// renaming any of them means changing these strings too.
    /// </summary>
    public IEnumerator DoInteraction()
    {
        Game.instance.acceptInputs = false;
        WELVEVELInput.instance.HideCursor();        

        yield return StartCoroutine("ShowHelp");

        //New Help card
        interactiveHelpCards.SetActive(true);
        // Every card is hidden first so only the chosen child index shows; the card order in the
        // hierarchy decides which card appears.
        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++) { interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false); }
        Transform tempCard = interactiveHelpCards.transform.GetChild(4);
        tempCard.gameObject.SetActive(true);
        // Polls the mouse user's click once per frame; the coroutine stays here until it turns
        // true.
        while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click) { yield return null; }
        tempCard.gameObject.SetActive(false);
        interactiveHelpCards.SetActive(false);
        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_HelpEnd", string.Empty); }
        yield return null; // the click that closed card 4 must not close card 5 too

        WELVEVELInput.instance.HideCursor();
        Game.instance.acceptInputs = false;
        interactiveHelpCards.SetActive(true);
        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++) { interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false); }
        tempCard = interactiveHelpCards.transform.GetChild(5);
        tempCard.gameObject.SetActive(true);
        while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click) { yield return null; }
        tempCard.gameObject.SetActive(false);
        interactiveHelpCards.SetActive(false);
        yield return new WaitForSeconds(delayTimes.delayBetweenQuestions);
        Game.instance.acceptInputs = true;
        WELVEVELInput.instance.ShowCursor();
        
        // Trace questions start right after the worked ones: with 1 worked and 2 trace questions,
        // indices 1 and 2 are traced.
        currentAtom = numberOfWorkedTraceAtoms;
        while (currentAtom < (numberOfWorkedTraceAtoms + numberOfTraceAtoms))
        {
            LoadAtom(currentAtom);
            // LoadAtom has just run IsAllWin, so a question whose tails were all won is already
            // flagged here and is skipped without a turn.
            if (questions[currentAtom].atom.isWin)
            {
                Debug.Log("Atom #" + currentAtom + " is already a win.");
                currentAtom++;
                continue;
            }
            yield return StartCoroutine("SpawnAtom");
            yield return new WaitForSeconds(delayTimes.delayBetweenItemsWithinQuestion);
            yield return StartCoroutine("TraceVector");
            yield return new WaitForSeconds(delayTimes.delayBetweenQuestions);
            currentAtom = (currentAtom + 1) % questions.Length;
        }

        Game.instance.acceptInputs = false;
        WELVEVELInput.instance.HideCursor();

        //Submit practice card
        interactiveHelpCards.SetActive(true);
        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++) { interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false); }
        tempCard = interactiveHelpCards.transform.GetChild(5);
        tempCard.gameObject.SetActive(true);
        while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click) { yield return null; }
        tempCard.gameObject.SetActive(false);
        interactiveHelpCards.SetActive(false);

        Game.instance.acceptInputs = true;
        // In the observational condition the cursor stays hidden.
        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            WELVEVELInput.instance.ShowCursor();        
        }
        // IsAllWin marks atoms as won as a side effect, so this loop ends once every tail position
        // of every question is won. The index wraps to 0, so unwon questions come round again.
        while (!IsAllWin())
        {
            LoadAtom(currentAtom);
            if (questions[currentAtom].atom.isWin) 
            { 
                Debug.Log("Atom #" + currentAtom + " is win."); 
            }
            else
            {
                yield return StartCoroutine("SpawnAtom");
                yield return new WaitForSeconds(delayTimes.delayBetweenItemsWithinQuestion);
                yield return StartCoroutine("DrawFromScratch");
                yield return new WaitForSeconds(delayTimes.delayBetweenQuestions);
            }
            // Starting where the trace loop stopped and wrapping past the end, this also reaches
            // the questions before numberOfWorkedTraceAtoms, which the trace loop never played.
            currentAtom = (currentAtom + 1) % questions.Length;
        }

        yield return null;
        // With more than one level the win sequence moves on; with a single level Reset restarts
        // this level from the top.
        if (Game.instance.levels.Length > 1)
        {
            yield return StartCoroutine("DoWinGame");
        }
        else
        {
            Reset();
        }
        yield return null; // Ensure this function returns an IEnumerator.
	}

    /// <summary>
    /// Observational flow: the help cards, one more card, then every question in order shown as a
    /// WorkedExample with no user drawing. Unlike DoInteraction, it walks the array once without
    /// wrapping and skips questions already flagged as won.
    /// </summary>
    public IEnumerator RunSimulation()
    {
        Game.instance.acceptInputs = false;
        WELVEVELInput.instance.HideCursor();

        yield return StartCoroutine("ShowHelp");
        
        //Submit practice card
        interactiveHelpCards.SetActive(true);
        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++) { interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false); }
        Transform tempCard = interactiveHelpCards.transform.GetChild(4);
        tempCard.gameObject.SetActive(true);
        while (!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].click) { yield return null; }
        tempCard.gameObject.SetActive(false);
        interactiveHelpCards.SetActive(false);
        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_HelpEnd", string.Empty); }

        // Starts at 0 whatever value ShowHelp used for its demonstration.
        currentAtom = 0;
        while (currentAtom < questions.Length)
        {
            LoadAtom(currentAtom);
            if (questions[currentAtom].atom.isWin) 
            { 
                Debug.Log("Atom #" + currentAtom + " is already win."); 
            }
            else
            {
                yield return StartCoroutine("SpawnAtom");
                yield return new WaitForSeconds(delayTimes.delayBetweenItemsWithinQuestion);
                yield return StartCoroutine("WorkedExample");
                yield return new WaitForSeconds(delayTimes.delayBetweenQuestions);

            }
            currentAtom++;
        }        

        if (Game.instance.levels.Length > 1)
        {
            yield return StartCoroutine("DoWinGame");
        }
        else
        {
            Reset();
        }
        yield return null; // Ensure this function returns an IEnumerator.
    }

    /// <summary>
    /// Starts DoWinGame without waiting for it; LoadAtom calls this when IsAllWin is already true.
    /// </summary>
    public void WinGame()
    {
        StartCoroutine("DoWinGame");
    }

    /// <summary>
    /// Logs the attempt count, a score and level completion, and writes the web log through the
    /// Sandbox component once with each flag value. It then waits for the game's stage-complete
    /// coroutine and a delay before NextSection. The score is 100 times the question count over
    /// _attempts, so 5 questions and 8 attempts log 62.5; with no attempts it logs 0 instead of
    /// dividing by zero.
    /// </summary>
    public IEnumerator DoWinGame()
    {
        if (WELVEVELData.instance != null)
        {
            WELVEVELData.instance.Log(Game.instance.userID, "AM_Attempts", _attempts.ToString());
            WELVEVELData.instance.Log(Game.instance.userID, "AM_Score", (_attempts > 0 ? 100f * questions.Length / _attempts : 0f).ToString());
            WELVEVELData.instance.Log(Game.instance.userID, "AM_LevelComplete", string.Empty);
            ServerConnector.GetComponent<DrasaRa.Api.Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), true);
            ServerConnector.GetComponent<DrasaRa.Api.Sandbox>().WriteToFile(WELVEVELData.instance.GetWebLog(), false);
        }
        Game.instance.acceptInputs = false; 
        // Started on Game.instance rather than this component, and yielded on so the steps below
        // wait for it to finish.
        yield return Game.instance.StartCoroutine("DoStageComplete");
        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
        Game.instance.NextSection();
        if (Game.instance.options.condition != ResearchCondition.Observational)
        {
            Game.instance.acceptInputs = true; 
        }
        yield return null; // Ensure this function returns an IEnumerator.
    }

    /// <summary>
    /// Unwraps both objects to their AM_ArrowParameters; a missing component logs an error and
    /// counts as a mismatch.
    /// </summary>
    public bool CompareArrows(GameObject arrow1, GameObject arrow2)
    {
        AM_ArrowParameters arrow1Param   = arrow1.GetComponent<AM_ArrowParameters>();
        AM_ArrowParameters arrow2Param   = arrow2.GetComponent<AM_ArrowParameters>();
        if (arrow1Param == null || arrow2Param == null)
        {
            Debug.LogError("ERROR: Game objects passed to CompareArrows are NOT arrows!");
            return false;
        }
        return CompareArrows(arrow1Param, arrow2Param);
    }

    /// <summary>
    /// Matches when both heads and both tails are each less than fidgitRoom apart, using squared
    /// distances to avoid a square root. Only x and y count, so the +1 z offset that CreateArrow
    /// gives trace arrows does not spoil a match. With fidgitRoom 5, a head offset of (3, 4) has
    /// squared length 25, which is not below 25, so it fails. Each call logs the first arrow's
    /// positions before the second's.
    /// </summary>
    public bool CompareArrows(AM_ArrowParameters arrow1, AM_ArrowParameters arrow2)
    {
        //Cast to Vector3 for comparison
        Vector3 head1 = new Vector3(arrow1.head.transform.position.x, arrow1.head.transform.position.y, 0);
        Vector3 head2 = new Vector3(arrow2.head.transform.position.x, arrow2.head.transform.position.y, 0);
        Vector3 tail1 = new Vector3(arrow1.transform.position.x,      arrow1.transform.position.y, 0);
        Vector3 tail2 = new Vector3(arrow2.transform.position.x,      arrow2.transform.position.y, 0);
        if (Vector3.SqrMagnitude(head1 - head2) < (fidgitRoom * fidgitRoom) && Vector3.SqrMagnitude(tail1 - tail2) < (fidgitRoom * fidgitRoom))
        {
            if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_CorrectAnswer", "CH:" + head1.ToString() + "|CT:" + tail1.ToString() + "|TH:" + head2.ToString() + "TT:" + tail2.ToString()); }
            return true;
        }

        // When the two heads lie on opposite sides of the atom on both axes, that is in diagonally
        // opposite quadrants around it, the quadrant hint appears; a head exactly level with the
        // atom on either axis never triggers it.
        if (((head1.x < atom.transform.position.x && head2.x > atom.transform.position.x) || (head1.x > atom.transform.position.x && head2.x < atom.transform.position.x)) &&
            ((head1.y < atom.transform.position.y && head2.y > atom.transform.position.y) || (head1.y > atom.transform.position.y && head2.y < atom.transform.position.y)))
        {
            quadrantHint.SetActive(true);
        }

        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_IncorrectAnswer", "CH:" + head1.ToString() + "|CT:" + tail1.ToString() + "|TH:" + head2.ToString() + "TT:" + tail2.ToString()); }
        return false;
    }

    /// <summary>
    /// Advances to the next question, wrapping from the last index to 0, unless IsAllWin reports
    /// that everything is won.
    /// </summary>
    public void NextAtom()
    {
        if (!IsAllWin())
        {
            currentAtom++;
            if (currentAtom >= questions.Length)
                currentAtom = 0;
            LoadAtom(currentAtom);
        }
        else
        {
            Debug.Log(" Can't move to next atom - we already won the game.");
        }
    }

    /// <summary>
    /// Reports whether every question is won and, as a side effect, flags a question's atom as won
    /// once all its tail positions are. It returns at the first unwon tail, so later questions stay
    /// unflagged for now. A question with no tail positions is flagged at once, and an empty
    /// questions array counts as all won. Tails [won, won] flag the atom; [won, not won] returns
    /// false.
    /// </summary>
    public bool IsAllWin()
    {
        for (int i = 0; i < questions.Length; i++)
        {
            if (!questions[i].atom.isWin)
            {
                for (int j = 0; j < questions[i].tailPositions.Length; j++)
                {
                    if (!questions[i].tailPositions[j].isWin)
                    {
                        return false;
                    }
                }
                questions[i].atom.isWin = true;
            }
        }
        return true;
    }

    /// <summary>
    /// Plays every tail position of the current question in trace mode: the correct arrow is shown
    /// and the user draws over it. A wrong arrow counts an attempt and repeats the same tail
    /// through j--, so the loop ends only once each tail is matched. Each match flags that tail as
    /// won, and the question is flagged won at the end.
    /// </summary>
    public IEnumerator TraceVector()
    {
        Debug.Log("TRACE MODE");

        for (int j = 0; j < questions[currentAtom].tailPositions.Length; j++)
        {
            currentVector = j;
            UpdateQuestionText();

            //"inherit" target charge from parent vector question ("atom") if not specified
            if (questions[currentAtom].tailPositions[j].targetCharge != 0)
            {
                // The value is written back into the question, so later tails whose own
                // targetCharge is 0 carry on with it.
                questions[currentAtom].atom.targetCharge = questions[currentAtom].tailPositions[j].targetCharge;
            }

            if (meter != null)
            {
                meter.meterValue = 0;
            }

            //swap targetCharge sign if atom field and vector are opposite signs
            if ((atom.charge < 0 && questions[currentAtom].atom.targetCharge > 0) || (atom.charge > 0 && questions[currentAtom].atom.targetCharge < 0))
            {
                // Gives the target the atom's sign, so the quotient below is not negative and
                // Mathf.Sqrt gets a valid argument; charge -3 with target 2 makes the target -2.
                // The flip is stored, so a retry of the same tail finds the signs already
                // matching.
                questions[currentAtom].atom.targetCharge *= (-1);
            }

            goalText.GetComponent<MeterCounter>().UpdateMeter(questions[currentAtom].atom.targetCharge);

            Vector3 directionToGo = questions[currentAtom].tailPositions[j].position.normalized;
            //find the right distance given the target charge and the current charge
            float correctRadius = Mathf.Sqrt(Game.instance.kMod * atom.charge / questions[currentAtom].atom.targetCharge);
            // Doubles the base distance: if kMod times charge over target is 4, the root is 2 and
            // the target sits 4 units from the atom along the tail position's direction.
            correctRadius *= 2;

            if (balanceEquation)
            {
                //Show the balancing equation for the new arrow
                equation.R = correctRadius;
                // The equation display gets the doubled radius, four times the target, and the
                // atom's charge.
                equation.E = questions[currentAtom].atom.targetCharge * 4;
                equation.Q = atom.charge;
            }

            Vector3 correctSpot = (atom.transform.position + directionToGo * correctRadius);
            //spawn trade target at correct spot
            target.transform.position = correctSpot;
            if (meter != null)
            {
                meter.meterValue = 0;
            }
            target.gameObject.SetActive(true);
            if (Game.instance.sounds.targetAppear != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.targetAppear, Camera.main.transform.position, Game.instance.options.FXVolume);
            }
            FlashTarget();
            yield return new WaitForSeconds(1f);

            //create trace vector
            traceArrow = CreateArrow(correctSpot, (correctSpot - atom.transform.position), questions[currentAtom].atom.targetCharge, true);
            // false is passed on to Draw; the loop below then waits frame by frame until the arrow
            // maker leaves draw mode, and arrowMaker.arrowParam is read as the user's arrow.
            arrowMaker.Draw(false); //pass in false to turn off help text
            while (arrowMaker.arrowMode == AM_ArrowMaker.ArrowMode.draw)
            {
                yield return null;
            }
            // The trace arrow goes first and the user's arrow second, which fixes the order of the
            // positions in the log.
            if (CompareArrows(traceArrow.GetComponent<AM_ArrowParameters>(), arrowMaker.arrowParam))
            {
                yield return Game.instance.StartCoroutine("DoVictory");
                questions[currentAtom].tailPositions[j].isWin = true; _attempts++;
            }
            else
            {
                yield return Game.instance.StartCoroutine("DoTryAgain"); _attempts++; j--;
            }

            yield return new WaitForSeconds(delayTimes.timeToShowFinalVector);

            // Arrows from CreateArrow are parented here, so this clears them before the next tail;
            // Destroy takes effect at frame end, so removing children while iterating skips none.
            foreach (Transform child in Game.instance.objectsToBeDeleted)
            {
                Destroy(child.gameObject);
            }
            target.gameObject.SetActive(false);
            if (Game.instance.sounds.targetFade != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.targetFade, Camera.main.transform.position, Game.instance.options.FXVolume);
            }
            yield return new WaitForSeconds(delayTimes.delayBetweenItemsWithinQuestion);
        }
        questions[currentAtom].atom.isWin = true;
        yield return null;
    }

    /// <summary>
    /// Shows the answer for each tail position with no user input. The trace arrow appears, then a
    /// second arrow grows to full length in ten 0.1 s steps and is logged through CompareArrows,
    /// and a success sound and the victory coroutine follow. The question is flagged won after each
    /// tail, but tails are never flagged, so IsAllWin relies on the question flag here.
    /// </summary>
    public IEnumerator WorkedExample()
    {
        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_WorkedExampleStart", currentAtom.ToString()); }
        for (int j = 0; j < questions[currentAtom].tailPositions.Length; j++)
        {
            currentVector = j;
            UpdateQuestionText();

            //"inherit" target charge from parent vector question ("atom") if not specified
            if (questions[currentAtom].tailPositions[j].targetCharge != 0)
            {
                questions[currentAtom].atom.targetCharge = questions[currentAtom].tailPositions[j].targetCharge;
            }

            if (meter != null)
            {
                meter.meterValue = 0;
            }

            //swap targetCharge sign if atom field and vector are opposite signs
            if ((atom.charge < 0 && questions[currentAtom].atom.targetCharge > 0) || (atom.charge > 0 && questions[currentAtom].atom.targetCharge < 0))
            {
                questions[currentAtom].atom.targetCharge *= (-1);
            }

            goalText.GetComponent<MeterCounter>().UpdateMeter(questions[currentAtom].atom.targetCharge);

            Vector3 directionToGo = questions[currentAtom].tailPositions[j].position.normalized;
            //find the right distance given the target charge and the current charge
            float correctRadius = Mathf.Sqrt(Game.instance.kMod * atom.charge / questions[currentAtom].atom.targetCharge);
            correctRadius *= 2;

            if (balanceEquation)
            {
                //Show the balancing equation for the new arrow
                equation.R = correctRadius;
                equation.E = questions[currentAtom].atom.targetCharge * 4;
                equation.Q = atom.charge;
            }

            Vector3 correctSpot = (atom.transform.position + directionToGo * correctRadius);
            //spawn trade target at correct spot
            target.transform.position = correctSpot;
            if (meter != null)
            {
                meter.meterValue = 0;
            }
            target.gameObject.SetActive(true);
            if (Game.instance.sounds.targetAppear != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.targetAppear, Camera.main.transform.position, Game.instance.options.FXVolume);
            }
            FlashTarget();
            yield return new WaitForSeconds(1f);

            //create trace vector
            traceArrow = CreateArrow(correctSpot, (correctSpot - atom.transform.position), questions[currentAtom].atom.targetCharge, true);
            yield return new WaitForSeconds(delayTimes.timeToShowTraceVector);

            currentArrow = CreateArrow(correctSpot, (correctSpot - atom.transform.position), 
                questions[currentAtom].atom.targetCharge / 10, false);

            // Each step replaces the arrow with a longer one, i from 2 to 10 giving fractions 0.2
            // to 1.0; for a target of 2 the lengths run 0.2 and then 0.4 up to 2.0. CreateArrow
            // also writes each length into the meter, so the meter rises with it.
            for (int i = 2; i <= 10; i++)
            {
                yield return new WaitForSeconds(.1f);
                Destroy(currentArrow);
                currentArrow = CreateArrow(correctSpot, 
                    (correctSpot - atom.transform.position),
                    questions[currentAtom].atom.targetCharge / 10 * i, false);
            }

            Destroy(currentArrow);
            currentArrow = CreateArrow(correctSpot, 
                (correctSpot - atom.transform.position), 
                questions[currentAtom].atom.targetCharge, false);
            // The return value is not used; the call logs the shown answer, with the grown arrow's
            // positions first.
            CompareArrows(currentArrow, traceArrow);

            // Waits for the clip's own length so the following delay starts when the sound ends.
            AudioSource.PlayClipAtPoint(Game.instance.sounds.success, Camera.main.transform.position, Game.instance.options.FXVolume);
            yield return new WaitForSeconds(Game.instance.sounds.success.length);
            yield return new WaitForSeconds(delayTimes.timeToShowFinalVector);
            yield return Game.instance.StartCoroutine("DoVictory");
            questions[currentAtom].atom.isWin = true;
            foreach (Transform child in Game.instance.objectsToBeDeleted)
            {
                Destroy(child.gameObject);
            }
            target.gameObject.SetActive(false);
            yield return new WaitForSeconds(delayTimes.delayBetweenItemsWithinQuestion);
        }
        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_WorkedExampleEnd", currentAtom.ToString()); }
        yield return null;
    }

    /// <summary>
    /// Like TraceVector, but the correct arrow is built hidden and the arrow maker is put straight
    /// into draw mode, so the user draws with no guide. Wrong answers repeat the same tail through
    /// j--. Only the question's flag is set, once all its tails are matched; tail flags stay as
    /// they were.
    /// </summary>
    public IEnumerator DrawFromScratch()
    {
        for (int j = 0; j < questions[currentAtom].tailPositions.Length; j++)
        {
            currentVector = j;
            UpdateQuestionText();

            //"inherit" target charge from parent vector question ("atom") if not specified
            if (questions[currentAtom].tailPositions[j].targetCharge != 0)
            {
                questions[currentAtom].atom.targetCharge = questions[currentAtom].tailPositions[j].targetCharge;
            }

            //swap targetCharge sign if atom field and vector are opposite signs
            if ((atom.charge < 0 && questions[currentAtom].atom.targetCharge > 0) || (atom.charge > 0 && questions[currentAtom].atom.targetCharge < 0))
            {
                questions[currentAtom].atom.targetCharge *= (-1);
            }

            goalText.GetComponent<MeterCounter>().UpdateMeter(questions[currentAtom].atom.targetCharge);

            Vector3 directionToGo = questions[currentAtom].tailPositions[j].position.normalized;
            //find the right distance given the target charge and the current charge
            float correctRadius = Mathf.Sqrt(Game.instance.kMod * atom.charge / questions[currentAtom].atom.targetCharge);
            correctRadius *= 2;

            if (balanceEquation)
            {
                //Show the balancing equation for the new arrow
                equation.R = correctRadius;
                equation.E = questions[currentAtom].atom.targetCharge * 4;
                equation.Q = atom.charge;
            }

            Vector3 correctSpot = (atom.transform.position + directionToGo * correctRadius);
            //spawn trade target at correct spot
            target.transform.position = correctSpot;
            if (meter != null)
            {
                meter.meterValue = 0;
            }
            target.gameObject.SetActive(true);
            if (Game.instance.sounds.targetAppear != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.targetAppear, Camera.main.transform.position, Game.instance.options.FXVolume);
            }
            FlashTarget();
            yield return new WaitForSeconds(1f);

            //create trace vector, but don't show it until the user has tried to answer!
            traceArrow = CreateArrow(correctSpot, (correctSpot - atom.transform.position), questions[currentAtom].atom.targetCharge, true);
            traceArrow.SetActive(false);

            arrowMaker.arrowMode = AM_ArrowMaker.ArrowMode.draw; //jump straight into drawing mode
            while (arrowMaker.arrowMode == AM_ArrowMaker.ArrowMode.draw)
            {
                yield return null;
            }

            // The hidden trace arrow still takes part, since CompareArrows reads transform
            // positions, which deactivation leaves unchanged.
            if (CompareArrows(traceArrow.GetComponent<AM_ArrowParameters>(), arrowMaker.arrowParam))
            {
                yield return Game.instance.StartCoroutine("DoVictory");
                _attempts++;
            }
            else
            {
                yield return Game.instance.StartCoroutine("DoTryAgain");
                _attempts++;
                j--;
            }

            yield return new WaitForSeconds(delayTimes.timeToShowFinalVector - Game.instance.sounds.success.length);

            foreach (Transform child in Game.instance.objectsToBeDeleted)
            {
                Destroy(child.gameObject);
            }
            target.gameObject.SetActive(false);
            if (Game.instance.sounds.targetFade != null)
            {
                AudioSource.PlayClipAtPoint(Game.instance.sounds.targetFade, Camera.main.transform.position, Game.instance.options.FXVolume);
            }
            yield return new WaitForSeconds(delayTimes.delayBetweenItemsWithinQuestion);
        }
        questions[currentAtom].atom.isWin = true;
        yield return null;
    }

    /// <summary>
    /// Restarts the level: stops the arrow maker, clears every win flag and the attempt count, and
    /// restarts the ambient loop when both the clip and the camera's AudioSource exist, then runs
    /// base.Reset. The research condition then picks the flow: Text moves straight to the next
    /// section, Observational runs RunSimulation, and Interactive and Gamified run DoInteraction
    /// after turning off their own object lists. Any other condition starts no flow.
    /// </summary>
    public override void Reset()
    {
        arrowMaker.Stop();
        if (meter != null)
        {
            meter.meterValue = 0;
        }
        for (int i = 0; i < questions.Length; i++)
        {
            questions[i].atom.isWin = false; _attempts = 0;
            foreach (TailPosition tail in questions[i].tailPositions) { tail.isWin = false; }
        }
        if (Game.instance.sounds.labAmbienceAlt != null && Camera.main.gameObject.GetComponent<AudioSource>() != null)
        {
            Camera.main.gameObject.GetComponent<AudioSource>().clip    = Game.instance.sounds.labAmbienceAlt;
            Camera.main.gameObject.GetComponent<AudioSource>().loop    = true;
            Camera.main.gameObject.GetComponent<AudioSource>().volume  = Game.instance.options.ambientVolume;
            Camera.main.gameObject.GetComponent<AudioSource>().Play();
        }
        base.Reset();

        if (Game.instance.options.condition == ResearchCondition.Text)
        {
            Game.instance.NextSection();
            return;
        }

        //Turn off the elements not used by the current research condition
        if (Game.instance.options.condition == ResearchCondition.Observational)
        {
            foreach (GameObject observationalOffElement in ObservationalOffElements)
            {
                observationalOffElement.SetActive(false); //turn off the things that need to be off for the observational research condition
            }
            StartCoroutine("RunSimulation");
        }
        else if (Game.instance.options.condition == ResearchCondition.Interactive)
        {
            foreach (GameObject interactiveOffElement in InteractiveOffElements)
            {
                interactiveOffElement.SetActive(false); //turn off the things that need to be off for the interactive research condition
            }
            StartCoroutine("DoInteraction");
        }
        else if (Game.instance.options.condition == ResearchCondition.Gamified)
        {
            foreach (GameObject narrativeOffElement in NarrativeOffElements)
            {
                narrativeOffElement.SetActive(false); //turn off the things that need to be off for the gamified research condition
            }
            
            StartCoroutine("DoInteraction");
        }
    }
    
    /// <summary>
    /// Builds an arrow at arrowPosition along the line from the atom, outward for a positive length
    /// and inward for a negative one, and hands over to the Vector3 overload. For a positive length
    /// the look point is 100 times the offset from the atom, so lookVector - arrowPosition is 99
    /// times that offset. For length 0 the arrow looks at its own position and is stretched to 0.
    /// </summary>
    public GameObject CreateArrow(Vector3 arrowPosition, float length, bool isTrace)
    {
        // Logs the requested length beside the value atom.GetE gives at user 0's position.
        Debug.Log("Length: " + length + " | " + atom.GetE(new Vector3(WELVEVELInput.instance.users[0].position.x, WELVEVELInput.instance.users[0].position.y, 0)));
        Vector3 lookVector = new Vector3();
        if (length > 0)
        {
            lookVector = arrowPosition - atom.transform.position;
            lookVector = atom.transform.position + 100 * lookVector; //scales by 100
        }
        else if (length < 0)
        {
            // A point away from the atom: the negative length then turns the arrow toward it.
            lookVector = arrowPosition + (arrowPosition - atom.transform.position);
        }
        return CreateArrow(arrowPosition, lookVector - arrowPosition, length, isTrace);
    }

    /// <summary>
    /// Instantiates the 3dArrow resource at arrowPosition and parents it under objectsToBeDeleted,
    /// which the question coroutines clear after each tail. The arrow looks along lookVector scaled
    /// by length, so a negative length turns it around, and it is stretched to |length| times
    /// HowLongIsAOneUnitVector. Trace arrows get the trace material and sit 1 unit further along z;
    /// other arrows set the meter to their length, while trace arrows set it to 0.
    /// </summary>
    public GameObject CreateArrow(Vector3 arrowPosition, Vector3 lookVector, float length, bool isTrace)
    {
        GameObject spawnArrow    = (GameObject)Instantiate(Resources.Load("3dArrow"), arrowPosition, Quaternion.identity);
        spawnArrow.transform.parent = Game.instance.objectsToBeDeleted;

        if (isTrace) 
        {
            spawnArrow.name      = "TraceArrow";
            spawnArrow.GetComponent<AM_ArrowParameters>().TraceMaterial();
            spawnArrow.transform.position += (Vector3.forward);
        } 
        else
        {
            spawnArrow.name      = "Arrow";
        }

        if (meter != null && !isTrace)
        {
            meter.meterValue = length;
        }
        else if (meter != null)
        {
            meter.meterValue = 0;
        }
        spawnArrow.GetComponent<AM_ArrowParameters>().LookAt(arrowPosition + 100f * lookVector.normalized * length);
        spawnArrow.GetComponent<AM_ArrowParameters>().Stretch(Mathf.Abs(length) * (HowLongIsAOneUnitVector));
        return spawnArrow;
    }

    /// <summary>
    /// Makes a trace arrow at user 0's position, with atom.GetE at that point as its length,
    /// through the three-argument overload.
    /// </summary>
    public GameObject CreateTargetArrow()
    {
        return CreateArrow(new Vector3(WELVEVELInput.instance.users[0].position.x, WELVEVELInput.instance.users[0].position.y, 0), atom.GetE(new Vector3(WELVEVELInput.instance.users[0].position.x, WELVEVELInput.instance.users[0].position.y, 0)), true);
    }

    public void FlashTarget()
    {
        target.SendMessage("Flash");
    }

    /// <summary>
    /// Steps through help cards 0 to 3, each advancing on a held click or Page Down. Cards 0, 1 and
    /// 3 first stay up for minTimeToShowHelp; card 2 instead waits for the success sound. Card 2
    /// demonstrates by growing an arrow at the target's current position to the current question's
    /// target charge, and that arrow is destroyed after card 3.
    /// </summary>
    public IEnumerator ShowHelp()
    {
        Game.instance.acceptInputs = false;
        WELVEVELInput.instance.HideCursor();
        if (WELVEVELData.instance != null) { WELVEVELData.instance.Log(Game.instance.userID, "AM_HelpStart", string.Empty); }

        interactiveHelpCards.SetActive(true);

        // Uses whichever question currentAtom points to on entry, before the calling flow assigns
        // it.
        goalText.GetComponent<MeterCounter>().UpdateMeter(questions[currentAtom].atom.targetCharge);

        for (int i = 0; i < interactiveHelpCards.transform.childCount; i++) { interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false); }
        Transform tempCard = interactiveHelpCards.transform.GetChild(0);
        tempCard.gameObject.SetActive(true);
        yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
        // | rather than || evaluates both checks each frame; either one ends the wait.
        while (!(WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold | (Input.GetKeyDown(KeyCode.PageDown)))) { yield return null; }
        tempCard.gameObject.SetActive(false);

        tempCard = interactiveHelpCards.transform.GetChild(1);
        tempCard.gameObject.SetActive(true);
        yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
        while (!(WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold | (Input.GetKeyDown(KeyCode.PageDown)))) { yield return null; }
        tempCard.gameObject.SetActive(false);

        tempCard = interactiveHelpCards.transform.GetChild(2);
        tempCard.gameObject.SetActive(true);
        Vector3 correctSpot = target.transform.position;
        currentArrow = CreateArrow(correctSpot, (correctSpot - atom.transform.position),
            questions[currentAtom].atom.targetCharge / 10, false);
        for (int i = 2; i <= 10; i++)
        {
            yield return new WaitForSeconds(.1f);
            Destroy(currentArrow);
            currentArrow = CreateArrow(correctSpot, 
                (correctSpot - atom.transform.position),
                questions[currentAtom].atom.targetCharge / 10 * i, false);
        }

        Destroy(currentArrow);
        currentArrow = CreateArrow(correctSpot, 
            (correctSpot - atom.transform.position), 
            questions[currentAtom].atom.targetCharge, false);

        AudioSource.PlayClipAtPoint(Game.instance.sounds.success, Camera.main.transform.position, Game.instance.options.FXVolume);
        yield return new WaitForSeconds(Game.instance.sounds.success.length);
        while (!(WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold | (Input.GetKeyDown(KeyCode.PageDown)))) { yield return null; }
        tempCard.gameObject.SetActive(false);

        tempCard = interactiveHelpCards.transform.GetChild(3);
        tempCard.gameObject.SetActive(true);
        yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
        while (!(WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold | (Input.GetKeyDown(KeyCode.PageDown)))) { yield return null; }
        tempCard.gameObject.SetActive(false);

        Destroy(currentArrow);
        interactiveHelpCards.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Hides a while SpinCogs runs, moves it to spawn and slides it back to its starting position.
    /// Electron trails are zeroed before the jump so the move to spawn draws no trail, and restored
    /// to 1.5 s before the slide. Each frame covers spawnSmoothing of the remaining distance until
    /// within 1 unit: from 100 units at 0.1 that takes 44 frames, so the duration depends on the
    /// frame rate.
    /// </summary>
    private IEnumerator SpawnAtom()
    {
        Game.instance.acceptInputs = false;
        animating = true;
        SpinCogs.instance.Play();
        Vector3 center = a.position;
        a.gameObject.SetActive(false);
        foreach (GameObject electron in atom.electrons)
        {
            electron.transform.Find("electron").GetComponent<TrailRenderer>().time = 0; //turn off trail
        }
        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenItemsWithinQuestion);
        a.position = spawn.position;
        if (Game.instance.sounds.pumpOutAtom != null)
        {
            AudioSource.PlayClipAtPoint(Game.instance.sounds.pumpOutAtom, Camera.main.transform.position, Game.instance.options.FXVolume);
        }
        SpinCogs.instance.Stop();
        a.gameObject.SetActive(true);
        foreach (GameObject electron in atom.electrons)
        {
            electron.transform.Find("electron").GetComponent<TrailRenderer>().time = 1.5f; //turn on trail
        }
        while (Vector3.Distance(a.position, center) > 1.0f)
        {
            a.position = Vector3.Lerp(a.position, center, spawnSmoothing);
            yield return null;
        }
        // Snaps to the exact position to close the gap of under 1 unit that the lerp leaves.
        a.position = center;
        if (Game.instance.sounds.pumpOutAtomClickIntoPlace != null)
        {
            AudioSource.PlayClipAtPoint(Game.instance.sounds.pumpOutAtomClickIntoPlace, Camera.main.transform.position, Game.instance.options.FXVolume);
        }
        animating = false;
    }
}
