// Stand-in for Unity's value types (UnityEngine): Vector2/3, Quaternion, Mathf, Color, Random, Rect.
// Written from the game's calls; the maths is exact and follows Unity's documented behaviour.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2 (0f, 0f); } }
		public static Vector2 one { get { return new Vector2 (1f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y); } }
		public Vector2 normalized {
			get {
				float m = magnitude;
				return m > 1E-05f ? new Vector2 (x / m, y / m) : zero;
			}
		}

		public static float Distance (Vector2 a, Vector2 b) { return (a - b).magnitude; }

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator - (Vector2 a) { return new Vector2 (-a.x, -a.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static bool operator == (Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator != (Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0f); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }

		public override bool Equals (object other) { return other is Vector2 && x.Equals (((Vector2)other).x) && y.Equals (((Vector2)other).y); }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2); }
		public override string ToString () {
			return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float this[int index] {
			get { return index == 0 ? x : index == 1 ? y : index == 2 ? z : throw new IndexOutOfRangeException ("Invalid Vector3 index!"); }
			set { if (index == 0) { x = value; } else if (index == 1) { y = value; } else if (index == 2) { z = value; } else { throw new IndexOutOfRangeException ("Invalid Vector3 index!"); } }
		}

		public static Vector3 zero { get { return new Vector3 (0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3 (1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3 (0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3 (0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3 (-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3 (1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3 (0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3 (0f, 0f, -1f); } }

		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }

		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		internal static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude * (a - b).magnitude < 9.99999944E-11f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals (object other) { return other is Vector3 && this == (Vector3)other; }
		public override int GetHashCode () { return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2); }
		public override string ToString () {
			return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion (0f, 0f, 0f, 1f); } }

		static Quaternion Axis (float angleDeg, float ax, float ay, float az) {
			double half = angleDeg * Math.PI / 360.0;
			float s = (float)Math.Sin (half);
			return new Quaternion (ax * s, ay * s, az * s, (float)Math.Cos (half));
		}

		// Unity applies z, then x, then y.
		public static Quaternion Euler (float x, float y, float z) {
			return Axis (y, 0f, 1f, 0f) * Axis (x, 1f, 0f, 0f) * Axis (z, 0f, 0f, 1f);
		}

		public static Quaternion Euler (Vector3 euler) { return Euler (euler.x, euler.y, euler.z); }

		internal static Quaternion Inverse (Quaternion q) { return new Quaternion (-q.x, -q.y, -q.z, q.w); }

		public Vector3 eulerAngles {
			get {
				// Inverse of Euler: rotation matrix of a ZXY rotation.
				double sinX = 2.0 * (w * x - y * z);
				double ex = Math.Abs (sinX) >= 1.0 ? Math.Sign (sinX) * Math.PI / 2.0 : Math.Asin (sinX);
				double ey, ez;
				if (Math.Abs (sinX) < 0.9999999) {
					ey = Math.Atan2 (2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
					ez = Math.Atan2 (2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				} else {
					ey = Math.Atan2 (-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
					ez = 0.0;
				}
				return new Vector3 (Wrap (ex), Wrap (ey), Wrap (ez));
			}
		}

		static float Wrap (double rad) {
			double deg = rad * 180.0 / Math.PI;
			deg %= 360.0;
			if (deg < 0) { deg += 360.0; }
			return (float)deg;
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion (v.x, v.y, v.z, 0f) * Inverse (q);
			return new Vector3 (r.x, r.y, r.z);
		}

		public override string ToString () {
			return string.Format (CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;

		public static float Abs (float f) { return Math.Abs (f); }
		public static float Ceil (float f) { return (float)Math.Ceiling (f); }
		public static float Cos (float f) { return (float)Math.Cos (f); }
		public static float Sign (float f) { return f >= 0f ? 1f : -1f; }
		public static float Round (float f) { return (float)Math.Round (f, MidpointRounding.ToEven); }
		public static int RoundToInt (float f) { return (int)Math.Round (f, MidpointRounding.ToEven); }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static float Max (float a, float b) { return a > b ? a : b; }
		public static float Min (float a, float b) { return a < b ? a : b; }
		public static int Min (int a, int b) { return a < b ? a : b; }
		public static float Clamp (float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp (int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		static float Clamp01 (float value) { return Clamp (value, 0f, 1f); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
		public static float InverseLerp (float a, float b, float value) { return a != b ? Clamp01 ((value - a) / (b - a)) : 0f; }

		static float Repeat (float t, float length) { return Clamp (t - (float)Math.Floor (t / length) * length, 0f, length); }

		public static float DeltaAngle (float current, float target) {
			float delta = Repeat (target - current, 360f);
			if (delta > 180f) { delta -= 360f; }
			return delta;
		}

		public static float LerpAngle (float a, float b, float t) {
			return a + DeltaAngle (a, b) * Clamp01 (t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1f) { }

		public static Color black { get { return new Color (0f, 0f, 0f, 1f); } }
		public static Color blue { get { return new Color (0f, 0f, 1f, 1f); } }
		public static Color clear { get { return new Color (0f, 0f, 0f, 0f); } }
		public static Color gray { get { return new Color (0.5f, 0.5f, 0.5f, 1f); } }
		public static Color green { get { return new Color (0f, 1f, 0f, 1f); } }
		public static Color magenta { get { return new Color (1f, 0f, 1f, 1f); } }
		public static Color red { get { return new Color (1f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color (1f, 1f, 1f, 1f); } }
		public static Color yellow { get { return new Color (1f, 0.921568632f, 0.0156862754f, 1f); } }

		public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }

		public static Color Lerp (Color a, Color b, float t) {
			t = Mathf.Clamp (t, 0f, 1f);
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		/// <summary>
		/// Components are compared exactly here, while Unity's Color equality compares them as a
		/// Vector4 and so tolerates tiny differences.
		/// </summary>
		public static bool operator == (Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator != (Color x, Color y) { return !(x == y); }
		public override bool Equals (object other) { return other is Color && this == (Color)other; }
		public override int GetHashCode () { return r.GetHashCode () ^ (g.GetHashCode () << 2) ^ (b.GetHashCode () >> 2) ^ (a.GetHashCode () >> 1); }
		public override string ToString () {
			return string.Format (CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Random
	{
		static System.Random random = new System.Random ();

		// A fresh world (Engine.Reset, between tests) draws the same numbers every time.
		internal static void Reset () { random = new System.Random (0); }

		public static float value { get { return (float)random.NextDouble (); } }

		// The float form includes max, the int form excludes it.
		public static float Range (float min, float max) { return min + (max - min) * (float)(random.Next (0, 16777217) / 16777216.0); }
		public static int Range (int min, int max) { return max > min ? random.Next (min, max) : min; }

		public static Vector3 onUnitSphere {
			get {
				double zz = 2.0 * random.NextDouble () - 1.0, phi = 2.0 * Math.PI * random.NextDouble (), s = Math.Sqrt (1.0 - zz * zz);
				return new Vector3 ((float)(s * Math.Cos (phi)), (float)(s * Math.Sin (phi)), (float)zz);
			}
		}
	}
}
