/*
 * Starts a run by unfreezing the current board's universe and blocking input; Reset freezes it
 * again. Start calls Reset, so the first freeze needs inputs to be accepted at that time.
 */
using UnityEngine;

public class FH_GoButton : MonoBehaviour {
    public FieldHockeyLevel level;
    public Texture2D upTexture;
    public Texture2D downTexture;
    public bool isButtonUp = true;

    public void Start() {
        Reset();
    }

    public void OnMouseDown() {
        if (isButtonUp && Game.instance.acceptInputs) {
            Game.instance.acceptInputs = false;
            isButtonUp = false;
            level.boards[level.currentBoard].universe.isFrozen = false;
            GetComponent<Renderer>().material.mainTexture = downTexture;
        }
    }

    public void Reset() {
        // Ignored while input is blocked, so a running board stays unfrozen until input is
        // accepted again.
        if (Game.instance.acceptInputs) {
            isButtonUp = true;
            GetComponent<Renderer>().material.mainTexture = upTexture;
            level.boards[level.currentBoard].universe.isFrozen = true;
        }
    }
}
