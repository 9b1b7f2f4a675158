/*
 * Runs the section start screen. A web request made through TestLogin decides whether ContinueLoad
 * goes ahead, and LoadSection builds a session ID and user ID before loading a scene. The session
 * ID comes from the input field or a generated GUID, and the user ID appends the user name or
 * _USER to it. IsSingleton hides the section controls and makes LoadSection load scene 1;
 * ContinueLoad sets it after a successful request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class UI_SectionLoader : MonoBehaviour
{
    public bool IsSingleton;
    /// <summary>
    /// Requested by GrabTestData with a plain GET.
    /// </summary>
    public string TestWebScriptURL = "https://dev.sample-studio.example/builds/ef/scripts/testme.php";
    
    public InputField _myInput;
    public InputField _myUserName;
    
    public Text DebugWindow;
    public GameObject LoadingBlock;
    public Slider mySlider;
    public Text mySectionLabel;
    public Text mySectionValue;
    public GameObject SessionIDField;
    public GameObject GenerateIDButton;

    /// <summary>
    /// Only GrabTestData sets this, so ContinueLoad treats the player as not logged in until a
    /// request has finished without error.
    /// </summary>
    private bool DidLogin;
    
    // Use this for initialization
    void Start () {
        DidLogin = false;
        if (IsSingleton)
        {
            SessionIDField.SetActive(false);
            GenerateIDButton.SetActive(false);
            mySlider.gameObject.SetActive(false);
            mySectionLabel.gameObject.SetActive(false);
            mySectionValue.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () {
        
	}
    
    public void Login()
    {
    }
    
    public void TestLogin()
    {
        Debug.Log("Starting Web Test");
        StartCoroutine(GrabTestData());
    }

    public void ContinueLoad()
    {
        if (!DidLogin)
        {
            Debug.Log("Returning to Main Menu");
            LoadingBlock.SetActive(false);
            // Without a login, the loading block and its first child are hidden, returning to the
            // menu view.
            LoadingBlock.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("Proceeding with load");
            IsSingleton = true;
            LoadSection();
        }
    }

    IEnumerator GrabTestData()
    {
        // The first child stays hidden while the request runs and is shown once it finishes,
        // whatever the outcome.
        LoadingBlock.transform.GetChild(0).gameObject.SetActive(false);
        LoadingBlock.SetActive(true);
        Debug.Log("Starting Assigning WWW Object");
        WWW testGET = new WWW(TestWebScriptURL);

        Debug.Log("Yielding for download");
        // Yielding the WWW object resumes the coroutine only after the download has finished or
        // failed.
        yield return testGET;

        Debug.Log("Download yielded");
        LoadingBlock.transform.GetChild(0).gameObject.SetActive(true);
        if (!string.IsNullOrEmpty(testGET.error))
        {
            Debug.Log("File failed!");
            DebugWindow.text = "Login failed.\nPlease retry.";
            DidLogin = false;
            Debug.Log(testGET.error);
        }
        else
        {
            Debug.Log("File successfully obtained!");
            // Any error-free reply counts as a login, and its body is shown as it is.
            DebugWindow.text = testGET.text;
            DidLogin = true;
        }
    }

    public void LoadSection()
    {
        Debug.Log("Attempting section load!");
        if (_myInput.text != string.Empty)
        {
            Debug.Log("Session ID not null");
            // Only a typed session ID is saved to PlayerPrefs; the generated one in the other
            // branch is not.
            PlayerPrefs.SetString("SessionID", _myInput.text);
            if (_myUserName.text == string.Empty)
            {
                // With session ID abc and no user name the user ID is abc_USER; with name u it is
                // abc_u.
                Game.instance.userID = _myInput.text + "_USER";
            }
            else
            {
                Game.instance.userID = _myInput.text + "_" + _myUserName.text;
            }
            WELVEVELData.instance.sessionID = _myInput.text;
            WELVEVELData.instance.sessionIDSet = true;
        }
        else
        {
            WELVEVELData.instance.sessionID = WELVEVELData.GenerateGUID();
            WELVEVELData.instance.sessionIDSet = true;
            if (_myUserName.text == string.Empty)
            {
                Debug.Log("No session ID. Generated the following values:");
                Game.instance.userID = WELVEVELData.instance.sessionID + "_USER";
            }
            else
            {
                Game.instance.userID = WELVEVELData.instance.sessionID + "_" + _myUserName.text;
            }
        }
        Debug.Log(WELVEVELData.instance.sessionID);
        Debug.Log(Game.instance.userID);
        if (IsSingleton)
        {
            Debug.Log("Loading Singleton Section");
            SceneManager.LoadScene(1);
        }
        else if((int)mySlider.value < 7)
        {
            Debug.Log("Loading Section " + mySlider.value.ToString());
            // A slider value below 7 loads the scene with that build index; 7 or more loads
            // nothing.
            SceneManager.LoadScene((int)mySlider.value);
        }
    }

    public void GenerateSessionID()
    {
        // Fills the input, so a later LoadSection uses this ID and saves it.
        _myInput.text = WELVEVELData.GenerateGUID();
        Debug.Log(_myInput.text);
    }
}
