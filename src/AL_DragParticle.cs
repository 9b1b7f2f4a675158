using UnityEngine;
using System.Collections;

/// <summary>
/// A particle that follows the pointer while dragged. If it is dropped within atomDropRadius of the
/// atom, its kind is added to the atom's counts. Otherwise it is destroyed or returns to its spawn
/// point.
/// </summary>
public class AL_DragParticle : MonoBehaviour {
	
	public GameObject NegativeParticleEffect;
	
	[HideInInspector] // Hides var below
	public bool isDrag;
	
	public float atomDropRadius = 72; // the particle has to be this close to the atom in order for the owner to know that it lands on it
	public float returnSpeed = 0.8f; // For lerping back to where it spawned from, if it didn't hit the atom.
	public float clickDelay = 0.5f;
	
	public AL_DragParticleSpawner spawner;
	
	public Material positiveTexture;
	public Material negativeTexture;
	public Material neutralTexture;
	
	public bool destroyOnDrop;
	public GameObject destroyPoof;
	
	private int mCharge; // m for Member
	/// <summary>
	/// The sign picks the look: below 0 is an electron, above 0 a proton, 0 a neutron. Set it
	/// before Start runs so the matching appear sound plays.
	/// </summary>
	public int charge{
		get
		{
			return mCharge;
		}
		set
		{
			if(value == 0)
			{
				GetComponent<Renderer>().material = neutralTexture;
			}
			else if(value < 0)
			{
				GetComponent<Renderer>().material = negativeTexture;
			}
			else
			{
				GetComponent<Renderer>().material = positiveTexture;
			}
			
			mCharge = value;
		}
	}
	
	private Vector3 startPosition;
	
	//mouse pos
	private Vector3 mousePosition;
	public Vector3 offset;
	
	// Use this for initialization
	void Start () {
		
		startPosition = transform.position;
		
		if(charge < 0)
		{
			if(Game.instance.sounds.electronAppear != null)
				AudioSource.PlayClipAtPoint(Game.instance.sounds.electronAppear, transform.position, Game.instance.options.FXVolume);
		}
		else if (charge > 0)
		{
			if(Game.instance.sounds.protonAppear != null)
				AudioSource.PlayClipAtPoint(Game.instance.sounds.protonAppear, transform.position, Game.instance.options.FXVolume);
		}
		
		// Runs only while isDrag is true, so it has to be set before Start.
		StartCoroutine("moveToMouse");
	}
	
	
	/// <summary>
	/// Draws the drop radius around the atom in the editor.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.DrawWireSphere(Game.instance.atomLevel.atom.transform.position, atomDropRadius);
	}
	
	// Update is called once per frame
	void Update () {
		mousePosition = WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition;
		// Releasing the mouse or PageUp/PageDown ends a drag. Unity may also call OnMouseUp on the
		// same release, so the nextClickTime gate in OnMouseUp stops the drop being handled twice.
		if(Input.GetKeyUp(KeyCode.PageUp) || Input.GetKeyUp(KeyCode.PageDown) || Input.GetMouseButtonUp(0))
		{
			OnMouseUp();
		}
	}
	
	IEnumerator returnToStart () {
		// Each frame covers returnSpeed of the remaining gap. At 0.8 from 100 units away: 20, 4,
		// 0.8, 0.16. Squared 0.0256 is below 0.1, so it stops on the fourth frame.
		while((transform.position - startPosition).sqrMagnitude > 0.1f) {
			transform.position = Vector3.Lerp(transform.position, startPosition, returnSpeed);
			yield return null;
		}
		transform.position = startPosition;
		
		Game.instance.atomLevel.atom.GrowElectrons(false);
		
		StopAllCoroutines();
		Destroy(this.gameObject); 
		
		yield return null;
	}
	

	IEnumerator moveToMouse () {
		if(isDrag) GetComponent<Renderer>().enabled = true;
		while(isDrag) {
			// catch case - the mouse moved too fast for the lerp to keep up
			if(Vector3.Distance(transform.position, mousePosition + offset) > 100 || Vector3.Distance(transform.position, mousePosition + offset) < 1) { 
				this.transform.position = mousePosition + offset;
			}
			transform.position = Vector3.Lerp(transform.position, mousePosition + offset, returnSpeed);	
			yield return null;
		}
		yield break;
	}
	
	// When user releases their drag on the screen.
	public void OnMouseUp () {
		Debug.Log ("MOUSE UP ON" + gameObject.name);
		if (!isDrag || !Game.instance.acceptInputs) return;
		if (Game.instance.options.condition == ResearchCondition.Observational) return;
		// The click delay is shared with the drag controls, so one release can't both drop a
		// particle and start a new one.
		if (Time.time < AL_ElectronDragStart.nextClickTime) return;
		AL_Atom atom = Game.instance.atomLevel.atom;
		
		// this would only occur if the player clicks on an electron before they have clicked on the atom's background to set up the atom.
		if (atom == null) {
			return;
		}
		
		// Claimed only after the atom check and by the dragged particle, so a refused click or a
		// particle at rest doesn't use up the delay.
		AL_ElectronDragStart.nextClickTime = Time.time + clickDelay;
		
		// if is dragging, it has to place the particle in such a way that it sticks to the atom if hitting, or returns to original spot.
		if(isDrag) {
			Debug.Log (gameObject.name + "is dragging");
			StopAllCoroutines();
			isDrag = false;
			atom.ShowElectronCounters();
			
			// Distance is measured in x and y only, so depth differences never stop a drop.
			if (Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(atom.transform.position.x, atom.transform.position.y)) < atomDropRadius) {
				Debug.Log ("DROPPED ELECTRON ON ATOM.");
				
				if(charge > 0) {
					atom.protonCount++;
				}
				else if(charge < 0)
				{
					atom.electronCount++;
				}
				else
				{
					atom.neutronCount++;
				}
				
				atom.UpdateAtomSpheres();
				
				if(Game.instance.sounds.addParticleToAtom != null)
					AudioSource.PlayClipAtPoint(Game.instance.sounds.addParticleToAtom, Camera.main.transform.position, Game.instance.options.FXVolume);
				
				if(destroyPoof != null) Instantiate(destroyPoof, transform.position, Quaternion.identity);
				
				Destroy(this.gameObject);
			}
			else {
				// if it hits anything else
				if(destroyOnDrop == true)
				{
					// Particles taken out of the atom are removed when dropped elsewhere, not sent
					// back.
					if(Game.instance.sounds.destroyParticle != null)
						AudioSource.PlayClipAtPoint(Game.instance.sounds.destroyParticle, Camera.main.transform.position, Game.instance.options.FXVolume);
					
					if(destroyPoof != null) Instantiate(destroyPoof, transform.position, Quaternion.identity);
					
					StopAllCoroutines();
					Destroy(this.gameObject);
				}
				else
				{
					StopAllCoroutines();
					StartCoroutine("returnToStart");			}
			}
		}
	}
	
	public void OnDrag () {
	}
	
	public void OnMouseDown () {
	}
	
	
	public void OnDestroy () {
		
	}
}
