using UnityEngine;

/// <summary>
/// A charge point of the lightning level: the cloud, the ground ions, the dragon's target and the
/// shockable objects. Like the other particles it joins its universe in Start (its parent's when
/// none is set) and leaves it when destroyed.
/// </summary>
public class SL_Ion : MonoBehaviour {

	public int numberOfPositives;
	public int numberOfNegatives;

	public SL_Universe universe;

	public int charge {
		get {
			return numberOfPositives - numberOfNegatives;
		}
	}

	void Start () {
		if (universe == null && transform.parent != null) {
			universe = transform.parent.GetComponent<SL_Universe>();
		}
		// The level adds a new dragon's target itself before this runs, so it is not added twice.
		if (universe != null && !universe.particles.Contains(this)) {
			universe.AddParticle(this);
		}
	}

	void OnDestroy () {
		if (universe != null) {
			universe.RemoveParticle(this);
		}
	}
}
