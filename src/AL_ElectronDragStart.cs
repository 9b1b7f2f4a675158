using UnityEngine;

/// <summary>
/// A drag control on the atom. Releasing the mouse over it takes a particle out of the atom, or
/// copies one, and starts dragging it.
/// </summary>
public class AL_ElectronDragStart : MonoBehaviour {

	public GameObject dragParticlePrefab;
	public AL_DragParticle child;
	
	public int chargeOfParticles;
	
	public AL_Atom atom;
	
	private bool isClicked;
	private bool isDragged;
	
	public bool removeParticlesFromAtom = true;
	
	public float cutoff = 3;
	public float clickDelay = 0.5f;
	
	public static float nextClickTime; // shared between all drag controls
	/// <summary>
	/// Unity's null check is true once the particle is destroyed, so a new drag can start only
	/// after the previous particle is gone.
	/// </summary>
	public static GameObject globalChild; // This is so it acts as a singleton through the DragParticles like it used to, since prefab instantiate can't be static field

	void Start () {
		
		nextClickTime = Time.time + clickDelay;
	}
	
	void OnMouseOver () {
		if (Game.instance.acceptInputs) {
			atom.SlowElectrons(true);
			atom.GrowElectrons(true);
		}
	}
	
	void Update () {
	
	}
	
	void OnMouseDown () {
	}
	
	void OnMouseUp () {
		if (!Game.instance.acceptInputs) return;
		if (Game.instance.options.condition == ResearchCondition.Observational) return;
		if (Time.time < nextClickTime) return;
		if (globalChild != null) return; // there is already a drag particle being made. Don't allow another one to be started
		
		GameObject c = Spawn ();
		if (c != null) c.GetComponent<AL_DragParticle>().isDrag = true;
		
		nextClickTime = Time.time + clickDelay;
	}
	
	public GameObject Spawn() {
		if(removeParticlesFromAtom) {
			// An electron, proton or neutron can't be removed when that count is already 0.
			if( (atom.electronCount <= 0 && chargeOfParticles < 0)
			|| 	(atom.protonCount <= 0 && chargeOfParticles > 0)
			|| 	(atom.neutronCount <= 0 && chargeOfParticles == 0) )
			{
				return null;
			}
			
			
			if(chargeOfParticles > 0)
			{
				atom.protonCount--;
			}
			else if(chargeOfParticles < 0)
			{
				atom.electronCount--;
			}
			else
			{
				atom.neutronCount--;
			}
			
			// Spheres are refreshed right after the count drops, so the removed particle leaves
			// the atom's display as the drag begins.
			atom.UpdateAtomSpheres();
			
			globalChild = Instantiate(dragParticlePrefab, transform.position, Quaternion.identity) as GameObject;
			child = globalChild.GetComponent("AL_DragParticle") as AL_DragParticle;
			
			child.transform.parent = Game.instance.objectsToBeDeleted;
			
			child.charge = chargeOfParticles;
			
			child.destroyOnDrop = true;
			
			return globalChild;
		}
		else
		{
			// Without removal the count must stay below the node array length, or there would be
			// no node for the particle to show on.
			if( (atom.electronCount > atom.electrons.Length - 1 && chargeOfParticles < 0)
			|| 	(atom.protonCount > atom.protons.Length - 1 && chargeOfParticles > 0)
			|| 	(atom.neutronCount > atom.neutrons.Length - 1 && chargeOfParticles == 0) ) //if we can't get the node, then this method would cause a crash. so don't run the code that would try that.
			{
				return null;
			}
			
			
			
			globalChild = Instantiate(dragParticlePrefab, transform.position, Quaternion.identity) as GameObject;
			child = globalChild.GetComponent("AL_DragParticle") as AL_DragParticle;
			
			child.transform.parent = Game.instance.objectsToBeDeleted;
			
			child.charge = chargeOfParticles;
			
			child.destroyOnDrop = false;
			
			return globalChild;
		}
	}
}
