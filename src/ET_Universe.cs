/*
 * Keeps the list of particles in one simulated field and computes the field vector at any point
 * from them. Each particle is added or removed through AddParticle and RemoveParticle, which also
 * set or clear its back-reference; Add and Remove are aliases for them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ET_Universe : MonoBehaviour {
    /// <summary>
    /// Created on demand by Start, AddParticle or RemoveParticle, so particles can register before
    /// this component's Start runs.
    /// </summary>
    public System.Collections.ArrayList particles;
    public bool isFrozen;
    
    void Start() {
        if (particles == null) {
            particles = new System.Collections.ArrayList();
        }
    }

    void Update() {
    }

    public int Count() {
        return particles.Count;
    }

    // Adds particle to the universe.
    public void AddParticle(ET_ChargedParticle particleToAdd) {
        if (particles == null) {
            particles = new System.Collections.ArrayList();
        }
        particleToAdd.universe = this;
        particles.Add(particleToAdd);
    }

    // Removes particle from the universe.
    public void RemoveParticle(ET_ChargedParticle particleToRemove) {
        if (particles == null) {
            particles = new System.Collections.ArrayList();
        }
        particleToRemove.universe = null;
        // Removal also detaches the particle from its parent transform.
        particleToRemove.transform.parent = null;
        particles.Remove(particleToRemove);
    }
    public void Remove(ET_ChargedParticle particleToRemove) {
        RemoveParticle(particleToRemove);
    }

    public void Add(ET_ChargedParticle particleToAdd) {
        AddParticle(particleToAdd);
    }
    
    // Calculates the electric field vector at position.
	public Vector3 fieldVectorAt(Vector3 position) {
		return fieldVectorAt(position, null);
	}
    public Vector3 fieldVectorAt(Vector3 position, ChargedParticle ignoreParticle) {
        Vector3 fieldVector = new Vector3(0.0f, 0.0f, 0.0f); // start with the 0 vector
        foreach (ChargedParticle particle in particles) {
            if (particle == ignoreParticle) {
                Debug.Log("Skipping Particle " + particle.name);
                continue;
            }
            float distance = Vector3.Distance( position, particle.position );
            // Uses the charge's size only; the sign below flips the direction instead. For
            // example, charge -2 at distance 2 gives kModifier·2/4 = 0.5·kModifier, pointing
            // toward the particle.
            float forceMag = GameManager.kModifier * Mathf.Abs(particle.charge) / (distance * distance);
            Vector3 direction = position - particle.position;
            direction.Normalize();
            if (particle.charge < 0) {
                direction *= -1;
            }
            Vector3 forceVector = forceMag * direction;
            fieldVector += forceVector; // add the vector to the running total.
        }
        return fieldVector;
    }
}
