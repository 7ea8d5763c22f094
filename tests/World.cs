using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world with its own data folder; the game's scenes are registered.</summary>
public abstract class World : IDisposable
{
	/// <summary>
	/// Each test gets its own folder, so saves and achievements from one test never reach another.
	/// </summary>
	protected readonly string dataFolder = Path.Combine (Path.GetTempPath (), "hopiko-test-" + Guid.NewGuid ().ToString ("N"));

	protected World () {
		// The variable is set before Engine.Reset, so the game reads and writes only this folder.
		Environment.SetEnvironmentVariable ("HOPIKO_DATA", dataFolder);
		Engine.Reset ();
		Composition.AddScenes ();
	}

	public void Dispose () {
		Engine.Reset ();
		// The delete is recursive, because the game creates subfolders such as Steam.
		if (Directory.Exists (dataFolder)) { Directory.Delete (dataFolder, true); }
	}

	/// <summary>Loads the gameplay scene as the game does and waits until the menu has opened its first screen.</summary>
	protected static void LoadGameplay () {
		SceneManager.LoadScene ("gameplay");
		Engine.Seconds (3f);
	}

	protected const string Horizontal = "Keyboard LeftStickHorizontal", Vertical = "Keyboard LeftStickVertical";

	protected static PlayerScript Player { get { return Level.level.CurrentPlayer.GetComponent<PlayerScript> (); } }

	/// <summary>Picks the demo menu's run at index as a person does and waits until the player stands on its start.</summary>
	protected static PlayerScript StartDemoRun (int index) {
		LoadGameplay ();
		// Each stick-down moves one item from the first, so an index of 0 picks the first run.
		for (int i = 0; i < index; i++) { Stick (Vertical, -1f); }
		Tap ("Keyboard South");
		Engine.Seconds (3.5f);
		return Player;
	}

	/// <summary>Runs frames until the current level's player has spawned and may jump (Level.levelInPlayDelegate).</summary>
	protected static PlayerScript InPlay () {
		bool inPlay = false;
		Action mark = () => inPlay = true;
		Level.level.levelInPlayDelegate += mark;
		// The 1200-frame limit turns a level that never comes into play into a failed assert
		// instead of a hang.
		for (int i = 0; i < 1200 && !inPlay; i++) { Engine.Frame (); }
		// The listener is removed so later levels coming into play do not touch this closure.
		Level.level.levelInPlayDelegate -= mark;
		Assert.True (inPlay, "no player came into play");
		return Level.level.CurrentPlayer.GetComponent<PlayerScript> ();
	}

	/// <summary>After a death: waits for the death screen, restarts with the stick as a player does, and returns the
	/// new player once it is in play.</summary>
	protected static PlayerScript Restart () {
		Engine.Seconds (1f);
		Stick (Horizontal, 1f);
		return InPlay ();
	}

	/// <summary>Builds a run straight through Level, as the menu does, and waits until its player has spawned.</summary>
	protected static PlayerScript BuildRun (int stage, int run) {
		LoadGameplay ();
		Level.level.InstantiateRun (stage, run);
		Engine.Seconds (2f);
		return Player;
	}

	/// <summary>Runs a test behind the demo gate (the shipped build keeps isDemo true).</summary>
	protected static void BehindTheDemoGate (Action test) {
		bool demo = DeveloperSettings.isDemo;
		// The finally block restores the flag even when an assert throws, so later tests see the
		// demo again.
		DeveloperSettings.isDemo = false;
		try { test (); }
		finally { DeveloperSettings.isDemo = demo; }
	}

	/// <summary>Submits a finished run as Level.CompleteRun does.</summary>
	protected static void Finish (int stage, int run, float time = 20f, int deaths = 0, bool parred = false, bool gameboy = false) {
		Statistics.instance.SubmitNewRunStatistics (new Statistics.RunStatistic {
			stageRun = new Vector2 (stage, run), bestTime = time, numberOfDeaths = deaths,
			parred = parred, gameboy = gameboy, replayData = string.Empty });
	}

	/// <summary>Clicks the item's centre with the mouse: canvas units are screen pixels from the screen's centre.</summary>
	protected static void Click (Transform item) {
		// Integer halves give the centre, (960, 540) on 1920 by 1080. An item at (100, -50) inside
		// a panel at (0, 200) is clicked at (1060, 690).
		Vector3 at = new Vector3 (Screen.width / 2, Screen.height / 2, 0f);
		for (Transform t = item; t.name != "Canvas"; t = t.parent) { at += t.localPosition; }
		Input.mousePosition = at;
		Engine.Frame ();
		// The mouse moves one frame before the press, and the release comes on the frame after it,
		// so the pointer is over the item when pressed.
		Input.SetMouseButton (0, true);
		Engine.Frame ();
		Input.SetMouseButton (0, false);
		Engine.Frame ();
	}

	protected static void Tap (string button) {
		// The button is held for exactly one frame, so it counts as a single press.
		Input.SetButton (button, true);
		Engine.Frame ();
		Input.SetButton (button, false);
		Engine.Frame ();
	}

	protected static void Stick (string axis, float value) {
		// The axis is set for one frame and then zeroed, so each call moves a selection by one
		// step.
		Input.SetAxis (axis, value);
		Engine.Frame ();
		Input.SetAxis (axis, 0f);
		Engine.Frame ();
	}
}
