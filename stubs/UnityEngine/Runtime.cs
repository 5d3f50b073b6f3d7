// Stand-in for UnityEngine's runtime services (Unity is not here): Time, Input and KeyCode, Screen, Application,
// Cursor, PlayerPrefs, Debug, Resources, AsyncOperation and the inspector attributes. The frame is 1/60 s.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		const double Frame = 1.0 / 60.0;
		static double scaled, unscaled;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime => (float)Frame * timeScale;
		public static float unscaledDeltaTime => (float)Frame;
		public static float time => (float)scaled;               // scaled seconds at the start of this frame
		public static float unscaledTime => (float)unscaled;
		public static int frameCount { get; private set; }

		internal static void Advance() { scaled += Frame * timeScale; unscaled += Frame; frameCount++; }
		internal static void Reset() { scaled = unscaled = 0; frameCount = 0; timeScale = 1f; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl,
		Mouse0 = 323, Mouse1, Mouse2
	}

	// The host sets the held keys before each frame; "down" means held now and not in the previous frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

		public static IReadOnlyCollection<KeyCode> HeldKeys => held;

		public static void SetKeys(IEnumerable<KeyCode> keys)
		{
			held.Clear();
			if (keys != null) held.UnionWith(keys);
		}

		public static bool GetKey(KeyCode key) => held.Contains(key);

		// The legacy Input Manager names FPMenu uses.
		public static bool GetButtonDown(string buttonName)
		{
			// Unlike Unity, which reads buttons from the Input Manager and throws
			// ArgumentException for a button name it does not know, this stub ties four names to
			// fixed keys and gives false for any other name.
			KeyCode key = buttonName switch
			{
				"Confirm" or "Jump" => KeyCode.Z,
				"Cancel" or "Attack 1" => KeyCode.X,
				_ => KeyCode.None
			};
			return key != KeyCode.None && held.Contains(key) && !before.Contains(key);
		}

		/// <summary>
		/// An unknown axis name gives 0 here, while Unity throws ArgumentException.
		/// </summary>
		public static float GetAxisRaw(string axisName) => axisName switch
		{
			"Horizontal" => Held(KeyCode.RightArrow) - Held(KeyCode.LeftArrow),
			"Vertical" => Held(KeyCode.UpArrow) - Held(KeyCode.DownArrow),
			_ => 0f
		};

		static float Held(KeyCode key) => held.Contains(key) ? 1f : 0f;

		internal static void EndFrame() { before.Clear(); before.UnionWith(held); }
		internal static void Reset() { held.Clear(); before.Clear(); }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 360;
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

		/// <summary>
		/// The fullscreen argument is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }

		internal static void Reset() { width = 640; height = 360; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static event Action quitting;

		// $PERSISTENT_DATA_PATH, else ~/.local/share/FreedomPlanet; created if missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/FreedomPlanet");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Sets Engine.quit (the host ends its loop) and, as Unity does on quitting, writes changed PlayerPrefs.
		public static void Quit()
		{
			Engine.quit = true;
			quitting?.Invoke();
			PlayerPrefs.SaveIfChanged();
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
		/// <summary>
		/// Unity logs this as a warning; here it goes to standard output just as Log does.
		/// </summary>
		public static void LogWarning(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
	}

	// Kept in <persistentDataPath>/prefs.txt, one "key<TAB>I|F|S<TAB>value" line each; read on first use.
	public static class PlayerPrefs
	{
		static Dictionary<string, (char kind, string text)> values;
		static bool changed;

		static Dictionary<string, (char kind, string text)> Values => values ??= Read();
		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");
		static CultureInfo Inv => CultureInfo.InvariantCulture;

		public static void SetInt(string key, int value) => Set(key, 'I', value.ToString(Inv));
		public static void SetFloat(string key, float value) => Set(key, 'F', value.ToString("R", Inv));
		public static void SetString(string key, string value) => Set(key, 'S', value ?? "");

		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out var v) && v.kind == 'I' && int.TryParse(v.text, NumberStyles.Integer, Inv, out int i) ? i : defaultValue;

		public static float GetFloat(string key, float defaultValue = 0f) =>
			Values.TryGetValue(key, out var v) && v.kind == 'F' && float.TryParse(v.text, NumberStyles.Float, Inv, out float f) ? f : defaultValue;

		public static string GetString(string key, string defaultValue = "") =>
			Values.TryGetValue(key, out var v) && v.kind == 'S' ? v.text : defaultValue;

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var pair in Values) lines.Add(Escape(pair.Key) + "\t" + pair.Value.kind + "\t" + Escape(pair.Value.text));
			File.WriteAllLines(FilePath, lines);
			changed = false;
		}

		internal static void SaveIfChanged() { if (changed) Save(); }
		internal static void Reset() { values = null; changed = false; }

		static void Set(string key, char kind, string text) { Values[key ?? ""] = (kind, text); changed = true; }

		static Dictionary<string, (char, string)> Read()
		{
			var read = new Dictionary<string, (char, string)>();
			string path = FilePath;
			if (!File.Exists(path)) return read;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3 && parts[1].Length == 1 && "IFS".Contains(parts[1][0]))
					read[Unescape(parts[0])] = (parts[1][0], Unescape(parts[2]));
			}
			return read;
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

		static string Unescape(string s)
		{
			if (s.IndexOf('\\') < 0) return s;
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}

	// Assets by name. The host registers the real ones; anything else gets a blank placeholder of the asked type.
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

		public static void Register(string name, Object asset) { assets[name] = asset; }

		/// <summary>
		/// Unity returns null for a path with no asset; this stub returns a cached blank
		/// RuntimeAnimatorController placeholder instead.
		/// </summary>
		public static Object Load(string path) =>
			assets.TryGetValue(path, out var asset) ? asset : Placeholder(path, typeof(RuntimeAnimatorController));

		/// <summary>
		/// Where Unity would return null for a missing asset, this stub returns a placeholder of
		/// type T.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			if (assets.TryGetValue(path, out var asset))
			{
				if (asset is T found) return found;
				if (asset is GameObject g && g.GetComponent<T>() is T part) return part;
			}
			return (T)Placeholder(path, typeof(T));
		}

		// A component type gets a prefab GameObject carrying that component.
		static Object Placeholder(string path, Type type)
		{
			if (placeholders.TryGetValue((path, type), out var made)) return made;
			if (typeof(Component).IsAssignableFrom(type)) made = Engine.Prefab(path).AddComponent(type);
			else if (type == typeof(GameObject)) made = Engine.Prefab(path);
			else { made = (Object)Activator.CreateInstance(type, true); made.name = path; }
			return placeholders[(path, type)] = made;
		}

		internal static void Reset() { assets.Clear(); placeholders.Clear(); }
	}

	public class AsyncOperation
	{
		internal readonly string sceneName;
		internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }

		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
