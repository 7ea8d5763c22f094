/*
 * Starting from the game's first scene, simulated keyboard taps pass both splashes and the intro,
 * reaching gameplay's demo menu, where choosing the first entry builds the tutorial run with its
 * player parented under the level object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : World
{
	[Fact]
	public void KeysSkipTheSplashesAndTheIntroToTheDemoMenuWhereATapStartsTheTutorial () {
		SceneManager.LoadScene (Composition.firstScene);
		Engine.Seconds (1f);
		Tap ("Keyboard South");	// any key ends a splash's wait
		Engine.Seconds (1.5f);
		Tap ("Keyboard South");
		Engine.Seconds (0.5f);
		Assert.Equal ("introScene", SceneManager.GetActiveScene ().name);

		Tap ("Keyboard East");	// the first press shows "skip", a second within 3 s skips
		Engine.Seconds (1f);
		Tap ("Keyboard East");
		Engine.Seconds (4f);
		Assert.Equal ("gameplay", SceneManager.GetActiveScene ().name);
		Assert.Equal (HopikoMenu.MenuScreens.DemoSelect, HopikoMenu.menu.currentMenuScreen);

		Tap ("Keyboard South");
		Engine.Seconds (3f);
		// Stage 0, run 1 is the tutorial; packing both into a Vector2 compares them in one
		// assertion.
		Assert.Equal (new Vector2 (0, 1), new Vector2 (Level.level.CurrentStage, Level.level.CurrentRun));
		Assert.True (Level.level.CurrentPlayer);
		Assert.Equal (Level.level.CurrentLevelObject.transform, Level.level.CurrentPlayer.transform.parent);
	}
}
