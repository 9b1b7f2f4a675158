/*
 * Moves a point charge under inverse-square forces from the other active particles in its
 * FH_Universe, as ChargedParticle does. It adds an active flag, a frozen state on the field, and a
 * stored velocity used by Stop, Reset and Play. FixedUpdate zeroes all motion while the field is
 * frozen or the particle is inactive. Otherwise it calls ForceOnParticle at most once per
 * addForceRate seconds and then applies the force through the Rigidbody or by its own integration.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FH_ChargedParticle : MonoBehaviour {

    public FH_Universe universe;
    public bool unityPhysics;
    public int negativeCharges;
    public int positiveCharges;
    private Vector3 startPosition;
    private Vector3 velocity;
    public bool mergeOnCollision;
    public GameObject mergeParticlePrefab;
    private float lastForceTime;
    TextMesh text;
    public bool massBasedOnCharge;
    public FH_Atom atom;
    public Renderer Atom2D;
    float minSqDist;
    public bool isActive = true;
    /// <summary>
    /// Holds the velocity from before the last change; Play pushes it back into the Rigidbody.
    /// </summary>
    Vector3 storedVelocity = Vector3.zero;

    public bool isFree = true; // If not free, motion is prevented.
    public bool showCharge = true;

    // Read only properties.
    public int charge {
        get { return positiveCharges - negativeCharges; }
    }

    public Vector3 position {
        get {
            return this.gameObject.transform.position;
        }
        set {
            this.gameObject.transform.position = value;
        }
    }

    public Vector3 Velocity {
        get {
            return velocity;
        }
        set {
            // Assigning a velocity keeps the previous one in storedVelocity.
            storedVelocity = velocity;
            velocity = value;
        }
    }

    public float addForceRate = 0.01f;


    void Start () {
        startPosition = transform.position;

        if (universe == null) {
            FH_Universe container = transform.parent == null ? null : transform.parent.gameObject.GetComponent<FH_Universe>();
            if (container != null) {
                universe = container;
                container.AddParticle(this);
            } else {
                Debug.Log("ERROR: Particle " + gameObject.name + " has no universe, and parent is not a universe field.");
            }
        } else {
            universe.AddParticle(this);
        }

        if (atom != null) {
            atom.protonCount = positiveCharges;
            atom.electronCount = negativeCharges;
            atom.neutronCount = positiveCharges;
            atom.UpdateAtomSpheres();
        } else if (Atom2D != null) {
            // Mirrors the 2D sprite by its x velocity at start: zero or leftward motion gives
            // scale x -15, rightward gives 15.
            if (GetComponent<Rigidbody>().velocity.x <= 0f) {
                Atom2D.transform.localScale = new Vector3(-15f, 15f, 1f);
            } else {
                Atom2D.transform.localScale = new Vector3( 15f, 15f, 1f);
            }
        }

        lastForceTime = Time.time;

        if (!isFree) {
            GetComponent<Rigidbody>().mass = 999999f;
        }

        text = gameObject.GetComponentInChildren<TextMesh>();
        OnChange();
    }

    void Awake() {
        // Awake records the start position before any Start runs; Start records it again.
        startPosition = transform.position;
    }

    void OnBecameInvisible() {
    }

    void FixedUpdate () {
        if (universe == null) {
            Debug.Log("ERROR: This particle has no universe.");
            return;
        }

        // Zeroing both velocities every tick holds the particle still while the field is frozen or
        // it is inactive, so it resumes from rest.
        if (universe.isFrozen || !isActive) {
            velocity = Vector3.zero;
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            return;
        }

        if (isFree && Time.time - lastForceTime > addForceRate) {
            lastForceTime = Time.time;

            Vector3 forceVector = ForceOnParticle();
            if (unityPhysics) {
                storedVelocity = GetComponent<Rigidbody>().velocity;
                // Applied in the default force mode, unlike ChargedParticle's impulse, and then
                // scaled by timeMod even when timeMod is 0.
                GetComponent<Rigidbody>().AddForce(forceVector);
                GetComponent<Rigidbody>().velocity = Game.instance.timeMod * GetComponent<Rigidbody>().velocity;
            } else {
                storedVelocity = velocity;
                velocity += forceVector / GetComponent<Rigidbody>().mass * Time.deltaTime;
                if (minSqDist < this.transform.localScale.x * this.transform.localScale.x)
                    velocity = Vector3.zero;
                position += (velocity * Time.deltaTime);
            }
        }
    }

    void Play() {
        GetComponent<Rigidbody>().velocity = storedVelocity;
    }

    public void Reset() {
        Debug.Log("Reset: " + this.gameObject.transform.parent.name + "." + name);
        // Stop saves the Rigidbody velocity, but it is cleared next, so a later Play starts from
        // rest.
        Stop();
        storedVelocity = Vector3.zero;
        transform.position = startPosition;
        transform.rotation = Quaternion.identity;
    }

    public void Stop() {
        StopAllCoroutines();
        storedVelocity = GetComponent<Rigidbody>().velocity;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    public Vector3 ForceOnParticle() {
        Vector3 fieldVector = new Vector3(0.0f, 0.0f, 0.0f); // start with the 0 vector.

        minSqDist = 2000*1000;
        foreach (FH_ChargedParticle particle in universe.particles) {
            if (particle == this) {
                continue; // do not calculate a force between the same particle.
            }
            // Inactive particles exert no force and, through FixedUpdate, feel none either.
            if (!particle.isActive) {
                Debug.Log("Skipping " + particle.name + " because it is inactive.");
                continue;
            }
            float sqDist;
            float forceMag;
            Vector3 direction, forceVector;

            sqDist = (position - particle.position).sqrMagnitude;
            forceMag = Game.instance.kMod * (charge * particle.charge / sqDist);
            direction = position - particle.position;
            direction.Normalize();

            if ((particle.charge < 0 && charge > 0) || (particle.charge > 0 && charge < 0)) {
                minSqDist = Mathf.Min(minSqDist, sqDist);
            }
            forceVector = forceMag * direction;

            fieldVector += forceVector; // add the vector to the running total.
        }

        return fieldVector;
    }

    public void OnChange() {
        if (charge > 0) {
            // Clearing the flag on each update keeps a positive particle from starting a merge.
            mergeOnCollision = false;
            if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = Color.blue;
            }
        } else if (charge < 0) {
            if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = Color.red;
            }
        } else {
            if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = Color.white;
            }
        }

        if (massBasedOnCharge) {
            GetComponent<Rigidbody>().mass = (1800f * positiveCharges) + (1f * negativeCharges);
        }

        if (text != null) {
            if (showCharge) {
                // With showCharge the label lists raw charges, for example "q=++-" for 2 positive
                // and 1 negative.
                text.text = "q=";
                for (int i = 0; i < positiveCharges; i++) {
                    text.text += "+";
                }
                for (int i = 0; i < negativeCharges; i++) {
                    text.text += "-";
                }
            } else {
                // Otherwise it shows the signed net charge: 2 gives "q=+2", -1 gives "q=-1" and 0
                // gives "q=0".
                text.text = "q=";
                if (charge > 0) {
                    text.text += "+";
                }
                text.text += charge.ToString();
            }
        }
    }

    void OnDestroy() {
        if (universe != null) {
            universe.RemoveParticle(this);
        }
    }

    void OnCollisionStay(Collision collision) {

        if (mergeOnCollision) {
            FH_ChargedParticle otherP = collision.gameObject.GetComponent("FH_ChargedParticle") as FH_ChargedParticle;
            if (otherP == null) {
                return;
            }
            bool alreadyMergeable = false;
            // The flag is restored afterwards, so it ends as it started even if its OnChange
            // clears it.
            if (otherP.mergeOnCollision) {
                alreadyMergeable = true;
                otherP.mergeOnCollision = false;
            }
            if (otherP.universe != null && universe != null && otherP.universe == universe) { 
                // Opposite nonzero charges merge into the other particle, charges and mass
                // included, before this one is destroyed.
                if ((otherP.charge < 0 && charge > 0) || (otherP.charge > 0 && charge < 0)) {
                    // Merge the two sets of charges . Let the receiving particle handle the net - charing.
                    otherP.negativeCharges += negativeCharges;
                    otherP.positiveCharges += positiveCharges;
                    otherP.GetComponent<Rigidbody>().mass += GetComponent<Rigidbody>().mass;
                    otherP.OnChange(); // Fix the color, etc.

                    // Spawn and destroy each time we merge.
                    if (mergeParticlePrefab != null) {
                        Instantiate(mergeParticlePrefab, this.transform.position, this.transform.rotation);
                    }
                    Destroy(gameObject); // destroy self. Other particle remains to keep sim running.
                }
            }

            if (alreadyMergeable) {
                otherP.mergeOnCollision = true;
            }
        } else {
            // Without merging, contact zeroes only the manual velocity.
            velocity = Vector3.zero;
        }
    }

}
