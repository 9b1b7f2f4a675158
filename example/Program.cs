// The host's part: registers the scene builders, loads scene 0 and runs the player loop on commands
// read from standard input, one a line. An optional argument picks the lesson's research condition.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		ResearchCondition condition = ResearchCondition.Interactive;
		// Case is ignored, so observational picks Observational; an unknown name makes Enum.Parse
		// throw before any scene is built.
		if (args.Length > 0) condition = (ResearchCondition)Enum.Parse(typeof(ResearchCondition), args[0], true);
		// Register goes first: it sets the condition Frame reads and the builders LoadScene needs.
		Scenes.Register(condition);
		Host.LoadScene(0);
		string line;
		// Ends on Application.Quit or at the end of input.
		while (!Host.QuitRequested && (line = System.Console.ReadLine()) != null)
			Commands.Run(line);
		return 0;
	}
}

/// <summary>What a user does, one command a line; each runs the frames it needs.</summary>
public static class Commands
{
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static KeyCode Key(string name)
	{
		KeyCode k;
		// An enum name, in any case, is used as it stands; anything else goes to Input.Key.
		return Enum.TryParse(name, true, out k) ? k : Input.Key(name);
	}

	public static void Run(string line)
	{
		// At most four words: the fourth keeps the rest of the line, spaces included, so send Obj
		// Msg a b passes a b.
		string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		switch (w[0])
		{
			case "mouse": Host.SetMouse(F(w[1]), F(w[2])); Host.Frame(); break;
			case "world":
				Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(F(w[1]), F(w[2]), 0f));
				Host.SetMouse(s.x, s.y); Host.Frame(); break;
			case "down": Host.SetMouseButton(0, true); Host.Frame(); break;
			case "up": Host.SetMouseButton(0, false); Host.Frame(); break;
			case "click": Run("down"); Run("up"); break;
			case "key": Host.SetKey(Key(w[1]), true); Host.Frame(); Host.SetKey(Key(w[1]), false); Host.Frame(); break;
			case "hold": Host.SetKey(Key(w[1]), true); Host.Frame(); break;
			case "free": Host.SetKey(Key(w[1]), false); Host.Frame(); break;
			// The text is the raw rest of the line after the four letters of type, with each
			// literal \b turned into a backspace character.
			case "type": Host.Type(line.Trim().Substring(4).TrimStart().Replace("\\b", "\b")); Host.Frame(); break;
			case "send":
				GameObject target = Host.Find(w[1]);
				if (w.Length > 3) target.SendMessage(w[2], w[3]); else target.SendMessage(w[2]);
				Host.Frame(); break;
			// A fresh three-way split keeps spaces inside the value; with no value the empty
			// string is set.
			case "set": Set(Host.Find(w[1]), w.Length > 2 ? line.Trim().Split(new[] { ' ' }, 3)[2] : ""); Host.Frame(); break;
			case "wait": Host.RunFor(F(w[1])); break;
			case "frames": Host.Frames(int.Parse(w[1])); break;
			case "screen": System.Console.Write(Host.ScreenText()); break;
			case "quit": Application.Quit(); break;
			default: System.Console.WriteLine("unknown command: " + line); break;
		}
	}

	static void Set(GameObject g, string value)
	{
		// The first of input field, slider or dropdown found takes the value; an object with none
		// is left unchanged.
		if (g.GetComponent<InputField>() != null) g.GetComponent<InputField>().text = value;
		else if (g.GetComponent<Slider>() != null) g.GetComponent<Slider>().value = F(value);
		else if (g.GetComponent<Dropdown>() != null) g.GetComponent<Dropdown>().value = int.Parse(value);
	}
}
