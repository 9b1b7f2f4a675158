using UnityEngine;

/// <summary>
/// All is -1, so it can never equal a concrete condition value.
/// </summary>
public enum ResearchCondition
{
	All = -1,
	Control = 0,
	Observational = 1,
	Interactive = 2,
	NonEmbodied = 3,
	Gamified = 4,
	Treatment = 5,
	Text = 6,
	A = 7,
	Narrative = 8
}

public class Level : MonoBehaviour {
	#region classes and custom types
	public static Level currentLevel;
	#endregion

	#region variables for unity
	public ResearchCondition[] conditions;
	#endregion

	#region MonoBehavior functions
	// Use this for initialization
	void Start () {
	}
	#endregion

	#region custom functions
	public virtual void GarbageCollection() {
		if (Game.instance != null) {
			foreach (Transform curTrans in Game.instance.objectsToBeDeleted) 
			{
				Object.Destroy (curTrans.gameObject);
			}
		}
	}

	/// <summary>
	/// Base reset. It stops coroutines, logs, destroys the queued objects and clears every user's
	/// click state, so no press carries over.
	/// </summary>
	public virtual void Reset() {
		Debug.Log("LevelReset: " + this.gameObject.name);
		StopAllCoroutines ();
		if (WELVEVELData.instance != null) {
			WELVEVELData.instance.Log(Game.instance.userID, "LevelReset", this.gameObject.name);
		}
		GarbageCollection ();

		for (int i = 0; i < WELVEVELInput.instance.users.Length; i++) {
			WELVEVELInput.instance.users [i].click = false;
			WELVEVELInput.instance.users [i].clickHold = false;
		}
	}

	/// <summary>
	/// Helper function to check and see if this level should be played in a certain condition
	/// </summary>
	/// <returns><c>true</c>, if condition was hased, <c>false</c> otherwise.</returns>
	/// <param name="conditionToCheckFor">Condition to check for.</param>
	public bool IsCondition(ResearchCondition conditionToCheckFor)
	{
		// A level with no conditions listed is never played.
		if (conditions == null || conditions.Length <= 0) {
			return false;
		}
		for (int i = 0; i < conditions.Length; i++) {
			// Listing All makes the level match any condition.
			if(conditions[i] == ResearchCondition.All || conditions[i] == conditionToCheckFor)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}
