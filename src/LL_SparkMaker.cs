/*
 * Checks every ordered pair of ions in the universe each frame and computes a Coulomb-style force
 * from their charges and planar distance. When the force is more negative than minus sparkCutoff,
 * it evens out the two charges. It then spawns a spark effect between them and sends OnSpark to
 * both ions' parent objects.
 */
using UnityEngine;

public class LL_SparkMaker : MonoBehaviour {
	public SL_Universe universe;
	public float localKMod;
	public GameObject sparkPrefab;
	
	public float shimmerCutoff = 5;
	public float sparkCutoff = 10;
	
	// Use this for initialization
	private void Start ()
	{
	
	}

	// Update is called once per frame
	private void Update ()
	{
		foreach(SL_Ion ion1 in universe.particles)
		{
			// Each unordered pair is visited twice per frame, once in each order.
			foreach(SL_Ion ion2 in universe.particles)
			{
				if(ion1 != ion2)
				{
					CheckForSpark(ion1, ion2);
				}
			}
		}
	}

	public float GetF(SL_Ion start, SL_Ion target)
	{
		return GetF(start, target, true);
	} 

	public float GetF(SL_Ion ion1, SL_Ion ion2, bool is2D)
	{
		if(ion1 == null || ion2 == null) return 0;
		Vector3 v1 = ion1.transform.position;
		Vector3 v2 = ion2.transform.position;
		if(is2D)
		{
			v1 = new Vector3(ion1.transform.position.x, ion1.transform.position.y, 0);
			v2 = new Vector3(ion2.transform.position.x, ion2.transform.position.y, 0);
		}
		// Example: with kMod plus localKMod at 100, charges -15 and 15 and a distance of 30, the
		// force is 100 * -225 / 900 = -25. That is below the default cutoff of -10, so a spark
		// fires. The spark's x and y scale then grow by 0.1 * -25 - 0.1 = -2.6.
		float d2 = (v2 - v1).sqrMagnitude;
		return (Game.instance.kMod + localKMod) * ((ion1.charge * ion2.charge) / d2);
	}

	public bool CheckForSpark(SL_Ion start, SL_Ion target)
	{
		float force = GetF(start, target);
		if(force < (-1 * sparkCutoff))
		{
			BalanceCharges(start, target);
			
			GameObject sparkObject = Instantiate(sparkPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			
			sparkObject.transform.localScale +=  new Vector3(0 + ((0.1f * force) - 0.1f), 0 + ((0.1f * force) - 0.1f), 0);
			SL_Spark spark = sparkObject.GetComponent<SL_Spark>();
			spark.startPoint = start.transform.position;
			spark.endPoint = target.transform.position;
			
			target.transform.parent.gameObject.SendMessage("OnSpark");
			start.transform.parent.gameObject.SendMessage("OnSpark");
		}
		return false;
	}
	
	public void UpdateEquation(SL_Ion ion1, SL_Ion ion2)
	{

	}

	public void BalanceCharges(SL_Ion ion1, SL_Ion ion2)
	{
		// Moves one negative at a time from the lower-charged ion to the higher-charged one until
		// their charges differ by at most 1.
		while(Mathf.Abs(ion1.charge - ion2.charge) > 1)
		{
			if(ion1.charge < ion2.charge)
			{
				ion1.numberOfNegatives --;
				ion2.numberOfNegatives ++;
			}
			else
			{
				ion2.numberOfNegatives --;
				ion1.numberOfNegatives ++;
			}
		}
		
	}
	
}
