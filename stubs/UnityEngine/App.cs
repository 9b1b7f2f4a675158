// Stand-in for the Unity engine (headless): application, scenes, log, preferences, resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isWebPlayer { get { return false; } }
		public static string persistentDataPath
		{
			// A fixed folder under the system temp path, created on each read; Unity gives a
			// per-application folder.
			get { string p = Path.Combine(Path.GetTempPath(), "Program-data"); Directory.CreateDirectory(p); return p; }
		}
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void LoadLevel(int index) { Host.RequestScene(index); }
		public static void Quit() { Host.QuitRequested = true; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, where it runs the script in the hosting web
		/// page.
		/// </summary>
		public static void ExternalEval(string script) { }
	}

	namespace SceneManagement
	{
		public static class SceneManager
		{
			public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(sceneBuildIndex); }
		}
	}

	public static class Debug
	{
		static void Write(object message, LogType type)
		{
			string s = message == null ? "Null" : message.ToString();
			Host.Logs.Add(s);
			Console.WriteLine(s);
			// The stack trace is always empty here, unlike Unity.
			if (Application.logCallback != null) Application.logCallback(s, "", type);
		}
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogError(object message) { Write(message, LogType.Error); }
	}

	/// <summary>Kept for the life of the process.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class SystemInfo
	{
		/// <summary>Stable for the machine: a hash of its machine id (or its name).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}

	/// <summary>Assets the host registered by name.</summary>
	public static class Resources
	{
		public static Object Load(string path) { Object o; return Host.resources.TryGetValue(path, out o) ? o : null; }
	}
}
