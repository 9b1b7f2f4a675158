/*
 * Drives the field hockey section through Harness and checks charge placement, the running
 * universe, the mite's motion, board switching and the log. Hockey starts a lesson, stores the
 * section's FieldHockeyLevel in the static level, passes two help cards and waits for
 * FH_QuestionStart. Board and Charge then read the current board through that field. Several tests
 * set positions and flags on charges directly and call ForceOnParticle or StopDrag rather than
 * dragging, so that each checks one rule on its own.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The field hockey section: place charges, activate, the mite reaches the target.</summary>
public class FieldHockeyTests
{
	static FieldHockeyLevel level;
	static FH_FieldHockeyBoard Board { get { return level.boards[level.currentBoard]; } }
	/// <summary>
	/// Gives the i-th draggable on the current board as its FH_ChargedParticle.
	/// </summary>
	static FH_ChargedParticle Charge(int i) { return Board.dragableParticles[i].GetComponent<FH_ChargedParticle>(); }

	/// <summary>The lesson at the field hockey section, its help cards passed, the first board loaded.</summary>
	static void Hockey(ResearchCondition condition = ResearchCondition.Interactive)
	{
		Harness.Start(1, condition);
		Harness.GoToSection("FieldHockey");
		level = (FieldHockeyLevel)Game.instance.levels[Scenes.Section("FieldHockey")];
		Harness.Run("key PageDown", "wait 0.6", "key PageDown");
		Harness.Until(() => Harness.Events().Contains("FH_QuestionStart"));
	}

	/// <summary>
	/// Compares positions within 1e-3 and reports the actual position on failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, actual.ToString()); }

	[Fact]
	public void APlacedChargeDrivesTheMiteIntoTheTargetAndTheNextBoardLoads()
	{
		Hockey();
		// A click at (-3.5, -4) picks up the charge and one at (-5, 0) drops it there, active;
		// (3.8, -4.2) is the activate button.
		Harness.Run("world -3.5 -4", "click", "world -5 0", "click");
		Assert.True(Charge(0).isActive);
		Near(new Vector3(-5, 0, 0), Charge(0).transform.position);
		Harness.Run("world 3.8 -4.2", "click");
		Assert.False(Board.universe.isFrozen);
		// Waits up to 500 for board 1 to load; the question text counts boards from 1.
		Harness.Until(() => level.currentBoard == 1, 500);
		Assert.True(level.boards[0].isWin);
		Assert.Equal("2 of 3", level.questionText.text);
		string[] e = Harness.Events();
		// The activation is logged before the correct answer.
		Assert.True(Array.IndexOf(e, "FH_UniverseActivated") < Array.IndexOf(e, "FH_CorrectAnswer"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ObservationalLearnersWatchEveryBoardWonThenTheNextSection()
	{
		Hockey(ResearchCondition.Observational);
		// An observational run ends when the level deactivates, with every board won, and no
		// worked example starts after FH_LevelComplete.
		Harness.Until(() => !level.gameObject.activeSelf, 4000);
		Assert.True(level.boards.All(b => b.isWin));
		Assert.Equal(Scenes.Section("FieldHockey") + 1, Game.instance.currentSection);
		string[] e = Harness.Events();
		Assert.Equal(3, e.Count(x => x == "FH_CorrectAnswer"));
		Assert.Equal(3, e.Count(x => x == "FH_UniverseReset"));
		Assert.DoesNotContain("FH_WorkedExampleStart", e.SkipWhile(x => x != "FH_LevelComplete"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void CtrlWPlaysTheWorkedExampleAndGivesInputBack()
	{
		Hockey();
		Harness.Run("hold LeftControl", "key W", "free LeftControl");
		// Ctrl+W takes input away, and input comes back only after board 0 is won and board 1 is
		// loaded.
		Assert.False(Game.instance.acceptInputs);
		Harness.Until(() => level.currentBoard == 1 && Game.instance.acceptInputs, 1000);
		Assert.True(level.boards[0].isWin);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void OnlyActiveChargesPushOrPullTheMite()
	{
		Hockey();
		Charge(0).transform.position = new Vector3(-5, 0, 0);
		Charge(0).isActive = true;
		Charge(1).transform.position = new Vector3(-4, 2, 0);
		// The second charge is not active, so only the first acts on the mite, giving (4.5, 0, 0);
		// activating the second adds 1.125 in y.
		Near(new Vector3(4.5f, 0, 0), Board.mite.ForceOnParticle());
		Charge(1).isActive = true;
		Near(new Vector3(4.5f, 1.125f, 0), Board.mite.ForceOnParticle());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheMiteStopsADiameterFromAnOppositeChargeAndAMergingChargeJoinsIt()
	{
		Hockey();
		FH_ChargedParticle mite = Board.mite, minus = Charge(1);
		// At scale 0.5 the mite is 0.5 across; the charge placed 0.7 away draws it in, and it
		// stops between 0.4 and 0.5 from that charge.
		mite.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		minus.transform.position = mite.position + new Vector3(0.7f, 0, 0);
		minus.isActive = true;
		Board.universe.isFrozen = false;
		Harness.Run("frames 50");
		Assert.InRange(Vector3.Distance(mite.position, minus.position), 0.4f, 0.5f);
		// Once mergeOnCollision is on, the touching charge is destroyed within two frames (Unity's
		// == null holds for it) and the mite's charge becomes -2.
		minus.mergeOnCollision = true;
		Harness.Run("frames 2");
		Assert.True(minus == null);
		Assert.Equal(-2, mite.charge);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void DropsInTheTopAndBottomBandsReturnTheChargeInactive()
	{
		Hockey();
		FH_DragIon ion = Board.dragableParticles[0];
		Vector3 start = ion.transform.position;
		// Drops are made at z -5: at y -3.5 and 4.5 they fall in the bands and send the charge
		// back to its start, inactive, while at -2.9 and 3.9 they land on the board at z 0,
		// active.
		foreach (float y in new[] { -3.5f, 4.5f, -2.9f, 3.9f })
		{
			ion.transform.position = new Vector3(1, y, -5);
			ion.StopDrag();
			bool onBoard = y > -3 && y < 4;
			Assert.Equal(onBoard, Charge(0).isActive);
			Near(onBoard ? new Vector3(1, y, 0) : start, ion.transform.position);
		}
		Harness.NoScriptThrew();
	}

	[Fact]
	public void AChargeDraggedOutOfTheFrameGoesBackToItsStart()
	{
		Hockey();
		FH_DragIon ion = Board.dragableParticles[0];
		Vector3 start = ion.startPosition;
		// Four whole 0.8 steps and 0.4 more left of the start: a fixed 0.8 step would swing about it.
		Harness.Run("world -3.5 -4", "click", "world -7.1 -4");
		// Waits up to 100 for an exact return to startPosition, after which the drag has ended.
		Harness.Until(() => ion.transform.position == start, 100);
		Assert.False(ion.isDrag);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void DeactivatingPutsOnlyTheMiteBackAndResetPutsEverythingBack()
	{
		Hockey();
		Vector3 miteStart = Board.mite.transform.position, chargeStart = Charge(0).transform.position;
		// Places a charge at (-5, -1), activates and lets the mite run for 0.5 s; while the
		// universe runs, the charge cannot be dragged.
		Harness.Run("world -3.5 -4", "click", "world -5 -1", "click", "world 3.8 -4.2", "click", "wait 0.5");
		Assert.NotEqual(miteStart, Board.mite.transform.position);
		Assert.False(Board.dragableParticles[0].isDraggable);
		// A second click on activate freezes the universe and puts back only the mite; the placed
		// charge stays put and can be dragged again.
		Harness.Run("world 3.8 -4.2", "click");
		Assert.True(Board.universe.isFrozen);
		Near(miteStart, Board.mite.transform.position);
		Near(new Vector3(-5, -1, 0), Charge(0).transform.position);
		Assert.True(Charge(0).isActive && Board.dragableParticles[0].isDraggable);
		// The reset button at (5.6, -4.2) sends the charge back to its start and turns it off.
		Harness.Run("world 5.6 -4.2", "click");
		Near(chargeStart, Charge(0).transform.position);
		Assert.False(Charge(0).isActive);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheLogNumbersChargesByChildOrderAndLeavesTheMiteOut()
	{
		Hockey();
		Harness.Run("world -3.5 -4", "click", "world -5 0", "click", "world 3.8 -4.2", "click");
		string line = WELVEVELData.instance.GetWebLog().Split('\n').Last(l => l.Contains("FH_UniverseActivated"));
		// The decoded fifth CSV field gives the board as Q:0, then for each charge in child order
		// its A position (or inactive) and its C charge: charge 1 at (-5, 0, 0) with 3, charge 2
		// inactive with -3, and no entry for the mite.
		Assert.Equal("Q:0|A:1:(-5.0, 0.0, 0.0)|C:1:3|A:2:inactive|C:2:-3|", WELVEVELData.DecodeCSV(line.Split(',')[4]));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void BoardKeysClampToTheBoardsAndEndTheLevelOnceAllAreWon()
	{
		Hockey();
		// Ctrl+Left at board 0 and a third Ctrl+Right at board 2 both leave the board where it is,
		// so the index stays within 0..2.
		Harness.Run("hold LeftControl", "key LeftArrow");
		Assert.Equal(0, level.currentBoard);
		Harness.Run("key RightArrow", "key RightArrow", "key RightArrow");
		Assert.Equal(2, level.currentBoard);
		Assert.Equal("3 of 3", level.questionText.text);
		level.boards[0].isWin = level.boards[1].isWin = true;
		// isAllWin holds only once all three boards are won.
		Assert.False(level.isAllWin());
		level.boards[2].isWin = true;
		Assert.True(level.isAllWin());
		// With every board won, the next board key ends the level and leaves the board at 2.
		Harness.Run("key LeftArrow", "free LeftControl");
		Assert.Equal(2, level.currentBoard);
		Assert.Contains("FH_LevelComplete", Harness.Events());
		Harness.NoScriptThrew();
	}
}
