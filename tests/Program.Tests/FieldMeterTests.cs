/*
 * Drives the field meter section through Harness and checks how the meter's field reading is
 * snapped, judged and shown, and how attempts turn into a score. Level fetches the section's
 * ExploreQNetLevel from Game.instance.levels. Enter starts a lesson, moves to the section and
 * clicks through a given number of help cards. Count and Data read the event list and the web log.
 * The field follows E = kq / r², with r half the world distance to the atom, as the SnapToE test
 * works it out.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The field meter section (ExploreQNetLevel): the meter carried to the target field.</summary>
public class FieldMeterTests
{
	static ExploreQNetLevel Level() { return (ExploreQNetLevel)Game.instance.levels[Scenes.Section("FieldMeter")]; }

	/// <summary>Opens the section and clicks through its help cards as they come.</summary>
	static ExploreQNetLevel Enter(ResearchCondition condition, int cards)
	{
		Harness.Start(1, condition);
		Harness.GoToSection("FieldMeter");
		for (int i = 0; i < cards; i++) Harness.Run("wait 0.6", "click");
		return Level();
	}

	static int Count(string eventName) { return Harness.Events().Count(e => e == eventName); }

	static string Data(string eventName)
	{
		// Takes the last log line whose fourth comma field is the event name and returns its fifth
		// field; lines with fewer than five fields are skipped.
		return WELVEVELData.instance.GetWebLog().Split('\n').Last(l => l.Split(',').Length > 4 && l.Split(',')[3] == eventName).Split(',')[4];
	}

	[Fact]
	public void AWinWithoutTheSessionLogGoesOn() { Harness.WinGoesOnWithoutTheLog("FieldMeter", () => Level().StartCoroutine("WinGame")); }

	[Fact]
	public void InteractiveClicksAreJudgedAtTheMeterAndTheLastAtomGoesOn()
	{
		ExploreQNetLevel level = Enter(ResearchCondition.Interactive, 3);
		int section = Game.instance.currentSection;
		Harness.Until(() => Game.instance.acceptInputs && level.forceMeter.isVisible);
		// The goal digits join to 03.00, the first atom's target field of 3.
		Assert.Equal("03.00", string.Concat(level.goalText.Select(t => t.text)));
		// The atom sits at (-2, 0) with q = +2 (kq = 3): 4 units off E is 0.75, 2 units off it is 3.
		Harness.Run("world 2 0", "click");
		Assert.Equal(0.7f, level.forceMeter.meterValue, 3); // 0.75 snapped down to a whole step
		Assert.Equal(1, Count("EQ_IncorrectAnswer"));
		Assert.Equal(0, level.currentAtom);
		Harness.Until(() => Game.instance.acceptInputs);
		// (0.05, 0.05) is just over 2 units from the atom, so the field is close to 3, and this
		// click is judged correct.
		Harness.Run("world 0.05 0.05", "click");
		Assert.Equal(1, Count("EQ_CorrectAnswer"));
		Harness.Until(() => level.currentAtom == 1 && Game.instance.acceptInputs);
		Harness.Run("world -2 3", "click"); // q = -3, target -2: 3 units off
		Harness.Until(() => level.currentAtom == 2 && Game.instance.acceptInputs);
		Harness.Run("world 2 0", "click"); // q = +4, target 1.5: 4 units off
		Harness.Until(() => Game.instance.currentSection == section + 1 && Game.instance.fader.cutoff == 1f);
		Assert.Equal(3, Count("EQ_CorrectAnswer"));
		Assert.Equal("4", Data("EQ_Attempts"));
		Assert.Equal("75", Data("EQ_Score")); // four attempts or more: 100 x atoms / attempts
		Assert.Equal(1, Count("EQ_LevelComplete"));
		// At least two binary saves are logged by the end.
		Assert.True(Host.Logs.Count(l => l.Contains("Saving binary file")) >= 2);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ObservationalWorkedExamplesCarryTheMeterToEachTargetAndWinOnce()
	{
		ExploreQNetLevel level = Enter(ResearchCondition.Observational, 2);
		int section = Game.instance.currentSection;
		Harness.Until(() => Count("EQ_WorkedExampleEnd") == 1);
		// kq = 3, target 3: r = 1, so the meter stands 2 units off the atom, to its right.
		Assert.True(Vector3.Distance(level.forceMeter.transform.position, new Vector3(0, 0, 0)) < 0.05f, level.forceMeter.transform.position.ToString());
		Harness.Until(() => Game.instance.currentSection == section + 1 && Game.instance.fader.cutoff == 1f, 6000);
		Assert.Equal(3, Count("EQ_WorkedExampleEnd"));
		// An observational run submits no answers and logs the score once.
		Assert.Equal(0, Count("EQ_AnswerSubmitted"));
		Assert.Equal(1, Count("EQ_Score"));
		Assert.Equal(120f, float.Parse(Data("EQ_Score"), System.Globalization.CultureInfo.InvariantCulture), 3); // under four attempts: 100 x atoms / 2.5
		Harness.NoScriptThrew();
	}

	[Fact]
	public void SnapToELandsOnAWholeFieldStepAtOrBelowThePointer()
	{
		Harness.Start(1);
		ExploreQNetLevel level = Level();
		Vector3 home = level.atom.transform.position;
		foreach (int electrons in new[] { 1, 6 })
		{
			// Three protons with 1 or 6 electrons give q = +2 and q = -3, so both signs of field
			// are tried at each of the three pointers.
			level.atom.protonCount = 3;
			level.atom.electronCount = electrons;
			float kq = Game.instance.kMod * level.atom.charge;
			foreach (Vector3 pointer in new[] { new Vector3(1, 0.7f, 0), new Vector3(-4.3f, -2.2f, 0), new Vector3(0.5f, 3.9f, 0) })
			{
				Vector3 snapped = level.SnapToE(pointer, 0.1f);
				float rIn = Vector3.Distance(home, pointer) / 2, r = Vector3.Distance(home, snapped) / 2;
				float eIn = kq / (rIn * rIn), e = kq / (r * r);
				// The snapped field is a whole multiple of 0.1, lies no more than 0.1 below the
				// field at the pointer, and keeps the pointer's direction from the atom.
				Assert.True(System.Math.Abs(e * 10 - System.Math.Round(e * 10)) < 1e-3f, e.ToString());
				Assert.True(e <= eIn + 1e-4f && e > eIn - 0.1f, e + " from " + eIn);
				Assert.True(Vector3.Distance((snapped - home).normalized, (pointer - home).normalized) < 1e-4f);
			}
		}
		// q = +2 (kq = 3): farther than the 0.1 ring, 2 x sqrt(30) off, the field floors to zero; the meter stays on the ring
		level.atom.electronCount = 1;
		Assert.Equal(2 * Mathf.Sqrt(30), Vector3.Distance(home, level.SnapToE(new Vector3(9, 4.5f, 0), 0.1f)), 3);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void CheckForWinCountsOnlyTheOpenIntervalAroundTheTarget()
	{
		Harness.Start(1);
		ExploreQNetLevel level = Level();
		Harness.Run("frames 1"); // Game.Start lets the log take events
		// The level is turned on directly here, not reached through the lesson.
		level.gameObject.SetActive(true);
		float target = level.atoms[0].targetCharge;
		// A field exactly one cutoff above or below the target is not a win, one 0.9 of a cutoff
		// above it is, and the win sets the meter to the target.
		foreach (float e in new[] { target + level.chargeCutoff, target - level.chargeCutoff })
		{
			level.E = e;
			Assert.False(level.CheckForWin());
		}
		level.E = target + level.chargeCutoff * 0.9f;
		Assert.True(level.CheckForWin());
		Assert.Equal(target, level.forceMeter.meterValue);
		// Each check logs its judgement, and the win also logs EQ_QuestionSolved.
		Assert.Equal(new[] { "EQ_IncorrectAnswer", "EQ_IncorrectAnswer", "EQ_CorrectAnswer", "EQ_QuestionSolved" }, Harness.Events().Where(n => n.StartsWith("EQ_")));
		Harness.NoScriptThrew();
	}

	/// <summary>
	/// Folds an Euler z angle into -180..180; for example, 270 becomes (270 + 540) % 360 - 180 =
	/// -90.
	/// </summary>
	static float Z(Transform t) { return (t.eulerAngles.z + 540) % 360 - 180; }

	static string Show(ForceMeter m, float value)
	{
		m.meterValue = value;
		m.UpdateMeter();
		// Returns the sign followed by the digits as shown.
		return m.numberSign.text + string.Concat(m.numbers.Select(n => n.text));
	}

	[Fact]
	public void ForceMeterClampsTheNeedleAndWritesDigitsOrENotation()
	{
		Harness.Start(1);
		ForceMeter m = Level().forceMeter; // -10 .. 10 over needle angles 90 .. -90
		// The needle turns -9 degrees per unit, so 2.5 gives -22.5; values past ±10 pin it at ∓90
		// and start the limit particles, while the digits still show the full value.
		Assert.Equal("+02.500", Show(m, 2.5f));
		Assert.Equal(-22.5f, Z(m.needle), 3);
		Assert.False(m.limitParticles.isPlaying);
		Assert.Equal("+15.000", Show(m, 15));
		Assert.Equal(-90f, Z(m.needle), 3);
		Assert.True(m.limitParticles.isPlaying);
		Assert.Equal("-12.000", Show(m, -12));
		Assert.Equal(90f, Z(m.needle), 3);
		Show(m, -40);
		// At -40 the needle only has to lie between 85 and 94.01 degrees.
		Assert.InRange(Z(m.needle), 85f, 94.01f);
		// Zero is shown without a sign.
		Assert.Equal("00.000", Show(m, 0));
		// At 1234.5 the digits switch to E notation, +12.3E2, and the fifth digit turns red;
		// -100.5 shows as -10.0E1, and at 3.5 the digit is yellow again.
		Assert.Equal("+12.3E2", Show(m, 1234.5f));
		Assert.Equal(Color.red, m.numbers[4].GetComponent<Renderer>().material.color);
		Assert.Equal("-10.0E1", Show(m, -100.5f));
		Assert.Equal("+03.500", Show(m, 3.5f));
		Assert.Equal(Color.yellow, m.numbers[4].GetComponent<Renderer>().material.color);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void EquationTermsKeepTheirMagnitudeAndSizeWithinLimits()
	{
		Harness.Start(1);
		EquationBalancer eq = Level().equation;
		// Each setter stores the magnitude, so an E of -500 becomes 500, drawn at the cap of 6 x
		// 0.3.
		eq.E = -500;
		Assert.Equal(500f, eq.E);
		Assert.Equal(6 * 0.3f, eq.eObject.transform.localScale.x, 4);
		// A tiny field is raised to 0.04 and drawn at the floor of 0.2 x 0.3.
		eq.E = 0.001f;
		Assert.Equal(0.04f, eq.E);
		Assert.Equal(0.2f * 0.3f, eq.eObject.transform.localScale.x, 4);
		// A Q of -1000 is stored as 1000 and drawn at the cap of 3, and a Q of 0 is drawn at the
		// floor of 0.2.
		eq.Q = -1000;
		Assert.Equal(1000f, eq.Q);
		Assert.Equal(3f, eq.qObject.transform.localScale.x, 4);
		eq.Q = 0;
		Assert.Equal(0.2f, eq.qObject.transform.localScale.x, 4);
		// An R of 0 is stored as 0.00001 and drawn at 0.2, and an R of 40 is drawn at the cap of
		// 3.
		eq.R = 0;
		Assert.Equal(0.00001f, eq.R);
		Assert.Equal(0.2f, eq.rObject.transform.localScale.x, 4);
		eq.R = 40;
		Assert.Equal(3f, eq.rObject.transform.localScale.x, 4);
		Harness.NoScriptThrew();
	}
}
