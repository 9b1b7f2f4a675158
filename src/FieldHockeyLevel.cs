/*
 * Runs a field hockey level as a series of boards, each holding a universe of charged particles
 * that the player places and then switches on to steer a free particle into a target. currentBoard
 * and currentUniverse are the shared state: LoadBoard and ResetBoard prepare them,
 * SetUniverseActive runs or freezes the universe, and Update mirrors the frozen flag on the
 * button, cogs and textures each frame. Reset picks the flow by research condition, and a target
 * hit reaches DoSuccess, which marks the board won and moves on until DoWinGame ends the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FieldHockeyLevel : Level {

  public FH_FieldHockeyBoard[] boards;
  public FH_Universe currentUniverse;
  public TextMesh questionText;
  /// <summary>
  /// Index into boards of the board in play; LoadBoard's log and question text read it, so set it
  /// before loading a board.
  /// </summary>
  public int currentBoard = 0;
  bool isStarted = false;
  
  public TextCardButton activateButton;
  public TextCardButton resetButton;
  public GameObject interactiveHelpCards;
  public GameObject tempError;
  
  public GameObject successParticle;
  
  public GameObject[] NarrativeOffElements;
  public GameObject[] InteractiveOffElements;
  public GameObject[] ObservationalOffElements;
  
  public Texture2D miteStill;
  public Texture2D miteActive;
  
  public Material inactiveMaterial;
  public Material activeMaterial;
  public GameObject wallpaper;
  
  /// <summary>
  /// Positions for one ion, indexed by worked-example attempt; every ion on a board needs as many
  /// entries as ions[0], which sets the attempt count.
  /// </summary>
  [System.Serializable]
  public class OneIonExampleData
  {
    public Vector3[] locations;
  }
  
  /// <summary>
  /// Worked-example script for one board, matched to boards by index: ions pairs with the board's
  /// dragableParticles in order, and waitTime is how long the activated universe runs before the
  /// attempt is judged.
  /// </summary>
  [System.Serializable]
  public class ExampleData
  {
    public OneIonExampleData[] ions;
    public float waitTime;
  }
  
  public ExampleData[] exampleData;
  /// <summary>
  /// Fraction of the remaining distance an ion covers each frame while being moved in a worked
  /// example.
  /// </summary>
  public float exampleMoveSpeed = 0.3f;
  
  
	// Use this for initialization
	void Start () {
    
    //We want to start all the boards first, however we want to make sure only the first one is active
    for(int i=0; i<boards.Length; i++)
    {
      boards[i].Start();
    }
    boards[currentBoard].gameObject.SetActive(true);
  
	}
	
	// Update is called once per frame
	void Update () {
    // Ctrl+W logs the current placement, resets the board and plays its worked example; Ctrl+Right
    // and Ctrl+Left step between boards.
    if ((Input.GetKey(KeyCode.LeftControl))||(Input.GetKey(KeyCode.RightControl)))
    {
      //Check for Worked Example (ctrl + w)
      if(Input.GetKeyDown(KeyCode.W))
      {
        if (WELVEVELData.instance != null)
        {
          WELVEVELData.instance.Log(
            Game.instance.userID,
            "FH_ResearcherVictory",
            "Q:" + currentBoard + "|" + AtomLocationLogString()
            );
        }
        ResetBoard();
        StartCoroutine("WorkedExample");
      }
    }          

    //Check for Next Board
    if ((Input.GetKey(KeyCode.LeftControl)) || (Input.GetKey(KeyCode.RightControl)))
    {
      if (Input.GetKeyDown(KeyCode.RightArrow))
      {
        NextBoard();
      }
    }
    
    //Check for Prev Board
    if ((Input.GetKey(KeyCode.LeftControl)) || (Input.GetKey(KeyCode.RightControl)))
    {
      if (Input.GetKeyDown(KeyCode.LeftArrow))
      {
        PrevBoard();
      }
    }
    
    
    // Each frame the button texture, cog animation and free particles' mite texture are made to
    // match isFrozen, so anything that flips the flag shows on screen.
    if(currentUniverse != null)
    {
      if(currentUniverse.isFrozen)
      {
        activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.upTexture;
        if(SpinCogs.instance.play == true)
        {
          SpinCogs.instance.Stop();
        }
        if(miteStill != null)
        {
          foreach(FH_ChargedParticle particle in currentUniverse.gameObject.GetComponentsInChildren<FH_ChargedParticle>())
          {
            if(particle.isFree) {particle.Atom2D.material.mainTexture = miteStill;}
          }
        }
      }
      else
      {
        activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.downTexture;
        if(SpinCogs.instance.play == false)
        {
          SpinCogs.instance.Play();
        }
        if(miteActive != null)
        {
          foreach(FH_ChargedParticle particle in currentUniverse.gameObject.GetComponentsInChildren<FH_ChargedParticle>())
          {
            if(particle.isFree) {particle.Atom2D.material.mainTexture = miteActive;}
          }
        }
      }
    }
	}
	
  /// <summary>
  /// Returns true only when every board has isWin set; an empty boards array also returns true.
  /// </summary>
  public bool isAllWin()
  {
    for(int i=0; i<boards.Length; i++)
    {
      if(boards[i].isWin == false)
      {
        return(false);
      }
    }
    return(true);
  }
  
  public void PrevBoard()
  {
    // With every board won, navigating in either direction ends the stage through DoWinGame
    // instead of moving.
    if(isAllWin())
    {
      StartCoroutine("DoWinGame");
      return;
    }
    else
    {
      currentBoard--;
      // Clamping keeps the index in range, so stepping back from board 0 reloads board 0; likewise
      // with 3 boards, Next from board 2 gives 3, clamped back to 2, and the last board reloads.
      currentBoard = Mathf.Clamp(currentBoard, 0, boards.Length-1);
      LoadBoard(currentBoard);
    }
  }
  
  public void NextBoard()
  {
    if(isAllWin())
    {
      StartCoroutine("DoWinGame");
      return;
    }
    else
    {
      currentBoard++;
      currentBoard = Mathf.Clamp(currentBoard, 0, boards.Length-1);
      LoadBoard(currentBoard);
    }
  }

  /// <summary>
  /// Logs completion and blocks input through the stage-complete sequence and a delay, then
  /// advances the game's section; input comes back only outside the observational condition.
  /// </summary>
  public IEnumerator DoWinGame()
  {
    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_LevelComplete",
        string.Empty
        );
    }

    Game.instance.acceptInputs = false;
    
    yield return Game.instance.StartCoroutine("DoStageComplete");
    yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
    Game.instance.NextSection();

    if (Game.instance.options.condition != ResearchCondition.Observational)
    {
      Game.instance.acceptInputs = true;
    }

    yield return null;
  }
  
  public void LoadBoard(int boardToLoad)
  {
    LoadBoard(boards[boardToLoad].gameObject);
  }

  /// <summary>
  /// Disables every board, enables the chosen one, points currentUniverse at its universe and
  /// broadcasts Reset through its hierarchy. The log and the "N of M" text come from currentBoard,
  /// not the argument: currentBoard 1 with 5 boards shows "2 of 5".
  /// </summary>
  public void LoadBoard(GameObject boardToLoad)
  {
    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_QuestionStart",
        currentBoard.ToString()
        );
    }

    for (int i = 0; i < boards.Length; i++)
    {
      boards[i].gameObject.SetActive(false);
    }
    boardToLoad.SetActive(true);
    questionText.text = (currentBoard + 1).ToString() + " of " + boards.Length;
    
    currentUniverse = boardToLoad.GetComponent<FH_FieldHockeyBoard>().universe;

    boardToLoad.BroadcastMessage("Reset");

    foreach(FH_DragIon dragIon in currentUniverse.gameObject.GetComponentsInChildren<FH_DragIon>())
    {
      dragIon.isDraggable = true;
    }

    // Placed particles start inactive, so AtomLocationLogString reports them as inactive until a
    // worked example sets isActive.
    foreach(FH_ChargedParticle chargedParticle in currentUniverse.gameObject.GetComponentsInChildren<FH_ChargedParticle>())
    {
      if (!chargedParticle.isFree)
      {
        chargedParticle.isActive = false;
      }
    }
    
    activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.upTexture;
  }
  
  /// <summary>
  /// Observational flow: input and cursor stay off throughout, the help cards are shown, then each
  /// board's worked example plays in turn.
  /// </summary>
  public IEnumerator RunSimulation()
  {
    //set some variables in simulation case
    Game.instance.acceptInputs = false;
    WELVEVELInput.instance.HideCursor();
    
    //activate help screens
    yield return StartCoroutine("ShowHelp");
    LoadBoard(currentBoard);
    
    //progress through each question one at a time
    currentBoard = 0;
    // The loop advances only through WorkedExample's success path; once every board is won DoSuccess
    // ends the level, and a board without example data ends the run.
    while(currentBoard < boards.Length)
    {
      yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
      if(currentBoard >= exampleData.Length) {break;}
      yield return StartCoroutine("WorkedExample");
      if(isAllWin()) {yield break;}
    
    }
    yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
    //Victory!
    yield return StartCoroutine("DoWinGame");
    
    yield return null;
  }
  
  /// <summary>
  /// Interactive and gamified flow: blocks input while the help cards run, then loads the current
  /// board and hands control and the cursor to the player.
  /// </summary>
  public IEnumerator DoInteraction()
  {
    //handle scene interaction prior to child actions
    Game.instance.acceptInputs = false;
    
    WELVEVELInput.instance.HideCursor();
    
    //Activate help screens
    yield return StartCoroutine("ShowHelp");
    
    //other gameplay stuff, no events - activate first board
    LoadBoard(currentBoard);
    Game.instance.acceptInputs = true;
    WELVEVELInput.instance.ShowCursor();
    yield return null;
  }
  
  /// <summary>
  /// Plays the scripted placement for currentBoard: each ion is moved to its location, the universe
  /// runs for waitTime seconds, and if it is still running the try-again sequence plays and the
  /// board resets. A target hit freezes the universe through DoSuccess, so that step is skipped.
  /// </summary>
  public IEnumerator WorkedExample()
  {
    Game.instance.acceptInputs = false;

    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_WorkedExampleStart",
        currentBoard.ToString()
        );
    }

    int currentLocation = 0;
    while(currentLocation < exampleData[currentBoard].ions[0].locations.Length)
    {
    //for conditions other than observational, when we repeat the worked examples,
    //we just do the last example for each question.
    if (Game.instance.options.condition != ResearchCondition.Observational)
    {
      // Outside the observational condition each pass jumps to the last attempt, which also ends
      // the loop after one pass; with 3 locations, observational plays attempts 0, 1 and 2, the
      // others only attempt 2.
      currentLocation =
        exampleData[currentBoard].ions[0].locations.Length - 1;
    }

    // ions[i] pairs with the example's ions[i], so the board needs at least as many draggable
    // particles as the example has ions.
    FH_DragIon[] ions = boards[currentBoard].dragableParticles;
    int currentIon = 0;
    while (currentIon < exampleData[currentBoard].ions.Length)
    {
      if(Game.instance.sounds.dragStart != null)
      {
        AudioSource.PlayClipAtPoint(Game.instance.sounds.dragStart,
          Camera.main.transform.position,
          Game.instance.options.FXVolume);
      }
        FH_DragIon tempIon = ions[currentIon];
        // Each frame the ion covers exampleMoveSpeed of the remaining gap until it is within √2
        // units (squared distance 2), then snaps; from 10 units at 0.3 it takes six frames: 7,
        // 4.9, 3.43, 2.40, 1.68, 1.18.
        while(Vector3.SqrMagnitude(tempIon.transform.position - exampleData[currentBoard].ions[currentIon].locations[currentLocation]) > 2)
    	  {
    	    tempIon.transform.position =
    	      Vector3.Lerp(tempIon.transform.position,
    	                   exampleData[currentBoard].ions[currentIon].locations[currentLocation],
    	                   exampleMoveSpeed);
    	    yield return null;
    	  }
    	  tempIon.transform.position =
          exampleData[currentBoard].ions[currentIon].locations[currentLocation];
          
    	  // Marking the ion active makes the location log report its position rather than
    	  // "inactive".
    	  tempIon.GetComponent<FH_ChargedParticle>().isActive = true;
    	  
        if(Game.instance.sounds.dragEnd != null)
        {
          AudioSource.PlayClipAtPoint(Game.instance.sounds.dragEnd,
            Camera.main.transform.position,
            Game.instance.options.FXVolume);
        }
        yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
        currentIon++;
      }
      
      yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
      
      //Toggle Active
      if(currentUniverse.isFrozen)
      {
        // Toggled only when frozen, so a universe that is already running is not switched off.
        ToggleUniverseActive();
      }
      
      yield return new WaitForSeconds(exampleData[currentBoard].waitTime);
      
      //Try Again
      if (!currentUniverse.isFrozen)
      {
        // A universe still running after waitTime means no target hit froze it, which counts as a
        // miss.
        yield return Game.instance.StartCoroutine("DoTryAgain");
        ResetBoard();
      }
    
      yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
      
      currentLocation++;
    }

    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_WorkedExampleEnd",
        currentBoard.ToString()
        );
    }

    if (Game.instance.options.condition != ResearchCondition.Observational)
    {
      Game.instance.acceptInputs = true;
    }

    yield return null;
  }

  /// <summary>
  /// Returns to the first board before base.Reset and loops the alternate lab ambience on the main
  /// camera when both the clip and an AudioSource exist. Narrative skips to the next section, while
  /// the other conditions hide their element sets and start their flow.
  /// </summary>
  public override void Reset()
  {
    currentBoard = 0;

    base.Reset();
    
    if(Game.instance.sounds.labAmbienceAlt != null &&
       Camera.main.gameObject.GetComponent<AudioSource>() != null)
    {
      Camera.main.gameObject.GetComponent<AudioSource>().clip = Game.instance.sounds.labAmbienceAlt;
      Camera.main.gameObject.GetComponent<AudioSource>().loop = true;
      Camera.main.gameObject.GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;
      Camera.main.gameObject.GetComponent<AudioSource>().Play();
    }

    if(Game.instance.options.condition == ResearchCondition.Narrative)
    {
      Game.instance.NextSection();
    }
    else if(Game.instance.options.condition == ResearchCondition.Observational)
    {
      foreach(GameObject go in ObservationalOffElements)
      {
        go.SetActive(false);
      }
      StartCoroutine("RunSimulation");
    }
    else if (Game.instance.options.condition == ResearchCondition.Interactive)
    {
      foreach(GameObject go in InteractiveOffElements)
      {
        go.SetActive(false);
      }
      StartCoroutine("DoInteraction");
    }
    else if (Game.instance.options.condition == ResearchCondition.Gamified)
    {
      foreach(GameObject go in NarrativeOffElements)
      {
        go.SetActive(false);
      }
      StartCoroutine("DoInteraction");
    }
  }
  
  /// <summary>
  /// Returns the current board to its editing state: freezes the universe, broadcasts Reset through
  /// the board, re-enables dragging and marks placed particles inactive, then logs the restored
  /// layout.
  /// </summary>
  public void ResetBoard()
  {
    SetUniverseActive(false);

    boards[currentBoard].BroadcastMessage("Reset");

    foreach(FH_DragIon dragIon in currentUniverse.gameObject.GetComponentsInChildren<FH_DragIon>())
    {
      dragIon.isDraggable = true;
    }
    
    foreach(FH_ChargedParticle chargedParticle in currentUniverse.gameObject.GetComponentsInChildren<FH_ChargedParticle>())
    {
      if (!chargedParticle.isFree)
      {
        chargedParticle.isActive = false;
      }
    }

    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_UniverseReset",
        "Q:" + currentBoard + "|" + AtomLocationLogString()
        );
    }

    activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.upTexture;

  }
  
  /// <summary>
  /// Running the universe logs the layout first, then locks dragging and broadcasts Play. Freezing
  /// logs before anything moves back, so the log records where particles were when stopped, then
  /// unlocks dragging and resets each free particle.
  /// </summary>
  public void SetUniverseActive(bool makeActive)
  {
    if (makeActive)
    {
      if (WELVEVELData.instance != null)
      {
        WELVEVELData.instance.Log(
          Game.instance.userID,
          "FH_UniverseActivated",
          "Q:" + currentBoard + "|" + AtomLocationLogString()
          );
      }

      currentUniverse.isFrozen = false;

      foreach (FH_DragIon dragIon in currentUniverse.gameObject.GetComponentsInChildren<FH_DragIon>())
      {
        dragIon.isDraggable = false;
      }
      
      wallpaper.GetComponent<Renderer>().material = activeMaterial;
      
      if(Game.instance.sounds.activateField != null)
      {
        AudioSource.PlayClipAtPoint(Game.instance.sounds.activateField,
          Camera.main.transform.position,
          Game.instance.options.FXVolume);
      }
      
      activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.downTexture;

      currentUniverse.BroadcastMessage("Play");
      
      

    }
    else
    {
      if (WELVEVELData.instance != null)
      {
        WELVEVELData.instance.Log(
          Game.instance.userID,
          "FH_UniverseDeactivated",
          "Q:" + currentBoard + "|" + AtomLocationLogString()
          );
      }

      currentUniverse.isFrozen = true;
      
      currentUniverse.BroadcastMessage("Stop");
      
      wallpaper.GetComponent<Renderer>().material = inactiveMaterial;
      
      if(Game.instance.sounds.deactivateField != null)
      {
        AudioSource.PlayClipAtPoint(Game.instance.sounds.deactivateField,
          Camera.main.transform.position,
          Game.instance.options.FXVolume);
      }
      
      foreach (FH_DragIon dragIon in currentUniverse.gameObject.GetComponentsInChildren<FH_DragIon>())
      {
        dragIon.isDraggable = true;
      }
      
      foreach (FH_ChargedParticle particle in currentUniverse.gameObject.GetComponentsInChildren<FH_ChargedParticle>())
      {
        // Free particles go back through their own Reset, while placed ones are left where they
        // are.
        if(particle.isFree) {particle.Reset();}
      }
      
      activateButton.GetComponent<Renderer>().material.mainTexture = activateButton.upTexture;
      
      currentUniverse.BroadcastMessage("Stop");
    }
  }
  
  public void ToggleUniverseActive()
  {
    if(currentUniverse.isFrozen == false)
    {
      SetUniverseActive(false);
    }
    else
    {
      SetUniverseActive(true);
    }
  }

  /// <summary>
  /// Builds one log entry from the universe's particles in hierarchy order, with i counting each
  /// one found. A placed active particle adds its position and charge, an inactive one adds
  /// "inactive" and its charge, and an active free one adds nothing but still uses an index, e.g.
  /// "A:0:&lt;pos&gt;|C:0:&lt;charge&gt;|A:1:inactive|C:1:&lt;charge&gt;|".
  /// </summary>
  private string AtomLocationLogString()
  {
    string logData = string.Empty;

    int i = 0;
    foreach (FH_ChargedParticle chargedParticle in currentUniverse.GetComponentsInChildren<FH_ChargedParticle>())
    {
      if (chargedParticle.isActive)
      {
        if (!chargedParticle.isFree)
        {
          logData += "A:" + i + ":" + chargedParticle.transform.position.ToString() + "|";
          logData += "C:" + i + ":" + chargedParticle.charge.ToString() + "|";
        }
      }
      else
      {
        logData += "A:" + i + ":inactive|";
        logData += "C:" + i + ":" + chargedParticle.charge.ToString() + "|";
      }
      i++;
    }
    return logData;
  }

  /// <summary>
  /// Started by FH_Target when a free particle reaches it: logs the hit, spawns the effect at the
  /// particle, marks the board won and freezes the universe. After the victory sequence and a delay
  /// it either ends the stage or advances with NextBoard.
  /// </summary>
  public IEnumerator DoSuccess(FH_ChargedParticle particle)
  {

    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_CorrectAnswer",
        "Q:" + currentBoard + "|" + AtomLocationLogString()
        );
    }

    if (successParticle != null)
    {
        Instantiate(successParticle, particle.transform.position, Quaternion.identity);
    }
    boards[currentBoard].isWin = true;
    // Freezing here is also what lets WorkedExample skip its try-again step.
    SetUniverseActive(false);

    yield return Game.instance.StartCoroutine("DoVictory");
    yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);

    if (isAllWin())
    {
      yield return StartCoroutine("DoWinGame");
    }
    else
    {
      NextBoard();
    }
    yield return null;
  }

  /// <summary>
  /// Shows the children of interactiveHelpCards one at a time, after first hiding them all. Each
  /// card stays for at least minTimeToShowHelp seconds, then until the mouse user's click hold or a
  /// PageDown press, checked once per frame. Input is restored afterwards only outside the
  /// observational condition.
  /// </summary>
  public IEnumerator ShowHelp()
  {
    //set game parameters
    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_HelpStart",
        string.Empty
        );
    }

    Game.instance.acceptInputs = false;
    
    //disable help text cards
    interactiveHelpCards.SetActive(true);
    for(int i=0; i<interactiveHelpCards.transform.childCount; i++)
    {
      interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
    }
    
    foreach(Transform card in interactiveHelpCards.transform)
    {
      //Display Cards
      card.gameObject.SetActive(true);
      
      //Wait a minimal amount of time to read
      yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);
      
      
      //Check for "dismissal" of card
      //				( At current, this is any input from the mouse or page down)
      while((WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold == false) && (Input.GetKeyDown(KeyCode.PageDown) == false))
      {
        yield return null;
      }
      
      //Turn off card
      card.gameObject.SetActive(false);
    }
    
    //End help commentary
    interactiveHelpCards.SetActive(false);
    if (Game.instance.options.condition != ResearchCondition.Observational)
    {
      Game.instance.acceptInputs = true;
    }

    if (WELVEVELData.instance != null)
    {
      WELVEVELData.instance.Log(
        Game.instance.userID,
        "FH_HelpEnd",
        string.Empty
        );
    }

    yield return null;
  }
}
