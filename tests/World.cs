using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world with its own data folder; the game's scenes are registered.</summary>
public abstract class World : IDisposable
{
	protected readonly string dataFolder = Path.Combine (Path.GetTempPath (), "hopiko-test-" + Guid.NewGuid ().ToString ("N"));

	protected World () {
		Environment.SetEnvironmentVariable ("HOPIKO_DATA", dataFolder);
		Engine.Reset ();
		Composition.AddScenes ();
	}

	public void Dispose () {
		Engine.Reset ();
		if (Directory.Exists (dataFolder)) { Directory.Delete (dataFolder, true); }
	}

	/// <summary>Loads the gameplay scene as the game does and waits until the menu has opened its first screen.</summary>
	protected static void LoadGameplay () {
		SceneManager.LoadScene ("gameplay");
		Engine.Seconds (3f);
	}

	protected static void Tap (string button) {
		Input.SetButton (button, true);
		Engine.Frame ();
		Input.SetButton (button, false);
		Engine.Frame ();
	}

	protected static void Stick (string axis, float value) {
		Input.SetAxis (axis, value);
		Engine.Frame ();
		Input.SetAxis (axis, 0f);
		Engine.Frame ();
	}
}
