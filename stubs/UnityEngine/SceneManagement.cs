// Stand-in for Unity's scene manager (UnityEngine.SceneManagement), over a table of scene builders that the game's
// composition code fills with SceneManager.Add. Loads happen at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal class SceneData
	{
		internal readonly string name;
		internal SceneData (string name) { this.name = name; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary>
	/// Only the scene's name is kept here, while Unity's Scene also reports buildIndex, path,
	/// isLoaded and its root objects.
	/// </summary>
	public struct Scene
	{
		internal SceneData data;
		public string name { get { return data == null ? null : data.name; } }
	}

	public static class SceneManager
	{
		static Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		static List<SceneData> loaded = new List<SceneData> ();
		static List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>> ();
		static List<LoadSceneMode> pendingModes = new List<LoadSceneMode> ();
		internal static SceneData activeScene;

		static SceneManager () { Reset (); }

		/// <summary>Registers the code that builds a scene (the stand-in's scene table).</summary>
		public static void Add (string sceneName, Action build) { builders[sceneName] = build; }

		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetActiveScene () { return new Scene { data = activeScene }; }
		public static Scene GetSceneAt (int index) { return new Scene { data = loaded[index] }; }

		public static bool SetActiveScene (Scene scene) {
			if (!loaded.Contains (scene.data)) { return false; }
			activeScene = scene.data;
			return true;
		}

		public static void LoadScene (string sceneName) { LoadSceneAsync (sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync (string sceneName, LoadSceneMode mode) {
			if (!builders.ContainsKey (sceneName)) {
				Debug.LogError ("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation operation = new AsyncOperation ();
			pending.Add (new KeyValuePair<string, AsyncOperation> (sceneName, operation));
			pendingModes.Add (mode);
			return operation;
		}

		public static bool UnloadScene (string sceneName) {
			SceneData scene = loaded.FirstOrDefault (s => s.name == sceneName);
			if (scene == null || loaded.Count == 1) { return false; }
			Unload (scene);
			if (activeScene == scene) { activeScene = loaded[0]; }
			return true;
		}

		static void Unload (SceneData scene) {
			loaded.Remove (scene);
			foreach (GameObject go in Engine.gameObjects.Where (g => g.scene == scene && g.transform.parent == null).ToList ()) {
				Engine.DestroyNow (go);
			}
		}

		internal static void ProcessLoads () {
			while (pending.Count > 0) {
				KeyValuePair<string, AsyncOperation> load = pending[0];
				LoadSceneMode mode = pendingModes[0];
				pending.RemoveAt (0);
				pendingModes.RemoveAt (0);
				SceneData scene = new SceneData (load.Key);
				if (mode == LoadSceneMode.Single) {
					foreach (SceneData old in loaded.ToList ()) { Unload (old); }
				}
				loaded.Add (scene);
				if (mode == LoadSceneMode.Single) { activeScene = scene; }
				Engine.Build (scene, builders[load.Key]);
				load.Value.isDone = true;
			}
		}

		internal static void Reset () {
			pending.Clear ();
			pendingModes.Clear ();
			loaded.Clear ();
			activeScene = new SceneData ("Untitled");
			loaded.Add (activeScene);
		}
	}
}
