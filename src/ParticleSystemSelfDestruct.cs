using UnityEngine;
 
/// <summary>
/// Destroys its object once the particle system's duration has passed; it needs a ParticleSystem on
/// the same object.
/// </summary>
public class ParticleSystemSelfDestruct : MonoBehaviour {
 
	// Use this for initialization
	void Start () {
		ParticleSystem ps = GetComponent<ParticleSystem>();
		Destroy(this.gameObject, ps.duration);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
