using UnityEngine;

/// <summary>
/// Empty component, likely used only as a marker in the scene.
/// </summary>
public class ParticleBin : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
