// Stand-in for Unity's player loop (UnityEngine). Engine is the stand-in's one addition to Unity's surface: the host
// (the example or a test) runs frames with it. One frame: scene loads, Start, physics and FixedUpdate, Update,
// coroutines, LateUpdate, deferred destroys, at a fixed 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		internal static List<GameObject> gameObjects = new List<GameObject> ();
		static List<Behaviour> behaviours = new List<Behaviour> ();
		static List<Running> coroutines = new List<Running> ();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>> ();
		static List<Behaviour> deferredAwake;
		internal static bool buildingAssets;
		internal static SceneData loadingScene;
		internal static SceneData dontDestroyOnLoad = new SceneData ("DontDestroyOnLoad");

		internal static event Action<float> physicsStep;

		internal static SceneData CreationScene { get { return loadingScene ?? SceneManager.activeScene; } }

		/// <summary>Runs one frame.</summary>
		public static void Frame () {
			Time.Advance ();
			Input.NewFrame ();
			SceneManager.ProcessLoads ();
			RunStarts ();
			// The physics step and FixedUpdate run once a frame with the frame's deltaTime here.
			// Unity runs them as many times as fixedDeltaTime (0.02 s by default) fits into the
			// elapsed time, which can be zero or several times in one frame.
			if (Time.timeScale > 0f) {
				if (physicsStep != null) { physicsStep (Time.deltaTime); }
				Call ("FixedUpdate");
			}
			SendMouseEvents.Send ();
			RunStarts ();
			Call ("Update");
			RunCoroutines ();
			Call ("LateUpdate");
			RunDestroys ();
			Screen.FrameEnded ();
		}

		/// <summary>The host suspends (true) or resumes (false) the app: every active MonoBehaviour gets
		/// OnApplicationPause, as Unity sends it.</summary>
		public static void ApplicationPause (bool paused) { SendToAll ("OnApplicationPause", paused); }

		/// <summary>The host quits: every active MonoBehaviour gets OnApplicationQuit, as Unity sends it.</summary>
		public static void ApplicationQuit () { SendToAll ("OnApplicationQuit", null); }

		static void SendToAll (string message, object value) {
			foreach (Behaviour b in behaviours.ToArray ()) {
				if (b is MonoBehaviour && b.awoken && b.isActiveAndEnabled) { Messages.Call (b, message, value, true); }
			}
		}

		public static void Frames (int count) { for (int i = 0; i < count; i++) { Frame (); } }

		/// <summary>Runs frames for the given seconds of unscaled time.</summary>
		public static void Seconds (float seconds) { Frames ((int)Math.Ceiling (seconds / FrameTime - 0.001f)); }

		/// <summary>Builds prefabs and other assets: objects made inside are not in a scene and get no messages.</summary>
		public static T Asset<T> (Func<T> build) {
			bool was = buildingAssets;
			buildingAssets = true;
			try { return build (); } finally { buildingAssets = was; }
		}

		/// <summary>Clears the world: every object, scene, timer and time (used between tests).</summary>
		public static void Reset () {
			foreach (GameObject go in gameObjects.ToArray ()) { DestroyNow (go); }
			gameObjects.Clear ();
			behaviours.Clear ();
			coroutines.Clear ();
			destroys.Clear ();
			deferredAwake = null;
			loadingScene = null;
			Time.Reset ();
			Random.Reset ();
			Input.Reset ();
			SceneManager.Reset ();
			PlayerPrefs.Reload ();
		}

		// ---- messages and life cycle ----

		internal static void ComponentAdded (Component c) {
			Behaviour b = c as Behaviour;
			if (b == null) { return; }
			behaviours.Add (b);
			if (c.gameObject.isAsset) { return; }
			if (deferredAwake != null) { deferredAwake.Add (b); return; }
			if (c.gameObject.activeInHierarchy) { Wake (b); }
		}

		static void Wake (Behaviour b) {
			if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) {
				b.awoken = true;
				Messages.Call (b, "Awake", null, false);
			}
			if (b.awoken && b.isActiveAndEnabled && !b.onEnableCalled) {
				b.onEnableCalled = true;
				Messages.Call (b, "OnEnable", null, false);
			}
		}

		/// <summary>Runs a scene's build with Awake held back until the scene is whole, as Unity loads a scene.</summary>
		internal static void Build (SceneData scene, Action build) {
			SceneData wasLoading = loadingScene;
			List<Behaviour> wasDeferred = deferredAwake;
			loadingScene = scene;
			deferredAwake = new List<Behaviour> ();
			List<Behaviour> toWake;
			try { build (); }
			finally {
				toWake = deferredAwake;
				loadingScene = wasLoading;
				deferredAwake = wasDeferred;
			}
			foreach (Behaviour b in toWake) { Wake (b); }
		}

		internal static void Activated (GameObject go) {
			if (go.isAsset || !go.activeInHierarchy) { return; }
			foreach (Behaviour b in go.GetComponentsInChildren<Behaviour> ()) {
				if (deferredAwake != null) { if (!deferredAwake.Contains (b)) { deferredAwake.Add (b); } } else { Wake (b); }
			}
		}

		internal static void Deactivated (GameObject go) {
			foreach (Behaviour b in go.GetComponentsInChildren<Behaviour> (true)) { Disable (b); }
		}

		static void Disable (Behaviour b) {
			if (b.onEnableCalled && !b.isActiveAndEnabled) {
				b.onEnableCalled = false;
				if (!b.gameObject.activeInHierarchy || b.destroyed) { StopCoroutines (b as MonoBehaviour, c => true); }
				Messages.Call (b, "OnDisable", null, false);
			}
		}

		internal static void EnabledChanged (Behaviour b) {
			if (b.gameObject.isAsset) { return; }
			if (b.enabled) { Wake (b); } else { Disable (b); }
		}

		static void RunStarts () {
			foreach (Behaviour b in behaviours.ToArray ()) {
				if (!b.started && b.awoken && b.isActiveAndEnabled) {
					b.started = true;
					Messages.Call (b, "Start", null, false);
				}
			}
		}

		static void Call (string message) {
			foreach (Behaviour b in behaviours.ToArray ()) {
				if (b.started && Messages.Find (b.GetType (), message) != null && b.isActiveAndEnabled) { Messages.Call (b, message, null, false); }
			}
		}

		// ---- coroutines ----

		internal class Running
		{
			public MonoBehaviour owner;
			public IEnumerator root;
			public string methodName;
			public Stack<IEnumerator> stack = new Stack<IEnumerator> ();
			public object waitingOn;
			public bool done;
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) { return null; }
			Running r = new Running { owner = owner, root = routine, methodName = methodName };
			r.stack.Push (routine);
			Coroutine handle = new Coroutine (r);
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				r.done = true;
				return handle;
			}
			coroutines.Add (r);
			Step (r);
			return handle;
		}

		internal static void StopCoroutines (MonoBehaviour owner, Func<Running, bool> which) {
			foreach (Running r in coroutines.Where (c => c.owner == (object)owner && which (c)).ToList ()) {
				r.done = true;
				coroutines.Remove (r);
			}
		}

		static bool Waiting (object wait) {
			if (wait is WaitForSeconds) { return Time.time < ((WaitForSeconds)wait).until; }
			if (wait is Coroutine) { return !((Coroutine)wait).running.done; }
			if (wait is AsyncOperation) { return !((AsyncOperation)wait).isDone; }
			return false;
		}

		static void Step (Running r) {
			while (!r.done) {
				IEnumerator top = r.stack.Peek ();
				bool more;
				try { more = top.MoveNext (); }
				catch (Exception e) { Debug.LogException (e); r.done = true; coroutines.Remove (r); return; }
				if (!more) {
					r.stack.Pop ();
					if (r.stack.Count == 0) { r.done = true; coroutines.Remove (r); }
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator) { r.stack.Push ((IEnumerator)yielded); continue; }
				if (yielded is WaitForSeconds) { ((WaitForSeconds)yielded).until = Time.time + ((WaitForSeconds)yielded).seconds; }
				r.waitingOn = yielded;
				return;
			}
		}

		static void RunCoroutines () {
			foreach (Running r in coroutines.ToArray ()) {
				if (r.done || Waiting (r.waitingOn)) { continue; }
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) { r.done = true; coroutines.Remove (r); continue; }
				r.waitingOn = null;
				Step (r);
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy (Object obj, float delay) {
			destroys.Add (new KeyValuePair<Object, float> (obj, Time.time + delay));
		}

		static void RunDestroys () {
			foreach (KeyValuePair<Object, float> d in destroys.ToArray ()) {
				if (d.Value <= Time.time + 1E-06f) {
					destroys.Remove (d);
					DestroyNow (d.Key);
				}
			}
		}

		internal static void DestroyNow (Object obj) {
			if (obj.destroyed) { return; }
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform) { DestroyNow (child.gameObject); }
				foreach (Component c in go.components.ToArray ()) { DestroyComponent (c); }
				if (go.transform.parent != null) { go.transform.parent.children.Remove (go.transform); }
				go.destroyed = true;
				gameObjects.Remove (go);
				return;
			}
			Component component = (Component)obj;
			if (component is Transform) { DestroyNow (component.gameObject); return; }
			DestroyComponent (component);
			component.gameObject.components.Remove (component);
		}

		static void DestroyComponent (Component c) {
			Behaviour b = c as Behaviour;
			if (b != null) {
				bool wasEnabled = b.onEnableCalled;
				c.destroyed = true;
				if (wasEnabled) { b.onEnableCalled = false; Messages.Call (b, "OnDisable", null, false); }
				if (b.awoken) { Messages.Call (b, "OnDestroy", null, false); }
				StopCoroutines (b as MonoBehaviour, r => true);
				behaviours.Remove (b);
			}
			c.destroyed = true;
		}

		// ---- Instantiate: a deep copy of the hierarchy, references inside pointed at the copy ----

		internal static Object Clone (Object original, Transform parent) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			List<Behaviour> wasDeferred = deferredAwake;
			deferredAwake = new List<Behaviour> ();
			GameObject copy;
			List<Behaviour> toWake;
			try {
				copy = CopyTree (source, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToList ()) {
					if (pair.Key is Component && !(pair.Key is Transform)) { CopyFields (pair.Key, pair.Value, map); }
				}
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
			}
			finally {
				toWake = deferredAwake;
				deferredAwake = wasDeferred;
			}
			if (wasDeferred != null) { wasDeferred.AddRange (toWake); } else { foreach (Behaviour b in toWake) { Wake (b); } }
			return map[original];
		}

		static GameObject CopyTree (GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject (source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isPlaceholder = source.isPlaceholder;
			copy.SetActiveSilently (source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) { continue; }
				Component cc = (Component)Activator.CreateInstance (c.GetType (), true);
				if (c is Behaviour) { ((Behaviour)cc).isEnabled = ((Behaviour)c).isEnabled; }
				copy.Attach (cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform) {
				GameObject childCopy = CopyTree (child.gameObject, map);
				childCopy.transform.SetParent (copy.transform, false);
			}
			foreach (Component c in copy.components) {
				if (!(c is Transform)) { ComponentAdded (c); }
			}
			return copy;
		}

		static readonly Assembly stubs = typeof (Engine).Assembly;

		static void CopyFields (Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType (); t != typeof (MonoBehaviour) && t != typeof (Behaviour) && t != typeof (Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined (typeof (NonSerializedAttribute), false) || typeof (Delegate).IsAssignableFrom (f.FieldType)) { continue; }
					bool serialized = t.Assembly == stubs || (f.IsPublic || f.IsDefined (typeof (SerializeField), false)) && Serializable (f.FieldType);
					if (serialized) { f.SetValue (to, CopyValue (f.GetValue (from), map)); }
				}
			}
		}

		// What Unity's serializer keeps: primitives, strings, enums, engine objects, structs, arrays and lists of them,
		// and [Serializable] classes of the game's own.
		static bool Serializable (Type t) {
			if (t.IsArray) { return Serializable (t.GetElementType ()); }
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) { return Serializable (t.GetGenericArguments ()[0]); }
			// Any struct counts here, and arrays or lists of arrays or lists pass as well; Unity's
			// serializer keeps only structs marked [Serializable] and no nested arrays or lists.
			return t.IsValueType || t == typeof (string) || typeof (Object).IsAssignableFrom (t)
				|| t.IsDefined (typeof (SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith ("System");
		}

		static object CopyValue (object value, Dictionary<Object, Object> map) {
			// A null stays null in the copy. Unity's serializer cannot keep null in a plain field
			// of a [Serializable] class of the game, so there the copy gets a new instance.
			if (value == null) { return null; }
			Type t = value.GetType ();
			if (value is Object) {
				Object mapped;
				return map.TryGetValue ((Object)value, out mapped) ? mapped : value;
			}
			if (t.IsPrimitive || t.IsEnum || value is string) { return value; }
			if (t.IsArray) {
				Array source = (Array)value;
				Array copy = Array.CreateInstance (t.GetElementType (), source.Length);
				for (int i = 0; i < source.Length; i++) { copy.SetValue (CopyValue (source.GetValue (i), map), i); }
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) {
				IList copy = (IList)Activator.CreateInstance (t);
				foreach (object item in (IList)value) { copy.Add (CopyValue (item, map)); }
				return copy;
			}
			if (t.IsValueType || Serializable (t)) {
				if (t.Namespace == "UnityEngine" && t.IsValueType) { return value; }
				object copy = t.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject (t);
				// Every instance field of a nested class or struct is copied here, private and
				// [NonSerialized] ones included, whereas Unity copies only the fields its
				// serializer keeps.
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					f.SetValue (copy, CopyValue (f.GetValue (value), map));
				}
				return copy;
			}
			return value;
		}
	}

	/// <summary>Calls a MonoBehaviour's message methods by name, as Unity does.</summary>
	internal static class Messages
	{
		static Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>> ();

		internal static MethodInfo Find (Type type, string name) {
			Dictionary<string, MethodInfo> methods;
			if (!cache.TryGetValue (type, out methods)) { cache[type] = methods = new Dictionary<string, MethodInfo> (); }
			MethodInfo method;
			if (!methods.TryGetValue (name, out method)) {
				for (Type t = type; t != null && method == null && t != typeof (MonoBehaviour); t = t.BaseType) {
					method = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where (m => m.Name == name && m.GetParameters ().Length <= 1).OrderBy (m => m.GetParameters ().Length).FirstOrDefault ();
				}
				methods[name] = method;
			}
			return method;
		}

		internal static object Invoke (Component target, string name, object value) {
			MethodInfo method = Find (target.GetType (), name);
			if (method == null) { return null; }
			ParameterInfo[] parameters = method.GetParameters ();
			if (value != null && parameters.Length == 0) {
				MethodInfo withArgument = target.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault (m => m.Name == name && m.GetParameters ().Length == 1);
				if (withArgument != null) { method = withArgument; parameters = method.GetParameters (); }
			}
			object[] args = parameters.Length == 0 ? null : new object[] { value ?? (parameters[0].HasDefaultValue ? parameters[0].DefaultValue : null) };
			try {
				return method.Invoke (target, args);
			}
			catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				throw;
			}
		}

		/// <summary>Calls the method if the target has it; a method that returns IEnumerator runs as a coroutine.</summary>
		/// <summary>An exception is logged and the caller goes on, as in Unity.</summary>
		internal static bool Call (Component target, string name, object value, bool coroutine) {
			if (Find (target.GetType (), name) == null) { return false; }
			try {
				object result = Invoke (target, name, value);
				if (result is IEnumerator && target is MonoBehaviour) { Engine.StartCoroutine ((MonoBehaviour)target, (IEnumerator)result, name); }
			}
			catch (Exception e) { Debug.LogException (e); }
			return true;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds, until;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Engine.Running running;
		internal Coroutine (Engine.Running running) { this.running = running; }
	}

	/// <summary>
	/// Only isDone is here; Unity's AsyncOperation also has progress, priority,
	/// allowSceneActivation and a completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
