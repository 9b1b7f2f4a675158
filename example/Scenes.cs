// The host's part: the scenes, built in code with the plainest objects each script reads (blank
// textures, and clips and movies of a set length for art and sound). Scene 0 is the main menu,
// scene 1 the lesson (every level a section of Game.levels), scene 2 the sandbox.
using System.Collections.Generic;
using DrasaRa.Api;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Set by Register before any scene loads; Frame copies it into each new Game's options, so
	/// every scene built later gets it.
	/// </summary>
	public static ResearchCondition Condition = ResearchCondition.Interactive;

	public static void Register(ResearchCondition condition)
	{
		Condition = condition;
		// The indexes here are the ones LoadScene and the menu's section buttons use: 1 for the
		// lesson, 2 for the sandbox.
		Host.RegisterScene(0, "MainMenu", MainMenu);
		Host.RegisterScene(1, "Lesson", Lesson);
		Host.RegisterScene(2, "Sandbox", SandboxScene);
	}

	// ---- shared shapes ----

	public static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = new GameObject(name);
		// SetParent with false keeps local values, and the position is then set locally, so it is
		// an offset from the parent; a null parent leaves the object at the root.
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = localPosition;
		return g;
	}
	public static GameObject Obj(string name, Transform parent) { return Obj(name, parent, Vector3.zero); }

	public static T Add<T>(string name, Transform parent, Vector3 localPosition) where T : Component
	{
		return Obj(name, parent, localPosition).AddComponent<T>();
	}

	/// <summary>Something to see and to click: a renderer and a sphere collider.</summary>
	public static GameObject Solid(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = Obj(name, parent, localPosition);
		g.AddComponent<Renderer>();
		g.AddComponent<SphereCollider>();
		return g;
	}

	/// <summary>
	/// Every texture is a blank 256 by 256 with the given name.
	/// </summary>
	public static Texture2D Tex(string name) { return new Texture2D(256, 256) { name = name }; }
	public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }
	public static Material Mat(string name, Color color) { return new Material { name = name, color = color }; }

	/// <summary>An Animation holding one clip of that name and length.</summary>
	public static Animation Anim(GameObject g, string clipName, float length)
	{
		Animation a = g.AddComponent<Animation>();
		// The clip is set as the default and also added under its own name.
		a.clip = new AnimationClip { name = clipName, length = length };
		a.AddClip(a.clip, clipName);
		return a;
	}

	/// <summary>A help-card stack: a parent with n children, each a card with a renderer.</summary>
	public static GameObject HelpCards(string name, Transform parent, int n)
	{
		GameObject stack = Obj(name, parent);
		// All cards sit at the stack's origin, named after it: HelpCards("AtomHelp", t, 7) gives
		// AtomHelpCard0 to AtomHelpCard6.
		for (int i = 0; i < n; i++) Solid(name + "Card" + i, stack.transform, Vector3.zero);
		return stack;
	}

	/// <summary>A TextCardButton under parent that sends message to it when released.</summary>
	public static TextCardButton Button(string name, Transform parent, Vector3 localPosition, string message)
	{
		TextCardButton b = Solid(name, parent, localPosition).AddComponent<TextCardButton>();
		b.functionMessageToSend = message;
		// Three textures named after the button, e.g. NextButtonUp, NextButtonDown and
		// NextButtonOver.
		b.upTexture = Tex(name + "Up");
		b.downTexture = Tex(name + "Down");
		b.overTexture = Tex(name + "Over");
		return b;
	}

	/// <summary>An atom with seven proton, electron and neutron spheres (each electron an orbit with
	/// an "electron" child and its trail), count texts, seven vector digits and, for an AL_Atom,
	/// seven electron counters.</summary>
	public static T Atom<T>(string name, Transform parent, Vector3 localPosition) where T : ET_Atom
	{
		T atom = Obj(name, parent, localPosition).AddComponent<T>();
		Transform t = atom.transform;
		atom.protons = new GameObject[7];
		atom.electrons = new GameObject[7];
		atom.neutrons = new GameObject[7];
		atom.VectorText = new TextMesh[7];
		for (int i = 0; i < 7; i++)
		{
			// Protons fill rows of three to the right: i % 3 picks the column and i / 3 the row,
			// so proton 4 is at (0.2, 0.2) and proton 6 at (0, 0.4); neutrons mirror them to the
			// left, sharing the x = 0 column.
			atom.protons[i] = Solid("Proton" + i, t, new Vector3(0.2f * (i % 3), 0.2f * (i / 3), 0));
			atom.neutrons[i] = Solid("Neutron" + i, t, new Vector3(-0.2f * (i % 3), 0.2f * (i / 3), 0));
			// Each electron entry is an orbit object at the atom's centre with a two-second Orbit
			// clip; the visible electron is its child 1.2 out, with a trail.
			atom.electrons[i] = Obj("Orbit" + i, t);
			Anim(atom.electrons[i], "Orbit", 2f);
			Solid("electron", atom.electrons[i].transform, new Vector3(1.2f, 0, 0)).AddComponent<TrailRenderer>();
			// Vector digits run 0.4 apart from x -1.5 to 0.9, two units below the atom.
			atom.VectorText[i] = Add<TextMesh>("Digit" + i, t, new Vector3(-1.5f + 0.4f * i, -2, 0));
		}
		atom.countText = Add<TextMesh>("CountText", t, new Vector3(0.4f, 1.6f, 0));
		// The count's sign sits 0.8 left of the count text.
		atom.countTextSign = Add<TextMesh>("CountTextSign", t, new Vector3(-0.4f, 1.6f, 0));
		// Only an AL_Atom gets electron counters; for any other ET_Atom the as cast gives null and
		// eCountSpheres is left as it was.
		AL_Atom al = atom as AL_Atom;
		if (al != null)
		{
			al.eCountSpheres = new GameObject[7];
			// Counters stand in a column at x 1.8, 0.3 apart, from y -1 to 0.8.
			for (int i = 0; i < 7; i++) al.eCountSpheres[i] = Solid("ElectronCounter" + i, t, new Vector3(1.8f, 0.3f * i - 1, 0));
		}
		return atom;
	}

	/// <summary>The cogs that SpinCogs.instance ramps: one spun, one with an animated texture.</summary>
	public static SpinCogs Cogs(Transform parent)
	{
		SpinCogs cogs = Obj("Cogs", parent, new Vector3(6, 4, 0)).AddComponent<SpinCogs>();
		GameObject spun = Obj("Cog", cogs.transform);
		// Both children carry the SpinCogs.cogs tag: the first spins about z, the second animates
		// between two blank textures.
		spun.tag = SpinCogs.cogs;
		spun.AddComponent<SpinAnimation>().z = true;
		GameObject animated = Obj("CogTexture", cogs.transform);
		animated.tag = SpinCogs.cogs;
		animated.AddComponent<Renderer>();
		animated.AddComponent<AnimatedTexture>().frames = new[] { Tex("Cog0"), Tex("Cog1") };
		return cogs;
	}

	/// <summary>The "3dArrow" prefab that Resources.Load gives: body, head and sphere.</summary>
	public static GameObject ArrowPrefab()
	{
		GameObject arrow = new GameObject("3dArrow");
		AM_ArrowParameters parts = arrow.AddComponent<AM_ArrowParameters>();
		parts.body = Obj("Body", arrow.transform, new Vector3(0, 0.5f, 0));
		parts.head = Obj("Head", arrow.transform, new Vector3(0, 1, 0));
		parts.sphere = Obj("Sphere", arrow.transform);
		foreach (GameObject part in new[] { parts.body, parts.head, parts.sphere }) part.AddComponent<Renderer>();
		parts.arrowMat = Mat("ArrowMaterial", Color.red);
		parts.traceMat = Mat("TraceMaterial", Color.grey);
		// The arrow is made a prefab and registered under the name 3dArrow, the key Resources.Load
		// looks up; Lesson calls this before building any level.
		Host.MakePrefab(arrow);
		Host.AddResource("3dArrow", arrow);
		return arrow;
	}

	/// <summary>The index of the section of that name in the scene's Game.</summary>
	public static int Section(string name)
	{
		// Game.instance must be set; a name that no section has gives -1.
		return System.Array.FindIndex(Game.instance.levels, l => l.name == name);
	}

	// ---- the objects every section scene holds ----

	/// <summary>Camera, Game, the session log, input, the server connector, fader and feedback.</summary>
	public static Game Frame(GameObject canvas)
	{
		GameObject cam = Obj("Main Camera", null, new Vector3(0, 0, -10));
		// Tagged MainCamera, the tag Camera.main looks cameras up by in Unity; the world command
		// converts through it.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>();

		Obj("WELVEVELData", null).AddComponent<WELVEVELData>();

		WELVEVELInput input = Obj("WELVEVELInput", null).AddComponent<WELVEVELInput>();
		GameObject cursor = Obj("Cursor", input.transform);
		cursor.AddComponent<Renderer>();
		input.cursors = new[] { cursor.AddComponent<WELVEVELCursor>() };

		// Level builders find this object by the name ServerConnector, so the name must not
		// change; its Sandbox points back at the same object for the WebSession.
		GameObject connector = Obj("ServerConnector", null);
		connector.AddComponent<WebSession>();
		connector.AddComponent<Sandbox>().WebSessionObject = connector;

		Fader fader = Obj("Fader", null).AddComponent<Fader>();
		fader.gameObject.AddComponent<Renderer>();
		// The canvas may be null: the lesson scene passes none.
		fader.myCanvas = canvas;

		Game game = Obj("Game", null).AddComponent<Game>();
		// The condition comes from Scenes.Condition as it stands when this scene is built.
		game.options = new Options { condition = Condition, delayTimes = new DelayTimes() };
		game.sounds = new SoundList { success = Clip("success", 1), failure = Clip("failure", 1), failToAdvanceTextCard = Clip("failToAdvance", 0.5f) };
		game.prefabs = new PrefabList();
		game.ServerConnector = connector;
		game.fader = fader;
		game.objectsToBeDeleted = Obj("ObjectsToBeDeleted", null).transform;
		// The three feedback objects each hold a one-second Take 001 clip and start inactive.
		game.victoryAnimation = Feedback("Victory");
		game.tryAgainAnimation = Feedback("TryAgain");
		game.stageCompleteAnimation = Feedback("StageComplete");
		return game;
	}

	static Animation Feedback(string name)
	{
		GameObject g = Obj(name, null);
		Animation a = Anim(g, "Take 001", 1f);
		g.SetActive(false);
		return a;
	}

	// ---- scene 0: the main menu ----

	static void MainMenu()
	{
		GameObject canvas = Obj("Canvas", null);
		// The canvas exists before Frame so the fader can hold it.
		Game game = Frame(canvas);
		UI_MainMenuLevel menu = Obj("MainMenu", null).AddComponent<UI_MainMenuLevel>();
		// ResearchCondition.All, as the intro, text cards and movie also use.
		menu.conditions = new[] { ResearchCondition.All };
		menu.myCanvas = canvas;
		game.levels = new Level[] { menu };

		Transform c = canvas.transform;
		UI_SectionLoader loader = Obj("SectionLoader", c).AddComponent<UI_SectionLoader>();
		loader.TestWebScriptURL = "http://dev.studio.example/builds/ef/scripts/testme.php";
		loader.SessionIDField = Obj("SessionIDField", c);
		// The input is the InputField on SessionIDField itself, so both fields name one object.
		loader._myInput = loader.SessionIDField.AddComponent<InputField>();
		loader._myUserName = Add<InputField>("UserNameField", c, Vector3.zero);
		loader.GenerateIDButton = Obj("GenerateIDButton", c);
		loader.DebugWindow = Add<Text>("DebugWindow", c, Vector3.zero);
		loader.LoadingBlock = Obj("LoadingBlock", c);
		Add<Text>("ContinueButton", loader.LoadingBlock.transform, Vector3.zero).text = "Continue";
		loader.LoadingBlock.SetActive(false);
		loader.mySectionLabel = Add<Text>("SectionLabel", c, Vector3.zero);
		loader.mySectionValue = Add<Text>("SectionValue", c, Vector3.zero);
		Slider slider = loader.mySlider = Add<Slider>("SectionSlider", c, Vector3.zero);
		// Whole numbers from 1 to 2, one per entry of LevelLabels, matching scene indexes 1 and 2.
		slider.minValue = 1;
		slider.maxValue = 2;
		slider.wholeNumbers = true;

		UI_SectionIndicator indicator = Obj("SectionIndicator", c).AddComponent<UI_SectionIndicator>();
		indicator.mySlider = slider;
		indicator.myText = loader.mySectionValue;
		indicator.myLabel = loader.mySectionLabel;
		indicator.LevelLabels = new[] { "Lesson", "Sandbox" };
		indicator.SelectColor = Color.yellow;
		indicator.UnselectColor = Color.white;
		indicator.Upscale = new Vector3(1.2f, 1.2f, 1f);
		for (int i = 0; i < indicator.LevelLabels.Length; i++)
		{
			Add<Image>("Section" + (i + 1), indicator.transform, Vector3.zero);
			UI_SectionButtonSelector selector = Obj("Section" + (i + 1) + "Button", c).AddComponent<UI_SectionButtonSelector>();
			// LevelToSend is i + 1, so Section1Button has 1 and Section2Button 2, the scene
			// indexes of lesson and sandbox.
			selector.LevelToSend = i + 1;
			selector.MySlider = slider.gameObject;
		}
		// The indicator's text follows slider changes through this listener, attached before the
		// first value is set.
		slider.onValueChanged.AddListener(v => indicator.UpdateTextFromSlider());
		slider.value = 1;
		MenuPrompt(c);
		// The whole menu canvas, prompt included, starts hidden.
		canvas.SetActive(false);
	}

	/// <summary>The prompt that asks whether to leave for the main menu, with its two toggles.</summary>
	static UI_MainMenuExit MenuPrompt(Transform parent)
	{
		UI_MainMenuExit exit = Obj("MainMenuExit", parent).AddComponent<UI_MainMenuExit>();
		exit.gameObject.AddComponent<ReturnToMainMenu>();
		exit.MenuToggleObject = Obj("MenuPrompt", exit.transform);
		exit.MenuToggleObjectText = Obj("MenuPromptText", exit.transform);
		exit.MenuToggleObjectText.AddComponent<Text>().text = "Return to the main menu?";
		// Both start hidden.
		exit.MenuToggleObject.SetActive(false);
		exit.MenuToggleObjectText.SetActive(false);
		return exit;
	}

	// ---- scene 1: the lesson ----

	static void Lesson()
	{
		// No canvas for the fader in the lesson.
		Game game = Frame(null);
		// The arrow prefab and the cogs exist before any level is built.
		ArrowPrefab();
		Cogs(null);
		Transform root = Obj("Levels", null).transform;
		List<Level> levels = new List<Level>();
		// The order of these calls is the section order in Game.levels.
		levels.Add(Intro(root));
		levels.Add(Pretest(root));
		levels.Add(TextCards(root));
		levels.Add(Movie(root));
		levels.Add(AtomCharge(root));
		levels.Add(FieldMeter(root));
		levels.Add(Vectors(root));
		levels.Add(TwoParticles(root));
		levels.Add(FieldHockey(root));
		levels.Add(BalloonRubbing(root));
		levels.Add(BalloonInduction(root));
		levels.Add(Lightning(root));
		levels.Add(Assessment(root));
		levels.Add(Posttest(root));
		game.levels = levels.ToArray();
		// Both indexes are found by section name; a missing name gives -1.
		game.pretestSection = levels.FindIndex(l => l.name == "Pretest");
		game.posttestSection = levels.FindIndex(l => l.name == "Posttest");
		// Every section starts inactive.
		foreach (Level l in levels) l.gameObject.SetActive(false);
		// The levels' main-menu toggles show and hide the prompt; the field meter's has one object only.
		UI_MainMenuExit exit = MenuPrompt(Obj("Canvas", null).transform);
		// Find gives the first section of each type, or null if there is none, which the
		// assignments below would not survive.
		AL_AtomLevel atom = (AL_AtomLevel)levels.Find(l => l is AL_AtomLevel);
		ET_ExploreTwoParticles two = (ET_ExploreTwoParticles)levels.Find(l => l is ET_ExploreTwoParticles);
		// The atom charge and two-particle sections share one prompt object and one prompt text.
		atom.MainMenuToggle = two.MainMenuToggle = exit.MenuToggleObject;
		atom.MainMenuToggleText = two.MainMenuToggleText = exit.MenuToggleObjectText;
		((ExploreQNetLevel)levels.Find(l => l is ExploreQNetLevel)).MainMenuToggle = exit.MenuToggleObjectText;
	}

	static Level Intro(Transform root)
	{
		IL_IntroLevel intro = Obj("Intro", root).AddComponent<IL_IntroLevel>();
		// Shown under every condition.
		intro.conditions = new[] { ResearchCondition.All };
		intro.myCanvas = Obj("IntroCanvas", intro.transform);
		// The mode dropdown sits under the intro's own canvas object.
		intro.ModeSelector = Add<Dropdown>("ModeSelector", intro.myCanvas.transform, Vector3.zero);
		return intro;
	}

	static Level TextCards(Transform root)
	{
		TextCardOnlyLevel level = Obj("TextCards", root).AddComponent<TextCardOnlyLevel>();
		level.conditions = new[] { ResearchCondition.All };
		TextCardDeck deck = level.deck = Obj("Deck", level.transform).AddComponent<TextCardDeck>();
		deck.graphics = Solid("CardGraphics", deck.transform, new Vector3(0, 1, 1));
		// The welcome card and the last card set no condition; the second is for observational
		// learners and the third for interactive ones. The last has no voice-over.
		deck.cards = new[]
		{
			new TextCard { image = Tex("Welcome"), voiceOverAudio = Clip("WelcomeNarration", 5f) },
			new TextCard { image = Tex("WatchTheExamples"), voiceOverAudio = Clip("WatchNarration", 5f), condition = ResearchCondition.Observational },
			new TextCard { image = Tex("TryItYourself"), voiceOverAudio = Clip("TryNarration", 5f), condition = ResearchCondition.Interactive },
			new TextCard { image = Tex("LetsBegin") },
		};
		// Four buttons along y -4 at x -3, -1, 1 and 3, each sending its message to the deck.
		Button("PreviousButton", deck.transform, new Vector3(-3, -4, 0), "PreviousCard");
		Button("RepeatButton", deck.transform, new Vector3(-1, -4, 0), "Repeat");
		Button("PauseButton", deck.transform, new Vector3(1, -4, 0), "Pause");
		Button("NextButton", deck.transform, new Vector3(3, -4, 0), "NextCard");
		return level;
	}

	static Level Movie(Transform root)
	{
		GameObject g = Obj("Movie", root);
		// The AudioSource is added before ShowSWFLevel, on the same object.
		g.AddComponent<AudioSource>();
		ShowSWFLevel level = g.AddComponent<ShowSWFLevel>();
		level.conditions = new[] { ResearchCondition.All };
		// A three-second 1280 by 720 movie with a three-second sound.
		level.movTexture = new MovieTexture { name = "ChargeMovie", duration = 3f, audioClip = Clip("ChargeMovieSound", 3f), width = 1280, height = 720 };
		level.noMovieTexture = Tex("PressAKey");
		PlayVideoLetterbox letterbox = Obj("Letterbox", g.transform).AddComponent<PlayVideoLetterbox>();
		// movieName holds a MovieTexture, not a name.
		letterbox.movieName = new MovieTexture { name = "TitleLoop", duration = 3f, audioClip = Clip("TitleLoopSound", 3f), width = 1280, height = 720 };
		return level;
	}
}
