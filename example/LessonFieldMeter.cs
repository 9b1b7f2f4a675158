// The field meter section: the learner carries a force meter around a charged atom until it reads the
// atom's target field strength, and clicks to submit; observational learners watch it carried there.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A digit or sign text with the renderer the meter recolours.</summary>
	static TextMesh MeterText(string name, Transform parent, Vector3 localPosition)
	{
		TextMesh t = Add<TextMesh>(name, parent, localPosition);
		// The renderer sits on the text's own object, alongside the TextMesh.
		t.gameObject.AddComponent<Renderer>();
		return t;
	}

	static Level FieldMeter(Transform root)
	{
		ExploreQNetLevel level = Obj("FieldMeter", root).AddComponent<ExploreQNetLevel>();
		// The conditions its Reset runs a flow for.
		level.conditions = new[] { ResearchCondition.Interactive, ResearchCondition.Observational, ResearchCondition.Gamified };
		Transform t = level.transform;
		level.ServerConnector = Host.Find("ServerConnector");

		// The atom's home and its root start on the same point, (-2, 0, 0), and the atom sits at
		// its root's origin.
		level.atomHome = Obj("AtomHome", t, new Vector3(-2, 0, 0));
		level.spawn = Obj("Spawn", t, new Vector3(5.5f, 3.5f, 0)).transform;
		level.a = Obj("AtomRoot", t, new Vector3(-2, 0, 0)).transform;
		level.atom = Atom<AL_Atom>("Atom", level.a, Vector3.zero);
		// Red for positive and blue for negative, the same colours the drag particles of the atom
		// charge section use.
		level.atom._positiveColor = Color.red;
		level.atom._negativeColor = Color.blue;
		// Atom built seven electron counters and seven vector digits for this AL_Atom; none is
		// shown here.
		foreach (GameObject counter in level.atom.eCountSpheres) counter.SetActive(false);
		foreach (TextMesh digit in level.atom.VectorText) digit.gameObject.SetActive(false);
		level.atoms = new[]
		{
			new QuickAtomData { numberOfProtons = 3, numberOfElectrons = 1, numberOfNeutrons = 3, targetCharge = 3f },
			new QuickAtomData { numberOfProtons = 2, numberOfElectrons = 5, numberOfNeutrons = 2, targetCharge = -2f },
			new QuickAtomData { numberOfProtons = 5, numberOfElectrons = 1, numberOfNeutrons = 4, targetCharge = 1.5f },
		};
		// Three observation directions and two distances; the third direction, (1, 1, 0), points
		// up and to the right.
		level.observationDirections = new[] { new Vector3(1, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0) };
		level.observationDistances = new[] { 1.6f, 1.25f };

		ForceMeter meter = level.forceMeter = Solid("ForceMeter", t, new Vector3(3, -3, 0)).AddComponent<ForceMeter>();
		// The range -10 to 10 holds each of the three targets, 3, -2 and 1.5.
		meter.meterMin = -10;
		meter.meterMax = 10;
		meter.needle = Solid("Needle", meter.transform, new Vector3(0, 0.3f, 0)).transform;
		meter.numbers = new TextMesh[6];
		// Six digits 0.25 apart, from x -0.6 to -0.6 + 5 × 0.25 = 0.65; the sign sits one step
		// left of the first, at -0.85.
		for (int i = 0; i < 6; i++) meter.numbers[i] = MeterText("MeterDigit" + i, meter.transform, new Vector3(-0.6f + 0.25f * i, -0.5f, 0));
		meter.numberSign = MeterText("MeterSign", meter.transform, new Vector3(-0.85f, -0.5f, 0));
		meter.limitParticles = Add<ParticleSystem>("LimitParticles", meter.transform, Vector3.zero);
		// Hidden only after the needle, digits, sign and particles are all assigned.
		meter.Hide();

		EquationBalancer equation = level.equation = Obj("Equation", t, new Vector3(0, 4, 0)).AddComponent<EquationBalancer>();
		equation.eObject = Add<TextMesh>("E", equation.transform, new Vector3(-1, 0, 0)).gameObject;
		equation.qObject = Add<TextMesh>("Q", equation.transform, new Vector3(0.5f, 0, 0)).gameObject;
		equation.rObject = Add<TextMesh>("R", equation.transform, new Vector3(1.5f, 0, 0)).gameObject;
		equation.eObject.GetComponent<TextMesh>().text = "E";
		equation.qObject.GetComponent<TextMesh>().text = "q";
		equation.rObject.GetComponent<TextMesh>().text = "r";
		// All three modifiers start at 1.
		equation.eMod = equation.qMod = equation.rMod = 1;

		level.goalText = new TextMesh[5];
		// Five goal digits from x 3.5 to 4.5, with the sign one 0.25 step left of them.
		for (int i = 0; i < 5; i++) level.goalText[i] = MeterText("GoalDigit" + i, t, new Vector3(3.5f + 0.25f * i, 4, 0));
		level.goalChargeSign = MeterText("GoalSign", t, new Vector3(3.25f, 4, 0));
		level.questionNumber = Add<TextMesh>("QuestionNumber", t, new Vector3(-5.5f, 4.5f, 0));

		// Three help cards, hidden at build time.
		level.interactiveHelpCards = HelpCards("FieldMeterHelp", t, 3);
		level.interactiveHelpCards.SetActive(false);
		level.NarrativeOffElements = new GameObject[0];
		level.InteractiveOffElements = new GameObject[0];
		// All three off-element lists are empty, so no condition hides anything in this section.
		level.ObservationalOffElements = new GameObject[0];
		return level;
	}
}
