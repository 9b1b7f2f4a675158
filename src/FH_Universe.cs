using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the charges of one board and sums their fields; each board owns its own universe.
/// </summary>
public class FH_Universe : MonoBehaviour {
	public ArrayList particles; 
	public bool isFrozen = false;
	// Use this for initialization
	void Start () {
		if(particles == null)
		{
			particles = new ArrayList();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public int Count()
	{
		return particles.Count;
	}
	
	/// <summary>
	/// Lazily creates the list, because a particle may be added before Start has run.
	/// </summary>
	public void AddParticle(FH_ChargedParticle particleToAdd)
	{
		if(particles == null)
		{
			particles = new ArrayList();
		}
		// Sets the back reference and reparents the particle so the universe and its children stay
		// consistent.
		particleToAdd.universe = this;
		particleToAdd.transform.parent = this.transform;
		particles.Add(particleToAdd);
	}
	
	public void RemoveParticle(FH_ChargedParticle particleToRemove)
	{
		if(particles == null)
		{
			particles = new ArrayList();
		}
		// Clears the back reference and detaches the transform; removing a particle that is not
		// listed leaves the list unchanged.
		particleToRemove.universe = null;

		particleToRemove.transform.parent = null;
		particles.Remove(particleToRemove);
	}
	
	public void Remove(FH_ChargedParticle particleToRemove)
	{
		RemoveParticle(particleToRemove);
	}
	
	public void Add(FH_ChargedParticle particleToAdd)
	{
		AddParticle(particleToAdd);
	}
	
	
	//Returns a vector as an x,y,z representing the accumulated electric field vectors at the passed in point.
	//In an actual Electric Field theory context, each vector should point away from positive particles, and
	//towards negative particles.
	public Vector3 fieldVectorAt(Vector3 position)
	{
		return fieldVectorAt(position, null);
	}
	
	//This gets the field vector minus any contribution of ignoreParticle.  In this way, we can calculate the
	//field vector that will be experienced by a particle at it's current position, even though including the
	//particle in the iteration would result in infinite force.
	public Vector3 fieldVectorAt(Vector3 position, ChargedParticle ignoreParticle)
	{
		Vector3 accumulatedVector = new Vector3(0.0f, 0.0f, 0.0f);
		
		foreach(ChargedParticle particle in particles)
		{
			if(particle == ignoreParticle)
			{
				Debug.Log("Skipping Particle " + particle.name);
				continue;
			}
			
			// Inverse-square field: for example kModifier 1 and charge 2 at distance 2 give
			// 1*2/(2*2) = 0.5.
			float distance = Vector3.Distance(position, particle.position);
			float magnitude = (GameManager.kModifier * Mathf.Abs(particle.charge)) / (distance * distance);
			
			Vector3 direction = (position - particle.position);
			direction.Normalize();
			
			// The magnitude uses the absolute charge, so the sign is applied here by flipping the
			// direction towards a negative charge.
			if(particle.charge < 0)
			{
				direction *= -1;
			}
			
			Vector3 addVector = magnitude * direction;
			
			accumulatedVector += addVector;
		}
		
		return accumulatedVector;
	}
}
