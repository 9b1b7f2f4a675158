using UnityEngine;
using System.Collections;

public class UniversalField : MonoBehaviour {
	public ArrayList particles; 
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
	/// The list is created on demand because adding can happen before Start.
	/// </summary>
	public void AddParticle(ChargedParticle particleToAdd)
	{
		if(particles == null)
		{
			particles = new ArrayList();
		}
		// Keeps the back reference, the transform parent and the list in step; RemoveParticle
		// undoes all three.
		particleToAdd.universe = this;
		particleToAdd.transform.parent = this.transform;
		if(!particles.Contains(particleToAdd))
			particles.Add(particleToAdd);
	}
	
	public void RemoveParticle(ChargedParticle particleToRemove)
	{
		if(particles == null)
		{
			particles = new ArrayList();
		}
		particleToRemove.universe = null;

		particleToRemove.transform.parent = null;
		particles.Remove(particleToRemove);
	}
	
	public void Remove(ChargedParticle particleToRemove)
	{
		RemoveParticle(particleToRemove);
	}
	
	public void Add(ChargedParticle particleToAdd)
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
			// The ignored particle is skipped because its distance to its own position is zero and
			// would give an infinite field.
			if(particle == ignoreParticle)
			{
				Debug.Log("Skipping Particle " + particle.name);
				continue;
			}
			
			float distance = Vector3.Distance(position, particle.position);
			// The field falls off with the square of distance: charge 3 at distance 3 with
			// kModifier 1 gives 3/9, about 0.33.
			float magnitude = (GameManager.kModifier * Mathf.Abs(particle.charge)) / (distance * distance);
			
			Vector3 direction = (position - particle.position);
			direction.Normalize();
			
			// The magnitude uses the absolute charge, so the direction is reversed here to point
			// towards negative charges.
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
