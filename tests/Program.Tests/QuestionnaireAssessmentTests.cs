/*
 * Tests the pretest and posttest pages of FullScreenQuestionTextbox and the AssessmentLevelManager
 * questions, using fixed screen positions for buttons and choice rows and world positions for
 * drawing. Quiz and Assessment each restart scene 1 and jump to the wanted section, so every test
 * begins from a fresh page 0 or from the first assessment question. Results are read back through
 * Logged, whose payload for an answer has the form "S:section|P:page|Q:question|A:answer". Most
 * steps depend on where the last "mouse" command left the pointer, because "click" presses at that
 * place.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pretest and posttest questionnaires and the assessment, through the lesson scene.</summary>
public class QuestionnaireAssessmentTests
{
	// The save button of a one-question text page, choice row 1 of the first (or only) column and of
	// the second column, and the assessment's two GUI buttons.
	const string SaveText = "mouse 672 234", Row1 = "mouse 500 384", SecondRow1 = "mouse 700 384";
	const string Submit = "mouse 884 82", ResetButton = "mouse 116 82";

	/// <summary>
	/// Restarts scene 1 under the given condition and returns the named section's question level.
	/// </summary>
	static FullScreenQuestionTextbox Quiz(string name, ResearchCondition condition = ResearchCondition.Interactive)
	{
		Harness.Start(1, condition);
		Harness.GoToSection(name);
		return (FullScreenQuestionTextbox)Game.instance.levels[Scenes.Section(name)];
	}

	static string[] Logged(string eventName)
	{
		// Returns the fifth field of every web log line naming the event, in the order they were
		// logged.
		return WELVEVELData.instance.GetWebLog().Split('\n').Where(l => l.Contains("," + eventName + ",")).Select(l => l.Split(',')[4]).ToArray();
	}

	static AssessmentLevelManager Assessment()
	{
		Harness.Start(1);
		Harness.GoToSection("Assessment");
		return AssessmentLevelManager.instance;
	}

	[Fact]
	public void TypedAnswerIsSavedLoggedAndThePageMovesOn()
	{
		FullScreenQuestionTextbox quiz = Quiz("Pretest");
		// The pointer is still on the save button after the typing, so the click saves the answer
		// and turns to page 1.
		Harness.Run("type Like charges repel", SaveText, "click");
		Assert.Equal(new[] { "S:Pretest|P:0|Q:0|A:Like charges repel" }, Logged("QuestionEntered"));
		Assert.Equal(1, quiz.currentPage);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ArrowIsDrawnLoggedAndCopiedAndTheQuestionSubmittedOnce()
	{
		AssessmentLevelManager manager = Assessment();
		// The second click on Submit does not end the question again: only one AS_QuestionEnd is
		// logged.
		Harness.Run(Submit, "click", "click");
		Assert.True(manager.levels[1].gameObject.activeSelf);
		Assert.Single(Logged("AS_QuestionEnd"));
		Harness.Run("world 0 0", "down", "world 2 1", "up");
		// The arrow is logged as its tail and its head, separated by '~', each as x, y and z;
		// drawing puts both at z = -1.
		float[] arrow = Logged("AS_CreateArrow").Single().Split('~').Select(float.Parse).ToArray();
		Assert.Equal(new[] { 0f, 0f, -1f, 2f, 1f, -1f }, arrow.Select(v => (float)System.Math.Round(v, 2)));
		// The drawn arrow is also copied into question 1's arrow parent, with the head in the same
		// place and the arrow maker's colour.
		AM_ArrowParameters copy = manager.levels[1].arrowParent.GetComponentInChildren<AM_ArrowParameters>();
		Assert.True(Vector3.Distance(copy.head.transform.position, new Vector3(2, 1, -1)) < 1e-3f);
		Assert.Equal(manager.arrowMaker.transMat.color, copy.head.GetComponent<Renderer>().material.color);
		Harness.Run("wait 0.5", Submit, "click");
		Assert.True(manager.levels[2].gameObject.activeSelf);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void AnArrowOfAQuestionWithoutAGroupIsNotCopiedIntoAnEarlierQuestionsGroup()
	{
		AssessmentLevelManager manager = Assessment();
		// Turns on drawing for a question that has no group of its own, so its arrow is logged but
		// not copied into question 1.
		manager.levels[2].drawArrows = true;
		Harness.Run(Submit, "click", "wait 0.5", "click");
		Harness.Run("world 0 0", "down", "world 2 1", "up");
		Assert.Single(Logged("AS_CreateArrow"));
		Assert.Equal(0, manager.levels[1].arrowParent.transform.childCount);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void EmptyAnswersAreRefusedForTextAndChoice()
	{
		FullScreenQuestionTextbox quiz = Quiz("Pretest");
		// A PageDown and a save click on an empty text page both leave the page where it is.
		Harness.Run("key PageDown", SaveText, "click");
		Assert.Equal(0, quiz.currentPage);
		// A PageDown on the frame after the save click that opens the choice page finds nothing picked.
		Harness.Run("type q", "click", "key PageDown", Row1, "key PageDown", "mouse 672 294", "click");
		Assert.Equal(1, quiz.currentPage);
		// Once row 1 is picked, PageDown saves the choice as answer "1".
		Harness.Run(Row1, "click", "key PageDown");
		Assert.Equal(new[] { "S:Pretest|P:0|Q:0|A:q", "S:Pretest|P:1|Q:0|A:1" }, Logged("QuestionEntered"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void SaveSavesTheFirstUnsavedQuestionOfThePage()
	{
		FullScreenQuestionTextbox quiz = Quiz("Posttest");
		// PageDown saves the first unsaved question on the page, the empty text box, and refuses
		// it, so the picked choice is not logged either.
		Harness.Run(SecondRow1, "click", "key PageDown");
		Assert.Empty(Logged("QuestionEntered"));
		// This saves the text, but the page stays on 0 because its choice question is still
		// unsaved.
		Harness.Run("type x", "key PageDown");
		Assert.Equal(0, quiz.currentPage);
		// PageUp also saves the remaining choice and, with the page complete, moves forward to
		// page 1.
		Harness.Run("key PageUp");
		Assert.Equal(new[] { "S:Posttest|P:0|Q:0|A:x", "S:Posttest|P:0|Q:1|A:1" }, Logged("QuestionEntered"));
		Assert.Equal(1, quiz.currentPage);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheRightColumnsSaveButtonOpensAShorterPage()
	{
		FullScreenQuestionTextbox quiz = Quiz("Posttest");
		// The left column's save button, then the right column's choice and save button.
		Harness.Run("type x", "mouse 467 234", "click", SecondRow1, "click", "mouse 877 294", "click");
		Assert.Equal(1, quiz.currentPage);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void PagesOutsideTheConditionAreSkippedAndTheLastPageSavedByItsButtonGoesOn()
	{
		foreach (ResearchCondition condition in new[] { ResearchCondition.Interactive, ResearchCondition.Observational })
		{
			bool interactive = condition == ResearchCondition.Interactive;
			FullScreenQuestionTextbox quiz = Quiz("Pretest", condition);
			Harness.Run("type a", "key PageDown", Row1, "click", "key PageDown");
			// Interactive skips page 2 and lands on 3, while Observational stops at 2, which needs
			// one more typed answer.
			Assert.Equal(interactive ? 3 : 2, quiz.currentPage);
			if (!interactive) Harness.Run("type watched", "key PageDown");
			// The last page's save button, then a PageDown past the last page.
			Harness.Run("type b", "key PageDown", SecondRow1, "click", "mouse 877 294", "click", "key PageDown");
			// The PageDown past the last page hides the questions and moves on to the TextCards
			// section.
			Assert.False(quiz.show);
			Harness.Until(() => Game.instance.levels[Scenes.Section("TextCards")].gameObject.activeSelf);
			// The extra Observational page gives one more logged answer: 5 against 4.
			Assert.Equal(interactive ? 4 : 5, Logged("QuestionEntered").Length);
			Harness.NoScriptThrew();
		}
	}

	[Fact]
	public void LineDrawGetPointCountsBackFromTheNewestPointAndBHidesOnlyTheDots()
	{
		AssessmentLevelManager manager = Assessment();
		Harness.Run(Submit, "click", "wait 0.5", "click");
		Assert.True(manager.levels[2].gameObject.activeSelf);
		Harness.Run("world -1 -1", "down");
		// Right after the press, before the pointer moves, the test expects the zero vector.
		Assert.Equal(Vector3.zero, manager.lineDraw.GetPoint(1));
		Harness.Run("world 1 0", "world 2 1");
		Assert.True(Vector3.Distance(manager.lineDraw.GetPoint(1), new Vector3(2, 1, 0)) < 1e-3f);
		// GetPoint(1) is the newest point and GetPoint(2) the one before it.
		Assert.True(Vector3.Distance(manager.lineDraw.GetPoint(2), new Vector3(1, 0, 0)) < 1e-3f);
		Harness.Run("up");
		Assert.Equal(new[] { "AS_LineStart", "AS_LineDraw", "AS_LineDraw", "AS_LineDraw", "AS_LineEnd" }, Harness.Events().Where(e => e.StartsWith("AS_Line")));
		// The test expects four objects tagged "line" after the stroke.
		Assert.Equal(4, GameObject.FindGameObjectsWithTag("line").Length);
		// B hides the dots and keeps the line.
		Harness.Run("key b");
		// After B, only the object with a LineRenderer keeps the tag.
		Assert.Equal(new[] { true }, GameObject.FindGameObjectsWithTag("line").Select(g => g.GetComponent<LineRenderer>() != null));
		// The reset button removes every object tagged "line".
		Harness.Run(ResetButton, "click");
		Assert.Empty(GameObject.FindGameObjectsWithTag("line"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void ArrowMakerStopsAtTheQuestionsArrowCountUntilReset()
	{
		AssessmentLevelManager manager = Assessment();
		Harness.Run(Submit, "click");
		// Three vertical drags are made, but the test expects the question to keep only two
		// arrows.
		foreach (float x in new[] { -2f, 0f, 2f }) Harness.Run("world " + x + " 0", "down", "world " + x + " 2", "up");
		Assert.Equal(2, manager.arrowMaker.tempContainer.childCount);
		Assert.Equal(2, Logged("AS_CreateArrow").Length);
		Assert.Equal(1, manager.levels[1].arrowParent.transform.childCount);
		// After reset, drawing works again: the container starts over at one arrow while the log
		// keeps growing.
		Harness.Run(ResetButton, "click", "world 0 -2", "down", "world 1 -2", "up");
		Assert.Equal(1, manager.arrowMaker.tempContainer.childCount);
		Assert.Equal(3, Logged("AS_CreateArrow").Length);
		Harness.NoScriptThrew();
	}
}
