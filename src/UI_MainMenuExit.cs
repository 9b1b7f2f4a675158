/*
 * Loads the first build scene, or flips the active state of the menu object and its text object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_MainMenuExit : MonoBehaviour
{
    public GameObject MenuToggleObject;
    public GameObject MenuToggleObjectText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene(0);
    }

    public void GoBackToGame()
    {
        // Each object is toggled on its own, so two objects that start in different states stay
        // opposite.
        MenuToggleObject.gameObject.SetActive(!MenuToggleObject.gameObject.activeSelf);
        MenuToggleObjectText.gameObject.SetActive(!MenuToggleObjectText.gameObject.activeSelf);
    }
}
