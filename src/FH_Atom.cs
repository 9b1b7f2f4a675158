/*
 * Displays an atom as toggled proton, electron and neutron spheres, and gives its net charge plus
 * a simple field value at a point. ChargedParticle components set the counts and then call
 * UpdateAtomSpheres to redraw.
 */
using UnityEngine;

public class FH_Atom : MonoBehaviour {
    public int protonCount;
    public int electronCount;
    public int neutronCount;

    public GameObject[] protons;
    public GameObject[] electrons;
    public GameObject[] neutrons;

    public int charge {
        get { return protonCount - electronCount; }
    }

    void Start () {
        UpdateAtomSpheres();
    }
    
    void Update () {

    }

    public void UpdateAtomSpheres() {
        // Each array needs at least 7 entries, and each count must not exceed its array's length,
        // or indexing throws; spheres past the count stay hidden.
        for (int i = 0; i < 7; i++) {
            protons[i].SetActive(false);
        }
        for (int i = 0; i < protonCount; i++) {
            protons[i].SetActive(true);
        }

        for (int i = 0; i < 7; i++) {
            electrons[i].SetActive(false);
        }
        for (int i = 0; i < electronCount; i++) {
            electrons[i].SetActive(true);
        }

        for (int i = 0; i < 7; i++) {
            neutrons[i].SetActive(false);
        }
        for (int i = 0; i < neutronCount; i++) {
            neutrons[i].SetActive(true);
        }
    }
    
    public void PauseElectrons() {
        PauseElectrons(true);
    }

    public void PauseElectrons(bool isPause) {
        // Only the first electronCount electrons are affected, matching the ones UpdateAtomSpheres
        // shows.
        for (int i = 0; i < electronCount; i++) {
            if (electrons[i].GetComponent<Animation>() != null) {
                if (isPause) {
                    electrons[i].GetComponent<Animation>().Stop();
                } else {
                    electrons[i].GetComponent<Animation>().Play();
                }
            }
        }
    }

    public float GetR2(Vector3 point) {
        return Vector3.Distance(this.transform.position, point);
    }

    public float GetE(Vector3 point) {
        // Divides the charge by the plain distance from GetR2, not its square; for example, charge
        // 2 at distance 4 gives 0.5·kMod.
        return Game.instance.kMod * (charge / GetR2(point));
    }
}
