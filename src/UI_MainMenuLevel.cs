using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A Level subclass that only adds a canvas reference. Start and Update do nothing.
/// </summary>
public class UI_MainMenuLevel : Level
{
    public GameObject myCanvas; 

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

    }

}
