/*
 * Drives the game through Harness text commands such as "set", "send", "key", "hold", "wait" and
 * "frames", and checks the main menu, the section flow, the feedback animations, the intro, the
 * text cards and the movie. Each test starts a scene with Harness.Start, often jumps to a named
 * section with Harness.GoToSection, then polls with Harness.Until until the wanted level is active
 * and the fader cutoff has reached 1, so that a transition has finished before anything is
 * asserted. State passes between steps through Game.instance, WELVEVELData.instance and
 * PlayerPrefs, and Game.instance is read again after every Start because a restart can replace it.
 * Every test ends with Harness.NoScriptThrew, so an exception thrown inside a game script fails
 * the test even when the visible state looks right.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu, the section flow, and the intro, text-card and movie sections.</summary>
public class FlowTests
{
	/// <summary>
	/// Waits until the menu Canvas is active, then lets one more frame pass before any command
	/// writes into its fields.
	/// </summary>
	static void MenuShown() { Harness.Until(() => Host.Find("Canvas").activeSelf); Harness.Run("frames 1"); }

	[Fact]
	public void MainMenuStoresTheIdsAndLoadsThePickedScene()
	{
		Harness.Start(0);
		MenuShown();
		// Taken before LoadSection, so userID is read from the object the menu used and not from
		// whatever Game.instance points to after the load.
		Game menu = Game.instance;
		Harness.Run("set SessionIDField abc", "set UserNameField bob", "send SectionLoader LoadSection");
		// Both fields are filled, so the session ID goes into PlayerPrefs unchanged, the user ID
		// joins the two with an underscore ("abc" and "bob" give "abc_bob"), and scene 1 loads.
		Assert.Equal(("abc", "abc_bob", 1), (PlayerPrefs.GetString("SessionID"), menu.userID, Application.loadedLevel));

		// With an empty user name, the test expects the suffix "USER" in its place.
		Harness.Start(0);
		MenuShown();
		menu = Game.instance;
		Harness.Run("set SessionIDField abc", "send SectionLoader LoadSection");
		Assert.Equal("abc_USER", menu.userID);

		// With an empty session field, a generated WELVEVELData session ID is used instead: it
		// ends in "." plus the machine ID, and nothing is stored under SessionID.
		Harness.Start(0);
		MenuShown();
		menu = Game.instance;
		WELVEVELData data = WELVEVELData.instance;
		Harness.Run("set UserNameField bob", "send SectionLoader LoadSection");
		Assert.Equal(data.sessionID + "_bob", menu.userID);
		Assert.EndsWith("." + data.machineID, data.sessionID);
		Assert.Equal("", PlayerPrefs.GetString("SessionID"));
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheSliderHighlightsItsSectionAndTheMenuButtonsGoHome()
	{
		Harness.Start(0);
		MenuShown();
		// The slider starts on section 1, labelled "Lesson".
		Assert.Equal(("1", "Lesson"), (Host.Find("SectionValue").GetComponent<Text>().text, Host.Find("SectionLabel").GetComponent<Text>().text));
		Harness.Run("send Section2Button UpdateSlider");
		Assert.Equal(("2", "Sandbox"), (Host.Find("SectionValue").GetComponent<Text>().text, Host.Find("SectionLabel").GetComponent<Text>().text));
		// The chosen section's image turns yellow and the others stay white.
		Assert.Equal((Color.white, Color.yellow), (Host.Find("Section1").GetComponent<Image>().color, Host.Find("Section2").GetComponent<Image>().color));
		Harness.Run("send Section1Button UpdateSlider", "send SectionLoader GenerateSessionID");
		Assert.Equal(Color.yellow, Host.Find("Section1").GetComponent<Image>().color);
		// GenerateSessionID writes its value into the input field; the value is kept here so it
		// can be compared with the stored one after the load.
		string generated = Host.Find("SessionIDField").GetComponent<InputField>().text;
		// ContinueLoad alone leaves the menu scene loaded; only LoadSection moves on to the chosen
		// scene.
		Harness.Run("send SectionLoader ContinueLoad");
		Assert.Equal(0, Application.loadedLevel);
		Harness.Run("send SectionLoader LoadSection");
		Assert.Equal((1, generated), (Application.loadedLevel, PlayerPrefs.GetString("SessionID")));

		// Leaving takes two presses: the first shows the confirmation prompt and the second hides
		// it again.
		Harness.Run("send MainMenuExit GoBackToGame");
		Assert.True(Host.Find("MenuPrompt").activeSelf && Host.Find("MenuPromptText").activeSelf);
		Harness.Run("send MainMenuExit GoBackToGame");
		Assert.False(Host.Find("MenuPrompt").activeSelf);
		// Each of these levels' GoToMainMenu works the same way: one press shows the prompt text
		// and the next press hides the prompt.
		foreach (string level in new[] { "AtomCharge", "TwoParticles", "FieldMeter" })
		{
			Harness.Run("send " + level + " GoToMainMenu");
			Assert.True(Host.Find("MenuPromptText").activeSelf);
			Harness.Run("send " + level + " GoToMainMenu");
			Assert.False(Host.Find("MenuPrompt").activeSelf || Host.Find("MenuPromptText").activeSelf);
		}
		Harness.Run("send MainMenuExit GoToMainMenu");
		Assert.Equal(0, Application.loadedLevel);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void SectionFlowFollowsTheResearcherKeysAndSkipsOtherConditions()
	{
		// Under Observational, a level limited to Interactive is not part of the flow.
		Harness.Start(1, ResearchCondition.Observational);
		Harness.GoToSection("Intro");
		// Level 1 is limited to another condition, so a researcher DownArrow from 0 has to land on
		// 2.
		Game.instance.levels[1].conditions = new[] { ResearchCondition.Interactive };
		// LeftShift stays held for the researcher keys that follow, until it is released at the
		// volume step.
		Harness.Run("hold LeftShift", "key DownArrow");
		Harness.Until(() => Game.instance.levels[2].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
		Assert.Equal(2, Game.instance.currentSection);
		// UpArrow skips the same excluded level on the way back, landing on 0.
		Harness.Run("key UpArrow");
		Harness.Until(() => Game.instance.levels[0].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
		Game.instance.levels[1].conditions = new[] { ResearchCondition.All };
		// R resets the level (the LevelReset event), and F3, F2 and F1 jump to the posttest, the
		// pretest and the login in turn.
		Harness.Run("key R", "key F3");
		Harness.Until(() => Game.instance.levels[Game.instance.posttestSection].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
		Harness.Run("key F2");
		Harness.Until(() => Game.instance.levels[Game.instance.pretestSection].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
		Assert.False(Game.instance.levels[Game.instance.posttestSection].gameObject.activeSelf);
		Harness.Run("key F1");
		Assert.Contains("LevelReset", Harness.Events());
		// The SkipTo events are logged in the same order as the keys were pressed.
		Assert.Equal(new[] { "ResearcherSkipToPostTest", "ResearcherSkipToPreTest", "ResearcherSkipToLogin" }, Harness.Events().Where(e => e.Contains("SkipTo")));

		// Six presses are more than enough, so the test expects the FX volume, the music volume
		// and the camera's AudioSource volume to stop at 1.
		Harness.Run("free LeftShift", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus", "key KeypadPlus");
		Assert.Equal((1f, 1f, 1f), (Game.instance.options.FXVolume, Game.instance.options.musicVolume, Camera.main.GetComponent<AudioSource>().volume));
		// Eleven presses bring the ambient volume down to 0 and hold it there.
		for (int i = 0; i < 11; i++) Harness.Run("key KeypadMinus");
		Assert.Equal(0f, Game.instance.options.ambientVolume);

		Game old = Game.instance;
		Harness.Run("hold LeftShift", "key F12");
		// Shift+F12 builds a new Game instance, and Escape afterwards asks the host to quit.
		Assert.NotSame(old, Game.instance);
		Harness.Run("key Escape");
		Assert.True(Host.QuitRequested);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void TheTextConditionsWalkSkipsTheSectionsWithNoFlowForIt()
	{
		// Under Text, the walk records every section reached by researcher DownArrow presses,
		// starting from the intro at 0.
		Harness.Start(1, ResearchCondition.Text);
		Harness.GoToSection("Intro");
		Game game = Game.instance;
		List<int> walk = new List<int> { 0 };
		Harness.Run("hold LeftShift");
		while (walk.Count < 8)
		{
			Harness.Run("key DownArrow");
			// Each step waits for the new level to be active and for its fade to finish before the
			// section index is read.
			Harness.Until(() => game.levels[game.currentSection].gameObject.activeSelf && game.fader.cutoff == 1f);
			walk.Add(game.currentSection);
		}
		// Sections 4 to 8 and section 11 are skipped, so the test expects these eight stops.
		Assert.Equal(new[] { 0, 1, 2, 3, 9, 10, 12, 13 }, walk);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void FeedbackBlocksInputWhileItPlaysAndGivesItBack()
	{
		Harness.Start(1);
		Harness.GoToSection("Intro");
		// Set first, so the assertion below shows that VictoryFeedback itself turns input off.
		Game.instance.acceptInputs = true;
		Game.instance.VictoryFeedback();
		Assert.False(Game.instance.acceptInputs);
		Harness.Until(() => Game.instance.acceptInputs);
		Assert.False(Game.instance.victoryAnimation.gameObject.activeSelf);

		Game.instance.TryAgainFeedback();
		Assert.True(Game.instance.tryAgainAnimation.isPlaying);
		Harness.Until(() => Game.instance.acceptInputs);
		// Unlike the victory animation, the try-again animation stays active after input comes
		// back.
		Assert.True(Game.instance.tryAgainAnimation.gameObject.activeSelf);

		// Cleared here so that the Until below waits for StageCompleteFeedback to give input back,
		// instead of passing at once.
		Game.instance.acceptInputs = false;
		Game.instance.StageCompleteFeedback();
		Harness.Until(() => Game.instance.acceptInputs);
		Assert.False(Game.instance.stageCompleteAnimation.gameObject.activeSelf);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void NextAndPreviousSectionStopAtTheEndsWithoutLoading()
	{
		Harness.Start(1, ResearchCondition.Observational);
		Harness.GoToSection("Intro");
		Game game = Game.instance;
		int last = game.levels.Length - 1;
		// With every level limited to a condition other than the running one, there is no playable
		// section in either direction.
		foreach (Level l in game.levels) l.conditions = new[] { ResearchCondition.Interactive };
		// The test expects NextSection to stop on the last index and PreviousSection to stop on 0.
		game.NextSection();
		Assert.Equal(last, game.currentSection);
		game.PreviousSection();
		Assert.Equal(0, game.currentSection);
		Harness.Run("frames 5");
		// Only the LoadSection from entering Intro is logged, so stopping at either end loads
		// nothing, and level 0 stays active.
		Assert.Single(Harness.Events(), "LoadSection");
		Assert.True(game.levels[0].gameObject.activeSelf);
		Harness.NoScriptThrew();
	}

	[Fact]
	public void IntroGeneratesTheSessionAndStoresTheTutorialMode()
	{
		Harness.Start(1);
		Harness.GoToSection("Intro");
		Assert.True(WELVEVELData.instance.sessionIDSet);
		Assert.EndsWith("." + WELVEVELData.instance.machineID, WELVEVELData.instance.sessionID);
		// Tutorial mode is stored as 1 when on and 2 when off, and ModeSelector values 1 and 0
		// switch between them.
		Assert.Equal((1, true), (PlayerPrefs.GetInt("TutorialMode"), Game.instance.options.TutorialMode));
		Harness.Run("set ModeSelector 1");
		Assert.Equal((2, false), (PlayerPrefs.GetInt("TutorialMode"), Game.instance.options.TutorialMode));
		Harness.Run("set ModeSelector 0");
		Assert.Equal((1, true), (PlayerPrefs.GetInt("TutorialMode"), Game.instance.options.TutorialMode));
		Harness.NoScriptThrew();
	}

	/// <summary>
	/// Reads the name of the texture on CardGraphics, which tells which text card is showing.
	/// </summary>
	static string Card() { return Host.Find("CardGraphics").GetComponent<Renderer>().material.mainTexture.name; }

	[Fact]
	public void TextCardsSkipOtherConditionsAndRefuseWhileNarrationPlays()
	{
		Harness.Start(1, ResearchCondition.Interactive);
		Harness.GoToSection("TextCards");
		// The first card's narration is still playing, so PageDown is refused and logged as
		// CardAdvanceFailed.
		Assert.Equal("Welcome", Card());
		Harness.Run("key PageDown");
		Assert.Equal("Welcome", Card());
		Assert.Equal("CardAdvanceFailed", Harness.Events().Last());
		// A forced move starts the next narration from 0: PageDown 3 s into it is refused.
		Harness.Run("wait 2", "hold LeftControl", "key RightArrow", "free LeftControl", "wait 3", "key PageDown");
		Assert.Equal(("TryItYourself", "CardAdvanceFailed"), (Card(), Harness.Events().Last()));
		// Space pauses the narration; while it is paused, 3 s of waiting does not advance the
		// card.
		Harness.Run("key Space");
		Assert.Equal("CardAudioPause", Harness.Events().Last());
		Harness.Run("wait 3");
		Assert.Equal("TryItYourself", Card());
		// Resumed where it paused, the clip's last 2 s end it.
		Harness.Run("key Space", "wait 2.1", "world 3 -4", "click");
		// In the Interactive condition the card after TryItYourself is LetsBegin, so
		// WatchTheExamples is skipped.
		Assert.Equal("LetsBegin", Card());
		Harness.Run("key PageUp", "wait 3");
		Assert.Equal("TryItYourself", Card());
		// F5 shows the card again and restarts its narration, so a PageDown 3 s later is refused
		// once more.
		Harness.Run("key F5");
		Assert.Equal("CardDisplayed", Harness.Events().Last());
		Harness.Run("wait 3", "key PageDown");
		Assert.Equal(("TryItYourself", "CardAdvanceFailed"), (Card(), Harness.Events().Last()));
		// Two PageUps from the second card go back past the first card and into the previous
		// section.
		Harness.Run("key PageUp", "key PageUp");
		Harness.Until(() => Game.instance.levels[Scenes.Section("TextCards") - 1].gameObject.activeSelf);

		Harness.Start(1, ResearchCondition.Observational);
		Harness.GoToSection("TextCards");
		// Under Observational, two forced moves reach LetsBegin, and PageUp from there finds
		// WatchTheExamples instead of TryItYourself.
		Harness.Run("hold LeftControl", "key RightArrow", "key RightArrow", "free LeftControl");
		Assert.Equal("LetsBegin", Card());
		Harness.Run("key PageUp");
		Assert.Equal("WatchTheExamples", Card());
		// Once 5.1 s have passed, this card's narration no longer blocks, and two PageDowns leave
		// the section forward.
		Harness.Run("wait 5.1", "key PageDown", "key PageDown");
		Harness.Until(() => Game.instance.levels[Scenes.Section("TextCards") + 1].gameObject.activeSelf);
		Harness.NoScriptThrew();
	}

	/// <summary>The sources playing the movie's sound: its own and a one-shot.</summary>
	static int MovieSounds(ShowSWFLevel movie)
	{
		// The one-shot object can be absent, so a missing object counts as a source that is not
		// playing.
		GameObject oneShot = Host.Find("One shot audio");
		return new[] { movie.GetComponent<AudioSource>(), oneShot == null ? null : oneShot.GetComponent<AudioSource>() }.Count(s => s != null && s.isPlaying);
	}

	[Fact]
	public void MoviePlaysOnAKeyPausesOnSpaceAndGoesOnAfterItsEnd()
	{
		Harness.Start(1);
		Harness.GoToSection("Movie");
		ShowSWFLevel movie = (ShowSWFLevel)Game.instance.levels[Scenes.Section("Movie")];
		// Space starts the movie and one sound source plays; the next Space pauses it and silences
		// both sources.
		Harness.Run("key Space");
		Assert.True(movie.movTexture.isPlaying);
		Assert.Equal(1, MovieSounds(movie));
		Harness.Run("key Space");
		Assert.Equal(0, MovieSounds(movie));
		Harness.Run("wait 4");
		// After 4 s of pause no new events have been logged, so the last two are still MovieStart
		// and PauseMovie.
		Assert.Equal(new[] { "MovieStart", "PauseMovie" }, Harness.Events().Skip(Harness.Events().Length - 2));
		Harness.Run("key Space", "wait 1");
		Assert.True(movie.movTexture.isPlaying);
		Assert.Equal(1, MovieSounds(movie));
		Harness.Until(() => Harness.Events().Last() == "MovieEnd");
		int section = Game.instance.currentSection;
		// Once MovieEnd is logged, any key such as A moves on to a later section.
		Harness.Run("key A");
		Assert.True(Game.instance.currentSection > section);
		Harness.NoScriptThrew();
	}
}
