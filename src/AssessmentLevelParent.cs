using UnityEngine;

/// <summary>
/// Logs question 0 as started when reset.
/// </summary>
public class AssessmentLevelParent : Level {
	public TextMesh conditionTextBox;
	public string conditionText = string.Empty;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (conditionTextBox != null) {
			conditionTextBox.text = conditionText;
		}
	}

	public override void Reset ()
	{
		if (WELVEVELData.instance != null) {
			WELVEVELData.instance.Log(Game.instance.userID, "AS_QuestionStart", "0");
		}
	}
}
