// The atom charge section: the learner drags electrons and protons from the spawn boxes onto the atom
// or out of it until it has the target charge, and presses Calculate; the level lines up the signs,
// counts the rows and judges. Observational learners watch every atom worked.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A drag control: a collider the learner releases the mouse on to start a particle.</summary>
	static AL_ElectronDragStart DragControl(string name, Transform parent, Vector3 localPosition, float size, int charge, bool fromAtom, AL_Atom atom, GameObject particle)
	{
		// The size becomes a uniform scale, so it also sizes the sphere collider: 3 for the atom's
		// electron control, 1 for its proton one, 1.5 for each box.
		GameObject g = Obj(name, parent, localPosition);
		g.transform.localScale = Vector3.one * size;
		g.AddComponent<SphereCollider>();
		AL_ElectronDragStart control = g.AddComponent<AL_ElectronDragStart>();
		// Callers pass -1 to the two electron controls and 1 to the two proton ones; fromAtom is
		// true only for the pair parented to the atom.
		control.chargeOfParticles = charge;
		control.removeParticlesFromAtom = fromAtom;
		control.atom = atom;
		control.dragParticlePrefab = particle;
		return control;
	}

	/// <summary>A sign prefab the count puts on each particle.</summary>
	static GameObject Sign(string name, string text)
	{
		GameObject sign = new GameObject(name);
		sign.AddComponent<TextMesh>().text = text;
		// The level keeps what Host.MakePrefab returns, not the object made above.
		return Host.MakePrefab(sign);
	}

	static Level AtomCharge(Transform root)
	{
		AL_AtomLevel level = Obj("AtomCharge", root).AddComponent<AL_AtomLevel>();
		// The conditions its Reset runs a flow for; NonEmbodied's skip from Reset is refused mid-load.
		level.conditions = new[] { ResearchCondition.Interactive, ResearchCondition.Observational, ResearchCondition.Gamified };
		Transform t = level.transform;
		// Found by name, so Frame must already have built Game and ServerConnector, as Lesson
		// ensures.
		Host.Find("Game").GetComponent<Game>().atomLevel = level;
		level.ServerConnector = Host.Find("ServerConnector");

		AL_Atom atom = level.atom = Atom<AL_Atom>("ChargeAtom", t, new Vector3(-1, 0, 0));
		// Atom gave this AL_Atom seven electron counters and seven vector digits; this section
		// hides them all from the start.
		foreach (GameObject counter in atom.eCountSpheres) counter.SetActive(false);
		foreach (TextMesh digit in atom.VectorText) digit.gameObject.SetActive(false);
		// A broad collider set 30 units behind the atom and scaled by 40, tied to the same atom.
		GameObject background = Obj("AtomBackground", t, new Vector3(0, 0, 30));
		background.transform.localScale = Vector3.one * 40;
		background.AddComponent<SphereCollider>();
		background.AddComponent<AL_Background>().atom = atom;

		// Built with no parent and turned into the one particle prefab that all four drag controls
		// and the spawner share.
		GameObject particle = Solid("DragParticle", null, Vector3.zero);
		particle.transform.localScale = Vector3.one * 0.4f;
		AL_DragParticle drag = particle.AddComponent<AL_DragParticle>();
		drag.atomDropRadius = 1.5f;
		drag.positiveTexture = Mat("Proton", Color.red);
		drag.negativeTexture = Mat("Electron", Color.blue);
		drag.neutralTexture = Mat("Neutron", Color.grey);
		Host.MakePrefab(particle);

		// Only the two electron controls are kept on the level; the proton ones exist in the scene
		// alone.
		level.electronSpawnAtom = DragControl("AtomElectrons", atom.transform, Vector3.zero, 3f, -1, true, atom, particle);
		DragControl("AtomProtons", atom.transform, new Vector3(0.2f, 0.2f, -2), 1f, 1, true, atom, particle);
		level.electronSpawnBox = DragControl("ElectronBox", t, new Vector3(-5, -3, 0), 1.5f, -1, false, atom, particle);
		DragControl("ProtonBox", t, new Vector3(-5, 0, 0), 1.5f, 1, false, atom, particle);
		AL_DragParticleSpawner spawner = level.electronSpawnBox.gameObject.AddComponent<AL_DragParticleSpawner>();
		spawner.atom = atom;
		spawner.dragParticlePrefab = particle;

		level.plusSignPrefab = Sign("PlusSign", "+");
		level.minusSignPrefab = Sign("MinusSign", "-");
		level.neutralSignPrefab = Sign("ZeroSign", "0");
		level.countProtonsStartTarget = Obj("CountProtons", t, new Vector3(3.5f, -3.5f, 0)).transform;
		level.countElectronsStartTarget = Obj("CountElectrons", t, new Vector3(4.5f, -3.5f, 0)).transform;
		// A 0.6 upward step, in the same local frame as the two count start points, which stand
		// one unit apart.
		level.countStorageTargetOffset = new Vector3(0, 0.6f, 0);
		level.countArrow = Solid("CountArrow", t, new Vector3(2.8f, 0, 0)).transform;
		level.tubeEntryPoint = Obj("TubeEntry", t, new Vector3(4, 3.5f, 0));

		level.calcButton = Solid("CalculateButton", t, new Vector3(5.5f, -4.2f, 0)).AddComponent<AL_CalculateButton>();
		level.calcButton.upTexture = Tex("CalculateUp");
		level.calcButton.downTexture = Tex("CalculateDown");
		// Solid left the button's renderer without a texture, so it is given the up texture to
		// start.
		level.calcButton.GetComponent<Renderer>().material.mainTexture = level.calcButton.upTexture;
		AL_NextAtomButton next = Solid("NextAtomButton", t, new Vector3(-5.5f, -4.2f, 0)).AddComponent<AL_NextAtomButton>();
		next.atomLevel = level;

		level.goalChargeText = Add<TextMesh>("GoalCharge", t, new Vector3(-4.5f, 4.2f, 0));
		level.goalChargeTextSign = Add<TextMesh>("GoalChargeSign", t, new Vector3(-4.8f, 4.2f, 0));
		level.questionText = Add<TextMesh>("Question", t, new Vector3(4.5f, 4.5f, 0));
		// Taking charge as protons minus electrons, each atom starts off its target: 3 and 1 give
		// +2 against +1, 2 and 2 give 0 against -1, 3 and 4 give -1 against 0.
		level.atoms = new[]
		{
			new QuickAtomData { numberOfProtons = 3, numberOfElectrons = 1, numberOfNeutrons = 3, targetCharge = 1f },
			new QuickAtomData { numberOfProtons = 2, numberOfElectrons = 2, numberOfNeutrons = 2, targetCharge = -1f },
			new QuickAtomData { numberOfProtons = 3, numberOfElectrons = 4, numberOfNeutrons = 3, targetCharge = 0f },
		};

		// Seven cards, hidden at build time.
		level.interactiveHelpCards = HelpCards("AtomHelp", t, 7);
		level.interactiveHelpCards.SetActive(false);
		level.NarrativeOffElements = new GameObject[0];
		level.InteractiveOffElements = new GameObject[0];
		// Only observational learners lose elements here, the Calculate and Next buttons; the
		// other lists are empty, not null, so nothing is hidden for them.
		level.ObservationalOffElements = new[] { level.calcButton.gameObject, next.gameObject };
		return level;
	}
}
