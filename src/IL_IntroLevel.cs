using UnityEngine;

/// <summary>
/// Start screen. It creates the session ID and sets the tutorial mode from the dropdown.
/// </summary>
public class IL_IntroLevel : Level {

    #region Class Variables

    public GameObject myCanvas;

	public bool userIDSet;
	public bool sessionIDSet;
	public bool conditionSet;

    private bool FirstUpdate = true;

	public UnityEngine.UI.Dropdown ModeSelector;

    public string tempUserID = string.Empty;
    public string tempSessionID = string.Empty;

    public int left = 10; //Position of the GUI box
    public int top = 10; //Position of the GUI box
    public int textBoxWidth = 200; //size of the Text input field
    public int textBoxHeight = 30; //size of the Text input field
    public int buttonWidth = 120; //size of the GUI button
    public int buttonHeight = 30; //size of the GUI button
    public int spacing = 10; //spacing between items
    public int maxCharacters = 128; //Maximum number of characters allowed in a PlayerID
    public int gridSize = 40;
    public GUIStyle style;
    public int conditionInt = -1;

    public TextCardDeck deck;

    #endregion

    #region MonoBehaviour Functions

    /// <summary>
    /// Creates the session ID and hooks up the mode selector
    /// </summary>
    void Start()
    {
        //Create a randomized 16byte Session ID
        tempSessionID = WELVEVELData.instance.sessionID = WELVEVELData.GenerateGUID();
        WELVEVELData.instance.sessionIDSet = true;

		// Each dropdown change writes the mode to PlayerPrefs, with 1 for tutorial at index 0 and
		// 2 otherwise, and mirrors it into the game options.
		ModeSelector.onValueChanged.AddListener(delegate {ChangeMode(ModeSelector);});

    }

	public void ChangeMode(UnityEngine.UI.Dropdown _dropdown) {
		if(_dropdown.value == 0) {
			PlayerPrefs.SetInt("TutorialMode", 1);
			Game.instance.options.TutorialMode = true;
			Debug.Log (Game.instance.options.TutorialMode);
		} else {
			PlayerPrefs.SetInt("TutorialMode", 2);
			Game.instance.options.TutorialMode = false;
			Debug.Log (Game.instance.options.TutorialMode);
		}
	}
    void Awake()
    {
    }

    /// <summary>
    /// Shows the system cursor and applies the tutorial mode on the first update
    /// </summary>
    void Update()
    {
        // The system cursor is forced on every frame while the custom input cursor is hidden, so
        // the UI can be used with the mouse.
        Cursor.visible = true;
        if(WELVEVELInput.instance != null)
            WELVEVELInput.instance.HideCursor();

		if(FirstUpdate)
			{
				PlayerPrefs.SetInt("TutorialMode", 1);
				Game.instance.options.TutorialMode = true;
				FirstUpdate = false;
			}

    }

    /// <summary>
    /// Fills the fields from the existing game and session IDs when they are present.
    /// </summary>
    void Reset()
    {
        if (Game.instance != null && Game.instance.userID != null)
        {
            tempUserID = Game.instance.userID;
        }
        if (WELVEVELData.instance != null && WELVEVELData.instance.sessionID != null)
        {
            tempSessionID = WELVEVELData.instance.sessionID;
        }
    }

    void OnGUI()
    {
    }

    #endregion

    #region Custom Functions

    public string GenerateUserIDFromTimestamp()
    {
        string timeStamp = WELVEVELData.GetTimeStamp();

        //As backup. time stamp with invalid characters removed.
        timeStamp = timeStamp.Replace(".", string.Empty);

        return timeStamp;
    }
    #endregion
}
