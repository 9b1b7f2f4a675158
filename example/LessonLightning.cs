// The lightning section: the learner steers a storm cloud that gathers negative charge while the
// ground below is induced positive; a spark into the dragon's target costs it a life, a spark into a
// house or tree costs ten seconds. Observational learners watch the cloud fly on its own.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>A charge point of the level's universe.</summary>
	static SL_Ion Ion(string name, Transform parent, Vector3 localPosition, SL_Universe universe, int positives, int negatives)
	{
		// The universe may be null, as it is for the dragon's spark target, which belongs to a
		// prefab.
		SL_Ion ion = Obj(name, parent, localPosition).AddComponent<SL_Ion>();
		ion.universe = universe;
		ion.numberOfPositives = positives;
		ion.numberOfNegatives = negatives;
		return ion;
	}

	/// <summary>The dragon: flying graphics, four collections of two parts that can explode, a particle
	/// smoke, and its spark target under an LL_DragonTarget.</summary>
	static GameObject DragonPrefab()
	{
		// Built with no parent; only the prefab made at the end is stored on the level.
		LL_Dragon dragon = new GameObject("Dragon").AddComponent<LL_Dragon>();
		dragon.graphics = Obj("DragonGraphics", dragon.transform);
		dragon.graphics.AddComponent<Renderer>();
		Anim(dragon.graphics, "Fly", 1f);
		dragon.partsCollection = new LL_Dragon.PartsCollection[4];
		for (int i = 0; i < 4; i++)
		{
			dragon.partsCollection[i] = new LL_Dragon.PartsCollection { parts = new Transform[2] };
			for (int j = 0; j < 2; j++)
			{
				// Part i, j sits at x = 0.3i - 0.45, y = 0.3j, so the four collections stand at x
				// -0.45, -0.15, 0.15 and 0.45, each with parts at heights 0 and 0.3.
				GameObject part = Obj("Part" + i + j, dragon.graphics.transform, new Vector3(0.3f * i - 0.45f, 0.3f * j, 0));
				part.AddComponent<Renderer>();
				part.AddComponent<Animation>();
				dragon.partsCollection[i].parts[j] = part.transform;
			}
		}
		// Two explode clips of one second each.
		dragon.explodeAnimations = new[] { new AnimationClip { name = "Explode0", length = 1f }, new AnimationClip { name = "Explode1", length = 1f } };
		dragon.possibleLocations = new[] { new Vector2(0, 0), new Vector2(-3, -0.2f), new Vector2(2, 0) };
		// The smoke is a child of the dragon itself, not of its graphics.
		dragon.particles = Add<ParticleSystem>("Smoke", dragon.transform, Vector3.zero);
		LL_DragonTarget target = Obj("Target", dragon.transform).AddComponent<LL_DragonTarget>();
		target.dragon = dragon;
		// Nothing above sets startingCharge, so the target gets LL_Dragon's own initial value as
		// its positives, and no negatives.
		dragon.sparkTarget = Ion("SparkTarget", target.transform, Vector3.zero, null, dragon.startingCharge, 0);
		return Host.MakePrefab(dragon.gameObject);
	}

	/// <summary>A house or tree on the ground, with the ground ion under it.</summary>
	static LL_ShockableObject Shockable(string name, LightningLevel level, Vector3 localPosition, GameObject ball, GameObject penalty)
	{
		// Parents to level.background and reads level.universe and level.earthMax, so Lightning
		// must set the background and universe before calling this.
		LL_ShockableObject s = Solid(name, level.background.transform, localPosition).AddComponent<LL_ShockableObject>();
		s.level = level;
		s.beforeTexture = Tex(name);
		s.shockedTexture = Tex(name + "Shocked");
		s.sparkParticles = ball;
		s.feedbackText = penalty;
		// The ground ion starts with earthMax positives and earthMax negatives, so it is neutral,
		// 0.5 above the object.
		Ion("GroundIon", s.transform, new Vector3(0, 0.5f, 0), level.universe, level.earthMax, level.earthMax);
		return s;
	}

	static Level Lightning(Transform root)
	{
		LightningLevel level = Obj("Lightning", root).AddComponent<LightningLevel>();
		level.conditions = new[] { ResearchCondition.Interactive, ResearchCondition.Observational, ResearchCondition.Gamified };
		// The level's own AudioSource, on its root object.
		level.gameObject.AddComponent<AudioSource>();
		Transform t = level.transform;
		level.ServerConnector = Host.Find("ServerConnector");
		SL_Universe universe = level.universe = Add<SL_Universe>("Universe", t, Vector3.zero);

		level.cloud = Obj("Cloud", t, new Vector3(0, 3, 0)).transform;
		level.cloud.gameObject.AddComponent<Renderer>();
		level.cloudAnimation = Anim(level.cloud.gameObject, "ChargeSeparation", 1f);
		// A child of the cloud, so it moves with it, starting with no charges.
		level.cloudChargePoint = Ion("CloudCharge", level.cloud, Vector3.zero, universe, 0, 0);

		level.bargraph = Add<SL_ForceBarGraph>("ChargeBar", t, new Vector3(-6, 1, 0));
		level.bargraph.bar = Obj("Bar", level.bargraph.transform).transform;
		level.bargraph.bar.gameObject.AddComponent<Renderer>();

		GameObject ball = Add<LightningBall>("LightningBall", null, Vector3.zero).gameObject;
		// The ball prefab holds two bolts, each with a 0.5 s burst clip.
		for (int i = 0; i < 2; i++) Anim(Obj("Bolt" + i, ball.transform), "LightningBurst", 0.5f);
		Host.MakePrefab(ball);
		GameObject penalty = Add<ShrinkMoveToTarget>("TimePenalty", null, Vector3.zero).gameObject;
		penalty.AddComponent<TextMesh>().text = "-10";
		Host.MakePrefab(penalty);
		level.background = Obj("Background", t);
		// House, tree and barn share one ball prefab and one -10 penalty prefab.
		Shockable("House", level, new Vector3(-5, -2.5f, 0), ball, penalty);
		Shockable("Tree", level, new Vector3(-1.5f, -2.5f, 0), ball, penalty);
		Shockable("Barn", level, new Vector3(5, -2.5f, 0), ball, penalty);

		LL_MovingObject hills = Add<LL_MovingObject>("Hills", t, new Vector3(0, -4.5f, 1));
		hills.level = level;
		hills.sections = new LL_MovingObject.Section[3];
		// Sections are 13.4 apart, at x -13.4, 0 and 13.4.
		for (int i = 0; i < 3; i++)
			hills.sections[i] = new LL_MovingObject.Section { section = Solid("Hills" + i, hills.transform, new Vector3(13.4f * (i - 1), 0, 0)).transform };

		level.dragonPrefab = DragonPrefab();
		level.dragonStartPosition = new Vector3(2, -0.6f, 0);

		LL_SparkMaker sparks = Add<LL_SparkMaker>("SparkMaker", t, Vector3.zero);
		sparks.universe = universe;
		sparks.sparkPrefab = Host.MakePrefab(new GameObject("Spark"));
		sparks.sparkPrefab.AddComponent<SL_Spark>();

		level.countDown = Add<TextMesh>("Countdown", t, new Vector3(0, 4.5f, 0));
		level._PauseButton = Obj("LightningPauseButton", t, new Vector3(5.5f, 4.5f, 0));
		Add<Text>("Label", level._PauseButton.transform, Vector3.zero).text = "P A U S E";
		// The pause button and its background start hidden; the background sits at z -1, nearer
		// the camera at z -10 than the play area.
		level._PauseButton.SetActive(false);
		level._PauseBackground = Solid("LightningPauseBackground", t, new Vector3(0, 0, -1));
		level._PauseBackground.SetActive(false);
		level.interactiveHelpCards = HelpCards("LightningHelp", t, 8);
		level.interactiveHelpCards.SetActive(false);
		// At 0.25 charges a second, one charge separates every four seconds.
		level.ChargeSeparationChargesPerSecond = 0.25f;
		// Six times in rising order, from 6 to 50.
		level.simDropTimes = new float[] { 6, 14, 20, 28, 34, 50 };
		return level;
	}
}
