/*
 * Runs the lightning level, in which a charged cloud is moved over a dragon while a countdown
 * runs. The player moves the cloud, or a scripted simulation does in the observational condition.
 * Reset rebuilds the dragon and clears the state. Help cards then play before DoInteraction or
 * ShowSimulation moves the cloud each frame. Update ticks the clock, builds up negatives in the
 * cloud and replenishes the background ions, whose charges LL_SparkMaker compares to decide when
 * sparks strike. Running out of time starts LoseGame, and DoWinGame logs the results before
 * advancing to the next section.
 */
using UnityEngine;
using System.Collections;

public class LightningLevel : Level {

	/// <summary>
	/// One tenth of a charge per second, so the cloud gains about one negative every ten seconds of
	/// unpaused running.
	/// </summary>
	public float ChargeSeparationChargesPerSecond = 1.0f / 10.0f;
	public float earthSeparationChargesPerSecond = 1;

	public SL_ForceBarGraph bargraph;
	public LL_Dragon dragon;
	public Vector3 dragonStartPosition;
	public GameObject dragonPrefab;

	public int earthMax = 15;
	public int cloudMax = -15;

	public bool instantEarthReset = true;

	public SL_Universe universe;
	
	public Transform cloud;
	public bool cloudSeparationPaused;
	public SL_Ion cloudChargePoint;
	public GameObject background;
	public Animation cloudAnimation;
	public ParticleSystem cloudLightningParticles;

	private float partialCharge;
	SL_Ion[] allBackgroundIons;
	private float partialEarthCharge;

	public TextMesh countDown;

	public float maxSecondsRemaining = 180;
	public float secondsRemaining = 180;

	public bool isRunning = false;

	public GameObject _PauseButton;
	public GameObject _PauseBackground;
	
	public GameObject ServerConnector;
	int _attempts;

	/// <summary>
	/// Elapsed-time thresholds, in seconds, at which the simulation flips the cloud between rising
	/// and dropping.
	/// </summary>
	public float[] simDropTimes;
	int currentDropTime = 0;
	
	public void Awake() {
		cloudStart = cloud.transform.position;
		
		
	}
	
	public void AttemptMade() {
		_attempts ++;
	}
	
	public void Start()
	{
		allBackgroundIons = background.GetComponentsInChildren<SL_Ion>();
		UpdateTimer();
	}
	
	Vector3 cloudStart;
	float lastLocationSave = 0;

	/// <summary>
	/// Rebuilds the dragon from the prefab and registers its spark target with the universe, once
	/// only, so LL_SparkMaker pairs it with the other ions. It then clears the cloud charge and
	/// timers. Finally it starts the watched simulation or the interactive loop, depending on the
	/// research condition.
	/// </summary>
	public override void Reset()
	{
		lastLocationSave = Time.time;
		secondsRemaining = 180;
		UpdateTimer();
		
		// The old spark target is taken out of the universe before it is destroyed, so no
		// destroyed ion is left among the universe's particles.
		if(dragon != null)
		{
			universe.RemoveParticle(dragon.sparkTarget);
			Destroy(dragon.sparkTarget.gameObject);
			Destroy(dragon.gameObject);
		}
		
		GameObject dragonObject = Instantiate(dragonPrefab, dragonStartPosition, Quaternion.identity) as GameObject;
		dragonObject.transform.parent = this.transform;
		dragon = dragonObject.GetComponent<LL_Dragon>();
		dragon.level = this;
		
		
		if(!universe.particles.Contains(dragon.sparkTarget))
			universe.AddParticle(dragon.sparkTarget);

		dragon.Reset();
		
		isRunning = false;
		secondsRemaining = maxSecondsRemaining;
		cloud.transform.position = cloudStart;
		cloudChargePoint.numberOfNegatives = 0;
		cloudChargePoint.numberOfPositives = 0;
		partialCharge = 0;
		currentDropTime = 0;
		bargraph.SetGraph(0);
		base.Reset ();

		_attempts = 0;
		if(Game.instance.options.condition == ResearchCondition.Observational)
			StartCoroutine("ShowSimulation");
		else
			StartCoroutine("DoInteraction");
	}

	/// <summary>
	/// Blocks input while the help cards run. After that, each frame moves the cloud to the first
	/// user's world position, with the height clamped to 0..110. It logs the cursor at most once
	/// per timeBetweenLogPulses. This continues until the dragon has no lives or time runs out.
	/// </summary>
	public IEnumerator DoInteraction() {
		Game.instance.acceptInputs= false;
		WELVEVELInput.instance.HideCursor();

		yield return StartCoroutine("ShowHelp");

		Game.instance.acceptInputs = true;

		WELVEVELInput.instance.HideCursor(0, false);

		isRunning = true;
		
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_QuestionStart", "1");

		while(dragon.lives > 0 && secondsRemaining > 0)
		{
			if(WELVEVELInput.instance != null && Game.instance.acceptInputs && isRunning)
			{
				WELVEVELInput.instance.HideCursor(false);
				Vector3 newCloudPos = WELVEVELInput.instance.users[0].worldPosition;
				newCloudPos.y = Mathf.Clamp(newCloudPos.y, 0, 110);
				cloud.position = newCloudPos;
				cloudSeparationPaused = false;
				
				if(Time.time - lastLocationSave > Game.instance.options.delayTimes.timeBetweenLogPulses) {
					if(WELVEVELData.instance != null) {
						WELVEVELData.instance.Log(Game.instance.userID, "LL_CursorLocation", WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].worldPosition.ToString());
					}
					lastLocationSave = Time.time;
				}
			}
			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Moves the cloud without input. Each frame the cloud eases 3% of the way toward the dragon
	/// horizontally, and vertically toward either height 50 or the dragon's height. The direction
	/// switches whenever the elapsed time passes the next simDropTimes entry, and once the list is
	/// used up the cloud keeps dropping.
	/// </summary>
	public IEnumerator ShowSimulation() {

		bool cloudGoingUp = true;
		Game.instance.acceptInputs= false;

		WELVEVELInput.instance.HideCursor();

		yield return StartCoroutine("ShowHelp");

		WELVEVELInput.instance.HideCursor(0, false);

		isRunning = true;
		
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_QuestionStart", "1");
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_WorkedExampleStart", "1");
		

		while(dragon.lives > 0 && secondsRemaining > 0)
		{
			if(isRunning)
			{
				float tempX = Mathf.Lerp(cloud.position.x, dragon.transform.position.x, 0.03f);
				cloud.transform.position = new Vector3(tempX, cloud.position.y, cloud.position.z);
				
				if(cloudGoingUp)
				{
					float tempY = Mathf.Lerp(cloud.position.y, 50, 0.03f);
					cloud.transform.position = new Vector3(cloud.position.x, tempY, cloud.position.z);
				}
				else
				{
					float tempY = Mathf.Lerp (cloud.position.y, dragon.transform.position.y, 0.03f);
					cloud.transform.position = new Vector3(cloud.position.x, tempY, cloud.position.z);
				}
				
				// For example, with maxSecondsRemaining at 180 and 150 left, secondsPassed is 30.
				// If simDropTimes is {20, 40} and one entry is used, 30 is not past 40, so the
				// direction holds.
				float secondsPassed = maxSecondsRemaining - secondsRemaining;
				if(Input.GetKeyDown(KeyCode.Q))  Debug.Log(cloudGoingUp + "|" + secondsPassed);
				if(currentDropTime >= simDropTimes.Length)
				{
					cloudGoingUp = false;	
				}
				else if(secondsPassed > simDropTimes[currentDropTime])
				{
					cloudGoingUp = !cloudGoingUp;
					currentDropTime ++;
				}
			}
			
			yield return null;
		}
		
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_WorkedExampleEnd", string.Empty);
		
		yield return null;
	}
	
	public IEnumerator LoseGame()
	{
		Game.instance.acceptInputs = false;
		yield return Game.instance.StartCoroutine("DoTryAgain");
		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		Game.instance.NextSection();
		Game.instance.acceptInputs = true;
		yield return null;
	}

	public IEnumerator DoWinGame()
	{
		
		if(WELVEVELData.instance != null) {
			WELVEVELData.instance.Log(Game.instance.userID, "LL_Attempts", _attempts.ToString());
			// Each hit took one of the dragon's three lives, so the hits are the lives it lost.
			WELVEVELData.instance.Log(Game.instance.userID, "LL_HitRate", (100f * (3 - dragon.lives) / _attempts).ToString());
			// Efficiency scales the hit rate by the seconds left. For example, 2 lives lost over 4
			// attempts with 60 seconds left gives 100 * 2 / 4 * 60 = 3000.
			WELVEVELData.instance.Log(Game.instance.userID, "LL_Efficiency", (100f * (3 - dragon.lives) / _attempts * secondsRemaining).ToString());
			WELVEVELData.instance.Log(Game.instance.userID, "LL_SecondsRemaining", secondsRemaining.ToString());


			WELVEVELData.instance.Log(Game.instance.userID, "LL_LevelComplete", string.Empty);
		}
		
		_PauseButton.SetActive(false);
		
		Game.instance.acceptInputs = false;
		yield return Game.instance.StartCoroutine("DoStageComplete");

		yield return new WaitForSeconds(Game.instance.options.delayTimes.delayBetweenQuestions);
		Game.instance.NextSection();

		if(Game.instance.options.condition != ResearchCondition.Observational)
			Game.instance.acceptInputs = true;
		yield return null;
	}
	/// <summary>
	/// Shows one child card of interactiveHelpCards and waits at least minTimeToShowHelp. It then
	/// waits for the mouse user's click hold or Page Down before hiding the card.
	/// </summary>
	public IEnumerator ShowOneCard(int cardToShow)
	{
		if(cardToShow < 0 || cardToShow > interactiveHelpCards.transform.childCount)
			yield return null;
		else
		{
			Transform card = interactiveHelpCards.transform.GetChild(cardToShow);
			card.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(Game.instance.options.delayTimes.minTimeToShowHelp);

			while(!WELVEVELInput.instance.users[WELVEVELInput.instance.mouseUser].clickHold & !Input.GetKeyDown(KeyCode.PageDown))
				yield return null;
		
			card.gameObject.SetActive(false);
		}
	}

	private bool _isPaused = false;

	/// <summary>
	/// Pause works through Time.timeScale. At 0, Time.deltaTime is 0, so Update's countdown and
	/// charge build-up stop without extra checks.
	/// </summary>
	public void PauseGame() {

		if(!_isPaused) {
			Time.timeScale = 0f;
			_isPaused = true;
			_PauseButton.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "P L A Y";
			_PauseBackground.SetActive(true);
		} else {
			Time.timeScale = 1f;
			_isPaused = false;
			_PauseBackground.SetActive(false);
			_PauseButton.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = "P A U S E";
		}

	}
	public GameObject interactiveHelpCards;
	
	/// <summary>
	/// Hides every card, then shows the condition's intro card: 0 for Observational, 1 for
	/// Interactive, 2 for Gamified. Cards 7, 4, 5 and 6 follow in that order, each waiting for the
	/// user.
	/// </summary>
	public IEnumerator ShowHelp()
	{
		_PauseButton.SetActive(true);
		
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_HelpStart", string.Empty);
		Game.instance.acceptInputs = false;
		interactiveHelpCards.SetActive(true);

		for(int i = 0; i < interactiveHelpCards.transform.childCount; i++)
			interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);

		if(Game.instance.options.condition == ResearchCondition.Observational)
			yield return StartCoroutine("ShowOneCard", 0);
		else if(Game.instance.options.condition == ResearchCondition.Interactive)
			yield return StartCoroutine("ShowOneCard", 1);
		else if(Game.instance.options.condition == ResearchCondition.Gamified)
			yield return StartCoroutine("ShowOneCard", 2);
		yield return StartCoroutine("ShowOneCard", 7);
		yield return StartCoroutine("ShowOneCard", 4);
		yield return StartCoroutine("ShowOneCard", 5);
		yield return StartCoroutine("ShowOneCard", 6);


		interactiveHelpCards.SetActive(false);
		Game.instance.acceptInputs = true;
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "LL_HelpEnd", string.Empty);
		
		yield return null;
	}

	/// <summary>
	/// Formats the time as minutes:seconds:hundredths with zero padding. For 75.456, sec is 75,
	/// hundredths is 45, min is 1 and sec becomes 15, so the text is 01:15:45.
	/// </summary>
	public void UpdateTimer()
	{
		
		int sec = (int)(secondsRemaining);
		int hundredths = (int) ((secondsRemaining - sec) * 100);
		int min = sec / 60;
		sec %= 60;
		
		countDown.text = string.Empty;
		if(min< 10)
			countDown.text += "0";
		countDown.text += min + ":";
		if(sec < 10)
			countDown.text += "0";
		countDown.text += sec + ":";
		if(hundredths < 10)
			countDown.text += "0";
		countDown.text += hundredths;
		
	}

	private void Update()
	{
		if(Input.GetKeyUp("space")) {
			PauseGame();
		}
		GetComponent<AudioSource>().volume = Game.instance.options.ambientVolume;

		// Before the level starts or after it ends, the dragon's animation is held stopped and no
		// time or charge changes.
		if(isRunning == false)
		{
			dragon.graphics.GetComponent<Animation>().Stop();
			return;
		}
		
		secondsRemaining -= Time.deltaTime;
		if(secondsRemaining <= 0)
		{
			secondsRemaining = 0;
			isRunning = false;
			StartCoroutine("LoseGame");
		}
		UpdateTimer();
		
		if(cloudSeparationPaused == false)
			CloudChargeSeparation();
		EarthInduction();

	}

	/// <summary>
	/// Accumulates partial charge while the cloud's charge is above cloudMax and turns each whole
	/// unit into one more negative, keeping the remainder (1.003 becomes 0.003). It then scrubs the
	/// frozen ChargeSeparation animation, the lightning particles and the bar graph to the fill
	/// level.
	/// </summary>
	public void CloudChargeSeparation()
	{
		if(cloudChargePoint.charge > cloudMax)
			partialCharge += ChargeSeparationChargesPerSecond * Time.deltaTime;
		if(partialCharge > 1)
		{
			partialCharge %= 1;
			cloudChargePoint.numberOfNegatives ++;
		}

		// Example: a charge of -6 with cloudMax -15 and partialCharge 0.5 gives 0.4 + 0.1 = 0.5,
		// so the animation sits halfway through its clip.
		float normalizedTime = (float) cloudChargePoint.charge / (float) cloudMax;
		normalizedTime += partialCharge * 0.2f;
		cloudAnimation["ChargeSeparation"].time = normalizedTime * cloudAnimation["ChargeSeparation"].clip.length;
		cloudAnimation["ChargeSeparation"].speed = 0;
		cloudAnimation.Play();

		if(cloudLightningParticles != null)
		{
			// Emission only changes above two thirds full; a fill level of 0.8 sets a rate of 8.
			if(normalizedTime > 0.666f)
				cloudLightningParticles.emissionRate = normalizedTime * 10;
		}

		// Once the cloud is full, the partial charge is left out and a tiny amount is subtracted.
		// This keeps the graph just under the whole charge count.
		if(normalizedTime < 1.0f)
			bargraph.SetGraph(Mathf.Abs(cloudChargePoint.charge) + partialCharge);
		else
			bargraph.SetGraph(Mathf.Abs(cloudChargePoint.charge) - 0.0001f);
	}

	/// <summary>
	/// At the default rate of 1, this runs about once a second. Every background ion whose charge
	/// is below earthMax loses one negative. With instantEarthReset, its negatives are instead set
	/// so that positives minus negatives equals earthMax.
	/// </summary>
	public void EarthInduction()
	{
		partialEarthCharge += earthSeparationChargesPerSecond * Time.deltaTime;

		if(partialEarthCharge > 1)
		{
			partialEarthCharge %= 1;
			foreach(SL_Ion ion in allBackgroundIons)
			{
				if(ion.charge < earthMax)
				{
					if(instantEarthReset == false)
						ion.numberOfNegatives --;
					else
						ion.numberOfNegatives = ion.numberOfPositives - earthMax;
				}

			}
		}
	}

	public void ToggleHelp()
	{
		if(interactiveHelpCards.activeInHierarchy)
		{
			StopCoroutine("ShowHelp");
			for(int i = 0; i < interactiveHelpCards.transform.childCount; i++)
			{
				interactiveHelpCards.transform.GetChild(i).gameObject.SetActive(false);
			}
			interactiveHelpCards.SetActive(false);

			Game.instance.acceptInputs = true;
		}
		else
		{
			
			StartCoroutine("ShowHelp");
		}
 	}
}
