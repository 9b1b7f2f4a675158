/*
 * Advances atomLevel to its next atom when clicked while Game accepts inputs.
 */
using UnityEngine;

public class AL_NextAtomButton : MonoBehaviour {
	
	public AL_AtomLevel atomLevel;
	
	void OnMouseUp () {
		if (Game.instance.acceptInputs)
			atomLevel.NextAtom();
	}
}
