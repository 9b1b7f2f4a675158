// The two-particle section: the learner places two charged ions and activates the field; the ions
// attract or repel by the Coulomb force while the arrows, the equation and the meter digits follow.
// Observational learners watch every question as a worked example that moves ion 1.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>A draggable ion under the universe carrying an atom of its own, with meter digits.</summary>
	static ET_Atom Ion(string name, Transform universe, Vector3 localPosition)
	{
		// The handle carries the collider, controller, rigidbody, drag and charge scripts. The
		// atom is only a child that moves with it.
		GameObject handle = Obj(name, universe, localPosition);
		handle.AddComponent<SphereCollider>();
		handle.AddComponent<CharacterController>();
		// With gravity off, only the level's forces can move the ion.
		handle.AddComponent<Rigidbody>().useGravity = false;
		handle.AddComponent<ET_DragIon>().RandomStartModifier = new Vector3(0.3f, 0.3f, 0);
		// The atom is placed at the handle's origin, so it stays centred on it while dragged.
		ET_Atom atom = Atom<ET_Atom>(name + "Atom", handle.transform, Vector3.zero);
		atom._positiveColor = Color.red;
		atom._negativeColor = Color.blue;
		// The atom's spheres are only seen: the handle alone is clicked and collides.
		foreach (Collider c in atom.GetComponentsInChildren<Collider>(true)) c.enabled = false;
		// Each of the atom's meter digits gets a Renderer.
		foreach (TextMesh digit in atom.VectorText) digit.gameObject.AddComponent<Renderer>();
		// The charge script is added last, once the atom exists, so it can be linked right away.
		ET_ChargedParticle particle = handle.AddComponent<ET_ChargedParticle>();
		particle.atom = atom;
		particle._DeadDistance = 1f;
		particle._FarDeadDistance = 10f;
		return atom;
	}

	/// <summary>
	/// Neutrons always equal protons. For example, Question(2, 0, 0, 2) pairs a 2-proton,
	/// 0-electron, 2-neutron ion 1 with a 0-proton, 2-electron, 0-neutron ion 2.
	/// </summary>
	static ET_Questions Question(int p1, int e1, int p2, int e2)
	{
		return new ET_Questions
		{
			atom1 = new QuickAtomData { numberOfProtons = p1, numberOfElectrons = e1, numberOfNeutrons = p1 },
			atom2 = new QuickAtomData { numberOfProtons = p2, numberOfElectrons = e2, numberOfNeutrons = p2 },
		};
	}

	static Level TwoParticles(Transform root)
	{
		ET_ExploreTwoParticles level = Obj("TwoParticles", root).AddComponent<ET_ExploreTwoParticles>();
		// The conditions its Reset runs a flow for; Treatment's skip from Reset is refused mid-load.
		level.conditions = new[] { ResearchCondition.Interactive, ResearchCondition.Observational, ResearchCondition.Gamified };
		Transform t = level.transform;

		level.universe = Obj("Universe", t).AddComponent<ET_Universe>();
		// The universe starts frozen, so the ions stay put until the field is activated.
		level.universe.isFrozen = true;
		// The two ions start mirrored at x = -3 and x = 3, six units apart.
		level.atom1 = Ion("Ion1", level.universe.transform, new Vector3(-3, 0, 0));
		level.atom2 = Ion("Ion2", level.universe.transform, new Vector3(3, 0, 0));

		level.background = Obj("TwoParticlesBackground", t, new Vector3(0, 0, 5));
		level.background.AddComponent<Renderer>();
		level.backgroundImage_off = Tex("FieldOff");
		level.backgroundImage_on = Tex("FieldOn");
		// The background starts on the off image, matching the frozen universe.
		level.background.GetComponent<Renderer>().material.mainTexture = level.backgroundImage_off;

		EquationBalancer equation = level.equation = Obj("Equation", t, new Vector3(0, 3.5f, 0)).AddComponent<EquationBalancer>();
		// The four equation parts run left to right at x -1.5, 0 and 0.8. r^2 sits lower and to
		// the right, at (1.2, -0.5).
		equation.eObject = Add<TextMesh>("EquationE", equation.transform, new Vector3(-1.5f, 0, 0)).gameObject;
		equation.qObject = Add<TextMesh>("EquationQ1", equation.transform, new Vector3(0, 0, 0)).gameObject;
		equation.q2Object = Add<TextMesh>("EquationQ2", equation.transform, new Vector3(0.8f, 0, 0)).gameObject;
		equation.rObject = Add<TextMesh>("EquationR", equation.transform, new Vector3(1.2f, -0.5f, 0)).gameObject;
		equation.eObject.GetComponent<TextMesh>().text = "F =";
		equation.qObject.GetComponent<TextMesh>().text = "k q1";
		equation.q2Object.GetComponent<TextMesh>().text = "q2 /";
		equation.rObject.GetComponent<TextMesh>().text = "r^2";
		// All four modifiers start at 1.
		equation.eMod = equation.qMod = equation.q2Mod = equation.rMod = 1f;

		level.questionNumberText = Add<TextMesh>("QuestionNumber", t, new Vector3(-5.5f, 4.2f, 0));
		level.interactiveHelpCards = HelpCards("TwoParticlesHelp", t, 2);
		level.interactiveHelpCards.transform.localPosition = new Vector3(0, 0, -5);
		level.interactiveHelpCards.SetActive(false);

		// Activate, next and done share the bottom row at y = -4. Each button is named with the
		// message it sends.
		level.activateButton = Button("ActivateButton", t, new Vector3(0, -4, 0), "ToggleUniverseActive");
		level.nextButton = Button("NextAtomButton", t, new Vector3(3, -4, 0), "NextAtom");
		level.doneButton = Button("DoneButton", t, new Vector3(5.5f, -4, 0), "NextSection");

		// Four questions, such as a 3-electron ion against a 2-proton ion in the third.
		level.questions = new[] { Question(2, 0, 0, 2), Question(1, 0, 2, 0), Question(0, 3, 2, 0), Question(0, 2, 1, 3) };
		// There is one worked-example entry per question, in the same order. The first holds two
		// false positions and the others hold one each.
		level.workedExamples = new[]
		{
			new ET_WorkedExampleData { falsePositions = new[] { new Vector3(-2, 2, 0), new Vector3(-1.5f, 0, 0) } },
			new ET_WorkedExampleData { falsePositions = new[] { new Vector3(-1, 1, 0) } },
			new ET_WorkedExampleData { falsePositions = new[] { new Vector3(-4, -2, 0) } },
			new ET_WorkedExampleData { falsePositions = new[] { new Vector3(-1, -1, 0) } },
		};
		level.numberOfWorkedExamples = 1;
		level.speed = 0.1f;
		level.HowLongIsAOneUnitVector = 5f;
		// The narrative and interactive lists are empty arrays rather than null.
		level.NarrativeOffElements = new GameObject[0];
		level.InteractiveOffElements = new GameObject[0];
		// Observational learners lose the activate and done buttons, which leaves only the next
		// button.
		level.ObservationalOffElements = new[] { level.activateButton.gameObject, level.doneButton.gameObject };
		return level;
	}
}
