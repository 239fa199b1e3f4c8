// Stand-in for UnityEngine's Time, Debug, Application, Screen, PlayerPrefs, Resources, Sprite/Texture2D/Font and inspector attributes (Unity engine, not rebuilt).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

	public static class Application
	{
		static string dataPath;
		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}
		// Settable so that a host (tests) can point saves at a folder of its own.
		public static string persistentDataPath
		{
			get
			{
				string p = dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");
				Directory.CreateDirectory(p);
				return p;
			}
			set { dataPath = value; }
		}
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// This only sets the flag that stops RunFrames. The frame in progress still runs to its
		/// end.
		/// </summary>
		public static void Quit() { EngineLoop.quitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		/// <summary>
		/// The new size applies at once, whereas Unity applies a resolution change only when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		internal static void Clear() { SetResolution(1920, 1080, true); }
	}

	// Values kept in a text file (one "type key value" line each) under persistentDataPath.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string k = Unescape(p[1]), v = Unescape(p[2]);
						if (p[0] == "i") values[k] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") values[k] = float.Parse(v, CultureInfo.InvariantCulture);
						else values[k] = v;
					}
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
		/// <summary>
		/// Each set writes the whole file to disk at once, whereas Unity keeps changes in memory
		/// until Save or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Clear() { values = null; loadedFrom = null; }

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	public static class Resources
	{
		// Sprites from the *.png files under Resources/<path> beside the program (or the current folder), sorted by name.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (!Directory.Exists(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "Resources", path);
			// Only Sprite, or a base type of it, is loaded. Any other T, such as Texture2D, gives
			// an empty array. Each sprite is only a name, and no image data is read from its file.
			if (!Directory.Exists(dir) || !typeof(T).IsAssignableFrom(typeof(Sprite))) return found.ToArray();
			var files = Directory.GetFiles(dir, "*.png");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files) found.Add((T)(Object)new Sprite { name = Path.GetFileNameWithoutExtension(f) });
			return found.ToArray();
		}
	}

	public class Sprite : Object
	{
		internal Sprite() { }
		// With no texture there is nothing to make a sprite of: null, as the customization loaders expect of their placeholders.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return texture == null ? null : new Sprite(); }
	}

	public class Texture2D : Object { }

	public class Font : Object { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
