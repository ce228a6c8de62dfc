// Stand-in for the game engine's services (UnityEngine): Time, Input (fed by the host), Screen,
// Application, PlayerPrefs (kept in a file the host names), Debug, QualitySettings, Resources,
// and the device and platform services (Android display metrics and secondary touch pad,
// the platform sign-in behind Social.localUser) whose state the host or a test sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, timeScale = 1, fixedDeltaTime = 0.02f;
		/// <summary>Host side: the unscaled length of a frame; one physics step runs each frame.</summary>
		public const float frameLength = 0.02f;
		internal static void Reset() { time = deltaTime = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
		internal static void BeginFrame() { deltaTime = frameLength * timeScale; time += deltaTime; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { A, B, Q, Escape, Home, Menu, LeftArrow, RightArrow }

	public static class Input
	{
		static HashSet<string> keys = new HashSet<string>(), buttons = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Dictionary<int, Touch> touchList = new Dictionary<int, Touch>();

		internal static void Reset() { keys.Clear(); buttons.Clear(); axes.Clear(); touchList.Clear(); AndroidInput.Reset(); }
		static string KeyName(KeyCode k)
		{
			string n = k.ToString().ToLowerInvariant();
			return n.EndsWith("arrow") ? n.Substring(0, n.Length - 5) : n;
		}

		public static bool GetKey(string name) { return keys.Contains(name.ToLowerInvariant()); }
		public static bool GetKey(KeyCode key) { return keys.Contains(KeyName(key)); }
		public static bool GetButton(string name) { return buttons.Contains(name); }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
		public static Touch[] touches { get { return touchList.Values.ToArray(); } }
		public static int touchCount { get { return touchList.Count; } }

		/// <summary>Host side: holds a key (by its name or KeyCode name) down or lets it go.</summary>
		public static void SetKey(string name, bool down)
		{
			KeyCode k;
			string n = Enum.TryParse(name, true, out k) ? KeyName(k) : name.ToLowerInvariant();
			if (down) keys.Add(n); else keys.Remove(n);
		}
		/// <summary>Host side: holds a button down or lets it go.</summary>
		public static void SetButton(string name, bool down) { if (down) buttons.Add(name); else buttons.Remove(name); }
		/// <summary>Host side: sets an axis; 0 is at rest.</summary>
		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>Host side: a touch of one finger; it is lifted the frame after it Ended or was Canceled.</summary>
		public static void SetTouch(int id, Vector2 position, TouchPhase phase) { SetTouch(touchList, id, position, phase); }
		internal static void SetTouch(Dictionary<int, Touch> list, int id, Vector2 position, TouchPhase phase)
		{
			list[id] = new Touch { fingerId = id, position = position, phase = phase };
		}
		/// <summary>Host side: after each frame, ended touches go and the others rest.</summary>
		public static void EndFrame() { EndFrame(touchList); AndroidInput.EndFrame(); }
		internal static void EndFrame(Dictionary<int, Touch> list)
		{
			foreach (Touch t in list.Values.ToList())
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) list.Remove(t.fingerId);
				else if (t.phase != TouchPhase.Stationary) list[t.fingerId] = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
			}
		}
	}

	public static class AndroidInput
	{
		static Dictionary<int, Touch> touchList = new Dictionary<int, Touch>();
		/// <summary>Set by the host: whether the device has the secondary touch pad.</summary>
		public static bool secondaryTouchEnabled;
		public static int secondaryTouchWidth = 966, secondaryTouchHeight = 360;
		internal static void Reset() { touchList.Clear(); secondaryTouchEnabled = false; }
		public static int touchCountSecondary { get { return touchList.Count; } }
		public static Touch GetSecondaryTouch(int index) { return touchList.Values.ElementAt(index); }
		/// <summary>Host side: a touch on the secondary pad.</summary>
		public static void SetSecondaryTouch(int id, Vector2 position, TouchPhase phase) { Input.SetTouch(touchList, id, position, phase); }
		internal static void EndFrame() { Input.EndFrame(touchList); }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public static class SleepTimeout { public const int SystemSetting = -2; }
	public static class Handheld { public static bool use32BitDisplayBuffer = true; }

	public static class Screen
	{
		public static int width = 1280, height = 720, sleepTimeout;
		public static ScreenOrientation orientation;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum RuntimePlatform { OSXEditor, WindowsPlayer, IPhonePlayer, Android }
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Portuguese, Russian, Spanish, Unknown }

	public static class Application
	{
		/// <summary>Set by the host (default: a desktop platform, English).</summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate = -1;
		/// <summary>Host side: set by Quit; the host's run ends.</summary>
		public static bool quitRequested;

		internal static void Reset()
		{
			quitRequested = false;
			platform = RuntimePlatform.WindowsPlayer; systemLanguage = SystemLanguage.English;
			Screen.width = 1280; Screen.height = 720;
			PlayerPrefs.path = null;
			AudioListener.volume = 1;
		}
		public static void LoadLevel(string name) { World.LoadLevel(name); }
		public static void Quit() { quitRequested = true; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		/// <summary>Host side: the file the prefs live in; null keeps them in memory only.</summary>
		public static string path
		{
			get { return file; }
			set
			{
				file = value;
				values.Clear();
				if (file != null && File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int i = line.IndexOf('=');
						if (i > 0) values[line.Substring(0, i)] = line.Substring(i + 1);
					}
			}
		}

		static void Set(string key, string value)
		{
			values[key] = value;
			if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int r; return values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { string v; float r; return values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
	}

	public static class Debug
	{
		/// <summary>Set by the host; false otherwise.</summary>
		public static bool isDebugBuild;
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class QualitySettings
	{
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = names.Length - 1;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
		public static int GetQualityLevel() { return level; }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>Reads Resources/path.* beside the program as a TextAsset; null when there is none.</summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string found = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return found == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(found) };
		}
	}

	/// <summary>The Android display the metrics are read from; set by the host or a test.</summary>
	public static class AndroidDisplay
	{
		public static Dictionary<string, object> metrics = new Dictionary<string, object>
		{
			{ "density", 1f }, { "densityDpi", 160 }, { "heightPixels", 720 }, { "widthPixels", 1280 },
			{ "scaledDensity", 1f }, { "xdpi", 160f }, { "ydpi", 160f },
		};
	}

	public class AndroidJavaObject
	{
		readonly string className;
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T Get<T>(string field) { object v; return fields.TryGetValue(field, out v) ? (T)v : default(T); }
		public T GetStatic<T>(string field) { return (T)(object)new AndroidJavaObject(className + "." + field); }
		public T Call<T>(string method, params object[] args) { return (T)(object)new AndroidJavaObject(className + "." + method); }
		public void Call(string method, params object[] args)
		{
			AndroidJavaObject target = args.Length > 0 ? args[0] as AndroidJavaObject : null;
			if (method == "getMetrics" && target != null)
				foreach (KeyValuePair<string, object> m in AndroidDisplay.metrics) target.fields[m.Key] = m.Value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILeaderboard { }

	/// <summary>The platform sign-in's player: not signed in unless the host or a test sets it.</summary>
	public class LocalUser
	{
		public bool signedIn;
		public string userName = "", id = "";
		public void Authenticate(Action<bool> callback) { callback(signedIn); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();
	}
}
