// Stand-in for Unity 4's player services: Time, Application, Screen, Input, Random, Debug,
// Resources, PlayerPrefs and GUI. The host sets the device's state (input, screen, language,
// network) for the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale = 1f;
		public static float maximumDeltaTime = 1f / 3f;
		public static float fixedDeltaTime = 0.02f;
		public const float frameTime = 1f / 60f;

		internal static void Advance()
		{
			// Each frame advances by a fixed 1/60 s times timeScale, not by measured time as in
			// Unity; for example, timeScale 0.5 gives about 0.00833 s.
			deltaTime = Mathf.Min(frameTime, maximumDeltaTime) * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			timeScale = 1f;
			maximumDeltaTime = 1f / 3f;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		// The game ships for Android; the editor-only branches never run here.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }

		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(name); }

		public static void Quit() { Engine.quitRequested = true; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly List<Touch> touches = new List<Touch>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool down, up, held;
		static Vector3 mouse;

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		// The host's finger for the next frame; as on a phone, it also drives the mouse state.
		public static void SetTouch(Vector2 position, TouchPhase phase)
		{
			touches.Clear();
			touches.Add(new Touch { position = position, phase = phase });
			mouse = position;
			down = phase == TouchPhase.Began;
			up = phase == TouchPhase.Ended;
			held = phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
		}

		public static void PressKey(KeyCode key) { keys.Add(key); }

		internal static void EndFrame()
		{
			touches.Clear();
			keys.Clear();
			down = up = held = false;
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		/// <summary>
		/// NextDouble stays below 1, so max itself is never returned. Unity's float Random.Range
		/// can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Assets the host provides, as the project's Resources folders would.
		public static void Register(string path, Object asset) { assets[path] = asset; }

		public static Object Load(string path)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset)) return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			TextAsset text = new TextAsset(File.ReadAllText(file));
			text.name = path;
			assets[path] = text;
			return text;
		}
	}

	public class TextAsset : Object
	{
		public readonly string text;
		public TextAsset(string text) { this.text = text; }
		public override string ToString() { return text; }
	}

	// Kept in a JSON file: the PLAYERPREFS_FILE environment variable names it, else it sits
	// beside the program.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "playerprefs.json") : path;
			}
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		// Drops what was read, so the next call reads the file the setting names now.
		public static void Reload() { values = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static void SetString(string key, string value) { Set(key, value); }

		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Each SetInt and SetString writes the whole file at once. Unity keeps changes in
			// memory until Save or quit.
			Save();
		}

		public static void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public static class GUI
	{
		internal static readonly List<KeyValuePair<Rect, string>> buttons = new List<KeyValuePair<Rect, string>>();

		// The buttons drawn in the last frame, for the host to show.
		public static IEnumerable<KeyValuePair<Rect, string>> Buttons() { return buttons.ToArray(); }

		internal static void BeginFrame() { buttons.Clear(); }

		// GUI space has its origin at the top left; a click completes when the finger lifts inside.
		public static bool Button(Rect position, string text)
		{
			buttons.Add(new KeyValuePair<Rect, string>(position, text));
			Vector3 m = Input.mousePosition;
			// Only where the finger lifts is checked. Unity also requires the press to have begun
			// on the button.
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}
}
