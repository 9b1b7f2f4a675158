using UnityEngine;

/// <summary>
/// Keyboard hooks that broadcast to this object and all of its children.
/// </summary>
public class GameStage : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown("r"))
        {
            ResetStage();
        }
        if (Input.GetKeyDown("p"))
        {
            PauseStage();
        }

    }

    void ResetStage()
    {
        //objects must have a void Reset() method to be reset this way.
        BroadcastMessage("Reset");
    }

    void PauseStage()
    {
        // objects must have a void Pause() method to be paused this way.
        BroadcastMessage("Pause");
    }
}
