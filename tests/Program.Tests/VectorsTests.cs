using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The vector level: arrows drawn by two clicks, judged against the trace arrow.</summary>
public class VectorsTests
{
	static AM_ArrowMakerLevel Level() { return (AM_ArrowMakerLevel)Game.instance.levels[Scenes.Section("Vectors")]; }

	static int Count(string e) { return Harness.Events().Count(x => x == e); }

	static void Pointer(Vector3 p) { Harness.Run(string.Format(CultureInfo.InvariantCulture, "world {0} {1}", p.x, p.y)); }

	static void PassHelp()
	{
		for (int i = 0; i < 4; i++) Harness.Run("wait 2", "key PageDown");
		Harness.Run("wait 0.5", "click");
		Assert.True(Level().interactiveHelpCards.transform.GetChild(5).gameObject.activeSelf); // card 4's click leaves card 5 up
		Harness.Run("wait 0.5", "click");
	}

	static GameObject lastTrace;

	/// <summary>Waits for the level to ask for the next arrow, then clicks at its tail and at its
	/// head: the trace arrow's ends, turned about the tail by sign, or mirrored through the atom.</summary>
	static void Draw(float sign, bool mirror = false)
	{
		AM_ArrowMakerLevel level = Level();
		Harness.Until(() => level.traceArrow != null && level.traceArrow != lastTrace && level.arrowMaker.arrowMode == AM_ArrowMaker.ArrowMode.draw);
		lastTrace = level.traceArrow;
		Harness.Run("wait 0.6");
		Vector3 tail = level.target.transform.position;
		Vector3 head = level.traceArrow.GetComponent<AM_ArrowParameters>().head.transform.position;
		head = new Vector3(tail.x + sign * (head.x - tail.x), tail.y + sign * (head.y - tail.y), 0);
		if (mirror) { tail = -tail; head = -head; }
		Pointer(tail);
		Harness.Run("click", "wait 0.6");
		Pointer(head);
		Harness.Run("click", "frames 2");
	}

	[Fact]
	public void InteractiveArrowsAreJudgedRepeatedUntilRightAndAllWonGoesOn()
	{
		Harness.Start(1, ResearchCondition.Interactive);
		Harness.GoToSection("Vectors");
		AM_ArrowMakerLevel level = Level();
		PassHelp();

		Draw(-1); // the trace question, drawn the wrong way round
		Assert.Equal((1, 0, 1, 0), (Count("AM_IncorrectAnswer"), Count("AM_CorrectAnswer"), level.currentAtom, level.currentVector));
		Assert.False(level.quadrantHint.activeSelf);
		Harness.Run("key d");
		Assert.Equal(AM_ArrowMaker.ArrowMode.draw, level.arrowMaker.arrowMode);
		Draw(1);
		Assert.Equal(1, Count("AM_CorrectAnswer"));
		Harness.Until(() => level.interactiveHelpCards.activeSelf);
		Assert.True(level.questions[1].tailPositions[0].isWin);
		Harness.Run("wait 0.5", "click");
		Draw(1, true); // from scratch, in the opposite quadrant
		Assert.Equal(2, Count("AM_IncorrectAnswer"));
		Assert.True(level.quadrantHint.activeSelf);
		Assert.False(level.traceArrow.activeSelf);
		for (int i = 0; i < 3; i++) Draw(1);

		int vectors = Scenes.Section("Vectors");
		Harness.Until(() => Game.instance.currentSection == vectors + 1);
		Assert.Contains("AM_Attempts,6,", WELVEVELData.instance.GetWebLog());
		Assert.Contains("AM_Score,50,", WELVEVELData.instance.GetWebLog());
		Assert.Contains(Host.Logs, l => l.Contains("Saving binary file to web server"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ARestartAsksTheTraceQuestionAgainAndAWonOneIsPassed()
	{
		Harness.Start(1, ResearchCondition.Interactive);
		Harness.GoToSection("Vectors");
		AM_ArrowMakerLevel level = Level();
		level.numberOfWorkedTraceAtoms = 0; // question 0 is the trace question
		PassHelp();
		Draw(1);
		Harness.Until(() => level.questions[0].tailPositions[0].isWin);
		Harness.Run("hold LeftShift", "key R", "free LeftShift");
		PassHelp();
		Harness.Until(() => level.arrowMaker.arrowMode == AM_ArrowMaker.ArrowMode.draw);
		Assert.True(level.currentAtom == 0 && level.traceArrow.activeSelf);

		level.questions[0].tailPositions = new TailPosition[0]; // nothing to draw: won at once
		Harness.Run("hold LeftShift", "key R", "free LeftShift");
		PassHelp();
		Harness.Until(() => level.interactiveHelpCards.activeSelf); // the submit card
		Assert.Equal(1, level.currentAtom);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void AWinWithoutTheSessionLogGoesOn() { Harness.WinGoesOnWithoutTheLog("Vectors", () => Level().WinGame()); }

	[Fact]
	public void ObservationalLearnersWatchEveryQuestionWorkedAndWon()
	{
		Harness.Start(1, ResearchCondition.Observational);
		Harness.GoToSection("Vectors");
		AM_ArrowMakerLevel level = Level();
		for (int i = 0; i < 4; i++) Harness.Run("wait 2", "key PageDown");
		Harness.Run("wait 0.5", "click");

		// question 1: a negative atom, a positive target; the sign swaps, so the field points in
		Harness.Until(() => level.currentAtom == 1 && level.target.gameObject.activeSelf);
		Assert.Equal((-1f, "-"), (level.questions[1].atom.targetCharge, level.goalText.GetComponent<MeterCounter>().goalChargeSign.text));
		Assert.True(Vector3.Distance(level.target.transform.position, new Vector3(0, 2 * Mathf.Sqrt(3), 0)) < 1e-3f);
		// question 2's second tail has no target of its own and inherits the first one's 2
		Harness.Until(() => level.currentAtom == 2 && level.currentVector == 1 && level.target.gameObject.activeSelf);
		Assert.True(Vector3.Distance(level.target.transform.position, new Vector3(-Mathf.Sqrt(3), -Mathf.Sqrt(3), 0)) < 1e-3f);

		Harness.Until(() => Game.instance.currentSection == Scenes.Section("Vectors") + 1);
		Assert.Equal((3, 4, 0, 1), (Count("AM_WorkedExampleStart"), Count("AM_CorrectAnswer"), Count("AM_IncorrectAnswer"), Count("AM_LevelComplete")));
		Assert.All(level.questions, q => Assert.True(q.atom.isWin));
		Harness.NoScriptThrew();
	}

	static AM_ArrowMakerLevel Built()
	{
		Harness.Start(1);
		Harness.Run("frames 1");
		return Level();
	}

	[Fact]
	public void CompareArrowsAllowsFidgitRoomAtEachEndAndHintsOnlyTheOppositeQuadrant()
	{
		AM_ArrowMakerLevel level = Built(); // fidgitRoom 0.5, one unit vector 1, the atom at the origin
		Vector3 d = new Vector3(1, 1, 0);
		GameObject trace = level.CreateArrow(new Vector3(2, 2, 0), d, 1, true);
		Assert.True(level.CompareArrows(level.CreateArrow(new Vector3(2.3f, 2.2f, 0), d, 1, false), trace));
		Assert.False(level.CompareArrows(level.CreateArrow(new Vector3(2.4f, 2.4f, 0), d, 1, false), trace));
		Assert.False(level.CompareArrows(level.CreateArrow(new Vector3(2, 2, 0), d, 1.6f, false), trace));
		Assert.False(level.CompareArrows(level.CreateArrow(new Vector3(-2, 2, 0), new Vector3(-1, 1, 0), 1, false), trace));
		Assert.False(level.quadrantHint.activeSelf);
		Assert.False(level.CompareArrows(level.CreateArrow(new Vector3(-2, -2, 0), -d, 1, false), trace));
		Assert.True(level.quadrantHint.activeSelf);
		// a negative length points the arrow at the atom
		Assert.True(level.CompareArrows(level.CreateArrow(new Vector3(2, 2, 0), -1f, false), level.CreateArrow(new Vector3(2, 2, 0), -d, 1, false)));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void IsAllWinMarksQuestionsWhoseTailsAreAllWon()
	{
		VectorQuestion[] q = Built().questions; // one, one and two tails
		q[0].tailPositions[0].isWin = true;
		q[2].tailPositions[0].isWin = true;
		Assert.False(Level().IsAllWin());
		Assert.Equal((true, false, false), (q[0].atom.isWin, q[1].atom.isWin, q[2].atom.isWin));
		q[1].atom.isWin = true; // a drawn question is won by its atom flag alone
		Assert.False(Level().IsAllWin());
		q[2].tailPositions[1].isWin = true;
		Assert.True(Level().IsAllWin());
		Assert.True(q[2].atom.isWin);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void GoalDigitsAndQuestionNumbers()
	{
		AM_ArrowMakerLevel level = Built();
		MeterCounter goal = level.goalText.GetComponent<MeterCounter>();
		System.Func<float, string> shown = v => { goal.UpdateMeter(v); return goal.goalChargeSign.text + "|" + string.Concat(goal.goalText.Select(t => t.text)); };
		Assert.Equal(("+|01.50", "-|12.25", "|00.00"), (shown(1.5f), shown(-12.25f), shown(0f)));

		// interactive, one worked and one trace question of three: the worked one has no number
		System.Func<int, int, string> number = (atom, vector) => { level.currentAtom = atom; level.currentVector = vector; level.UpdateQuestionText(); return level.questionNumber.text; };
		Assert.Equal(("", "1.1 of 2", "2.2 of 2"), (number(0, 0), number(1, 0), number(2, 1)));
		level.numberOfWorkedTraceAtoms = 2;
		Assert.Equal(("", "1.2 of 1"), (number(1, 0), number(2, 1)));
		Game.instance.options.condition = ResearchCondition.Observational;
		Assert.Equal(("1.1 of 3", "3.2 of 3"), (number(0, 0), number(2, 1)));
		Harness.NoScriptThrew();
	}
}
