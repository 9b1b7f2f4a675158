/*
 * Groups a field hockey board's pieces and resets its moving particle; the universe comes from its
 * children when not assigned.
 */
using UnityEngine;

[System.Serializable]
public class FH_FieldHockeyBoard : MonoBehaviour {
    public GameObject[] staticElements;
    public bool isWin;
    public FH_ChargedParticle mite;
    public FH_DragIon[] dragableParticles;
    public FH_Universe universe;

    public void Start() {
        if (universe == null) {
            universe = gameObject.GetComponentInChildren<FH_Universe>();
        }
    }

    public void Awake() {
        if (universe == null) {
            universe = gameObject.GetComponentInChildren<FH_Universe>();
        }
    }

    public void Update() {
 
    }

    public void Reset() {
        // Reactivates the particle before resetting it to its start.
        mite.gameObject.SetActive(true);
        mite.Reset();
    }
}
