using UnityEngine;

//i use these to define what atom i'm using for an ability and for the illustration of the problem.
//this is visible in the inspector

public class ET_Atom : MonoBehaviour {

	public int protonCount;
	public int electronCount;
	public int neutronCount;
	// I used an array and set them inactive/active depending on the counts above.
	public GameObject[] protons;
	public GameObject[] electrons;
	public GameObject[] neutrons;

	public TextMesh countText;
	public TextMesh countTextSign;
	public TextMesh[] VectorText;
	
	public Color _positiveColor;
	public Color _negativeColor;
	
	Color startColor;

	/// <summary>
	/// Net charge in elementary units, e.g. 3 protons and 5 electrons give -2.
	/// </summary>
	public int charge { 
		get 
		{
			return protonCount - electronCount;
		}
	}
	// Use this for initialization
	void Start () {
		// Saved so a neutral atom can return to the original color.
		startColor = countTextSign.color;
		
		UpdateAtomSpheres();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void UpdateChargeText()
	{
		if(countText != null)
		{
			if(charge > 0)
			{
				countTextSign.text = "q=+";
				countTextSign.color = _positiveColor;
				countText.color = _positiveColor;
			}
			else if(charge < 0)
			{
				countTextSign.text = "q=-";
				countTextSign.color = _negativeColor;
				countText.color = _negativeColor;
			}
			else
			{
				countTextSign.text = "q=";
				countTextSign.color = startColor;
				countText.color = startColor;
			}
			
			// The sign is carried by the sign text, so only the magnitude is written here.
			countText.text = Mathf.Abs(charge).ToString();
		}
	}

	public void UpdateAtomSpheres()
	{
		// turn off all the protons
		int i;
		// Exactly 7 slots are cleared, so each array needs at least 7 entries, and each count must
		// stay within its array's length.
		for(i = 0; i < 7; i ++)
		{
			protons[i].SetActive(false);
		}
		
		// turn on all the protons that it includes
		for(i = 0; i < protonCount; i ++)
		{
			protons[i].SetActive(true);
		}
		
		// turn off all the electrons
		for(i = 0; i < 7; i ++)
		{
			electrons[i].SetActive(false);
		}
		
		for(i = 0; i < electronCount; i ++)
		{
			electrons[i].SetActive(true);
		}
		
		for(i = 0; i < 7; i ++)
		{
			neutrons[i].SetActive(false);
		}
		
		for(i = 0; i < neutronCount; i ++)
		{
			neutrons[i].SetActive(true);
		}
	}
	
	public void PauseElectrons()
	{
		PauseElectrons(true);
	}
	
	// stops the animation on the electrons so we know that they're uncharged
	public void PauseElectrons(bool isPause)
	{
		// Only the first electronCount electrons are affected.
		for(int i = 0; i < electronCount; i ++)
		{
			if(electrons[i].GetComponent<Animation>() != null)
			{
				if(isPause)
					electrons[i].GetComponent<Animation>().Stop();
				else
					electrons[i].GetComponent<Animation>().Play();
			}
		}
	}

	// in this shorthand, the distance between the atom and the point being measured stands in for the square of r
	public float GetR2 (Vector3 point)
	{
		return Vector3.Distance(transform.position, point);
	}

	// the in-game application of E: (k * q) / r^2
	public float GetE(Vector3 point)
	{
		// Uses the full distance, while ExploreQNetLevel halves it and squares r. With kMod*charge
		// = 8 both give 2 at distance 4, but at distance 2 this gives 4 and the level gives 8.
		return Game.instance.kMod * (charge/GetR2(point));
	}
}
