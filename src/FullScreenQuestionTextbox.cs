/*
 * Shows pages of image-based questions full screen through OnGUI, each answered by a text area or
 * a one-column grid of image choices, and logs answers through WELVEVELData. A question is saved
 * by its button, or by PageUp/PageDown, which saves the first unsaved one. Once every question on
 * a page is saved the page advances, and past the last page the section ends through
 * Game.instance.NextSection. Pages whose conditions exclude the current research condition are
 * skipped while drawing. Control-key shortcuts move between sections and pages or reset all
 * answers.
 */
using UnityEngine;

public class FullScreenQuestionTextbox : Level {
		public string tempText;
		public Texture2D background;
		public QuestionPage[] questionPages;
		public int currentPage;

		public GUIStyle questionStyle;
		public GUIStyle textStyle;
		public GUIStyle MCStyle;
		public GUIStyle buttonStyle;
		public Texture2D savedFeedback;

		public int topPadding;

		int userInt;


		//safety vars
		public int left = 10;
		public int top = 10;
		/// <summary>
		/// Pixel gap between a question's image, answer area and save button, and between the two
		/// columns.
		/// </summary>
		public int spacing = 10;
		public int maxCharacters = 215;
		/// <summary>
		/// When false, nothing is drawn and the cursor is hidden. It is cleared on leaving the
		/// section and set again by Reset.
		/// </summary>
		public bool show = true;


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Clears every answer and saved flag on all pages and returns to page 0, then runs the base
	/// Level reset.
	/// </summary>
	public override void Reset ()
	{
		Debug.Log ("RESET");
		show = true;
		tempText = string.Empty;
		currentPage = 0;
		for (int i = 0; i < questionPages.Length; i++) {
			for (int j = 0; j < questionPages[i].questionData.Length; j++) {
				questionPages[i].questionData[j].userAnswer = string.Empty;
				questionPages[i].questionData[j].isSaved = false;
			}
		}
		base.Reset ();
	}

	void OnGUI() {
		int i = 0;
		int j = 0;
		
		//Keyboard Input
		Event currentEvent = Event.current;
		
		// Each shortcut calls Use so the key press is not also delivered to the text area or other
		// controls.
		if(currentEvent.type == EventType.KeyDown && Event.current.control && currentEvent.keyCode == KeyCode.UpArrow)
		{
			currentEvent.Use();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "ResearcherPreviousSection", string.Empty);
			}
			show = false;
			Game.instance.PreviousSection();
			// Deactivating this object stops its OnGUI once control has been handed to Game.
			gameObject.SetActive(false);
		}
		else if(currentEvent.type == EventType.KeyDown && Event.current.control && currentEvent.keyCode == KeyCode.DownArrow)
		{
			currentEvent.Use();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "ResearcherNextSection", string.Empty);
			}
			show = false;
			Game.instance.NextSection();
			gameObject.SetActive(false);
		}
		else if(currentEvent.type == EventType.KeyDown && Event.current.control && currentEvent.keyCode == KeyCode.RightArrow)
		{
			currentEvent.Use();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "ResearcherNextQuestion", string.Empty);
			}
			currentPage ++;
			// Clamping keeps the index in 0..Length-1, so Ctrl+Right on the last page stays there
			// instead of ending the section as NextPage would.
			currentPage = Mathf.Clamp(currentPage, 0, questionPages.Length - 1);
		}
		else if(currentEvent.type == EventType.KeyDown && Event.current.control && currentEvent.keyCode == KeyCode.LeftArrow)
		{
			currentEvent.Use();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "ResearcherPreviousQuestion", string.Empty);
			}
			currentPage --;
			currentPage = Mathf.Clamp(currentPage, 0, questionPages.Length - 1);
		}
		else if(currentEvent.type == EventType.KeyDown && Event.current.control && currentEvent.keyCode == KeyCode.R)
		{
			currentEvent.Use();
			if (WELVEVELData.instance != null) {
				WELVEVELData.instance.Log(Game.instance.userID, "ResearcherReset", string.Empty);
			}
			Reset();
		}
		else if (show && Event.current.type == EventType.KeyDown) {
			if (currentEvent.keyCode == KeyCode.PageUp || currentEvent.keyCode == KeyCode.PageDown) {
				SaveQuestion();
			}
		}
		//End Keyboard Input
		if (show) {
			//display Cursor
			if (Cursor.visible == false) {
				Cursor.visible = true;
			}
			//Display Cursor (stops stupid bug from happening)
			if (WELVEVELInput.instance != null) {
				WELVEVELInput.instance.HideCursor();
			}

			//Draw Background Image
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height), background);
			
			//Calculate Positions
			//Get total height of row
			int rowHeight = questionPages[currentPage].questionData[0].questionImage.height;
			int questionWidth = questionPages[currentPage].questionData[0].questionImage.width;
			int textboxWidth = questionPages[currentPage].questionData[0].questionImage.width;
			int textAreaHeight = 180; //Matches with GUI
			int buttonWidth = buttonStyle.active.background.width;
			int buttonHeight = buttonStyle.active.background.height;

			//Determine the number of textboxes/choice selections
			int numQuestions = questionPages[currentPage].questionData.Length;
			int textboxesWidth = textboxWidth;
			// Height of one column: 180-pixel answer area, image row and button, with two gaps. It
			// is used to centre the column vertically.
			int columnHeight = textAreaHeight + spacing + rowHeight + spacing + buttonHeight;
			
			int xPosition;
			if (questionPages[currentPage].questionData.Length == 1) {
				// Example: a screen width of 1920 and an image width of 800 give x 560 for one
				// centred column.
				xPosition = Screen.width/2 - (  (textboxesWidth) /2  ); //Center
			}
			else if (questionPages[currentPage].questionData.Length == 2) {
				// For two columns, the first starts a full width plus half a gap left of centre.
				// With width 1920, image 800 and spacing 10 that is 960 - 805 = 155, and the
				// second column starts at 155 + 810 = 965.
				xPosition = Screen.width/2 - (  (textboxesWidth + spacing/2)  ); //Center for Two columns
			}
			else {
				Debug.Log("ERROR: More than 2 questions per page not currently supported.");
				xPosition = Screen.width/2 - (  (textboxesWidth) /2  ); //Center
			}
			//Clamp the current page
			currentPage = Mathf.Clamp(currentPage, 0, questionPages.Length - 1);
			// Records the page before drawing so the loop can stop once a save or skip has moved
			// to another page.
			int page = currentPage;

			for (i = 0; i < questionPages[currentPage].questionData.Length; i++) {
				
				//Next Condition
				if(!questionPages[currentPage].IsCondition(Game.instance.options.condition)) {
					NextPage();
					break;
				}

				int yPosition = topPadding + Screen.height/2 - (columnHeight)/2;

				GUI.Label(new Rect(xPosition, yPosition, questionWidth, rowHeight), questionPages[currentPage].questionData[i].questionImage, questionStyle);
				yPosition += rowHeight + spacing;
				// Cleared before each control so the check after it reflects only this question's
				// edit.
				GUI.changed = false;
				
				if (questionPages[currentPage].questionData[i].choices.Length == 0) {

					// Naming and focusing the text area every frame keeps typing directed into it.
					GUI.SetNextControlName("Text1");
					questionPages[currentPage].questionData[i].userAnswer = GUI.TextArea(new Rect(xPosition, yPosition, textboxWidth, textAreaHeight), questionPages[currentPage].questionData[i].userAnswer, textStyle);
					GUI.FocusControl("Text1");
					yPosition += textAreaHeight + spacing;
					// Editing after saving clears the saved mark, so the page cannot advance until
					// the answer is saved again.
					if (GUI.changed) {
						questionPages[currentPage].questionData[i].isSaved = false;
					}
					if (GUI.Button(new Rect(xPosition + questionWidth - buttonWidth, yPosition, buttonWidth, buttonHeight), " ", buttonStyle)) {
						SaveQuestion(i);
					}
				}
				else {
					
					//Determine choice line height
					int textHeight = 0;
					for (j = 0; j < questionPages[currentPage].questionData[i].choices.Length; j++) {
						textHeight += questionPages[currentPage].questionData[i].choices[j].height;
					}
					int ans;
					// userAnswer stores the selected index as text. Anything that does not parse
					// as an integer becomes -1, meaning no selection.
					if (int.TryParse(questionPages[currentPage].questionData[i].userAnswer, out ans) == false ) { //Check if the question has been asked before
						ans = -1;
					}
					
					// One column whose height is the sum of all choice image heights and whose
					// width is the first choice's width. The chosen index is stored back as a
					// string.
					questionPages[currentPage].questionData[i].userAnswer = GUI.SelectionGrid(new Rect(xPosition, yPosition, questionPages[currentPage].questionData[i].choices[0].width, textHeight), ans, questionPages[currentPage].questionData[i].choices, 1, MCStyle).ToString();

					if (GUI.changed) {
						questionPages[currentPage].questionData[i].isSaved = false;
					}
					yPosition += textHeight + spacing;
					if (GUI.Button(new Rect(xPosition + questionWidth - buttonWidth, yPosition, buttonWidth, buttonHeight), " ", buttonStyle)) {
						SaveQuestion(i);
					}
				}
				// A save may have advanced the page, so drawing stops before this question index
				// is used on the new page.
				if (currentPage != page) break;

				//Check if answer has been successfully saved
				if (questionPages[currentPage].questionData[i].isSaved) {
					// The saved marker sits just above the save button, aligned to the column's
					// right edge.
					GUI.Label(new Rect(xPosition + questionWidth - savedFeedback.width, yPosition - savedFeedback.height - spacing, savedFeedback.width, savedFeedback.height), savedFeedback);
				}

				xPosition += questionWidth + spacing;
			}
		}
		else {
			if (Cursor.visible == true) {
				Cursor.visible = false;
			}
		}
	}

	/// <summary>
	/// Saves the current question marked as "not saved".
	/// </summary>
	void SaveQuestion() {
		int i = 0;
		for (i = 0; i < questionPages[currentPage].questionData.Length; i++) {
			if (!questionPages[currentPage].questionData[i].isSaved) {
				break;
			}
		}

		// i reaches the count only when no question on the page is unsaved.
		if (i >= questionPages[currentPage].questionData.Length) {
			Debug.Log("ERROR: All questions are already saved! Saving last question again.");
			SaveQuestion(questionPages[currentPage].questionData.Length - 1);
		}
		else {
			SaveQuestion(i);
		}
	}

	/// <summary>
	/// Saves the specified question as the user's answer.
	/// </summary>
	/// <param name="questionNumber">Question number.</param>
	void SaveQuestion(int questionNumber) {
		// Text questions reject an empty answer and choice questions reject "-1". In either case
		// nothing is logged or marked saved.
		if (questionPages[currentPage].questionData[questionNumber].choices.Length == 0) {
			if (questionPages[currentPage].questionData[questionNumber].userAnswer == string.Empty) {
				Debug.Log("ERROR: Empty answer entered.");
				return;
			}
		}
		else if (questionPages[currentPage].questionData[questionNumber].userAnswer == "-1") {
			Debug.Log("ERROR: Empty answer entered.");
			return;
		}
		
		if(WELVEVELData.instance != null) {
			// The entry packs object name, page, question index and answer, for example
			// S:Quiz|P:0|Q:1|A:2.
			WELVEVELData.instance.Log(Game.instance.userID, "QuestionEntered", "S:" + gameObject.name + "|P:" + currentPage + "|Q:" + questionNumber + "|A:" + questionPages[currentPage].questionData[questionNumber].userAnswer);
		}
		else {
			Debug.Log("ERROR: Could not save answer. WELVEVELData not instantiated.");
		}
		
		// Marked saved even when the log is unavailable, so the page can still advance.
		questionPages[currentPage].questionData[questionNumber].isSaved = true;

		NextQuestion();
	}

	/// <summary>
	/// Advances to the next page or section.
	/// </summary>
	void NextPage() {
		currentPage ++;
		// Past the last page the section ends; currentPage is left equal to Length while show is
		// false.
		if (currentPage >= questionPages.Length) {
			show = false;
			Game.instance.NextSection();
		}
	}

	/// <summary>
	/// Checks if all questions are saved to next question.
	/// </summary>
	void NextQuestion() {
		for(int i = 0; i < questionPages[currentPage].questionData.Length; i++) {
			if (!questionPages[currentPage].questionData[i].isSaved) {
				return;
			}
		}
		
		NextPage();
	}
	
	[System.Serializable]
	public class FullScreenQuestion {
		public Texture2D questionImage;
		public Texture2D[] choices;
		public string userAnswer;
		public bool isSaved;
	}

	[System.Serializable]
	public class QuestionPage {
		public ResearchCondition[] conditions;
		public FullScreenQuestion[] questionData;
		
		/// <summary>
		/// True if any listed condition is All or equals the given one. A null or empty list
		/// matches nothing, so such a page is skipped whenever OnGUI reaches it.
		/// </summary>
		public bool IsCondition(ResearchCondition conditionToCheckFor) {
			if (conditions != null && conditions.Length > 0) {
				for (int i = 0; i < conditions.Length; i++) {
					if (conditions[i] == ResearchCondition.All || conditions[i] == conditionToCheckFor) {
						return true;
					}
				}
			}
			
			return false;
		}
	}
}
