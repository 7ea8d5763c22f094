// The start: does the engine's part. Loads the first scene, then reads commands on standard input and runs frames
// at 60 a second of game time. Commands: press/release/tap <button>, axis <name> <value>, mouse <x> <y>,
// mousedown, mouseup, click, suspend, resume (the app), wait <seconds>, screen, quit. Lines starting with # are comments.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Registers the scenes before the first load. One frame runs before any command is read, so the
/// first scene is in play before input arrives.
/// </summary>
static class Program
{
	static void Main () {
		Composition.AddScenes ();
		SceneManager.LoadScene (Composition.firstScene);
		Engine.Frame ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			// Empty entries are dropped, so doubled spaces are ignored. `rest` rejoins the
			// remaining words with single spaces, so a button name can contain spaces: "press Fire
			// 1" sets "Fire 1".
			string[] words = line.Trim ().Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith ("#")) { continue; }
			string rest = string.Join (" ", words.Skip (1));
			switch (words[0]) {
			case "press": Input.SetButton (rest, true); Engine.Frame (); break;
			case "release": Input.SetButton (rest, false); Engine.Frame (); break;
			// The press and the release run on separate frames, so the button is down for exactly
			// one frame.
			case "tap": Input.SetButton (rest, true); Engine.Frame (); Input.SetButton (rest, false); Engine.Frame (); break;
			// The last word is the value and every word between is the axis name. For example,
			// "axis Mouse X 0.5" has four words: Take(2) after the first gives "Mouse X", and the
			// value is 0.5.
			case "axis": Input.SetAxis (string.Join (" ", words.Skip (1).Take (words.Length - 2)), Number (words[words.Length - 1])); Engine.Frame (); break;
			case "mouse": Input.mousePosition = new Vector3 (Number (words[1]), Number (words[2]), 0f); Engine.Frame (); break;
			case "mousedown": Input.SetMouseButton (0, true); Engine.Frame (); break;
			case "mouseup": Input.SetMouseButton (0, false); Engine.Frame (); break;
			case "click": Input.SetMouseButton (0, true); Engine.Frame (); Input.SetMouseButton (0, false); Engine.Frame (); break;
			case "suspend": Engine.ApplicationPause (true); Engine.Frame (); break;
			case "resume": Engine.ApplicationPause (false); Engine.Frame (); break;
			// No extra frame is run here; Engine.Seconds advances game time by the given amount.
			case "wait": Engine.Seconds (Number (rest)); break;
			case "screen": Screen (); break;
			// Returns straight away, so the call after the loop is reached only when input ends.
			case "quit": Engine.ApplicationQuit (); return;
			default: Console.WriteLine ("unknown command: " + line); break;
			}
		}
		Engine.ApplicationQuit ();
	}

	/// <summary>
	/// Uses the invariant culture, so "0.5" parses the same whatever the machine's locale.
	/// </summary>
	static float Number (string text) { return float.Parse (text, CultureInfo.InvariantCulture); }

	static void Screen () {
		Console.WriteLine ("scene " + SceneManager.GetActiveScene ().name + ", time " + Time.time.ToString ("F2", CultureInfo.InvariantCulture));
		// Lists only texts that are active and enabled, not fully transparent, and not empty.
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text> ().Where (t => t.isActiveAndEnabled && t.color.a > 0f && !string.IsNullOrEmpty (t.text))) {
			Console.WriteLine ("  text " + text.name + ": " + text.text);
		}
		// A TextMesh has no enabled flag, so the check here is whether its object is active in the
		// hierarchy.
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh> ().Where (t => t.gameObject.activeInHierarchy && t.color.a > 0f && !string.IsNullOrEmpty (t.text))) {
			Console.WriteLine ("  text " + text.name + ": " + text.text);
		}
		if (HopikoMenu.menu && HopikoMenu.menu.CurrentSelected) {
			Console.WriteLine ("  selected " + HopikoMenu.menu.CurrentSelected.name);
		}
		Console.WriteLine ("  camera at " + Camera.main.transform.position);
		if (Level.level && Level.level.CurrentPlayer) {
			Console.WriteLine ("  player at " + Level.level.CurrentPlayer.transform.position);
		}
		// Without a current player, `level` is null and the filter below rejects every platform.
		// With one, only platforms under the current level object are listed.
		GameObject level = Level.level && Level.level.CurrentPlayer ? Level.level.CurrentLevelObject : null;
		foreach (PlatformProperties platform in UnityEngine.Object.FindObjectsOfType<PlatformProperties> ().Where (p => level && p.transform.IsChildOf (level.transform))) {
			Console.WriteLine ("  platform " + platform.name + " at " + platform.transform.position);
		}
	}
}
