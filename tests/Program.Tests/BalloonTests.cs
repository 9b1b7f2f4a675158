/*
 * Drives the two balloon sections through Harness and checks the balloon's movement, the hair,
 * gravity, the wall electrons and the sounds. Rubbing starts a lesson at the rubbing section and
 * returns its BalloonMovement. Induction starts a lesson in a chosen condition, passes two text
 * cards, waits for input and returns the InductionLevel. HairProbe components added to the hair
 * objects record what the balloon sends them. Sounds are counted by catching Unity's temporary
 * one-shot audio objects while they exist; heard is static and shared, so both entry helpers clear
 * it, and tests that count over many frames call Listen on every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The balloon sections: rubbing on hair (BalloonMovement) and sticking to the wall (InductionLevel).</summary>
public class BalloonTests
{
	/// <summary>Beside each hair strand and tip: records what BalloonMovement sends them.</summary>
	class HairProbe : MonoBehaviour
	{
		/// <summary>
		/// speed starts at -1 so that a strand that never got SetSpeed can be told apart; the two
		/// methods are private and nothing here calls them, so they run only when sent by name.
		/// </summary>
		public float speed = -1, brush;
		public int brushes;
		void SetSpeed(float s) { speed = s; }
		void BrushHair(float v) { brush = v; brushes++; }
	}

	/// <summary>
	/// Keyed by the audio object, so one sound seen on several frames counts once.
	/// </summary>
	static readonly Dictionary<GameObject, AudioClip> heard = new Dictionary<GameObject, AudioClip>();
	/// <summary>How many one-shot sounds of that clip have started, over the frames it was asked in.</summary>
	static int Played(AudioClip clip)
	{
		Listen();
		return heard.Values.Count(c => c == clip);
	}
	static void Listen()
	{
		// Unity names the temporary object of AudioSource.PlayClipAtPoint "One shot audio" and
		// removes it when the clip ends, so a clip counts only if Listen runs while that object
		// exists.
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "One shot audio"))
			heard[g] = g.GetComponent<AudioSource>().clip;
	}

	static BalloonMovement Rubbing()
	{
		Harness.Start(1);
		heard.Clear();
		Harness.GoToSection("BalloonRubbing");
		return Host.Find("RubBalloon").GetComponent<BalloonMovement>();
	}

	static InductionLevel Induction(ResearchCondition condition = ResearchCondition.Interactive)
	{
		Harness.Start(1, condition);
		heard.Clear();
		Harness.GoToSection("BalloonInduction");
		// Two PageDown presses, each after a 1.1 s wait, pass the section's opening text cards.
		Harness.Run("wait 1.1", "key PageDown", "wait 1.1", "key PageDown");
		Harness.Until(() => Game.instance.acceptInputs);
		return (InductionLevel)Game.instance.levels[Scenes.Section("BalloonInduction")];
	}

	/// <summary>
	/// The balloon model has no parent while it is stuck to the wall.
	/// </summary>
	static bool Stuck(InductionLevel level) { return level.balloon.balloonModel.transform.parent == null; }

	[Fact]
	public void RubbingMovesTheBalloonWithinItsRangeAndTellsTheHair()
	{
		BalloonMovement balloon = Rubbing();
		HairProbe[] strands = balloon.hairStrands.Select(h => h.AddComponent<HairProbe>()).ToArray();
		HairProbe[] tips = balloon.hairTips.Select(h => h.AddComponent<HairProbe>()).ToArray();
		// Screen y maps onto the balloon's range: 0 gives y -1, 768 gives 3 and 384 gives 1, so
		// each pixel moves the balloon 4/768 of a unit.
		Harness.Run("mouse 512 0");
		Assert.Equal(-1f, balloon.transform.position.y, 1e-3f);
		Harness.Run("mouse 512 768");
		Assert.Equal(3f, balloon.transform.position.y, 1e-3f);
		// Brush counts are cleared so that only the move back to the middle is counted.
		foreach (HairProbe t in tips) t.brushes = 0;
		Harness.Run("mouse 512 384");
		Assert.Equal(1f, balloon.transform.position.y, 1e-3f);
		Assert.All(strands, s => Assert.True(s.speed > 0));
		// The edge is now at y 0: the tips at -1.5 and -0.5 are brushed downward, the one at 0.5 is not.
		Assert.Equal(new[] { 1, 1, 0 }, tips.Select(t => t.brushes).ToArray());
		Assert.True(tips[0].brush < 0 && tips[1].brush < 0);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void HairGetsTheAverageOfTheLastTenSpeedsAndRubSoundsKeepTheirInterval()
	{
		BalloonMovement balloon = Rubbing();
		HairProbe strand = balloon.hairStrands[0].AddComponent<HairProbe>();
		Harness.Run("mouse 512 100", "wait 1.5");
		// Each step is 19.2 pixels, which is 0.1 unit at 4/768 a pixel; once the last ten speeds
		// are all 0.1 a frame, their average is 5 a second.
		for (int i = 1; i <= 15; i++) Harness.Run("mouse 512 " + (100 + 19.2f * i)); // 0.1 a frame: 5 a second
		Assert.Equal(5f, strand.speed, 0.01f);
		AudioClip rub = Game.instance.sounds.balloonStick;
		int before = Played(rub);
		// Jumping between 200 and 500 on every frame for 150 frames (3 s) is fast rubbing, and the
		// rub sound plays at most once a second: three plays.
		for (int i = 0; i < 150; i++) { Harness.Run("mouse 512 " + (i % 2 == 0 ? 200 : 500)); Listen(); } // fast, 3 s
		Assert.Equal(3, Played(rub) - before);
		Harness.Run("mouse 512 300");
		before = Played(rub);
		// A triangle wave of 2-pixel steps between 300 and 340 is too slow to start any rub sound.
		for (int i = 0; i < 150; i++) { Harness.Run("mouse 512 " + (300 + 2 * System.Math.Abs(i % 40 - 20))); Listen(); } // slow
		Assert.Equal(before, Played(rub));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void GravityTiltsWithTheHorizontalAxis()
	{
		Rubbing();
		// Holding an arrow tilts gravity to (±5, -5, 0); with no key held it is (0, -1.25, 0).
		Harness.Run("hold RightArrow");
		Assert.Equal(new Vector3(5, -5, 0), Physics.gravity);
		Harness.Run("free RightArrow", "hold LeftArrow");
		Assert.Equal(new Vector3(-5, -5, 0), Physics.gravity);
		Harness.Run("free LeftArrow");
		Assert.Equal(new Vector3(0, -1.25f, 0), Physics.gravity);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void InductionStickThenReleaseUnlocksNextAndMovesOn()
	{
		InductionLevel level = Induction();
		// PageDown before the balloon has stuck plays the fail-to-advance sound once.
		Harness.Run("key PageDown");
		Assert.Equal(1, Played(Game.instance.sounds.failToAdvanceTextCard));
		// At x 4.5 the balloon sticks: it leaves its parent, the micro balloon sits on the wall
		// atoms and the stick sound plays.
		Harness.Run("world 4.5 0");
		Assert.True(Stuck(level));
		Assert.Equal(level.wallAtoms.transform.position, level.microBalloon.transform.position);
		Assert.Equal(1, Played(Game.instance.sounds.balloonStick));
		// Going back to x 0 and out again releases the balloon, which unlocks the next button at
		// (5.5, -4).
		Harness.Run("world 0 0", "world 4.5 0");
		Assert.False(Stuck(level));
		Assert.True(level.canMoveOn && level.nextButton.canClick);
		Harness.Run("world 5.5 -4", "click");
		Harness.Until(() => Game.instance.currentSection > Scenes.Section("BalloonInduction"));
		Assert.Contains("IL_LevelComplete", Harness.Events());
		Harness.NoScriptThrew();
	}

	[Fact]
	public void StickAndReleaseEachNeedTheBalloonBackPastTheThreshold()
	{
		InductionLevel level = Induction();
		// Going back only to x 1 between approaches neither releases the balloon, nor does x 3 let
		// it stick again; x 0.3 is far enough back in both cases.
		Harness.Run("world 4.5 0", "world 1 0", "world 4.5 0");
		Assert.True(Stuck(level) && !level.canMoveOn);
		Harness.Run("world 0.3 0", "world 4.5 0");
		Assert.False(Stuck(level));
		Harness.Run("world 3 0", "world 4.5 0");
		Assert.False(Stuck(level));
		Harness.Run("world 0.3 0", "world 4.5 0");
		Assert.True(Stuck(level));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void MicroBalloonFollowsTheDistanceToTheWallAndPushesTheElectronsUpToTheCap()
	{
		InductionLevel level = Induction();
		Vector3 start = level.microBalloon.transform.position, wall = level.wallAtoms.transform.position;
		float electronsStart = level.wallElectrons.transform.position.y;
		Harness.Run("world 0 0");
		// The distance to the wall reads -1 at x 0 and -0.5 at x 2, a quarter of the offset from x
		// 4.
		Assert.Equal(-1f, level.balloon.DistanceToWall(), 1e-3f);
		Harness.Run("world 2 0", "frames 1"); // the level places the micro balloon before it moves the balloon
		Assert.Equal(-0.5f, level.balloon.DistanceToWall(), 1e-3f);
		// The micro balloon sits halfway between its start and the wall atoms.
		Assert.True(Vector3.Distance((start + wall) / 2, level.microBalloon.transform.position) < 1e-3f);
		Harness.Run("world -6 0", "wait 8");
		// At x -6 the distance settles at -1 - (20/3 - 4) / 4 = -5/3, not the -2.5 that a quarter
		// per unit would give.
		Assert.Equal(-1f - (20f / 3f - 4) / 4, level.balloon.DistanceToWall(), 1e-3f);
		float gap = level.microBalloonElectrons.position.y - wall.y;
		// The wall electrons drop by 0.01 x 40 / gap^1.5, where gap is the height of the micro
		// balloon's electrons above the wall.
		Assert.Equal(electronsStart - 0.01f * 40 / Mathf.Pow(gap, 1.5f), level.wallElectrons.transform.position.y, 0.01f);
		Harness.Run("world 4.5 0", "wait 8");
		// Right at the wall, the drop is capped at maxDistance.
		Assert.Equal(electronsStart - level.wallElectrons.maxDistance, level.wallElectrons.transform.position.y, 0.01f);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ObservationalLearnersWatchThreeStickAndReleaseCyclesThenGoOn()
	{
		Induction(ResearchCondition.Observational);
		SoundList sounds = Game.instance.sounds;
		// Listen runs on every step of the wait, up to 2600, so that every stick and release sound
		// is caught.
		Harness.Until(() => { Listen(); return Game.instance.currentSection > Scenes.Section("BalloonInduction"); }, 2600);
		Assert.Equal((3, 3, 1), (Played(sounds.balloonStick), Played(sounds.balloonRelease), Played(sounds.success)));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void RelativeRectPositionMapsLinearlyAndFlipsYOnRequest()
	{
		Rect from = new Rect(100, 50, 200, 100), to = new Rect(-4, 2, 8, -4);
		// (150, 75) is a quarter of the way across from, so x = -4 + 8/4 = -2 and y = 2 - 4/4 = 1;
		// the default flip gives -1 instead, and the far corner (300, 150) maps to (4, -2).
		Assert.Equal(new Vector2(-2, 1), WELVEVELInput.relativeRectPosition(new Vector2(150, 75), from, to, false));
		Assert.Equal(new Vector2(-2, -1), WELVEVELInput.relativeRectPosition(new Vector2(150, 75), from, to));
		Assert.Equal(new Vector2(4, -2), WELVEVELInput.relativeRectPosition(new Vector2(300, 150), from, to, false));
	}
}
