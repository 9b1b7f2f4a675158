/*
 * Creates drag particles of a set charge at the spawner's position, parented under
 * Game.instance.objectsToBeDeleted, only while the atom holds fewer than 7 of that kind, otherwise
 * returning null. Spawn returns a particle already in drag mode; SpawnDragger returns one hidden
 * and not dragging.
 */
using UnityEngine;

public class AL_DragParticleSpawner : MonoBehaviour {
	
	public GameObject dragParticlePrefab;
	public AL_DragParticle child;
	
	public AL_Atom atom;
	
	public int chargeOfParticles = -1;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public GameObject Spawn() {
		// Negative charge checks electrons, positive protons, zero neutrons; for example, with
		// electronCount at 7 and charge -1 nothing spawns.
		if((chargeOfParticles < 0 && atom.electronCount < 7) 
		|| (chargeOfParticles > 0 && atom.protonCount < 7)
		|| (chargeOfParticles == 0 && atom.neutronCount < 7) )
		{
			GameObject globalChild = Instantiate(dragParticlePrefab, transform.position, Quaternion.identity) as GameObject;
			child = globalChild.GetComponent("AL_DragParticle") as AL_DragParticle;
			
			globalChild.transform.parent = Game.instance.objectsToBeDeleted;
			
			child.charge = chargeOfParticles;
			child.spawner = this;
			child.isDrag = true;
			
			return globalChild;
		}
		Debug.Log ("Could not spawn - too many");
		return null;
	}
	
	public GameObject SpawnDragger() {
		if((chargeOfParticles < 0 && atom.electronCount < 7) 
		|| (chargeOfParticles > 0 && atom.protonCount < 7)
		|| (chargeOfParticles == 0 && atom.neutronCount < 7))
		{	
			GameObject globalChild = Instantiate(dragParticlePrefab, transform.position, Quaternion.identity) as GameObject;
			child = globalChild.GetComponent("AL_DragParticle") as AL_DragParticle;
			
			globalChild.transform.parent = Game.instance.objectsToBeDeleted;
			
			child.charge = chargeOfParticles;
			child.spawner = this;
			// AL_DragParticle re-enables its renderer in moveToMouse only if isDrag is already
			// true when that coroutine starts.
			child.GetComponent<Renderer>().enabled = false;
			return globalChild;
		}
		Debug.Log ("Could not spawn - too many");
		return null;
	}
}
