using UnityEngine;

public class AL_Background : MonoBehaviour {
	
	public AL_Atom atom;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnMouseOver () {
		// Hovering the background undoes the slowing and growing that hovering the atom's drag
		// controls turns on.
		if (Game.instance.acceptInputs && atom != null) {
			atom.SlowElectrons(false);
			atom.GrowElectrons(false);
		}
	}
}
