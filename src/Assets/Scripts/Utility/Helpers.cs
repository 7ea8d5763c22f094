using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

// Shared maths and sprite helpers. Angles are in degrees, 0 = right (+x), counter-clockwise, as a transform's z
// rotation turns: an object rotated by z faces (its up) at z + 90.
public static class Helpers {

	// a delta-time factor: 1 at 60 frames a second, so per-frame amounts scale with the frame time
	public static float CoronaDT {
		// At 30 frames a second this gives 2, so a per-frame step is applied twice.
		get { return Time.deltaTime * 60f; }
	}

	// a length in pixels, in world units
	public static float CoronaNumber(float n) {
		return n * DeveloperSettings.goldenNumber;
	}

	// a vector of the given length pointing at the given angle
	public static Vector2 GetPower(float angle, float magnitude) {
		double r = angle * Math.PI / 180.0;
		// GetPower(90, 2) gives (0, 2), up to float rounding.
		return new Vector2((float)Math.Cos(r) * magnitude, (float)Math.Sin(r) * magnitude);
	}

	// the angle (-180..180) of the direction from one point to another
	public static float AngleOf(Vector2 from, Vector2 to) {
		return AngleOf(to - from);
	}

	public static float AngleOf(Vector2 vector) {
		// A zero vector gives 0; (0, -1) gives -90.
		return (float)(Math.Atan2(vector.y, vector.x) * 180.0 / Math.PI);
	}

	// rotates a point counter-clockwise about a pivot
	public static Vector2 RotateAboutPoint(Vector2 point, float angle, Vector2 pivot) {
		double r = angle * Math.PI / 180.0;
		float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
		Vector2 d = point - pivot;
		// Rotating (2, 0) by 90 about (1, 0) gives (1, 1).
		return new Vector2(pivot.x + d.x * cos - d.y * sin, pivot.y + d.x * sin + d.y * cos);
	}

	// how far (-180..180) angle a lies from angle b: b + SmallestAngleDiff(a, b) points as a does
	public static float SmallestAngleDiff(float a, float b) {
		// Wraps a - b: a = 10, b = 350 gives 20, not -340.
		return Mathf.DeltaAngle(b, a);
	}

	// the angle brought into 0..360
	public static float AbsAngle(float angle) {
		angle %= 360f;
		if (angle < 0f) { angle += 360f; }
		// A tiny negative angle plus 360 can round to 360f; this maps it to 0. -90 gives 270.
		return angle >= 360f ? 0f : angle;
	}

	public static float RandomAngle() {
		return UnityEngine.Random.Range(0f, 360f);
	}

	// true with the given chance (0..1)
	public static bool RandomChance(float chance) {
		return UnityEngine.Random.value < chance;
	}

	/// <summary>
	/// Max comes before min, the reverse of Mathf.Clamp.
	/// </summary>
	public static float MaxMin(float value, float max, float min) {
		return Mathf.Clamp(value, min, max);
	}

	public static void TransformRotation(Transform t, float angle) {
		Vector3 e = t.eulerAngles;
		t.eulerAngles = new Vector3(e.x, e.y, angle);
	}

	public static void SpriteAlpha(tk2dSprite sprite, float alpha) {
		Color c = sprite.color;
		c.a = alpha;
		sprite.color = c;
	}

	public static void SpriteRotation(tk2dSprite sprite, float angle) {
		Vector3 e = sprite.transform.localEulerAngles;
		sprite.transform.localEulerAngles = new Vector3(e.x, e.y, angle);
	}

	public static float GetSpriteRotation(tk2dSprite sprite) {
		return sprite.transform.localEulerAngles.z;
	}

	public static void SpriteScale(tk2dSprite sprite, float scale) {
		sprite.scale = new Vector3(scale, scale, 1f);
	}

	// stacks the layers so they are not inside each other: the first layer at the back, each next one a sub-layer
	// nearer, all of them moved zOffset nearer the camera
	public static void SortLayers(tk2dSprite[] layers, float zOffset = 0f) {
		for (int i = 0; i < layers.Length; i++) {
			Vector3 p = layers[i].transform.localPosition;
			// Three layers with increment d get z 3d, 2d and d, each less zOffset.
			layers[i].transform.localPosition = new Vector3(p.x, p.y, DeveloperSettings.subLayerZIncrements * (layers.Length - i) - zOffset);
		}
	}

	public static void ImageAlpha(this Image image, float alpha) {
		Color c = image.color;
		c.a = alpha;
		image.color = c;
	}

	public static void RandomizeArray<T>(T[] array) {
		for (int i = array.Length - 1; i > 0; i--) {
			// Int Range excludes its max, so i + 1 lets an element stay; arrays of 0 or 1 elements
			// are left alone.
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = array[i];
			array[i] = array[j];
			array[j] = swap;
		}
	}

	public static IEnumerator WaitFrames(int frames) {
		for (int i = 0; i < frames; i++) {
			yield return null;
		}
	}

	// waits on real time, so it ends while the game is paused (Time.timeScale 0)
	public static IEnumerator WaitForRealSeconds(float seconds) {
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}
}
