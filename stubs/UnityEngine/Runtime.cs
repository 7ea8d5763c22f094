// Stand-in for Unity's runtime services (UnityEngine): Time, Debug, Application, Screen, QualitySettings,
// PlayerPrefs (kept in a file in the data folder), Resources (TextAssets from the Resources folder beside the game's
// assembly; blank named sprites and clips), TextAsset, Sprite, AudioClip. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale {
			get { return scale; }
			set { scale = Math.Max (0f, value); }
		}

		internal static void Advance () {
			deltaTime = Engine.FrameTime * scale;
			time += deltaTime;
			realtimeSinceStartup += Engine.FrameTime;
			frameCount++;
		}

		internal static void Reset () {
			scale = 1f;
			deltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	/// <summary>Messages go to standard error when the environment variable UNITY_LOG is set.</summary>
	public static class Debug
	{
		static void Write (string kind, object message) {
			if (Environment.GetEnvironmentVariable ("UNITY_LOG") != null) { Console.Error.WriteLine (kind + message); }
		}

		public static void Log (object message) { Write ("", message); }
		public static void LogWarning (object message) { Write ("Warning: ", message); }
		public static void LogError (object message) { Write ("Error: ", message); }
		public static void LogException (Exception exception) { Write ("Exception: ", exception); }
		/// <summary>
		/// Unity draws this line in the Scene view; this stub draws nothing and ignores all three
		/// arguments.
		/// </summary>
		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, LinuxPlayer }

	public enum SystemLanguage { English, French, German, Russian, Spanish, Unknown }

	public static class Application
	{
		/// <summary>
		/// This is fixed at LinuxPlayer here, whereas Unity reports the platform the game is
		/// actually running on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;

		/// <summary>The system language: set by the host, else read from the current culture.</summary>
		public static SystemLanguage systemLanguage = FromCulture (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

		static SystemLanguage FromCulture (string code) {
			switch (code) {
			case "en": return SystemLanguage.English;
			case "fr": return SystemLanguage.French;
			case "de": return SystemLanguage.German;
			case "ru": return SystemLanguage.Russian;
			case "es": return SystemLanguage.Spanish;
			default: return SystemLanguage.Unknown;
			}
		}

		/// <summary>The data folder: the environment variable HOPIKO_DATA, else a folder in the user's data folder.</summary>
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable ("HOPIKO_DATA");
				if (string.IsNullOrEmpty (path)) {
					path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "Hopiko");
				}
				Directory.CreateDirectory (path);
				return path;
			}
		}
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed values that change only when SetResolution takes effect at a frame's
		/// end, while Unity reports the real screen or window size.
		/// </summary>
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true;
		/// <summary>
		/// These are two fixed entries, while Unity lists the modes the display actually supports.
		/// </summary>
		public static Resolution[] resolutions = {
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1920, height = 1080 }
		};

		static Action switchAtFrameEnd;

		/// <summary>As in Unity, the switch happens when the current frame is finished.</summary>
		public static void SetResolution (int width, int height, bool fullscreen) {
			switchAtFrameEnd = () => { Screen.width = width; Screen.height = height; fullScreen = fullscreen; };
		}

		internal static void FrameEnded () {
			if (switchAtFrameEnd != null) { switchAtFrameEnd (); switchAtFrameEnd = null; }
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing;
	}

	/// <summary>Key/value pairs kept in the file PlayerPrefs.txt in the data folder, one "key\ttype\tvalue" a line.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values {
			get {
				if (values == null || loadedFrom != FilePath) { Reload (); }
				return values;
			}
		}

		internal static void Reload () {
			values = new Dictionary<string, object> ();
			loadedFrom = FilePath;
			if (!File.Exists (loadedFrom)) { return; }
			foreach (string line in File.ReadAllLines (loadedFrom)) {
				string[] parts = line.Split ('\t');
				if (parts.Length != 3) { continue; }
				string value = Uri.UnescapeDataString (parts[2]);
				values[Uri.UnescapeDataString (parts[0])] = parts[1] == "i" ? int.Parse (value, CultureInfo.InvariantCulture)
					: parts[1] == "f" ? float.Parse (value, CultureInfo.InvariantCulture) : (object)value;
			}
		}

		/// <summary>
		/// The whole file is rewritten on every Set, while Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		static void Set (string key, object value) {
			Values[key] = value;
			File.WriteAllLines (loadedFrom, values.Select (p => Uri.EscapeDataString (p.Key) + "\t"
				+ (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString (Convert.ToString (p.Value, CultureInfo.InvariantCulture))));
		}

		static T Get<T> (string key, T defaultValue) {
			object value;
			return Values.TryGetValue (key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt (string key, int defaultValue = 0) { return Get (key, defaultValue); }
		public static float GetFloat (string key, float defaultValue = 0f) { return Get (key, defaultValue); }
		public static string GetString (string key, string defaultValue = "") { return Get (key, defaultValue); }
		public static void SetInt (string key, int value) { Set (key, value); }
		public static void SetFloat (string key, float value) { Set (key, value); }
		public static void SetString (string key, string value) { Set (key, value); }
		public static bool HasKey (string key) { return Values.ContainsKey (key); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public static class Resources
	{
		static string Folder { get { return Path.Combine (AppContext.BaseDirectory, "Resources"); } }

		public static Object Load (string path) { return Load<Object> (path); }

		public static T Load<T> (string path) where T : Object {
			string file = Directory.Exists (Folder) ? Directory.GetFiles (Folder, path + ".*").FirstOrDefault () : null;
			if (file != null && typeof (T).IsAssignableFrom (typeof (TextAsset))) {
				return (T)(Object)new TextAsset { name = path, text = File.ReadAllText (file) };
			}
			// A blank sprite or clip comes back for any path, even one with no asset behind it,
			// where Unity gives null.
			if (typeof (T) == typeof (Sprite)) { return (T)(Object)new Sprite { name = path }; }
			if (typeof (T) == typeof (AudioClip)) { return (T)(Object)new AudioClip { name = path }; }
			return null;
		}

		/// <summary>
		/// The operation is done at once and unloads nothing, unlike Unity's asynchronous unload.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets () { return new AsyncOperation { isDone = true }; }
	}
}
