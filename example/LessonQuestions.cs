// The lesson's questionnaires (pretest and posttest) and the assessment, with the plainest objects
// their scripts read: blank question and choice images of set sizes, and the assessment's drawing tools.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// One array instance is shared by both questionnaire sections, their condition-free pages and
	/// the assessment. Changing its contents changes all of them.
	/// </summary>
	static readonly ResearchCondition[] AnyCondition = { ResearchCondition.All };

	/// <summary>A question image 400 x 100; with choices, that many rows of 400 x 40 to pick from.</summary>
	static FullScreenQuestionTextbox.FullScreenQuestion QuestionImage(string name, int choices)
	{
		// With 0 choices the array is empty, so the question is only its 400 x 100 image.
		Texture2D[] rows = new Texture2D[choices];
		// Each row is named after the question plus its index. For example,
		// QuestionImage("PreLikeCharges", 3) gives PreLikeChargesChoice0, PreLikeChargesChoice1
		// and PreLikeChargesChoice2.
		for (int i = 0; i < choices; i++) rows[i] = new Texture2D(400, 40) { name = name + "Choice" + i };
		return new FullScreenQuestionTextbox.FullScreenQuestion { questionImage = new Texture2D(400, 100) { name = name }, choices = rows, userAnswer = "" };
	}

	/// <summary>
	/// params lets a page hold one or more questions. The conditions array is stored as it was
	/// passed in.
	/// </summary>
	static FullScreenQuestionTextbox.QuestionPage QuestionPage(ResearchCondition[] conditions, params FullScreenQuestionTextbox.FullScreenQuestion[] questions)
	{
		return new FullScreenQuestionTextbox.QuestionPage { conditions = conditions, questionData = questions };
	}

	/// <summary>A full-screen questionnaire section: its pages, styles, save button (80 x 40) and saved mark.</summary>
	static Level Questionnaire(Transform root, string name, params FullScreenQuestionTextbox.QuestionPage[] pages)
	{
		// The section name also names its background texture; "Pretest" looks up
		// "PretestBackground".
		FullScreenQuestionTextbox q = Obj(name, root).AddComponent<FullScreenQuestionTextbox>();
		q.conditions = AnyCondition;
		q.background = Tex(name + "Background");
		q.questionPages = pages;
		q.questionStyle = new GUIStyle();
		q.textStyle = new GUIStyle();
		q.MCStyle = new GUIStyle();
		q.buttonStyle = new GUIStyle();
		// Only the button style's active state gets a texture. Every other style keeps the
		// defaults of a new GUIStyle.
		q.buttonStyle.active.background = new Texture2D(80, 40) { name = "SaveButton" };
		q.savedFeedback = new Texture2D(60, 20) { name = "Saved" };
		return q;
	}

	static Level Pretest(Transform root)
	{
		// Four pages in order. The third shows only under the Observational condition, and the
		// last holds two questions.
		return Questionnaire(root, "Pretest",
			QuestionPage(AnyCondition, QuestionImage("PreWhatIsCharge", 0)),
			QuestionPage(AnyCondition, QuestionImage("PreLikeCharges", 3)),
			QuestionPage(new[] { ResearchCondition.Observational }, QuestionImage("PreWatchedExamples", 0)),
			QuestionPage(AnyCondition, QuestionImage("PreWhyAttract", 0), QuestionImage("PreSureness", 3)));
	}

	static Level Posttest(Transform root)
	{
		// Three pages. The middle one is limited to the Interactive condition.
		return Questionnaire(root, "Posttest",
			QuestionPage(AnyCondition, QuestionImage("PostWhatIsCharge", 0), QuestionImage("PostLikeCharges", 3)),
			QuestionPage(new[] { ResearchCondition.Interactive }, QuestionImage("PostPlayedLevels", 0)),
			QuestionPage(AnyCondition, QuestionImage("PostEnjoyed", 3)));
	}

	/// <summary>The assessment: a start screen, an arrow question and a line question, the shared line
	/// drawer and arrow maker, the instruction text, and the camera they draw through. Submit sits at
	/// GUI (845, 666), Reset at (77, 666), 80 x 40 each.</summary>
	static Level Assessment(Transform root)
	{
		AssessmentLevelParent section = Obj("Assessment", root).AddComponent<AssessmentLevelParent>();
		section.conditions = AnyCondition;
		Transform s = section.transform;
		// A single camera at z = -10 below the section. The line drawer and the manager both draw
		// through it.
		Camera cam = Add<Camera>("AssessmentCamera", s, new Vector3(0, 0, -10));

		LineDraw lines = Obj("AssessmentLineDraw", s).AddComponent<LineDraw>();
		lines.line = Obj("AssessmentLine", lines.transform);
		lines.line.AddComponent<LineRenderer>();
		lines.lineMat = Mat("LineMaterial", Color.black);
		lines.startWidth = lines.endWidth = 0.05f;
		// The dot is built with no parent and made a prefab before the line drawer gets it.
		lines.spherePrefab = Host.MakePrefab(Solid("LineDot", null, Vector3.zero));
		lines.thisCamera = cam;

		AS_ArrowMaker arrows = Obj("AssessmentArrowMaker", s).AddComponent<AS_ArrowMaker>();
		arrows.tempContainer = Obj("ArrowContainer", s).transform;
		arrows.arrowMat = Mat("DrawnArrow", Color.red);
		// Kept arrows use the drawn arrows' red at half alpha.
		arrows.transMat = Mat("KeptArrow", new Color(1, 0, 0, 0.5f));

		AssessmentLevelManager manager = Obj("AssessmentManager", s).AddComponent<AssessmentLevelManager>();
		manager.lineDraw = lines;
		manager.arrowMaker = arrows;
		manager.thisCamera = cam;
		// thisCamera and mainCam refer to the same camera.
		manager.mainCam = cam.gameObject;
		manager.instructionText = Add<TextMesh>("AssessmentInstructions", s, new Vector3(0, 4, 0));
		// Submit and Reset share the horizontal value 0.65 and differ only in their vertical
		// values.
		manager.verticalSubmitPos = 1.1f;
		manager.horizontalSubmitPos = 0.65f;
		manager.verticalResetPos = 0.1f;
		manager.horizontalResetPos = 0.65f;

		// The three questions are children of the manager, each at its origin.
		AssessmentLevel start = Add<AssessmentLevel>("StartQuestion", manager.transform, Vector3.zero);
		start.instructionText = "Press Start Test to begin.";
		AssessmentLevel arrow = Add<AssessmentLevel>("ArrowQuestion", manager.transform, Vector3.zero);
		arrow.instructionText = "Draw the force on the charge.";
		arrow.drawArrows = true;
		arrow.numberOfArrows = 2;
		arrow.arrowParent = Obj("ArrowCopies", arrow.transform);
		AssessmentLevel line = Add<AssessmentLevel>("LineQuestion", manager.transform, Vector3.zero);
		line.instructionText = "Draw the path of the charge.";
		line.drawLines = true;
		line.showDotsOnLines = true;
		line.mouseDotColor = 1;
		// The order is start, arrow, line.
		manager.levels = new[] { start, arrow, line };
		// Every question gets the same shared line drawer.
		foreach (AssessmentLevel l in manager.levels) l.lineDraw = lines;
		// All questions start inactive.
		foreach (AssessmentLevel l in manager.levels) l.gameObject.SetActive(false);
		return section;
	}
}
