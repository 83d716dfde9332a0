// Stand-in for the engine: time, input, screen, the debug log and the application, as the host
// sets them for each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	/// <summary>Keys and virtual buttons as the host holds, presses and releases them.</summary>
	public static class Input
	{
		internal static readonly HashSet<string> held = new HashSet<string>();
		internal static readonly HashSet<string> pressed = new HashSet<string>();
		internal static readonly HashSet<string> released = new HashSet<string>();
		internal static string typed = "";

		/// <summary>
		/// This stub uses a fixed list of buttons. Unity reads button names from the project's
		/// input settings.
		/// </summary>
		internal static readonly HashSet<string> buttons = new HashSet<string>
		{
			"Fire1", "Fire2", "Fire3", "Jump", "Submit", "Cancel", "Horizontal", "Vertical", "Mouse X", "Mouse Y"
		};

		internal static readonly HashSet<string> keys = KeyNames();

		/// <summary>
		/// Joystick key names are not in this list, so they throw here, whereas Unity accepts them.
		/// </summary>
		static HashSet<string> KeyNames()
		{
			var names = new HashSet<string>
			{
				"space", "return", "enter", "escape", "tab", "backspace", "delete", "insert", "home", "end",
				"page up", "page down", "up", "down", "left", "right", "left shift", "right shift",
				"left ctrl", "right ctrl", "left alt", "right alt", "left cmd", "right cmd", "caps lock",
				"-", "=", "[", "]", "\\", ";", "'", ",", ".", "/", "`"
			};
			for (char c = 'a'; c <= 'z'; c++) names.Add(c.ToString());
			for (int i = 0; i <= 9; i++) { names.Add(i.ToString()); names.Add("[" + i + "]"); }
			for (int i = 1; i <= 15; i++) names.Add("f" + i);
			for (int i = 0; i <= 6; i++) names.Add("mouse " + i);
			return names;
		}

		static string Key(string name)
		{
			if (!keys.Contains(name)) throw new ArgumentException("Input Key named: " + name + " is unknown");
			return name;
		}

		static string Button(string name)
		{
			if (!buttons.Contains(name)) throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			return name;
		}

		public static bool GetKey(string name) { return held.Contains(Key(name)); }
		public static bool GetKeyDown(string name) { return pressed.Contains(Key(name)); }
		public static bool GetKeyUp(string name) { return released.Contains(Key(name)); }
		public static bool GetButton(string name) { return held.Contains(Button(name)); }
		public static bool GetButtonDown(string name) { return pressed.Contains(Button(name)); }
		public static bool GetButtonUp(string name) { return released.Contains(Button(name)); }

		public static bool anyKeyDown { get { return pressed.Count > 0 || typed.Length > 0; } }
		public static string inputString { get { return typed; } }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
	}

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub. Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Host.log.Add("Log: " + message); }
		public static void LogWarning(object message) { Host.log.Add("Warning: " + message); }
		public static void LogError(object message) { Host.log.Add("Error: " + message); }
	}

	public static class Application
	{
		/// <summary>True for a scene that the host registered.</summary>
		public static bool CanStreamedLevelBeLoaded(string levelName) { return World.scenes.ContainsKey(levelName); }

		/// <summary>
		/// This stub only sets a flag for the host to read. Unity ends the player.
		/// </summary>
		public static void Quit() { Host.QuitRequested = true; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return World.resources.TryGetValue(path, out Object found) ? found : null; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = Load(path);
			return systemTypeInstance.IsInstanceOfType(found) ? found : null;
		}
	}
}
