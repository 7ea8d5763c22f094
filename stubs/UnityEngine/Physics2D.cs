// Stand-in for Unity's 2D physics (UnityEngine): Rigidbody2D, Collider2D, BoxCollider2D, CircleCollider2D,
// Collision2D, RaycastHit2D, Joint2D/AnchoredJoint2D/HingeJoint2D, LayerMask, Physics2D. Plain: bodies move by their
// velocity, hinges hold their body, overlaps raise trigger and collision messages, rays find the nearest collider.
// No collision response. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyInterpolation2D { Interpolate }

	public struct LayerMask
	{
		/// <summary>Unity's built-in layer names; any other name is -1 (the project's own layers are not known).</summary>
		public static int NameToLayer (string layerName) {
			switch (layerName) {
			case "Default": return 0;
			case "TransparentFX": return 1;
			case "Ignore Raycast": return 2;
			case "Water": return 4;
			case "UI": return 5;
			default: return -1;
			}
		}
	}

	/// <summary>Gravity is (0, -9.81) times gravityScale; angularVelocity in degrees per second.</summary>
	public sealed class Rigidbody2D : Component
	{
		internal Vector2 force;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool freezeRotation { get; set; }
		public RigidbodyInterpolation2D interpolation { get; set; }

		public Rigidbody2D () { Physics2D.bodies.Add (this); }

		/// <summary>A force acting over the next physics step.</summary>
		public void AddForce (Vector2 force) { this.force = this.force + force; }

		internal void Move (float dt) {
			velocity = (velocity + new Vector2 (0f, -9.81f * gravityScale * dt) + force * (dt / mass)) * (1f / (1f + dt * drag));
			force = Vector2.zero;
			transform.position = transform.position + (Vector3)(velocity * dt);
			if (!freezeRotation && angularVelocity != 0f) {
				transform.rotation = Quaternion.Euler (0f, 0f, angularVelocity * dt) * transform.rotation;
			}
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }

		public Collider2D () { Physics2D.colliders.Add (this); }

		/// <summary>The nearest Rigidbody2D up the hierarchy, as Unity attaches colliders.</summary>
		internal Rigidbody2D body {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D b = Physics2D.Own<Rigidbody2D> (t.gameObject);
					if (b != null) { return b; }
				}
				return null;
			}
		}

		internal virtual Physics2D.Shape Shape () { return null; }
	}

	/// <summary>Centred on its transform (no offset), size scaled by the world scale, turned with the transform.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Physics2D.Shape Shape () {
			Vector3 scale = Physics2D.WorldScale (transform);
			Vector2 u = transform.rotation * new Vector3 (size.x * 0.5f * scale.x, 0f, 0f);
			Vector2 v = transform.rotation * new Vector3 (0f, size.y * 0.5f * scale.y, 0f);
			Vector2 c = transform.position;
			return new Physics2D.Shape { points = new[] { c + u + v, c - u + v, c - u - v, c + u - v } };
		}
	}

	/// <summary>Centred on its transform, radius scaled by the larger of the world x and y scales.</summary>
	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Physics2D.Shape Shape () {
			Vector3 scale = Physics2D.WorldScale (transform);
			return new Physics2D.Shape { centre = transform.position, radius = radius * Math.Max (Math.Abs (scale.x), Math.Abs (scale.y)) };
		}
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		/// <summary>In the connected body's local space; a world point when there is no connected body.</summary>
		public Vector2 connectedAnchor { get; set; }
	}

	/// <summary>Holds its object's Rigidbody2D at the connected anchor (the joint's own anchor is the body's origin).</summary>
	public class HingeJoint2D : AnchoredJoint2D
	{
		public HingeJoint2D () { Physics2D.hinges.Add (this); }

		internal void Hold () {
			Rigidbody2D own = Physics2D.Own<Rigidbody2D> (gameObject);
			if (own == null) { return; }
			Vector2 target = connectedAnchor, pointVelocity = Vector2.zero;
			Rigidbody2D other = connectedBody;
			if (other != null) {
				target = Physics2D.WorldPoint (other.transform, connectedAnchor);
				Vector2 r = target - (Vector2)other.transform.position;
				float w = other.angularVelocity * Mathf.Deg2Rad;
				pointVelocity = other.velocity + new Vector2 (-w * r.y, w * r.x);
			}
			own.transform.position = new Vector3 (target.x, target.y, own.transform.position.z);
			own.velocity = pointVelocity;
		}
	}

	public static class Physics2D
	{
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D> ();
		internal static readonly List<Collider2D> colliders = new List<Collider2D> ();
		internal static readonly List<HingeJoint2D> hinges = new List<HingeJoint2D> ();

		class Contact { public Collider2D a, b; public bool trigger; }
		static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact> ();

		static Physics2D () { Engine.physicsStep += Step; }

		/// <summary>A polygon (points, convex, either winding) or a circle (centre, radius) in world space.</summary>
		internal class Shape
		{
			public Vector2[] points;
			public Vector2 centre;
			public float radius;
		}

		internal static T Own<T> (GameObject go) where T : Component {
			return go.components.OfType<T> ().FirstOrDefault (c => !c.destroyed);
		}

		static bool Live (Component c) { return !c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy; }

		internal static Vector3 WorldScale (Transform t) {
			Vector3 s = t.localScale;
			for (Transform p = t.parent; p != null; p = p.parent) { s = Vector3.Scale (p.localScale, s); }
			return s;
		}

		internal static Vector2 WorldPoint (Transform t, Vector2 local) {
			return t.position + t.rotation * Vector3.Scale (WorldScale (t), local);
		}

		// ---- the step: move, hold, then overlaps ----

		static void Step (float dt) {
			bodies.RemoveAll (b => b.destroyed);
			colliders.RemoveAll (c => c.destroyed);
			hinges.RemoveAll (h => h.destroyed);
			foreach (Rigidbody2D b in bodies.ToArray ()) { if (Live (b)) { b.Move (dt); } }
			foreach (HingeJoint2D h in hinges.ToArray ()) { if (Live (h) && h.enabled) { h.Hold (); } }
			Overlaps ();
		}

		static void Overlaps () {
			List<Collider2D> live = colliders.Where (c => Live (c) && c.enabled).ToList ();
			List<Shape> shapes = live.Select (c => c.Shape ()).ToList ();
			List<Rigidbody2D> owners = live.Select (c => c.body).ToList ();
			Dictionary<(int, int), Contact> now = new Dictionary<(int, int), Contact> ();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					if ((owners[i] == null && owners[j] == null) || ReferenceEquals (owners[i], owners[j])) { continue; }
					if (shapes[i] == null || shapes[j] == null || !Overlap (shapes[i], shapes[j])) { continue; }
					Contact c = new Contact { a = live[i], b = live[j], trigger = live[i].isTrigger || live[j].isTrigger };
					now[Key (c.a, c.b)] = c;
				}
			}
			Dictionary<(int, int), Contact> before = contacts;
			contacts = now;
			foreach (KeyValuePair<(int, int), Contact> old in before) {
				Contact c;
				bool goes = !now.TryGetValue (old.Key, out c) || c.trigger != old.Value.trigger;
				if (goes && old.Value.trigger) { Both (old.Value, "OnTriggerExit2D"); }
			}
			foreach (KeyValuePair<(int, int), Contact> pair in now) {
				Contact old;
				bool stays = before.TryGetValue (pair.Key, out old) && old.trigger == pair.Value.trigger;
				if (pair.Value.trigger) { Both (pair.Value, stays ? "OnTriggerStay2D" : "OnTriggerEnter2D"); }
				else if (!stays) { Both (pair.Value, "OnCollisionEnter2D"); }
			}
		}

		static (int, int) Key (Collider2D a, Collider2D b) {
			int x = a.GetInstanceID (), y = b.GetInstanceID ();
			return x < y ? (x, y) : (y, x);
		}

		static void Both (Contact c, string message) {
			Send (c.a, c.b, message);
			Send (c.b, c.a, message);
		}

		// To the collider's object and to its body's object; disabled MonoBehaviours get the messages too, as in Unity.
		static void Send (Collider2D self, Collider2D other, string message) {
			if (self.destroyed) { return; }
			object arg = message == "OnCollisionEnter2D" ? new Collision2D { gameObject = other.gameObject } : (object)other;
			GameObject go = self.gameObject;
			Rigidbody2D owner = self.body;
			foreach (GameObject target in owner != null && owner.gameObject != go ? new[] { go, owner.gameObject } : new[] { go }) {
				if (!target.activeInHierarchy) { continue; }
				foreach (Component c in target.components.ToArray ()) {
					if (c is MonoBehaviour && !c.destroyed) { Messages.Call (c, message, arg, true); }
				}
			}
		}

		// ---- geometry ----

		static float Cross (Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
		static float Dot (Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

		static bool Overlap (Shape a, Shape b) {
			if (a.points == null && b.points == null) { return (a.centre - b.centre).magnitude <= a.radius + b.radius; }
			if (a.points != null && b.points != null) { return !Separated (a.points, b.points) && !Separated (b.points, a.points); }
			Shape polygon = a.points != null ? a : b, circle = a.points != null ? b : a;
			return Distance (polygon.points, circle.centre) <= circle.radius;
		}

		// True when an edge normal of p separates the two polygons.
		static bool Separated (Vector2[] p, Vector2[] q) {
			for (int i = 0; i < p.Length; i++) {
				Vector2 e = p[(i + 1) % p.Length] - p[i];
				Vector2 n = new Vector2 (-e.y, e.x);
				if (n.sqrMagnitude == 0f) { continue; }
				float pMin = p.Min (v => Dot (v, n)), pMax = p.Max (v => Dot (v, n));
				float qMin = q.Min (v => Dot (v, n)), qMax = q.Max (v => Dot (v, n));
				if (pMax < qMin || qMax < pMin) { return true; }
			}
			return false;
		}

		// Distance from a point to a convex polygon: 0 inside.
		static float Distance (Vector2[] p, Vector2 point) {
			bool left = false, right = false;
			float best = float.MaxValue;
			for (int i = 0; i < p.Length; i++) {
				Vector2 a = p[i], e = p[(i + 1) % p.Length] - a;
				float side = Cross (e, point - a);
				if (side > 0f) { left = true; }
				if (side < 0f) { right = true; }
				float t = e.sqrMagnitude == 0f ? 0f : Mathf.Clamp (Dot (point - a, e) / e.sqrMagnitude, 0f, 1f);
				best = Math.Min (best, (a + e * t - point).magnitude);
			}
			return left && right ? best : 0f;
		}

		// ---- queries ----

		/// <summary>The nearest collider along the ray on the mask's layers (and between the depths, by transform z),
		/// triggers included; a ray that starts inside a collider hits it at distance 0, as Unity's defaults do.</summary>
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction, float distance, int layerMask,
			float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) {
			Vector2 d = direction.normalized;
			RaycastHit2D hit = new RaycastHit2D ();
			float nearest = float.PositiveInfinity;
			foreach (Collider2D c in colliders.ToArray ()) {
				if (!Live (c) || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) { continue; }
				float z = c.transform.position.z;
				if (z < minDepth || z > maxDepth) { continue; }
				Shape s = c.Shape ();
				float t = s == null ? -1f : s.points != null ? RayPolygon (s.points, origin, d, distance) : RayCircle (s, origin, d, distance);
				if (t >= 0f && t < nearest) {
					nearest = t;
					hit = new RaycastHit2D { collider = c, point = origin + d * t, distance = t };
				}
			}
			return hit;
		}

		/// <summary>The collider holding the point that lies nearest in front of minDepth (lowest z): what a ray into the
		/// screen meets first, as Unity's mouse events find it.</summary>
		internal static Collider2D PointHit (Vector2 point, float minDepth) {
			Collider2D hit = null;
			foreach (Collider2D c in colliders.ToArray ()) {
				if (!Live (c) || !c.enabled || c.transform.position.z < minDepth) { continue; }
				Shape s = c.Shape ();
				if (s == null || (s.points != null ? Distance (s.points, point) > 0f : (point - s.centre).magnitude > s.radius)) { continue; }
				if (hit == null || c.transform.position.z < hit.transform.position.z) { hit = c; }
			}
			return hit;
		}

		// Entry distance of the ray into the polygon within maxDistance, or -1.
		static float RayPolygon (Vector2[] p, Vector2 origin, Vector2 d, float maxDistance) {
			Vector2 centre = Vector2.zero;
			foreach (Vector2 v in p) { centre = centre + v * (1f / p.Length); }
			float enter = 0f, exit = maxDistance;
			for (int i = 0; i < p.Length; i++) {
				Vector2 a = p[i], e = p[(i + 1) % p.Length] - a;
				Vector2 n = new Vector2 (e.y, -e.x);
				if (n.sqrMagnitude == 0f) { continue; }
				if (Dot (n, centre - a) > 0f) { n = -n; }
				float along = Dot (n, d), room = Dot (n, a - origin);
				if (along == 0f) {
					if (room < 0f) { return -1f; }
				}
				else if (along > 0f) { exit = Math.Min (exit, room / along); }
				else { enter = Math.Max (enter, room / along); }
				if (enter > exit) { return -1f; }
			}
			return enter;
		}

		static float RayCircle (Shape s, Vector2 origin, Vector2 d, float maxDistance) {
			Vector2 m = origin - s.centre;
			float c = Dot (m, m) - s.radius * s.radius;
			if (c <= 0f) { return 0f; }
			float b = Dot (m, d), disc = b * b - c;
			if (disc < 0f) { return -1f; }
			float t = -b - (float)Math.Sqrt (disc);
			return t >= 0f && t <= maxDistance ? t : -1f;
		}
	}
}
