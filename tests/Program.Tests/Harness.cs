using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scenes afresh and feeds them a user's commands.</summary>
public static class Harness
{
	public static void Start(int scene, ResearchCondition condition = ResearchCondition.Interactive)
	{
		Host.Reset();
		Scenes.Register(condition);
		Host.LoadScene(scene);
	}

	public static void Run(params string[] commands) { foreach (string c in commands) Commands.Run(c); }

	/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
	public static void Until(Func<bool> condition, int maxFrames = 3000)
	{
		Assert.True(Host.RunUntil(condition, maxFrames), "condition not reached in " + maxFrames + " frames");
	}

	/// <summary>Loads a lesson section by name and waits for its fade-in.</summary>
	public static void GoToSection(string name)
	{
		Until(() => Game.instance.levels[0].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
		if (Scenes.Section(name) != 0) Game.instance.LoadSectionNum(Scenes.Section(name));
		Until(() => Game.instance.levels[Scenes.Section(name)].gameObject.activeSelf && Game.instance.fader.cutoff == 1f);
	}

	/// <summary>The session log's events, in order.</summary>
	public static string[] Events()
	{
		return (WELVEVELData.instance.GetWebLog() ?? "").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
			.Select(l => l.Split(',')[3]).ToArray();
	}

	public static void NoScriptThrew() { Assert.Empty(Host.Errors); }

	/// <summary>With no session log, the section's win still loads the next section.</summary>
	public static void WinGoesOnWithoutTheLog(string section, Action win)
	{
		Start(1);
		GoToSection(section);
		WELVEVELData.instance = null; // as in a scene that holds none
		win();
		Until(() => Game.instance.currentSection == Scenes.Section(section) + 1);
		NoScriptThrew();
	}
}
