// Stand-in for iTween. Written from the game's calls: each tween is an iTween component on the tweened object that,
// after its delay, interpolates position/scale/rotation (or a float/Color value) over game time with its easing,
// sends onupdate each frame (ValueTo: with the value) and oncomplete (with oncompleteparams) at the end by
// SendMessage to their targets (the tweened object by default), then removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs each tween as a component on the tweened object: Launch cleans the arguments, records them
/// in tweens and adds the component; Update waits out the delay; Begin takes the start values and
/// makes same-kind tweens give way; then each frame the eased value is applied and messaged until
/// Dispose.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only five ease types exist here, while real iTween also has cubic, sine, bounce, elastic,
	/// spring and others, so any of those names makes Enum.Parse throw in this stub.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutExpo }

	// The argument tables of the tweens that have not ended.
	public static List<Hashtable> tweens = new List<Hashtable> ();

	enum Kind { Move, Scale, Rotate, Value }

	Kind kind;
	Hashtable args;
	float delay, duration, clock;
	EaseType easeType;
	bool isLocal, begun, disposed;
	object from, to;

	public static Hashtable Hash (params object[] args) {
		if (args.Length % 2 != 0) {
			Debug.LogError ("iTween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable table = new Hashtable (args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) { table[args[i]] = args[i + 1]; }
		return table;
	}

	public static void MoveTo (GameObject target, Hashtable args) { Launch (target, args, Kind.Move); }
	public static void ScaleTo (GameObject target, Hashtable args) { Launch (target, args, Kind.Scale); }
	public static void RotateTo (GameObject target, Hashtable args) { Launch (target, args, Kind.Rotate); }
	public static void ScaleTo (GameObject target, Vector3 scale, float time) { ScaleTo (target, Hash ("scale", scale, "time", time)); }
	public static void RotateTo (GameObject target, Vector3 rotation, float time) { RotateTo (target, Hash ("rotation", rotation, "time", time)); }

	public static void ValueTo (GameObject target, Hashtable args) {
		args = Clean (args);
		object a = args["from"], b = args["to"];
		// Only float and Color are accepted here, while real iTween's ValueTo also tweens Vector2,
		// Vector3 and Rect.
		if (!args.Contains ("onupdate") || a == null || b == null || a.GetType () != b.GetType () || !(a is float || a is Color)) {
			Debug.LogError ("iTween Error: ValueTo() needs an 'onupdate' and a 'from' and 'to' of one type (float or Color)!");
			return;
		}
		Launch (target, args, Kind.Value);
	}

	public static void Stop (GameObject target) {
		foreach (iTween tween in On (target)) { tween.Dispose (); }
	}

	public static void Stop (GameObject target, bool includechildren) {
		Stop (target);
		if (includechildren) {
			foreach (Transform child in target.transform) { Stop (child.gameObject, true); }
		}
	}

	public static void Pause () { SetPaused (true); }
	public static void Resume () { SetPaused (false); }

	static void SetPaused (bool paused) {
		foreach (Hashtable table in tweens.ToArray ()) {
			GameObject target = table["target"] as GameObject;
			if (target) {
				foreach (iTween tween in On (target)) { tween.enabled = !paused; }
			}
		}
	}

	static List<iTween> On (GameObject target) {
		List<iTween> found = new List<iTween> ();
		foreach (Component c in target.components) {
			iTween tween = c as iTween;
			if (tween != null && !tween.disposed) { found.Add (tween); }
		}
		return found;
	}

	// Keys are read in lower case; ints and doubles as floats.
	static Hashtable Clean (Hashtable args) {
		Hashtable clean = new Hashtable (args.Count);
		foreach (DictionaryEntry entry in args) {
			object value = entry.Value;
			if (value is int) { value = (float)(int)value; } else if (value is double) { value = (float)(double)value; }
			clean[entry.Key.ToString ().ToLowerInvariant ()] = value;
		}
		return clean;
	}

	static void Launch (GameObject target, Hashtable args, Kind kind) {
		args = Clean (args);
		args["target"] = target;
		tweens.Add (args);
		iTween tween = (iTween)target.AddComponent (typeof (iTween));
		tween.kind = kind;
		tween.args = args;
		// A "speed" argument is ignored in this stub, unlike real iTween, which derives the time
		// from it.
		tween.duration = args.Contains ("time") ? (float)args["time"] : 1f;
		tween.delay = args.Contains ("delay") ? (float)args["delay"] : 0f;
		tween.isLocal = args.Contains ("islocal") && (bool)args["islocal"];
		object ease = args["easetype"];
		tween.easeType = ease is EaseType ? (EaseType)ease
			: ease is string ? (EaseType)Enum.Parse (typeof (EaseType), (string)ease)
			: kind == Kind.Value ? EaseType.linear : EaseType.easeOutExpo;
	}

	void Update () {
		if (disposed) { return; }
		// Always game time and a single run, since "ignoretimescale" and "looptype" are ignored
		// here, unlike real iTween.
		clock += Time.deltaTime;
		if (clock + 1E-05f < delay) { return; }
		if (!begun) {
			Begin ();
			if (disposed) { return; }
		}
		float percent = duration > 0f ? (clock - delay) / duration : 1f;
		bool done = percent >= 1f - 1E-05f;
		object value = Apply (done ? 1f : Ease (easeType, percent));
		Send ("onupdate", kind == Kind.Value ? value : args["onupdateparams"]);
		if (done) {
			Dispose ();
			Send ("oncomplete", args["oncompleteparams"]);
		}
	}

	// Takes the start values when the delay is over; a running tween of the same kind on this object gives way to
	// this one, unless both have the same arguments (then this one is dropped).
	void Begin () {
		begun = true;
		if (kind != Kind.Value) {
			foreach (iTween other in On (gameObject)) {
				if (other == this || !other.begun || other.kind != kind) { continue; }
				if (SameArguments (other.args)) { Dispose (); return; }
				other.Dispose ();
			}
		}
		Transform t = transform;
		switch (kind) {
		case Kind.Move:
			from = isLocal ? t.localPosition : t.position;
			to = Target ((Vector3)from, "position");
			break;
		case Kind.Scale:
			from = t.localScale;
			to = Target (t.localScale, "scale");
			break;
		case Kind.Rotate:
			Vector3 start = isLocal ? t.localEulerAngles : t.eulerAngles;
			Vector3 end = Target (start, "rotation");
			from = start;
			to = new Vector3 (start.x + Mathf.DeltaAngle (start.x, end.x), start.y + Mathf.DeltaAngle (start.y, end.y), start.z + Mathf.DeltaAngle (start.z, end.z));
			break;
		default:
			from = args["from"];
			to = args["to"];
			break;
		}
	}

	Vector3 Target (Vector3 current, string key) {
		Vector3 target = args.Contains (key) ? (Vector3)args[key] : current;
		if (args.Contains ("x")) { target.x = (float)args["x"]; }
		if (args.Contains ("y")) { target.y = (float)args["y"]; }
		if (args.Contains ("z")) { target.z = (float)args["z"]; }
		return target;
	}

	bool SameArguments (Hashtable other) {
		if (other.Count != args.Count) { return false; }
		foreach (DictionaryEntry entry in args) {
			if (!other.Contains (entry.Key) || !Equals (other[entry.Key], entry.Value)) { return false; }
		}
		return true;
	}

	// e is the eased progress; at 1 the end value is set exactly.
	object Apply (float e) {
		if (from is float) { return e >= 1f ? to : (float)from + ((float)to - (float)from) * e; }
		if (from is Color) {
			if (e >= 1f) { return to; }
			Color a = (Color)from, b = (Color)to;
			return new Color (a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		}
		Vector3 value = e >= 1f ? (Vector3)to : (Vector3)from + ((Vector3)to - (Vector3)from) * e;
		Transform t = transform;
		switch (kind) {
		case Kind.Move: if (isLocal) { t.localPosition = value; } else { t.position = value; } break;
		case Kind.Scale: t.localScale = value; break;
		case Kind.Rotate: if (isLocal) { t.localEulerAngles = value; } else { t.eulerAngles = value; } break;
		}
		return value;
	}

	static float Ease (EaseType type, float t) {
		switch (type) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2f - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeOutExpo: return 1f - (float)Math.Pow (2.0, -10.0 * t);
		default: return t;
		}
	}

	void Send (string callback, object value) {
		string method = args[callback] as string;
		if (method == null) { return; }
		GameObject receiver = args[callback + "target"] as GameObject ?? gameObject;
		if (receiver) { receiver.SendMessage (method, value, SendMessageOptions.DontRequireReceiver); }
	}

	void OnDestroy () { tweens.Remove (args); }

	void Dispose () {
		disposed = true;
		tweens.Remove (args);
		Destroy (this);
	}
}
