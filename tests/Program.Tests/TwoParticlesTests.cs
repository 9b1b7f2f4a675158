/*
 * Drives the two-particle section through the harness's scripted input (world positions, clicks,
 * waits, frames) and then checks the level's own state: ion positions, meter digits, arrow
 * directions and button locks. The helpers reach each ion as the parent of its atom, measure the
 * gap between the two ions and read the meter's first six digits. Some tests play through the
 * section end to end. Others start the game with Lesson and call one method of the level, the
 * charged particles or the drag ion directly. Every test ends by checking that no script threw.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The two-particle section: drag, activate, Coulomb motion, arrows, equation, meter, next and done.</summary>
public class TwoParticlesTests
{
	static ET_ExploreTwoParticles Level() { return (ET_ExploreTwoParticles)Game.instance.levels[Scenes.Section("TwoParticles")]; }
	/// <summary>
	/// Positions are read on the parent, since the ion moves while the atom rides inside it.
	/// </summary>
	static Transform Ion(ET_Atom atom) { return atom.transform.parent; }
	static float Gap(ET_ExploreTwoParticles l) { return Vector2.Distance(Ion(l.atom1).position, Ion(l.atom2).position); }
	/// <summary>
	/// Only the first six TextMesh entries are digits; entry 6 holds the sign, as the meter test
	/// checks.
	/// </summary>
	static string Digits(ET_Atom atom) { return string.Concat(atom.VectorText.Take(6).Select(d => d.text)); }
	// > 0 when arrow 1 points away from ion 2.
	static float Arrow1Away(ET_ExploreTwoParticles l) { return Vector3.Dot(l.arrow1.head.transform.position - l.arrow1.transform.position, Ion(l.atom1).position - Ion(l.atom2).position); }

	/// <summary>
	/// Starts the game without entering the section, which is enough for tests that call the
	/// level's methods directly.
	/// </summary>
	static ET_ExploreTwoParticles Lesson()
	{
		Harness.Start(1);
		return Level();
	}

	[Fact]
	public void DragAnIonActivateAndTheIonsMoveAsTheirChargesSay()
	{
		Harness.Start(1);
		Harness.GoToSection("TwoParticles");
		ET_ExploreTwoParticles l = Level();
		// Two wait-and-click pairs step past the opening until input is accepted with atom 1
		// current, checked with a limit of 1500.
		Harness.Run("wait 1", "click", "wait 1", "click");
		Harness.Until(() => Game.instance.acceptInputs && l.currentAtom == 1, 1500);
		Harness.Run("frames 1");
		// Next stays locked until a question has run.
		Assert.False(l.nextButton.canClick);

		Vector3 p = Ion(l.atom1).position;
		// Invariant formatting keeps a '.' decimal point for the world command in any culture. The
		// script presses on ion 1, drags through (-2,1) and releases at (-1,2).
		Harness.Run(System.FormattableString.Invariant($"world {p.x} {p.y}"), "click", "world -2 1", "world -1 2", "click", "frames 2");
		Assert.True(Vector2.Distance(Ion(l.atom1).position, new Vector2(-1, 2)) < 1e-3f, Ion(l.atom1).position.ToString());
		Assert.Contains("ET_DragStart", Harness.Events());
		Assert.Contains("ET_DragEnd", Harness.Events());
		// The meter shows |kMod·q1·q2/r²| as "{0:00.0000}" cut to six characters, so 3.14159 gives
		// "03.1415" and then "03.141".
		float r = Gap(l), e = Game.instance.kMod * l.atom1.charge * l.atom2.charge / (r * r);
		Assert.Equal(string.Format("{0:00.0000}", Mathf.Abs(e)).Substring(0, 6), Digits(l.atom1));

		// Clicking at (0,-4) starts the motion; one second later like charges must have moved more
		// than 0.5 apart.
		Harness.Run("world 0 -4", "click", "wait 1");
		Assert.True(Gap(l) > r + 0.5f, "like charges repel");
		Assert.True(Arrow1Away(l) > 0);
		Assert.True(l.nextButton.canClick);
		// After the click at (3,-4), atom 2 is current and ion 1 is back within 0.5 of (-3,0).
		Harness.Run("click", "world 3 -4", "click", "frames 2");
		Assert.Equal(2, l.currentAtom);
		Assert.True(Vector2.Distance(Ion(l.atom1).position, new Vector2(-3, 0)) < 0.5f);
		r = Gap(l);
		// Ten frames are enough to see the arrow turn toward ion 2 before the attraction is
		// measured after a further second.
		Harness.Run("world 0 -4", "click", "frames 10");
		Assert.True(Arrow1Away(l) < 0);
		Harness.Run("wait 1");
		Assert.True(Gap(l) < r - 0.5f, "unlike charges attract");

		// Runs the remaining questions and presses done; the level deactivates its object when the
		// section ends.
		Harness.Run("click", "world 3 -4", "click", "world 0 -4", "click", "wait 0.5", "click", "world 3 -4", "click");
		Harness.Until(() => !l.gameObject.activeSelf);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ObservationalWorkedExamplesMoveIon1RunEveryQuestionAndGoOn()
	{
		// In this condition the harness only watches worked examples; the 0.3 s delays keep the
		// run short.
		Harness.Start(1, ResearchCondition.Observational);
		DelayTimes d = Game.instance.options.delayTimes;
		d.timeToShowActiveUniverse = d.delayBetweenQuestions = d.delayBetweenItemsWithinQuestion = 0.3f;
		Harness.GoToSection("TwoParticles");
		ET_ExploreTwoParticles l = Level();
		Harness.Run("wait 1", "click", "wait 1", "click");
		// Waits until ion 1 is within one speed step of (-2,2), the point the worked example drags
		// it to.
		Harness.Until(() => Vector2.Distance(Ion(l.atom1).position, new Vector2(-2, 2)) <= l.speed);
		Harness.Until(() => !l.gameObject.activeSelf);
		Assert.Equal(4, Harness.Events().Count(e => e == "ET_WorkedExampleEnd"));
		Assert.Contains("ET_LevelComplete", Harness.Events());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ForceOnParticlePullsUnlikeAndPushesLikeBetweenTheDeadDistances()
	{
		ET_ExploreTwoParticles l = Lesson();
		ET_ChargedParticle a = Ion(l.atom1).GetComponent<ET_ChargedParticle>(), b = Ion(l.atom2).GetComponent<ET_ChargedParticle>();
		ET_Universe u = l.universe;
		u.AddParticle(a);
		u.AddParticle(b);
		// The atom links are cleared, so the particles' own charge counts are what the force
		// reads.
		a.atom = b.atom = null;
		a.transform.position = new Vector3(0, 0, 0);
		b.transform.position = new Vector3(2, 0, 0);
		a.positiveCharges = 1;
		b.negativeCharges = 1;
		// +1 and -1 at distance 2 give 1.5·1·1/2² = 0.375 toward b. With b at +2, the force is
		// doubled and points away: -0.75.
		Assert.True(Vector3.Distance(a.ForceOnParticle(), new Vector3(0.375f, 0, 0)) < 1e-5f);
		b.negativeCharges = 0;
		b.positiveCharges = 2;
		Assert.True(Vector3.Distance(a.ForceOnParticle(), new Vector3(-0.75f, 0, 0)) < 1e-5f);
		ET_ChargedParticle far = new GameObject("Far").AddComponent<ET_ChargedParticle>();
		far.positiveCharges = 1;
		far.transform.position = new Vector3(20, 0, 0);
		u.AddParticle(far); // beyond the far dead distance: adds nothing and drops nothing
		Assert.True(Vector3.Distance(a.ForceOnParticle(), new Vector3(-0.75f, 0, 0)) < 1e-5f);
		// With the gap of 2 equal to _DeadDistance, or equal to _FarDeadDistance, the force is
		// zero.
		a._DeadDistance = 2f;
		Assert.Equal(Vector3.zero, a.ForceOnParticle());
		a._DeadDistance = 1f;
		a._FarDeadDistance = 2f;
		Assert.Equal(Vector3.zero, a.ForceOnParticle());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void AnIonThatHitsAButtonGoesBackToItsStart()
	{
		Harness.Start(1);
		Harness.GoToSection("TwoParticles");
		ET_ExploreTwoParticles l = Level();
		ET_DragIon ion = Ion(l.atom1).GetComponent<ET_DragIon>();
		Vector3 start = ion.startPosition, button = l.activateButton.transform.position;
		// Whole 0.8 steps and 0.4 more from the start: a fixed 0.8 step would swing about the start.
		ion.transform.position = start + (button - start).normalized * (0.8f * Mathf.Floor(Vector3.Distance(button, start) / 0.8f) + 0.4f);
		// Checked with a limit of 100 until the ion sits exactly on its start again.
		Harness.Until(() => ion.transform.position == start, 100);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void UpdateEquationTakesROnTheScreenPlaneAndEFromCoulomb()
	{
		ET_ExploreTwoParticles l = Lesson();
		// Two protons against two electrons are expected to give Q = 2.
		l.atom1.protonCount = 2;
		l.atom2.electronCount = 2;
		// Only x and y count: the offset (4,3) gives R = 5, and z = 4 is ignored. E = 2·1.5·4/25 =
		// 0.48.
		Ion(l.atom1).position = new Vector3(-3, 0, 4);
		Ion(l.atom2).position = new Vector3(1, 3, 0);
		l.UpdateEquation();
		Assert.Equal(5f, l.equation.R, 4);
		Assert.Equal(2f, l.equation.Q);
		Assert.Equal(2 * 1.5f * 4 / 25, l.equation.E, 4);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void MeterShowsSignDigitsAndENotation()
	{
		ET_ExploreTwoParticles l = Lesson();
		TextMesh[] n = l.atom1.VectorText;
		// Worked cases: 3.14159 gives "03.141" and "+"; zero gives no sign; -12345.6 gives
		// "12.3E3"; 150 gives "15.0E1".
		l.UpdateMeterNumber(n, 3.14159f);
		Assert.Equal(("03.141", "+"), (Digits(l.atom1), n[6].text));
		l.UpdateMeterNumber(n, -0.5f);
		Assert.Equal(("00.500", "-"), (Digits(l.atom1), n[6].text));
		l.UpdateMeterNumber(n, 0f);
		Assert.Equal(("00.000", ""), (Digits(l.atom1), n[6].text));
		l.UpdateMeterNumber(n, -12345.6f);
		Assert.Equal(("12.3E3", "-"), (Digits(l.atom1), n[6].text));
		l.UpdateMeterNumber(n, 150f);
		Assert.Equal("15.0E1", Digits(l.atom1));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void NextUnlocksOnceTheQuestionRanAndDoneOnceAllRan()
	{
		ET_ExploreTwoParticles l = Lesson();
		l.currentAtom = 1;
		l.universe.isFrozen = true;
		// CheckForDoneButton is reached through SendMessage. While the universe is frozen, nothing
		// unlocks.
		l.SendMessage("CheckForDoneButton");
		Assert.Equal((false, false), (l.nextButton.canClick, l.doneButton.canClick));
		l.universe.isFrozen = false;
		// Unfrozen, it marks the current question as activated and unlocks next.
		l.SendMessage("CheckForDoneButton");
		Assert.True(l.questions[1].hasBeenActivated);
		Assert.Equal((true, false), (l.nextButton.canClick, l.doneButton.canClick));
		foreach (ET_Questions q in l.questions) q.hasBeenActivated = true;
		l.universe.isFrozen = true;
		l.currentAtom = 2;
		// Done unlocks once every question has been activated, even while the universe is frozen.
		l.SendMessage("CheckForDoneButton");
		Assert.Equal((true, true), (l.nextButton.canClick, l.doneButton.canClick));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void SetRandomPositionStaysWithinTheModifierOnTheIonPlane()
	{
		ET_DragIon ion = Ion(Lesson().atom1).GetComponent<ET_DragIon>();
		// _kludgeFloat sets z to 2, while the modifier's z of 9 has no effect.
		ion._kludgeFloat = 2f;
		ion.RandomStartModifier = new Vector3(0.5f, 0.25f, 9f);
		// 200 samples must all stay inside the ±0.5 by ±0.25 box around (1,-1). Some must also
		// land past half that range, so the spread is not just a small jitter.
		Vector3[] ps = Enumerable.Range(0, 200).Select(i => ion.SetRandomPosition(new Vector3(1, -1, 7))).ToArray();
		Assert.All(ps, p => Assert.True(Mathf.Abs(p.x - 1) <= 0.5f && Mathf.Abs(p.y + 1) <= 0.25f && p.z == 2f, p.ToString()));
		Assert.Contains(ps, p => p.x > 1.25f);
		Assert.Contains(ps, p => p.y < -1.125f);
		Harness.NoScriptThrew();
	}
}
