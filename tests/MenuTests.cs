using UnityEngine;
using Xunit;

public class MenuTests : World
{
	[Fact]
	public void ChoosingTheSecondDemoRunBuildsItsFiveLevelsAndSpawnsThePlayer () {
		LoadGameplay ();
		Stick ("Keyboard LeftStickVertical", -1f);	// from the tutorial down to stage 1 run 4
		Tap ("Keyboard South");
		Engine.Seconds (3f);

		Assert.Equal (HopikoMenu.MenuScreens.Gameplay, HopikoMenu.menu.currentMenuScreen);
		Assert.Equal (new Vector2 (1, 4), new Vector2 (Level.level.CurrentStage, Level.level.CurrentRun));
		Assert.Equal (5, ParallaxManager.parallaxManager.layers.Count);	// one layer a level; the menu's background run is gone
		Assert.Equal (Level.level.CurrentLevelObject.transform, Level.level.CurrentPlayer.transform.parent);
	}

	[Fact]
	public void RunsUnlockedByStatisticsWaitInTheMenuUntilRunSelectAnimatesTheirLocks () {
		DeveloperSettings.isDemo = false;
		try {
			LoadGameplay ();
			Vector2 first = new Vector2 (1, 1), second = new Vector2 (1, 2);
			Statistics.instance.SubmitNewRunStatistics (new Statistics.RunStatistic { stageRun = new Vector2 (0, 1), bestTime = 20f });
			Statistics.instance.SubmitNewRunStatistics (new Statistics.RunStatistic { stageRun = first, bestTime = 30f });
			Assert.True (HopikoMenu.menu.CheckRunToUnlock (first) && HopikoMenu.menu.CheckRunToUnlock (second));
			Assert.Equal (new[] { first, second }, Statistics.instance.RunsToUnlock);

			HopikoMenu.menu.TransitionToMenu ("StageSelect");	// as after a run: stage 1, just unlocked, is selected
			Engine.Seconds (1.5f);
			Tap ("Keyboard South");
			Engine.Seconds (1.5f);

			Assert.Equal (HopikoMenu.MenuScreens.RunSelect, HopikoMenu.menu.currentMenuScreen);
			Assert.False (HopikoMenu.menu.CheckRunToUnlock (first) || HopikoMenu.menu.CheckRunToUnlock (second));
			Assert.Empty (Statistics.instance.RunsToUnlock);
		}
		finally { DeveloperSettings.isDemo = true; }
	}
}
