/*
 * Makes an object react when a spark strikes it. LL_SparkMaker sends OnSpark to the ion's parent,
 * and OnSpark starts DoSpark. DoSpark logs the hit, plays the zap sound, and shows the shocked
 * texture and particles. It also takes time off the level and resets the cloud's charge. After the
 * pauses, Reset restores the before texture and stops the particles, which is the same state Start
 * sets up.
 */
using UnityEngine;
using System.Collections;

public class LL_ShockableObject : MonoBehaviour {
	public GameObject sparkParticles;
	public GameObject feedbackText;
	public LightningLevel level;
	
	public Texture2D beforeTexture;
	public Texture2D shockedTexture;
	public ParticleSystem particles;

	/// <summary>
	/// This delay is counted from the end of the one-second separation pause, so the shocked look
	/// lasts this long plus one second.
	/// </summary>
	public float delayBeforeReturningToNormal = 3;
	
	// Use this for initialization
	private void Start () {
		if(beforeTexture != null)
			GetComponent<Renderer>().material.mainTexture = beforeTexture;
		if(particles != null)
			particles.Stop();
	}

	public void Reset() {
		if(beforeTexture != null)
			GetComponent<Renderer>().material.mainTexture = beforeTexture;
		if(particles != null)
			particles.Stop();
	}
	
	// Update is called once per frame
	private void Update () {
		
	}

	public void OnSpark() {
		StartCoroutine("DoSpark");
	}

	public IEnumerator DoSpark() {
		if(WELVEVELData.instance != null)
		WELVEVELData.instance.Log(Game.instance.userID, "LL_IncorrectAnswer", "P:" + level.cloud.transform.position.ToString() + "|C:" + level.cloud.GetComponentInChildren<SL_Ion>().charge + "|D:" + level.dragon.transform.position.ToString() + "|T:" + transform.position.ToString());
		if(Game.instance.sounds.zap != null)
			AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, Camera.main.transform.position, Game.instance.options.FXVolume);

		if(shockedTexture != null)
			GetComponent<Renderer>().material.mainTexture = shockedTexture;
		
		if(particles != null)
			particles.Play();

		if(sparkParticles != null)
		Instantiate(sparkParticles, transform.position, transform.rotation);
		
		// The feedback text flies toward the level's countdown display, and ShrinkMoveToTarget
		// removes it half a second later.
		GameObject feedback = Instantiate(feedbackText, transform.position, Quaternion.identity) as GameObject;
		ShrinkMoveToTarget smtt = feedback.GetComponent<ShrinkMoveToTarget>();
		smtt.target = level.countDown.transform;

		// Each hit takes ten seconds off the clock. LightningLevel.Update starts LoseGame once the
		// clock reaches zero.
		level.secondsRemaining -= 10;
		level.AttemptMade();		
		// Sets the cloud's negative count equal to its positive count. The CloudChargeSeparation
		// call right after it redraws the cloud animation and bar graph from the new value before
		// separation is paused.
		level.cloudChargePoint.numberOfNegatives = level.cloudChargePoint.numberOfPositives;

		level.CloudChargeSeparation();
		level.cloudSeparationPaused = true;
		
		yield return new WaitForSeconds(1);

		level.cloudSeparationPaused = false;

		yield return new WaitForSeconds(delayBeforeReturningToNormal);
		Reset();
	}
}
