// Stand-in for the Unity engine (headless): time, fed input, screen and cursor. Input is set by the
// host between frames; Down/Up hold for the one frame in which the state changed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keys and mouse buttons are kept as pending (set by the host), now and before, copied at
	/// BeginFrame and EndFrame so that Down and Up hold for one frame. Time moves a fixed frameTime
	/// per frame rather than by the clock as in Unity, and KeyCode values are numbered in sequence,
	/// not as Unity's key codes.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadMinus, KeypadPlus, UpArrow, DownArrow, RightArrow, LeftArrow, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift, LeftShift, RightControl, LeftControl
	}

	public static class Time
	{
		public const float frameTime = 0.02f;
		public static float time { get; private set; }
		public static float timeScale = 1f;
		public static float deltaTime { get { return frameTime * timeScale; } }
		public static float fixedDeltaTime = frameTime;
		internal static float unscaled;
		internal static void Advance() { time += deltaTime; unscaled += frameTime; }
		internal static void Reset() { time = 0f; unscaled = 0f; timeScale = 1f; }
	}

	public static class Input
	{
		static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>();
		static bool[] buttons = new bool[3], buttonsBefore = new bool[3], buttonsPending = new bool[3];
		internal static string typed = "";
		public static Vector3 mousePosition;
		public static string inputString { get; private set; } = "";

		internal static void SetKey(KeyCode k, bool down) { if (down) pending.Add(k); else pending.Remove(k); }
		internal static void SetButton(int b, bool down) { buttonsPending[b] = down; }
		internal static void BeginFrame()
		{
			now = new HashSet<KeyCode>(pending);
			Array.Copy(buttonsPending, buttons, 3);
			inputString = typed;
			typed = "";
		}
		internal static void EndFrame()
		{
			before = new HashSet<KeyCode>(now);
			Array.Copy(buttons, buttonsBefore, 3);
		}
		internal static void Reset()
		{
			now.Clear(); before.Clear(); pending.Clear(); typed = ""; inputString = "";
			buttons = new bool[3]; buttonsBefore = new bool[3]; buttonsPending = new bool[3];
			mousePosition = Vector3.zero;
		}
		internal static IEnumerable<KeyCode> KeysDown() { return now.Where(k => !before.Contains(k)); }

		public static bool GetKey(KeyCode k) { return now.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return now.Contains(k) && !before.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return !now.Contains(k) && before.Contains(k); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }

		/// <summary>A key by the name Unity's string overloads take ("r", "space", "left shift").</summary>
		public static KeyCode Key(string name)
		{
			KeyCode k;
			string n = name.Replace(" ", "");
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
			n = n.Replace("ctrl", "control");
			if (Enum.TryParse(n, true, out k)) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetMouseButton(int b) { return buttons[b]; }
		public static bool GetMouseButtonDown(int b) { return buttons[b] && !buttonsBefore[b]; }
		public static bool GetMouseButtonUp(int b) { return !buttons[b] && buttonsBefore[b]; }
		public static bool anyKeyDown { get { return KeysDown().Any() || GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2); } }

		/// <summary>
		/// Unity smooths keyboard axes and by default also reads A/D and W/S, while this returns
		/// only -1, 0 or 1 from the arrow keys.
		/// </summary>
		public static float GetAxis(string axis)
		{
			if (axis == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
			if (axis == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
			throw new ArgumentException("Input Axis " + axis + " is not setup.");
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Cursor
	{
		public static bool visible = true;
	}
}
