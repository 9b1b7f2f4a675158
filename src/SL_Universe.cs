using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the ions of the lightning level; the spark maker checks every pair of them. Unlike the
/// other universes it leaves the ions' parents alone, since a spark messages each ion's parent.
/// </summary>
public class SL_Universe : MonoBehaviour {

	public ArrayList particles = new ArrayList();

	public void AddParticle (SL_Ion particleToAdd) {
		particleToAdd.universe = this;
		particles.Add(particleToAdd);
	}

	public void RemoveParticle (SL_Ion particleToRemove) {
		particleToRemove.universe = null;
		particles.Remove(particleToRemove);
	}
}
