/*
 * Simulates a point charge that joins a UniversalField and moves under inverse-square forces from
 * every other particle in that field. FixedUpdate calls ForceOnParticle at most once per
 * addForceRate seconds, and that call also refreshes minSqDist, which the manual integration reads
 * straight after. After any charge change, call OnChange to refresh colour, name, mass and label.
 * OnCollisionStay merges opposite charges into the other particle and then destroys this one.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ChargedParticle : MonoBehaviour {

    public UniversalField universe;
    /// <summary>
    /// When true, forces go to the Rigidbody as impulses; when false, FixedUpdate integrates the
    /// private velocity and moves the transform itself.
    /// </summary>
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
    public AL_Atom atom;
    public Material Atom2D;
    /// <summary>
    /// Squared distance to the nearest oppositely charged particle, rewritten on every
    /// ForceOnParticle call; it stays at 2,000,000 when no such particle exists.
    /// </summary>
    float minSqDist;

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
            velocity = value;
        }
    }

    public float addForceRate = 0.01f;


    void Start () {
        startPosition = transform.position;

        if (universe == null) {
            // With no field assigned, the particle falls back to its parent's UniversalField; if
            // neither exists it stays unregistered and FixedUpdate only logs an error.
            UniversalField container = transform.parent == null ? null : transform.parent.gameObject.GetComponent<UniversalField>();
            if (container != null) {
                universe = container;
                container.AddParticle(this);
            }
        } else {
            universe.AddParticle(this);
        }

        if (atom != null) {
            atom.protonCount = positiveCharges;
            atom.electronCount = negativeCharges;
            // The neutron count mirrors the proton count, so the atom display shows equal numbers
            // of both.
            atom.neutronCount = positiveCharges;
            atom.UpdateAtomSpheres();
        }

        lastForceTime = Time.time;

        if (!isFree) {
            // A huge mass keeps a fixed particle from being shoved by collisions; FixedUpdate also
            // skips it.
            GetComponent<Rigidbody>().mass = 999999f;
        }

        text = gameObject.GetComponentInChildren<TextMesh>();
        OnChange();
    }

    void OnBecameInvisible() {
    }

    void FixedUpdate () {
        if (universe == null) {
            Debug.Log("ERROR: This particle has no universe.");
            return;
        }

        // Fixed and selected particles feel no force themselves, but they still act on others,
        // because every other particle's ForceOnParticle includes them.
        if (!isFree || gameObject.tag == "selected") {
            return;
        }

        if (Time.time - lastForceTime > addForceRate) {
            lastForceTime = Time.time;

            Vector3 forceVector = ForceOnParticle();
            if (unityPhysics) {
                if (Game.instance.timeMod > 0f) {
                    GetComponent<Rigidbody>().AddForce(forceVector, ForceMode.Impulse);
                }
                // Scales velocity by timeMod on every applied tick: 1 keeps the speed, 0 halts the
                // body and 0.5 halves it each time.
                GetComponent<Rigidbody>().velocity = Game.instance.timeMod * GetComponent<Rigidbody>().velocity;
            } else {
                // Euler step of F/m times the frame time; for example, a force of 2 on a mass of 4
                // over 0.02 s adds 0.01 to the velocity.
                velocity += forceVector / GetComponent<Rigidbody>().mass * Time.deltaTime;
                // minSqDist is a squared distance, so it is compared with the squared scale; touching
                // an opposite charge stops the manual motion.
                if (minSqDist < this.transform.localScale.x * this.transform.localScale.x)
                    velocity = Vector3.zero;
                position += (velocity * Time.deltaTime);
            }
        }
    }

    public void ResetPosition() {
        // Returns the body to the pose Start recorded, at rest; the manual velocity field is left
        // as it is.
        StopAllCoroutines();
        transform.position = startPosition;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    public void Stop() {
        StopAllCoroutines();
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        transform.rotation = Quaternion.identity;
    }

    public Vector3 ForceOnParticle() {
        Vector3 sumForce = new Vector3(0.0f, 0.0f, 0.0f); // start with the 0 vector.

        minSqDist = 2000 * 1000;
        foreach (ChargedParticle particle in universe.particles) {
            if (particle == this) {
                continue; // do not calculate a force between the same particle.
            }
            float sqDist;
            float forceMag;
            Vector3 direction, forceVector;

            sqDist = (position - particle.position).sqrMagnitude;
            // Signed magnitude kMod·q1·q2/r², applied along a direction that points from the other
            // particle to this one, so like charges push apart and unlike charges pull together.
            // For +1 and -1 at distance 2, sqDist is 4 and forceMag is -0.25·kMod.
            forceMag = Game.instance.kMod * (charge * particle.charge / sqDist);
            direction = position - particle.position;
            direction.Normalize();

            // Neutral particles are never counted, so only opposite nonzero charges can stop
            // manual motion.
            if ((particle.charge < 0 && charge > 0) || (particle.charge > 0 && charge < 0)) {
                minSqDist = Mathf.Min(minSqDist, sqDist);
            }
            forceVector = forceMag * direction;

            sumForce += forceVector; // add the vector to the running total.
        }

        return sumForce;
    }

    public void OnChange() {
        if (charge > 0) {
            // Clearing the flag on each update keeps a positive particle from starting a merge.
            mergeOnCollision = false;
            if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = Color.blue;
            }
            this.name = "PParticle_" + charge;
        } else if (charge < 0) {
            if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = Color.red;
            }
            this.name = "NParticle_" + charge;
        } else {
            if (GetComponent<Renderer>() != null) {
                GetComponent<Renderer>().material.color = Color.white;
            }
            this.name = "NeutralParticle" + charge;
        }

        if (massBasedOnCharge) {
            // Each positive charge weighs 1800 and each negative charge 1, so 1 positive and 2
            // negative charges give a mass of 1802.
            GetComponent<Rigidbody>().mass = (1800f * positiveCharges) + (1f * negativeCharges);
        }

        if (text != null && showCharge) {
            // The label lists raw charges, not the net value: 2 positive and 1 negative show as
            // "++-".
            text.text = string.Empty;
            for (int i = 0; i < positiveCharges; i++) {
                text.text += "+";
            }
            for (int i = 0; i < negativeCharges; i++) {
                text.text += "-";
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
            ChargedParticle otherP = collision.gameObject.GetComponent("ChargedParticle") as ChargedParticle;
            if (otherP == null) {
                return;
            }
            bool alreadyMergeable = false;
            // The other particle's flag is cleared during the merge and restored afterwards, so it
            // ends as it started even if its OnChange clears it.
            if (otherP.mergeOnCollision) {
                alreadyMergeable = true;
                otherP.mergeOnCollision = false;
            }
            if (otherP.universe != null && universe != null && otherP.universe == universe) { 
                // For example, -1 meeting +1 leaves the other particle neutral, carrying both
                // masses.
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
            // Without merging, contact zeroes only the manual velocity, not the Rigidbody's.
            velocity = Vector3.zero;
        }
    }

}
