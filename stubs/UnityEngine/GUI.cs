// Stand-in for the Unity engine (headless): immediate-mode GUI. OnGUI runs a Layout pass, then one
// for the frame's input event; controls take input only in that second pass, and a button is pressed
// when button 0 is released inside it this frame. Nothing is drawn.
using System;

namespace UnityEngine
{
	public enum EventType { MouseDown, MouseUp, KeyDown, KeyUp, Repaint, Layout, Used }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
		public bool control;
		public Vector2 mousePosition;
		public void Use() { type = EventType.Used; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState active = new GUIStyleState();
	}

	public static class GUI
	{
		public static bool changed;
		static string nextName, focused;
		static int anonymous;
		static bool inputPass;

		internal static void BeginFrame(bool layout)
		{
			inputPass = !layout;
			Event e = new Event { type = layout ? EventType.Layout : Input.GetMouseButtonUp(0) ? EventType.MouseUp : EventType.Repaint };
			if (inputPass) foreach (KeyCode k in Input.KeysDown()) { e.type = EventType.KeyDown; e.keyCode = k; break; }
			e.control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			e.mousePosition = Mouse();
			Event.current = e;
			anonymous = 0;
		}
		internal static void Reset() { focused = nextName = null; changed = false; }
		static Vector2 Mouse() { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
		static bool Released(Rect r) { return inputPass && Input.GetMouseButtonUp(0) && r.Contains(Mouse()); }
		static string Name() { string n = nextName ?? ("#" + anonymous++); nextName = null; return n; }

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
		public static bool Button(Rect position, string text) { Name(); return Released(position); }
		public static bool Button(Rect position, string text, GUIStyle style) { Name(); return Released(position); }
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focused = name; }

		/// <summary>The focused area takes what was typed this frame ("\b" deletes).</summary>
		public static string TextArea(Rect position, string text, GUIStyle style)
		{
			string n = Name();
			if (!inputPass) return text;
			if (Input.GetMouseButtonDown(0) && position.Contains(Mouse())) focused = n;
			if (focused != n || Input.inputString.Length == 0) return text;
			string result = text ?? "";
			foreach (char c in Input.inputString)
				if (c == '\b') { if (result.Length > 0) result = result.Substring(0, result.Length - 1); }
				else result += c;
			if (result != text) changed = true;
			return result;
		}

		/// <summary>One cell per content, xCount a row; picks the cell released on.</summary>
		public static int SelectionGrid(Rect position, int selected, Texture[] images, int xCount, GUIStyle style)
		{
			Name();
			if (!Released(position) || images.Length == 0) return selected;
			int rows = (images.Length + xCount - 1) / xCount;
			Vector2 m = Mouse();
			int col = (int)((m.x - position.x) / (position.width / xCount));
			int row = (int)((m.y - position.y) / (position.height / rows));
			int pick = row * xCount + col;
			if (pick < 0 || pick >= images.Length) return selected;
			if (pick != selected) changed = true;
			return pick;
		}
	}
}
