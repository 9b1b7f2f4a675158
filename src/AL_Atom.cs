using UnityEngine;

/// <summary>
/// The atom of the atom, field meter and vector levels. Hovering one of its drag controls grows and
/// slows the electrons, so they are easy to pick, and the background undoes it; the counter spheres
/// show after a drop and hide after a count.
/// </summary>
public class AL_Atom : ET_Atom {

	public GameObject[] eCountSpheres;

	public float grownScale = 1.5f; // a grown electron's size, times its normal size
	public float slowSpeed = 0.25f; // a slowed electron's orbit speed, times its normal speed

	Vector3[] electronScales;

	// Each electron is an orbit (its Animation) carrying the particle itself, the "electron" child
	// with its trail; only that child grows, so the orbit keeps its radius.
	void Awake () {
		electronScales = new Vector3[electrons.Length];
		for (int i = 0; i < electrons.Length; i++) {
			electronScales[i] = electrons[i].transform.Find("electron").localScale;
		}
	}

	public void GrowElectrons (bool isGrow) {
		for (int i = 0; i < electrons.Length; i++) {
			electrons[i].transform.Find("electron").localScale = isGrow ? electronScales[i] * grownScale : electronScales[i];
		}
	}

	public void SlowElectrons (bool isSlow) {
		foreach (GameObject electron in electrons) {
			Animation orbit = electron.GetComponent<Animation>();
			if (orbit != null && orbit.clip != null) {
				orbit[orbit.clip.name].speed = isSlow ? slowSpeed : 1;
			}
		}
	}

	public void ShowElectronCounters () {
		foreach (GameObject sphere in eCountSpheres) {
			sphere.SetActive(true);
		}
	}
}
