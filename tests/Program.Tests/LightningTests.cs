/*
 * Tests LightningLevel and LL_SparkMaker in two ways: some tests enter the running level and steer
 * the cloud with pointer and key commands, while others call the level's methods directly on a
 * freshly started scene and check the charge, force and timer arithmetic. Enter passes the help
 * cards and waits for isRunning before a test begins. Ion builds standalone SL_Ion objects with a
 * given net charge, so force and balance rules can be checked without the scene's own ions. Logged
 * results are read back from the WELVEVELData web log.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The lightning section (LightningLevel): the charged cloud, its sparks and the clock.</summary>
public class LightningTests
{
	/// <summary>
	/// The lightning level is found by its section index and cast to its concrete type.
	/// </summary>
	static LightningLevel Level() { return (LightningLevel)Game.instance.levels[Scenes.Section("Lightning")]; }

	/// <summary>Opens the section and passes its five help cards; the level then runs.</summary>
	static LightningLevel Enter(ResearchCondition condition)
	{
		Harness.Start(1, condition);
		Harness.GoToSection("Lightning");
		// Each of the five PageDowns comes after a 0.6 s wait, and Until then waits for the level
		// to report that it is running.
		for (int i = 0; i < 5; i++) Harness.Run("wait 0.6", "key PageDown");
		Harness.Until(() => Level().isRunning);
		return Level();
	}

	static string Data(string eventName)
	{
		// Takes the newest web log line whose fourth comma field is the event and returns its
		// fifth field; lines with fewer than five fields are passed over, so the indexing cannot
		// throw.
		return WELVEVELData.instance.GetWebLog().Split('\n').Last(l => l.Split(',').Length > 4 && l.Split(',')[3] == eventName).Split(',')[4];
	}

	/// <summary>
	/// Invariant formatting writes a point as the decimal separator whatever the culture, so the
	/// "world" command can read the coordinates.
	/// </summary>
	static string World(Vector3 p) { return FormattableString.Invariant($"world {p.x} {p.y}"); }

	static SL_Ion Ion(string name, Vector3 position, int charge)
	{
		SL_Ion ion = null;
		// Creates a parent object with the given name at the position, and an "Ion" child on it
		// that carries the SL_Ion.
		Host.Build(() => ion = Scenes.Obj("Ion", Scenes.Obj(name, null, position).transform).AddComponent<SL_Ion>());
		// A net charge is split into one kind of count: -2 gives 0 positives and 2 negatives, and
		// 4 gives 4 positives and 0 negatives.
		ion.numberOfPositives = Math.Max(charge, 0);
		ion.numberOfNegatives = Math.Max(-charge, 0);
		return ion;
	}

	[Fact]
	public void InteractiveCloudFollowsThePointerPausesAndSparksIntoTheDragon()
	{
		LightningLevel level = Enter(ResearchCondition.Interactive);
		Harness.Run("world -3 4", "wait 1");
		// One second into a clock that starts at three minutes, the display reads 02:58 or 02:59,
		// in minutes, seconds and hundredths.
		Assert.Matches(@"^02:5[89]:\d\d$", level.countDown.text);
		// In the Interactive condition the cloud sits exactly at the pointer's world position.
		Assert.Equal(new Vector3(-3, 4, 0), level.cloud.position);

		Harness.Run("key space");
		Text label = level._PauseButton.transform.GetChild(0).GetComponent<Text>();
		// While paused, the button reads "P L A Y", time is stopped, and the clock below does not
		// change.
		Assert.Equal(("P L A Y", 0f), (label.text, Time.timeScale));
		string shown = level.countDown.text;
		Harness.Run("wait 1");
		Assert.Equal(shown, level.countDown.text);
		Harness.Run("key space");
		Assert.Equal(("P A U S E", 1f), (label.text, Time.timeScale));

		// Every polled frame moves the pointer onto the dragon, until the dragon has lost a life,
		// with a limit of 1500.
		Harness.Until(() => { Commands.Run(World(level.dragon.transform.position)); return level.dragon.lives < 3; }, 1500);
		Assert.Equal(0f, level.cloud.position.y); // held at the bottom of its range, above the dragon
		Assert.Contains("LL_CorrectAnswer", Harness.Events());
		Assert.Contains("Spark(Clone)", Host.ScreenText());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ObservationalCloudFliesDropsAndBeatsTheDragonThenGoesOn()
	{
		LightningLevel level = Enter(ResearchCondition.Observational);
		int section = Game.instance.currentSection;
		// Elapsed time is maxSecondsRemaining minus secondsRemaining; 5.9 s is just before the
		// first drop.
		Harness.Until(() => level.maxSecondsRemaining - level.secondsRemaining > 5.9f);
		float high = level.cloud.position.y;
		Assert.True(high > 30, high.ToString()); // rising toward 50 until the first drop time, 6 s
		Harness.Until(() => level.maxSecondsRemaining - level.secondsRemaining > 7);
		// One second after the drop time the cloud is more than 10 units below its peak.
		Assert.True(level.cloud.position.y < high - 10, level.cloud.position.y.ToString());
		Harness.Until(() => Game.instance.currentSection == section + 1, 5000);
		Assert.Equal(3, Harness.Events().Count(e => e == "LL_CorrectAnswer"));
		// The flights give three hits in three attempts, logged as 3 attempts and a 100 hit rate,
		// and then the section moves on.
		Assert.Equal(("3", "100"), (Data("LL_Attempts"), Data("LL_HitRate")));
		Assert.Contains("LL_LevelComplete", Harness.Events());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void AMissCostsTenSecondsAndTheClockRunningOutLoses()
	{
		LightningLevel level = Enter(ResearchCondition.Interactive);
		int section = Game.instance.currentSection;
		Harness.Run(World(Host.Find("Tree").transform.position), "wait 1.1"); // the ground is induced positive
		// With 12 s left and five negatives in the cloud, the next frame sparks into the positive
		// ground and counts as a miss.
		level.secondsRemaining = 12;
		level.cloudChargePoint.numberOfNegatives = 5;
		Harness.Run("frames 1");
		Assert.Contains("LL_IncorrectAnswer", Harness.Events());
		// The miss takes 10 s off the 12 s, minus one frame's time, which leaves between 1.9 and 2
		// s.
		Assert.InRange(level.secondsRemaining, 1.9f, 2f);
		// The spark empties the cloud's charge, and the tree's texture turns to TreeShocked.
		Assert.Equal(0, level.cloudChargePoint.charge);
		Assert.Equal("TreeShocked", Host.Find("Tree").GetComponent<Renderer>().material.mainTexture.name);
		// Once the clock runs out, the level stops at 00:00:00, shows the try-again animation and
		// goes on without LevelComplete.
		Harness.Until(() => !level.isRunning);
		Assert.Equal("00:00:00", level.countDown.text);
		Assert.True(Game.instance.tryAgainAnimation.gameObject.activeSelf);
		Harness.Until(() => Game.instance.currentSection == section + 1);
		Assert.DoesNotContain("LL_LevelComplete", Harness.Events());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void GetFIsCoulombInThePlaneAndOnlyStrongAttractionSparksAndBalances()
	{
		Harness.Start(1);
		LL_SparkMaker maker = Host.Find("SparkMaker").GetComponent<LL_SparkMaker>();
		SL_Ion a = Ion("A", new Vector3(0, 0, 0), -2), b = Ion("B", new Vector3(0, 1, 5), 4);
		Assert.Equal(-12f, maker.GetF(a, b)); // kMod 1.5 x (-2 x 4) / 1, z left out
		// A missing second ion gives no force.
		Assert.Equal(0f, maker.GetF(a, null));
		// The attraction of -12 is strong enough to spark: the total of 2 is split into 1 and 1,
		// and a Spark clone appears.
		maker.CheckForSpark(a, b);
		Assert.Equal((1, 1), (a.charge, b.charge));
		Assert.NotNull(Host.Find("Spark(Clone)"));

		SL_Ion c = Ion("C", new Vector3(0, 0, 0), -2), d = Ion("D", new Vector3(0, 1, 0), 2), e = Ion("E", new Vector3(1, 0, 0), 8);
		Assert.Equal(-6f, maker.GetF(c, d)); // attraction inside the cutoff of 10
		Assert.Equal(12f, maker.GetF(d, e)); // repulsion past it
		// Neither pair sparks, so all three charges stay as they were: a weak attraction or any
		// repulsion leaves the ions alone.
		maker.CheckForSpark(c, d);
		maker.CheckForSpark(d, e);
		Assert.Equal((-2, 2, 8), (c.charge, d.charge, e.charge));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void BalanceChargesMovesOneNegativeAtATimeUntilWithinOne()
	{
		Harness.Start(1);
		LL_SparkMaker maker = Host.Find("SparkMaker").GetComponent<LL_SparkMaker>();
		// Each case is the two starting charges and the two expected charges. For example, -5 and
		// 3 become -1 and -1, 4 and -3 become 1 and 0, and 2 and 3 are already within one of each
		// other, so they stay as they are.
		foreach ((int, int, int, int) x in new[] { (-5, 3, -1, -1), (4, -3, 1, 0), (2, 3, 2, 3), (-15, 5, -5, -5) })
		{
			SL_Ion a = Ion("A", Vector3.zero, x.Item1), b = Ion("B", Vector3.one, x.Item2);
			maker.BalanceCharges(a, b);
			Assert.Equal((x.Item3, x.Item4), (a.charge, b.charge));
		}
		Harness.NoScriptThrew();
	}

	[Fact]
	public void CloudSeparationCarriesTheFractionAndStopsAtTheCap()
	{
		Harness.Start(1);
		LightningLevel level = Level();
		// Two calls give 1.2: one whole charge is moved and 0.2 is carried over to the next call.
		level.ChargeSeparationChargesPerSecond = 30; // 0.6 a frame
		level.CloudChargeSeparation();
		level.CloudChargeSeparation();
		Assert.Equal(-1, level.cloudChargePoint.charge);
		// The bar's height is the charge, including the carried part, over the cap of 15.
		Assert.Equal(1.2f / 15, level.bargraph.bar.localScale.y, 4); // one charge and 0.2 carried
		Assert.Equal(1f / 15 + 0.2f * 0.2f, level.cloudAnimation["ChargeSeparation"].time, 4);
		// With the cloud already at the cap of 15 negatives, five more calls change neither the
		// charge nor the full bar.
		level.cloudChargePoint.numberOfNegatives = 15;
		for (int i = 0; i < 5; i++) level.CloudChargeSeparation();
		Assert.Equal(-15, level.cloudChargePoint.charge);
		Assert.Equal(1f, level.bargraph.bar.localScale.y, 3);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void EarthInductionResetsToTheCapOrStepsUpByOne()
	{
		Harness.Start(1);
		Harness.GoToSection("Lightning");
		LightningLevel level = Level();
		SL_Ion[] ground = level.background.GetComponentsInChildren<SL_Ion>();
		level.earthSeparationChargesPerSecond = 60; // 1.2 a frame: every call adds
		// Leaves ground[0] with a net charge of 5, below the other ground ions.
		ground[0].numberOfNegatives = ground[0].numberOfPositives - 5;
		level.EarthInduction();
		// With instantEarthReset on, one call sets the charge straight back to the cap of 15.
		Assert.Equal(15, ground[0].charge);
		level.instantEarthReset = false;
		ground[0].numberOfNegatives = ground[0].numberOfPositives - 5;
		level.EarthInduction();
		level.EarthInduction();
		// With instantEarthReset off, each call adds only one, so two calls take the charge from 5
		// to 7.
		Assert.Equal(7, ground[0].charge);
		Assert.All(ground.Skip(1), g => Assert.Equal(15, g.charge));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TimerShowsMinutesSecondsAndHundredths()
	{
		Harness.Start(1);
		LightningLevel level = Level();
		// Each case is a time in seconds and its display: 125.37 s is 2 min, 5 s and 37
		// hundredths, and 600.5 s shows 10 minutes, because the minutes do not wrap.
		foreach ((float, string) x in new[] { (125.37f, "02:05:37"), (5.05f, "00:05:05"), (0f, "00:00:00"), (600.5f, "10:00:50") })
		{
			level.secondsRemaining = x.Item1;
			level.UpdateTimer();
			Assert.Equal(x.Item2, level.countDown.text);
		}
		Harness.NoScriptThrew();
	}
}
