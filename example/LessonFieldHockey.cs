// The field hockey section: on each board a free charge (the mite) and a target; the learner picks up
// charges from the tray at the bottom edge, drops them on the board and activates the field, and the
// mite moves under their force. A positive charge dropped just behind the mite, on the line from the
// target through the mite, drives it into the target. Observational learners watch each board's
// example: a poor placement, then the good one.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A charge of the universe with a rigidbody that feels no gravity.</summary>
	static FH_ChargedParticle HockeyCharge(string name, Transform universe, Vector3 localPosition, int charge)
	{
		FH_ChargedParticle p = Obj(name, universe, localPosition).AddComponent<FH_ChargedParticle>();
		p.GetComponent<Rigidbody>().useGravity = false;
		p.positiveCharges = Mathf.Max(charge, 0);
		p.negativeCharges = Mathf.Max(-charge, 0);
		return p;
	}

	/// <summary>A board: its universe with the mite and the charges to place (in the tray at the bottom
	/// edge, where a drop returns them), an obstacle and the target.</summary>
	static FH_FieldHockeyBoard HockeyBoard(string name, FieldHockeyLevel level, Vector3 mite, Vector3 obstacle, Vector3 target)
	{
		FH_FieldHockeyBoard board = Obj(name, level.transform).AddComponent<FH_FieldHockeyBoard>();
		FH_Universe universe = board.universe = Obj("Universe", board.transform).AddComponent<FH_Universe>();
		universe.isFrozen = true;
		board.mite = HockeyCharge("Mite", universe.transform, mite, 1);
		board.mite.gameObject.AddComponent<SphereCollider>();
		board.mite.GetComponent<Rigidbody>().mass = 0.5f;
		board.mite.Atom2D = Add<Renderer>("Atom2D", board.mite.transform, Vector3.zero);
		int[] charges = { 3, -3 };
		board.dragableParticles = new FH_DragIon[charges.Length];
		for (int i = 0; i < charges.Length; i++)
		{
			FH_ChargedParticle p = HockeyCharge("Charge" + i, universe.transform, new Vector3(-3.5f + 2 * i, -4, 0), charges[i]);
			p.isFree = false;
			p.gameObject.AddComponent<Renderer>();
			p.gameObject.AddComponent<CharacterController>();
			Add<TextMesh>("ChargeText", p.transform, new Vector3(0, 0.7f, 0));
			FH_Atom atom = p.atom = Obj("Atom", p.transform).AddComponent<FH_Atom>();
			atom.protons = new GameObject[7];
			atom.electrons = new GameObject[7];
			atom.neutrons = new GameObject[7];
			for (int j = 0; j < 7; j++)
			{
				(atom.protons[j] = Obj("Proton" + j, atom.transform, new Vector3(0.1f * j, 0.1f, 0))).AddComponent<Renderer>();
				(atom.neutrons[j] = Obj("Neutron" + j, atom.transform, new Vector3(0.1f * j, -0.1f, 0))).AddComponent<Renderer>();
				(atom.electrons[j] = Obj("Electron" + j, atom.transform, new Vector3(0.4f, 0.1f * j, 0))).AddComponent<Renderer>();
			}
			FH_DragIon ion = board.dragableParticles[i] = p.gameObject.AddComponent<FH_DragIon>();
			ion.startZ = 0;
			ion.gameZ = 0;
		}
		Solid("Obstacle", board.transform, obstacle).AddComponent<FH_Obstacle>();
		FH_Target goal = Solid("Target", board.transform, target).AddComponent<FH_Target>();
		goal.level = level;
		goal.GetComponent<SphereCollider>().isTrigger = true;
		goal.transform.localScale = new Vector3(2, 2, 1);
		board.gameObject.SetActive(false);
		return board;
	}

	static FieldHockeyLevel.ExampleData HockeyExample(Vector3 poor, Vector3 good, float waitTime)
	{
		FieldHockeyLevel.OneIonExampleData ion = new FieldHockeyLevel.OneIonExampleData { locations = new[] { poor, good } };
		return new FieldHockeyLevel.ExampleData { ions = new[] { ion }, waitTime = waitTime };
	}

	static Level FieldHockey(Transform root)
	{
		FieldHockeyLevel level = Obj("FieldHockey", root).AddComponent<FieldHockeyLevel>();
		level.conditions = new[] { ResearchCondition.Interactive, ResearchCondition.Observational, ResearchCondition.Gamified };
		Transform t = level.transform;

		level.inactiveMaterial = Mat("FieldOff", Color.grey);
		level.activeMaterial = Mat("FieldOn", Color.yellow);
		level.wallpaper = Obj("HockeyWallpaper", t, new Vector3(0, 0, 5));
		level.wallpaper.AddComponent<Renderer>().material = level.inactiveMaterial;
		level.miteStill = Tex("MiteStill");
		level.miteActive = Tex("MiteActive");
		level.questionText = Add<TextMesh>("HockeyQuestion", t, new Vector3(0, 4.5f, 0));
		level.interactiveHelpCards = HelpCards("FieldHockeyHelp", t, 2);
		level.interactiveHelpCards.transform.localPosition = new Vector3(0, 0, -5);
		level.interactiveHelpCards.SetActive(false);

		level.activateButton = Button("ActivateFieldButton", t, new Vector3(3.8f, -4.2f, 0), "ToggleUniverseActive");
		level.resetButton = Button("ResetBoardButton", t, new Vector3(5.6f, -4.2f, 0), "ResetBoard");
		GameObject restart = Solid("RestartHockeyButton", t, new Vector3(-5.6f, -4.2f, 0));
		restart.AddComponent<FH_ResetButton>();
		// The older one-press Go button: the activate button stands in for it in these conditions.
		FH_GoButton go = Solid("GoButton", t, new Vector3(2, -4.2f, 0)).AddComponent<FH_GoButton>();
		go.level = level;
		go.upTexture = Tex("GoUp");
		go.downTexture = Tex("GoDown");
		level.NarrativeOffElements = new[] { go.gameObject };
		level.InteractiveOffElements = new[] { go.gameObject };
		level.ObservationalOffElements = new[] { go.gameObject, level.resetButton.gameObject, restart };

		level.boards = new[]
		{
			HockeyBoard("Board1", level, new Vector3(-4, 0, 0), new Vector3(0, 2.5f, 0), new Vector3(4, 0, 0)),
			HockeyBoard("Board2", level, new Vector3(-4, 2, 0), new Vector3(0, -2, 0), new Vector3(4, -2, 0)),
			HockeyBoard("Board3", level, new Vector3(4, 1, 0), new Vector3(0, 1.5f, 0), new Vector3(-4, -2, 0)),
		};
		level.exampleData = new[]
		{
			HockeyExample(new Vector3(-4, 1, 0), new Vector3(-5, 0, 0), 3f),
			HockeyExample(new Vector3(-5, 2, 0), new Vector3(-5, 2.5f, 0), 3f),
			HockeyExample(new Vector3(5, 1, 0), new Vector3(4.94f, 1.35f, 0), 3f),
		};
		return level;
	}
}
