// Stand-in for Unity's object model (UnityEngine): Object with "destroyed equals null", GameObject, Component,
// Behaviour, MonoBehaviour, Transform, the inspector attributes. Written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps Unity's object model in plain C#: a destroyed object compares equal to null and is
	/// false as a bool, each GameObject keeps its Transform as its first component, and creation,
	/// activation, enabling and destruction are reported to Engine. Unlike Unity, lookups on
	/// Transform.Find paths and on the placeholder objects it makes fill in what is missing instead
	/// of giving null.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage (AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage (AttributeTargets.Field)] public class HideInInspector : Attribute { }
	/// <summary>
	/// The header and tooltip texts are dropped in this stub, while Unity's HeaderAttribute and
	/// TooltipAttribute keep them in public header and tooltip fields.
	/// </summary>
	[AttributeUsage (AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute { public readonly Type type; public RequireComponent (Type type) { this.type = type; } }
	[AttributeUsage (AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute (string tooltip) { } }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID () { return id; }

		static bool IsNull (Object o) { return ReferenceEquals (o, null) || o.destroyed; }

		public static bool operator == (Object a, Object b) {
			bool aNull = IsNull (a), bNull = IsNull (b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !IsNull (o); }
		public override bool Equals (object other) { return other is Object ? this == (Object)other : other == null && IsNull (this); }
		public override int GetHashCode () { return id; }
		public override string ToString () { return name; }

		public static void Destroy (Object obj) { Destroy (obj, 0f); }
		public static void Destroy (Object obj, float t) { if (obj) { Engine.ScheduleDestroy (obj, t); } }

		public static void DontDestroyOnLoad (Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) { go.SetScene (Engine.dontDestroyOnLoad); }
		}

		public static T[] FindObjectsOfType<T> () where T : Object {
			return Engine.gameObjects.Where (g => !g.isAsset && g.activeInHierarchy)
				.SelectMany (g => g.components.OfType<T> ()).Where (c => c).ToArray ();
		}

		public static T Instantiate<T> (T original) where T : Object {
			return (T)Engine.Clone (original, null);
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			T copy = Instantiate (original);
			Transform t = copy is GameObject ? ((GameObject)(Object)copy).transform : ((Component)(Object)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal SceneData scene;
		internal bool isAsset, isPlaceholder;
		bool active = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject () : this ("New Game Object") { }

		public GameObject (string name) {
			this.name = name;
			isAsset = Engine.buildingAssets;
			scene = Engine.CreationScene;
			Attach (new Transform ());
			Engine.gameObjects.Add (this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal void SetActiveSilently (bool value) { active = value; }

		internal void SetScene (SceneData newScene) {
			scene = newScene;
			foreach (Transform child in transform) { child.gameObject.SetScene (newScene); }
		}

		internal void Attach (Component c) {
			c.gameObject = this;
			components.Add (c);
		}

		public T AddComponent<T> () where T : Component, new () {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type type) {
			foreach (RequireComponent required in type.GetCustomAttributes (typeof (RequireComponent), true)) {
				if (!components.Any (other => required.type.IsInstanceOfType (other))) { AddComponent (required.type); }
			}
			Component c = (Component)Activator.CreateInstance (type, true);
			Attach (c);
			Engine.ComponentAdded (c);
			return c;
		}

		public T GetComponent<T> () {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) { return (T)(object)c; }
			}
			// On a placeholder object, a missing non-abstract component is added and returned,
			// whereas Unity's GetComponent gives null when no such component is attached.
			if (isPlaceholder && typeof (Component).IsAssignableFrom (typeof (T)) && !typeof (T).IsAbstract) {
				return (T)(object)AddComponent (typeof (T));
			}
			return default (T);
		}

		public T GetComponentInChildren<T> () {
			return GetComponentsInChildren<T> ().FirstOrDefault ();
		}

		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T> (false); }

		public T[] GetComponentsInChildren<T> (bool includeInactive) {
			List<T> found = new List<T> ();
			Collect (found, includeInactive);
			return found.ToArray ();
		}

		void Collect<T> (List<T> found, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) { return; }
			foreach (Component c in components) {
				if (c is T && !c.destroyed) { found.Add ((T)(object)c); }
			}
			foreach (Transform child in transform) { child.gameObject.Collect (found, includeInactive); }
		}

		public void SetActive (bool value) {
			if (value == active) { return; }
			active = value;
			if (value) { Engine.Activated (this); } else { Engine.Deactivated (this); }
		}

		public bool CompareTag (string compareTag) { return tag == compareTag; }

		public void SendMessage (string methodName) { SendMessage (methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options); }

		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			if (!activeInHierarchy) { return; }
			bool received = false;
			foreach (Component c in components.ToArray ()) {
				if (c is MonoBehaviour && !c.destroyed) { received |= Messages.Call (c, methodName, value, true); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage (string methodName, SendMessageOptions options) { BroadcastMessage (methodName, null, options); }

		public void BroadcastMessage (string methodName, object value, SendMessageOptions options) {
			if (!activeInHierarchy) { return; }
			SendMessage (methodName, value, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transform) { child.gameObject.BroadcastMessage (methodName, value, SendMessageOptions.DontRequireReceiver); }
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public bool CompareTag (string tag) { return gameObject.CompareTag (tag); }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return gameObject.GetComponentsInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return gameObject.GetComponentsInChildren<T> (includeInactive); }
		public void SendMessage (string methodName) { gameObject.SendMessage (methodName); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { gameObject.SendMessage (methodName, value, options); }
		public void BroadcastMessage (string methodName, SendMessageOptions options) { gameObject.BroadcastMessage (methodName, options); }
		public void BroadcastMessage (string methodName, object value, SendMessageOptions options) { gameObject.BroadcastMessage (methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool awoken, started, onEnableCalled;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (value == isEnabled) { return; }
				isEnabled = value;
				Engine.EnabledChanged (this);
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print (object message) { Debug.Log (message); }

		public Coroutine StartCoroutine (IEnumerator routine) { return Engine.StartCoroutine (this, routine, null); }

		public Coroutine StartCoroutine (string methodName) { return StartCoroutine (methodName, null); }

		public Coroutine StartCoroutine (string methodName, object value) {
			IEnumerator routine = Messages.Invoke (this, methodName, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine (this, routine, methodName);
		}

		public void StopCoroutine (IEnumerator routine) { Engine.StopCoroutines (this, c => c.root == routine); }
		public void StopCoroutine (string methodName) { Engine.StopCoroutines (this, c => c.methodName == methodName); }
	}

	public sealed class Transform : Component, IEnumerable
	{
		Vector3 position0 = Vector3.zero;
		Quaternion rotation0 = Quaternion.identity;
		Vector3 scale0 = Vector3.one;
		Transform parent0;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition { get { return position0; } set { position0 = value; } }
		public Quaternion localRotation { get { return rotation0; } set { rotation0 = value; } }
		public Vector3 localScale { get { return scale0; } set { scale0 = value; } }
		public Vector3 localEulerAngles { get { return rotation0.eulerAngles; } set { rotation0 = Quaternion.Euler (value); } }

		public Vector3 position {
			get { return parent0 == null ? position0 : parent0.TransformPoint (position0); }
			set { position0 = parent0 == null ? value : parent0.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return parent0 == null ? rotation0 : parent0.rotation * rotation0; }
			set { rotation0 = parent0 == null ? value : Quaternion.Inverse (parent0.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// Private in this stub, whereas Unity's Transform exposes lossyScale publicly; likewise
		/// TransformPoint and InverseTransformPoint below cannot be called from game code here.
		/// </summary>
		Vector3 lossyScale { get { return parent0 == null ? scale0 : Vector3.Scale (parent0.lossyScale, scale0); } }

		Vector3 TransformPoint (Vector3 point) {
			Vector3 p = rotation0 * Vector3.Scale (scale0, point) + position0;
			return parent0 == null ? p : parent0.TransformPoint (p);
		}

		Vector3 InverseTransformPoint (Vector3 point) {
			Vector3 p = (parent0 == null ? point : parent0.InverseTransformPoint (point)) - position0;
			p = Quaternion.Inverse (rotation0) * p;
			return new Vector3 (Divide (p.x, scale0.x), Divide (p.y, scale0.y), Divide (p.z, scale0.z));
		}

		static float Divide (float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform parent { get { return parent0; } set { SetParent (value, true); } }

		public void SetParent (Transform newParent) { SetParent (newParent, true); }

		public void SetParent (Transform newParent, bool worldPositionStays) {
			if (newParent == parent0) { return; }
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			if (parent0 != null) { parent0.children.Remove (this); }
			parent0 = newParent;
			if (newParent != null) {
				newParent.children.Add (this);
				gameObject.SetScene (newParent.gameObject.scene);
				gameObject.isAsset = newParent.gameObject.isAsset;
			}
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				scale0 = new Vector3 (Divide (worldScale.x, parentScale.x), Divide (worldScale.y, parentScale.y), Divide (worldScale.z, parentScale.z));
			}
			if (!wasActive && gameObject.activeInHierarchy) { Engine.Activated (gameObject); }
			else if (wasActive && !gameObject.activeInHierarchy) { Engine.Deactivated (gameObject); }
		}

		public void Rotate (Vector3 eulers) { rotation0 = rotation0 * Quaternion.Euler (eulers); }

		public void Rotate (Vector3 axis, float angle) {
			Vector3 n = axis * (1f / axis.magnitude);
			float s = (float)Math.Sin (angle * Math.PI / 360.0);
			rotation0 = rotation0 * new Quaternion (n.x * s, n.y * s, n.z * s, (float)Math.Cos (angle * Math.PI / 360.0));
		}

		public void Translate (Vector3 translation) { position = position + rotation * translation; }
		public void Translate (float x, float y, float z) { Translate (new Vector3 (x, y, z)); }

		// A child that the scene composition does not hold is handed out as a blank placeholder.
		public Transform Find (string path) {
			Transform current = this;
			foreach (string part in path.Split ('/')) {
				Transform next = current.children.FirstOrDefault (c => c.gameObject.name == part && !c.destroyed);
				// Where Unity's Find gives null for a missing child, this stub makes a placeholder
				// and parents it with its local values kept, so the remaining parts of the path
				// are looked up under it.
				if (next == null) {
					GameObject blank = new GameObject (part);
					blank.isPlaceholder = true;
					blank.transform.SetParent (current, false);
					next = blank.transform;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild (string path) { return Find (path); }

		public bool IsChildOf (Transform ancestor) {
			for (Transform t = this; t != null; t = t.parent0) { if (t == ancestor) { return true; } }
			return false;
		}

		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}
}
