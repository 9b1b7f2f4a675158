/*
 * Drives a floating dragon target that cycles through offsets from its start position. It waits
 * longer at each spot the more lives it has. Each spark costs a life: DoSpark logs the hit, plays
 * the explosion for one part set, drains the spark target's charge, and pauses the level's cloud
 * separation briefly. At zero lives it starts the level's win. Awake records every part's
 * transform so Reset can rebuild the dragon.
 */
using UnityEngine;
using System.Collections;

public class LL_Dragon : MonoBehaviour {

	#region classes and custom types
	[System.Serializable]
	public class PartsCollection
	{
		public Transform[] parts;
		/// <summary>
		/// Filled in Awake from the parts' transforms at load.
		/// </summary>
		public Vector3[] startLocations;
		public Vector3[] startScales;
		public Quaternion[] startRotations;
	}
	#endregion

	#region variables for unity
	public float moveSpeed = 0.3f;

	public float secondsBetweenLocationChanges = 5.0f;

	public int startingCharge = 5;

	public int lives = 3;

	public AnimationClip[] explodeAnimations;
	public PartsCollection[] partsCollection;

	public float minTimeBetweenGiggles = 2.5f;

	public ParticleSystem particles;

	public GameObject graphics;
	#endregion

	#region private variables
	float lastGiggle;
	float startX, startY;
	float lastDecisionTime;
	Vector3 targetPosition;
	#endregion

	#region public variables

	public Vector2[] possibleLocations;

	public int currentLocation = 0;

	public SL_Ion sparkTarget;

	public LightningLevel level;
	#endregion

	#region MonoBehavior functions
	// Use this for initialization
	void Awake () {
		lastGiggle = Time.time;
		targetPosition = gameObject.transform.position;
		startX = transform.position.x;
		startY = transform.position.y;

		for (int i = 0; i < partsCollection.Length; i++) {
			partsCollection[i].startLocations = new Vector3[partsCollection[i].parts.Length];
			partsCollection[i].startScales = new Vector3[partsCollection[i].parts.Length];
			partsCollection[i].startRotations = new Quaternion[partsCollection[i].parts.Length];
			for(int j = 0; j < partsCollection[i].parts.Length; j++)
			{
				partsCollection[i].startLocations[j] = partsCollection[i].parts[j].position;
				partsCollection[i].startRotations[j] = partsCollection[i].parts[j].rotation;
				partsCollection[i].startScales[j] = partsCollection[i].parts[j].localScale;
			}
		}
	}

	void Start()
	{
		// Backdating by one full interval makes the first move happen on the first running frame.
		lastDecisionTime = Time.time - (lives * secondsBetweenLocationChanges);
		if (particles != null) {
			particles.Stop ();
		}
	}

	// Update is called once per frame
	void Update () {
		if (level.isRunning) {
			floatAround ();
		}
	}

	public void Reset()
	{
		lives = 3;



		graphics.GetComponent<Animation>().Stop ();
		graphics.GetComponent<Animation>().Rewind ();
		for (int i = 0; i < partsCollection.Length; i++) {
			for(int j = 0; j < partsCollection[i].parts.Length; j++)
			{
				Transform tempPart = partsCollection[i].parts[j];
				tempPart.gameObject.SetActive(true);
				tempPart.gameObject.GetComponent<Animation>().Rewind();
				tempPart.gameObject.GetComponent<Animation>().Stop();
				tempPart.gameObject.GetComponent<Animation>().Rewind();
				tempPart.localScale = partsCollection[i].startScales[j];
				tempPart.rotation = partsCollection[i].startRotations[j];
				tempPart.position = partsCollection[i].startLocations[j];
			}
		}
		if (particles != null) {
			particles.Stop ();
		}
		graphics.GetComponent<Animation>().Play ();
	}
	#endregion

	#region custom functions

	void floatAround()
	{

		if (!graphics.GetComponent<Animation>().isPlaying) {
			graphics.GetComponent<Animation>().Play();
		}
		// The dwell time is secondsBetweenLocationChanges * lives: 15 s with 3 lives and 5 s with
		// 1 at the default 5.
		if(Time.time > (lastDecisionTime + (secondsBetweenLocationChanges*lives)))
		{
			float tempX = startX + possibleLocations[currentLocation].x;
			float tempY = startY + possibleLocations[currentLocation].y;
			targetPosition = new Vector3(tempX, tempY, transform.position.z);

			currentLocation++;
			
			if(currentLocation >= possibleLocations.Length)
			{
				currentLocation = 0;
			}
			lastDecisionTime = Time.time;

			//Play the mu-hu-hu-hu-hu sound
			if(Game.instance.sounds.giggle != null && (Time.time > lastGiggle + minTimeBetweenGiggles))
			{
				lastGiggle = Time.time;
				AudioSource.PlayClipAtPoint(Game.instance.sounds.giggle, Camera.main.transform.position, Game.instance.options.FXVolume);
			}
		}

		// Covers moveSpeed (30% by default) of the remaining gap each frame, so the approach slows
		// near the target.
		transform.position = Vector3.Lerp(transform.position, targetPosition, moveSpeed);
	}

	public void OnSpark()
	{
		StartCoroutine ("DoSpark");
	}

	public IEnumerator DoSpark()
	{
		if(WELVEVELData.instance != null)
		{
			// The logged data holds the cloud position (P), the charge of the cloud's ion (C) and
			// the dragon position (D).
			WELVEVELData.instance.Log(Game.instance.userID, "LL_CorrectAnswer", "P:" + level.cloud.transform.position.ToString() + "|C:" + level.cloud.GetComponentInChildren<SL_Ion>().charge + "|D:" + transform.position.ToString());
		}

		lives--;


		if(Game.instance.sounds.zap != null)
		{
			AudioSource.PlayClipAtPoint(Game.instance.sounds.zap, transform.position, Game.instance.options.FXVolume);
		}

		PlayExplosionAnimation ();
		// The target's negatives drop to 0 for 0.25 s, then become positives - startingCharge. For
		// example, 10 positives give 5 with the default 5.
		sparkTarget.numberOfNegatives = 0;

			// Matching negatives to positives and rerunning separation resets the cloud, which
			// stays paused for about 1.25 s.
			level.cloudChargePoint.numberOfNegatives = level.cloudChargePoint.numberOfPositives;
			level.CloudChargeSeparation();
			level.cloudSeparationPaused = true;
			level.AttemptMade();

		yield return new WaitForSeconds (0.25f);
		sparkTarget.numberOfNegatives = sparkTarget.numberOfPositives - startingCharge;

		if (lives <= 0) {
			level.StartCoroutine("DoWinGame");
			level.isRunning = false;
		}

		if (lives == 1 && particles != null) {
			particles.Play();
		}


		yield return new WaitForSeconds (1);
		level.cloudSeparationPaused = false;
		yield return null;
	}

	public void PlayExplosionAnimation()
	{


		// Runs after the decrement, so the first spark (lives 3 to 2) plays set 3 and the last (1
		// to 0) plays set 1.
		foreach (Transform part in partsCollection [lives + 1].parts) {
			part.GetComponent<Animation>().clip = explodeAnimations[Random.Range(0, explodeAnimations.Length)];

			part.GetComponent<Animation>().Play();
		}
	}
	#endregion
}
