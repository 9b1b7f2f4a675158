using UnityEngine;

public class AL_NextAtomButton : MonoBehaviour {
	
	public AL_AtomLevel atomLevel;
	
	public AL_NextAtomButton () {}
	
	/// <summary>
	/// Ignored while inputs are locked.
	/// </summary>
	void OnMouseUp () {
		if (Game.instance.acceptInputs)
			atomLevel.NextAtom();
	}
}
