/*
 * A Unity component that treats its object as a point charge in a shared ET_Universe and pushes
 * its Rigidbody by the pull and push of the other particles registered there. Start registers it
 * with the assigned universe or with one found on the parent. Update copies proton and electron
 * counts from an attached ET_Atom. FixedUpdate applies the summed force as an impulse at most once
 * per addForceRate seconds. While the universe is frozen, the ET_DragIon component and its
 * CharacterController move the object instead and the sphere collider is off.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ET_ChargedParticle : MonoBehaviour {
	public int charge {
		get {
			return positiveCharges - negativeCharges;
		}
	}

	public Vector3 position {
		get {
			return this.gameObject.transform.position;
		}
		// Moving the particle first stops it, storing and then discarding its velocity, so a moved
		// particle starts at rest.
		set {
			Stop();
			this.storedVelocity = Vector3.zero;
			this.gameObject.transform.position = value;
		}
	}

	void Start() {
		dragIon = gameObject.GetComponent<ET_DragIon> ();
		collider = gameObject.GetComponent<SphereCollider> ();
		lastForceTime = Time.time;
		if (universe == null) {
			// With no universe assigned, the parent's ET_Universe is used, which needs the object
			// to have a parent transform.
			ET_Universe parent = transform.parent.gameObject.GetComponent<ET_Universe>();
			if (parent != null) {
				universe = parent;
				parent.AddParticle(this);
			}
		} else {
			universe.AddParticle(this);
		}
	}

	void Update() {
		if (atom != null) {
			// Charge follows the atom each frame, for example 3 protons and 2 electrons give a
			// charge of 1.
			positiveCharges = atom.protonCount;
			negativeCharges = atom.electronCount;
		}
	}

	public void FixedUpdate() {
		if (universe == null) {
			Debug.Log ("ERROR: This particle has no universe.");
			return;
		} else if (universe.isFrozen) {
			if (dragIon != null) {
				dragIon.enabled = true;
				dragIon.cc.enabled = true;
				collider.enabled = false;
			}
			return;
		}

		if(dragIon != null) {
			dragIon.cc.enabled = false;
			dragIon.enabled = false;
			collider.enabled = true;
		}

		// Once a summed force comes out exactly zero, forces stop being computed and every later
		// step zeroes the velocity, until Reset clears the flag.
		if (!_MomentumKilled) {
			if (Time.time - lastForceTime > addForceRate) {
				lastForceTime = Time.time;
				Vector3 newForce = ForceOnParticle ();
				if (newForce == Vector3.zero) {
					Debug.Log("Killing the Magic");
					_MomentumKilled = true;
					GetComponent<Rigidbody> ().velocity = Vector3.zero;
					GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
				} else {
					GetComponent<Rigidbody> ().AddForce (newForce, ForceMode.Impulse);
				}
			}
		} else {
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Each other particle adds kMod times the product of charges over squared distance, along the
	/// direction from it to this one. Like charges give a positive product and push apart, and
	/// opposite charges pull together; for example, +1 and -1 at distance 2 give -kMod/4 toward the
	/// other particle. Pairs at or inside _DeadDistance, or at or beyond _FarDeadDistance, are
	/// skipped, so with both left at 0 every pair is skipped and the sum is zero.
	/// </summary>
	public Vector3 ForceOnParticle() {
		Vector3 sumForce = new Vector3 (0, 0, 0);

		minSqDist = 2000000;
		foreach (ET_ChargedParticle active in universe.particles) {
			if (active == this) {
				continue;
			}
			float D2 = (this.position - active.position).sqrMagnitude;
			float forceMagnitude = Game.instance.kMod * (this.charge * active.charge / D2);
			Vector3 seperationDir = this.position - active.position;
			float distance = Vector3.Distance(this.position, active.position);

			seperationDir.Normalize ();
			// minSqDist keeps the smallest squared distance to an oppositely charged particle and
			// is reset on every call.
			if ((active.charge < 0 && this.charge > 0) || (active.charge > 0 && this.charge < 0)) {
				minSqDist = Mathf.Min (minSqDist, D2);
			}
			Vector3 forceOnThis = forceMagnitude * seperationDir;
			if (distance <= _DeadDistance) {
				continue;
			} else if (distance >= _FarDeadDistance) {
				continue;
			} else {
				sumForce += forceOnThis;
			}
		}
		return sumForce;
	}

	void Play() {
		GetComponent<Rigidbody> ().velocity = storedVelocity;
	}

	void Reset() {
		Stop ();
		storedVelocity = Vector3.zero;
		_MomentumKilled = false;
	}

	/// <summary>
	/// Keeps the current velocity in storedVelocity so Play can restore it, then zeroes motion and
	/// rotation.
	/// </summary>
	public void Stop() {
		StopAllCoroutines();

		this.storedVelocity = this.GetComponent<Rigidbody>().velocity;
		this.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
		this.transform.rotation = Quaternion.identity;
	}

	void OnDestroy() {
		if (universe != null) {
			universe.RemoveParticle (this);
		}
	}

	public ET_Universe universe;
	public ET_Atom atom;
	//Dead and far dead represent the distances of two particles seperated where the force between them is treated as 0.
	public float _DeadDistance = 0f;
	public float _FarDeadDistance = 0f;
	//The number of negative charges
	public int negativeCharges = 0;
	//The number of positive charges
	public int positiveCharges = 0;
	public bool isFree = true;
	//Velocity is stored when stopping the particle.
	public Vector3 storedVelocity;
	private bool _MomentumKilled = false;
	public float addForceRate = .01f;
	private float lastForceTime;
	private ET_DragIon dragIon;
	private SphereCollider collider;
	private float minSqDist;
}
