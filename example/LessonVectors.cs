// The vector section: the learner draws the field vector at a target spot near a charged atom.
using UnityEngine;

public static partial class Scenes
{
	static Level Vectors(Transform root)
	{
		AM_ArrowMakerLevel level = Obj("Vectors", root).AddComponent<AM_ArrowMakerLevel>();
		// the conditions its Reset starts a flow for (the Text branch's NextSection is refused during
		// a section load, so Text skips it here)
		level.conditions = new[] { ResearchCondition.Interactive, ResearchCondition.Observational, ResearchCondition.Gamified };
		Transform t = level.transform;
		level.delayTimes = new DelayTimes();
		level.HowLongIsAOneUnitVector = 1f; // one unit vector is one world unit on this screen
		level.fidgitRoom = 0.5f;
		level.ServerConnector = Host.Find("ServerConnector");

		level.a = Obj("AtomRoot", t).transform;
		level.atom = Atom<AL_Atom>("Atom", level.a, Vector3.zero);
		foreach (GameObject counter in level.atom.eCountSpheres) counter.SetActive(false);
		level.spawn = Obj("Spawn", t, new Vector3(6, 4, 0)).transform;
		level.target = Solid("Target", t, new Vector3(3, 0, 0)).AddComponent<AM_VectorStart>();
		level.target.gameObject.SetActive(false);

		level.arrowMaker = Obj("ArrowMaker", t).AddComponent<AM_ArrowMaker>();
		level.arrowMaker.level = level;
		level.arrowMaker.meterDist = 1f;
		level.meter = Obj("Meter", t, new Vector3(-5, -3, 0)).AddComponent<SmallMeter>();
		level.meter.valueText = Add<TextMesh>("MeterValue", level.meter.transform, Vector3.zero);

		MeterCounter goal = Obj("Goal", t, new Vector3(-5, 4, 0)).AddComponent<MeterCounter>();
		goal.goalChargeSign = Add<TextMesh>("GoalSign", goal.transform, Vector3.zero);
		goal.goalText = new TextMesh[5];
		for (int i = 0; i < 5; i++) goal.goalText[i] = Add<TextMesh>("GoalDigit" + i, goal.transform, new Vector3(0.4f * (i + 1), 0, 0));
		level.goalText = goal.gameObject;

		level.equation = Obj("Equation", t, new Vector3(4, -4, 0)).AddComponent<EquationBalancer>();
		level.equation.eMod = level.equation.qMod = level.equation.rMod = 1f;
		level.equation.eObject = VectorsLabel("EquationE", level.equation.transform, Vector3.zero, "E");
		level.equation.qObject = VectorsLabel("EquationQ", level.equation.transform, new Vector3(1, 0, 0), "kq");
		level.equation.rObject = VectorsLabel("EquationR", level.equation.transform, new Vector3(2, 0, 0), "r²");

		level.questionNumber = Add<TextMesh>("QuestionNumber", t, new Vector3(0, 4.5f, 0));
		level.quadrantHint = VectorsLabel("QuadrantHint", t, new Vector3(0, -4.5f, 0), "Look in the opposite quadrant");
		level.quadrantHint.SetActive(false);
		level.interactiveHelpCards = HelpCards("VectorHelp", t, 6);
		level.interactiveHelpCards.SetActive(false);
		level.NarrativeOffElements = new GameObject[0];
		level.InteractiveOffElements = new GameObject[0];
		level.ObservationalOffElements = new[] { level.arrowMaker.gameObject };

		// 0 worked (+2, out to the right), 1 trace (-2, up: the sign swaps, the arrow points at the
		// atom), 2 drawn from scratch (+2, two tails, the second inheriting the first's target).
		level.questions = new[]
		{
			VectorsQuestion(3, 1, 1.5f, new TailPosition()),
			VectorsQuestion(1, 3, 1f, new TailPosition { position = new Vector3(0, 1, 0) }),
			VectorsQuestion(4, 2, 0f, new TailPosition { position = new Vector3(1, 1, 0), targetCharge = 2f }, new TailPosition { position = new Vector3(-1, -1, 0) }),
		};
		return level;
	}

	static GameObject VectorsLabel(string name, Transform parent, Vector3 localPosition, string text)
	{
		TextMesh mesh = Add<TextMesh>(name, parent, localPosition);
		mesh.text = text;
		return mesh.gameObject;
	}

	static VectorQuestion VectorsQuestion(int protons, int electrons, float targetCharge, params TailPosition[] tails)
	{
		return new VectorQuestion { atom = new QuickAtomData { numberOfProtons = protons, numberOfElectrons = electrons, targetCharge = targetCharge }, tailPositions = tails };
	}
}
