/*
 * Checks that loading gameplay from the first scene keeps the loading scene as scene 0, alongside
 * an active gameplay scene that holds a Level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests : World
{
	[Fact]
	public void LoadGameplayLeavesLoadingAndGameplayLoadedWithGameplayActive () {
		SceneManager.LoadScene (Composition.firstScene);
		Engine.Frame ();

		GameplaySceneLoader.instance.LoadGameplay ();
		Engine.Seconds (1f);

		Assert.Equal (2, SceneManager.sceneCount);
		Assert.Equal ("loading", SceneManager.GetSceneAt (0).name);
		Assert.Equal ("gameplay", SceneManager.GetActiveScene ().name);
		Assert.True (Level.level);
	}
}
