/*
 * Drives the atom charge section of the lesson through Harness and checks its state and logged
 * events: dragging electrons, protons and neutrons onto and off the atom, the animated charge
 * count, the calculate judgement, switching atoms and the score. Quick starts a lesson in a chosen
 * condition, cuts the section's pauses to fractions of a second and jumps to the section. Take
 * builds on Quick: it stops the section's own coroutines, hides the help cards and turns input on
 * at atom 1, so a test can work the controls directly. Input goes in as Harness.Run command
 * strings, and every test ends with Harness.NoScriptThrew so that an exception in a game script
 * fails it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The atom charge section (AL_AtomLevel) in the lesson scene.</summary>
public class AtomChargeTests
{
	/// <summary>
	/// Looked up through Game.instance on every use rather than kept in a field, so it always gives
	/// the level of the game the current test started.
	/// </summary>
	static AL_AtomLevel Level { get { return Game.instance.atomLevel; } }
	/// <summary>
	/// Counts exact matches among Harness.Events(), so Count("AL_HelpEnd") is unaffected by any
	/// other event logged.
	/// </summary>
	static int Count(string e) { return Harness.Events().Count(x => x == e); }

	/// <summary>The lesson at the atom section with the count's pauses short.</summary>
	static void Quick(ResearchCondition condition)
	{
		Harness.Start(1, condition);
		DelayTimes d = Game.instance.options.delayTimes;
		// This chained assignment sets all three question and worked-example pauses to 0.1 s.
		d.delayBetweenItemsWithinQuestion = d.delayBetweenQuestions = d.delayBeforeWorkedExampleStarts = 0.1f;
		d.countDelayBetweenGlows = 0.05f;
		Level.countSpeed = 0.1f;
		Harness.GoToSection("AtomCharge");
	}

	/// <summary>Quick, the flow stopped and the learner's input on.</summary>
	static AL_AtomLevel Take()
	{
		Quick(ResearchCondition.Interactive);
		// Halts the section's running coroutines so that only the test's own input moves the
		// lesson on; the help cards and the input flag are then set by hand.
		Level.StopAllCoroutines();
		Level.interactiveHelpCards.SetActive(false);
		Game.instance.acceptInputs = true;
		Level.LoadAtom(1);
		Harness.Run("wait 0.6");
		return Level;
	}

	/// <summary>
	/// Clicks at (5.5, -4.2) and returns only once Game.instance.acceptInputs is true again, so
	/// callers see the state after input comes back.
	/// </summary>
	static void Calculate() { Harness.Run("world 5.5 -4.2", "click"); Harness.Until(() => Game.instance.acceptInputs); }

	[Fact]
	public void LearnerDragsAnElectronOnAndCalculateCountsAndJudgesIt()
	{
		Harness.Start(1);
		Harness.GoToSection("AtomCharge");
		Harness.Run("world 2 3", "down");
		// The pointer is held down until input is accepted at atom 1, and only then released.
		Harness.Until(() => Game.instance.acceptInputs && Level.currentAtom == 1);
		Harness.Run("up");
		Assert.Equal(1, Count("AL_HelpEnd"));
		Assert.Equal(new[] { "AL_IncorrectAnswer", "AL_CorrectAnswer" }, Harness.Events().Where(e => e.EndsWith("Answer")));

		// Atom 1 holds two of each, so one electron taken from the box at (-5, -3) and dropped on
		// it gives 3 electrons and a charge of -1.
		Harness.Run("world -5 -3", "click", "world -1 0.5", "wait 0.6", "click");
		Assert.Equal(3, Level.atom.electronCount);
		Calculate();
		// The last Answer line of the web log holds the correct judgement with both the C and T
		// fields at -1.
		Assert.EndsWith(",AL_CorrectAnswer,C:-1|T:-1,Lesson", WELVEVELData.instance.GetWebLog().Split('\n').Last(l => l.Contains("Answer")));
		// The correct answer moves on to atom 2, whose goal charge shows as 0.
		Assert.Equal((2, "0"), (Level.currentAtom, Level.goalChargeText.text));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ObservationalRunWorksEveryAtomThenGoesOnOnce()
	{
		Quick(ResearchCondition.Observational);
		Harness.Run("world 2 3", "down");
		Harness.Until(() => Count("AL_HelpEnd") == 1);
		Harness.Run("up");
		// Waits up to 6000 for the section to change, then 3 s more so that a second completion
		// would still be counted.
		Harness.Until(() => Game.instance.currentSection != Scenes.Section("AtomCharge"), 6000);
		Harness.Run("wait 3");
		// There is one worked example per atom, three in all, and the level completes exactly
		// once.
		Assert.Equal(3, Count("AL_WorkedExampleEnd"));
		Assert.Equal(1, Count("AL_LevelComplete"));
		Assert.Equal(Scenes.Section("AtomCharge") + 1, Game.instance.currentSection);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void CountTalliesOnePerRowWhereOnlyOneColumnReaches()
	{
		AL_AtomLevel level = Take();
		// Each case is (protons, electrons, count text, sign): 5 and 2 count to 3 with +, 2 and 5
		// count to 3 with -, and 3 and 3 count to 0 with no sign.
		foreach (var c in new[] { (5, 2, "3", "+"), (2, 5, "3", "-"), (3, 3, "0", "") })
		{
			level.atom.protonCount = c.Item1;
			level.atom.electronCount = c.Item2;
			level.atom.UpdateAtomSpheres();
			level.StartCountCharge();
			// The count is over once the calculate button's texture is back to its up texture.
			Harness.Until(() => level.calcButton.GetComponent<Renderer>().material.mainTexture == level.calcButton.upTexture);
			// The count leaves one plus sign per proton and one minus sign per electron.
			Assert.Equal((c.Item1, c.Item2), (level.plusSigns.Count, level.minusSigns.Count));
			Assert.Equal((c.Item3, c.Item4), (level.atom.countText.text, level.atom.countTextSign.text));
		}
		Harness.NoScriptThrew();
	}

	[Fact]
	public void DragControlsKeepSevenOfAKindAndRefuseAnEmptyAtom()
	{
		AL_AtomLevel level = Take();
		level.atom.electronCount = 7;
		level.atom.protonCount = 7;
		// With seven electrons and seven protons, clicks on both spawn boxes create no drag
		// particle.
		Harness.Run("world -5 -3", "click", "wait 0.6", "world -5 0", "click", "wait 0.6");
		Assert.Null(Host.Find("DragParticle(Clone)"));
		AL_DragParticleSpawner spawner = level.electronSpawnBox.GetComponent<AL_DragParticleSpawner>();
		// Spawn returns null while the atom holds seven electrons, and a dragging particle once it
		// holds six.
		Assert.Null(spawner.Spawn());
		level.atom.electronCount = 6;
		GameObject made = spawner.Spawn();
		Assert.True(made.GetComponent<AL_DragParticle>().isDrag);
		Object.Destroy(made);

		level.atom.electronCount = 0;
		level.atom.protonCount = 0;
		// On an empty atom, clicks on its electron and proton controls take nothing out and leave
		// both counts at zero.
		Harness.Run("world -1 -1", "click", "wait 0.6", "world -0.8 0.2", "click", "wait 0.6");
		Assert.Null(Host.Find("DragParticle(Clone)"));
		Assert.Equal((0, 0), (level.atom.electronCount, level.atom.protonCount));
		level.atom.protonCount = 1;
		// Once one proton is present, the same click takes it off, and the particle it makes is
		// set to be destroyed when dropped.
		Harness.Run("world -0.8 0.2", "click");
		Assert.Equal(0, level.atom.protonCount);
		Assert.True(Host.Find("DragParticle(Clone)").GetComponent<AL_DragParticle>().destroyOnDrop);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ANeutronTakenOutAndBackKeepsItsCountAndAHiddenParticleStaysOutOfTheWay()
	{
		AL_AtomLevel level = Take(); // atom 1: two of each
		// Setting chargeOfParticles to 0 makes the AtomProtons control give out neutrons, so the
		// click leaves one of the atom's two.
		Host.Find("AtomProtons").GetComponent<AL_ElectronDragStart>().chargeOfParticles = 0; // a neutron control
		Harness.Run("world -0.8 0.2", "click");
		Assert.Equal(1, level.atom.neutronCount);
		// Dropping the neutron back on the atom brings the count back to 2.
		Harness.Run("world -1 0.5", "wait 0.6", "click", "wait 0.6");
		Assert.Equal(2, level.atom.neutronCount);

		GameObject hidden = level.electronSpawnBox.GetComponent<AL_DragParticleSpawner>().SpawnDragger();
		// One frame later the spawned dragger's renderer is off, and an ordinary electron drag
		// still adds to the atom.
		Harness.Run("frames 1");
		Assert.False(hidden.GetComponent<Renderer>().enabled);
		Harness.Run("world -5 -3", "click", "world -1 0.5", "wait 0.6", "click");
		Assert.Equal(3, level.atom.electronCount);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void AWinWithoutTheSessionLogGoesOn()
	{
		// Marks every atom won and calls NextAtom; the shared helper checks that the lesson goes
		// on without the session log.
		Harness.WinGoesOnWithoutTheLog("AtomCharge", () => { foreach (QuickAtomData a in Level.atoms) a.isWin = true; Level.NextAtom(); });
	}

	[Fact]
	public void ADropCountsOnlyWithinTheRadiusAndAMissReturnsOrVanishes()
	{
		AL_AtomLevel level = Take();
		Vector3 box = level.electronSpawnBox.transform.position;
		// A drop at (0.4, 0) counts as on the atom and one at (0.7, 0) does not, so the drop
		// radius ends between the two points.
		Harness.Run("world -5 -3", "click", "world 0.4 0", "wait 0.6", "click");
		Assert.Equal(3, level.atom.electronCount);

		Harness.Run("wait 0.6", "world -5 -3", "click", "world 0.7 0", "wait 0.6", "click");
		GameObject missed = Host.Find("DragParticle(Clone)");
		Assert.Equal(3, level.atom.electronCount);
		Harness.Run("frames 1");
		// The missed electron is within 1.5 of its spawn box one frame later and is destroyed
		// within 20.
		Assert.True(Vector3.Distance(missed.transform.position, box) < 1.5f);
		Harness.Until(() => missed == null, 20);

		// An electron taken off the atom at (-1, -1) and dropped far away at (-4, 3) lowers the
		// count to 2 and is gone one frame later.
		Harness.Run("wait 0.6", "world -1 -1", "click", "world -4 3", "wait 0.6", "click", "frames 1");
		Assert.Equal(2, level.atom.electronCount);
		Assert.Null(Host.Find("DragParticle(Clone)"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void CtrlArrowsWrapAndSkipSolvedAtomsAndAllSolvedWins()
	{
		AL_AtomLevel level = Take();
		level.LoadAtom(level.currentAtom = 2);
		level.atoms[0].isWin = true;
		// From atom 2 with atom 0 won, Ctrl+Right wraps past the end and skips atom 0 to reach
		// atom 1; Ctrl+Left then skips atom 0 again and wraps back to atom 2.
		Harness.Run("hold LeftControl", "key RightArrow");
		Assert.Equal(1, level.currentAtom);
		Harness.Run("key LeftArrow");
		Assert.Equal(2, level.currentAtom);
		// H turns the help cards on, and a second press turns them off.
		Harness.Run("key H");
		Assert.True(level.interactiveHelpCards.activeSelf);
		Harness.Run("key H");
		Assert.False(level.interactiveHelpCards.activeSelf);
		foreach (QuickAtomData a in level.atoms) a.isWin = true;
		// With every atom won, the next Ctrl+Right completes the level instead of switching atoms.
		Harness.Run("key RightArrow", "free LeftControl");
		Assert.Equal(1, Count("AL_LevelComplete"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ScoreIsAtomsOverCalculatePresses()
	{
		AL_AtomLevel level = Take(); // at atom 1: the worked example's atom 0 is not the learner's
		level.atoms[0].isWin = true;
		// The first press judges atom 1 as it stands, two of each against a target of -1, so it
		// counts as a wrong attempt.
		Calculate();
		for (int i = 0; i < 2; i++)
		{
			// Sets electrons so that protons minus electrons equals the target charge; for atom 1
			// that is 2 - (-1) = 3 electrons.
			level.atom.electronCount = level.atom.protonCount - (int)level.atoms[level.currentAtom].targetCharge;
			Calculate();
		}
		Assert.True(level.isAllWin());
		string[] log = WELVEVELData.instance.GetWebLog().Split('\n');
		// Three presses solved two atoms, giving 100 x 2 / 3 = 66.66667; the worked example's atom
		// 0 is not counted.
		Assert.Contains(log, l => l.Contains(",AL_Attempts,3,"));
		Assert.Contains(log, l => l.Contains(",AL_Score,66.66667,"));
		Harness.NoScriptThrew();
	}
}
