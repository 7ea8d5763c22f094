using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataTests : World
{
	[Fact]
	public void RunIsBuiltFromWorldRunDataLevelDataAndTheReplaceIndex () {
		LoadGameplay ();
		Level.level.InstantiateRun (1, 4);
		Engine.Frame ();

		// worldRunData: stage 1 run 4 is levels 1, 2, 3, 4, 6 (named from 0)
		Assert.Equal (new[] { "Level 0", "Level 1", "Level 2", "Level 3", "Level 5" },
			Level.level.LevelObjectIndex.Select (objects => objects[0].parent.name));
		// levelData: level 1's par time and its second object, key "s" at (129, 97) pixels
		Assert.Equal (3f, Level.level.CurrentParredTime);
		Transform second = Level.level.LevelObjectIndex[0][1];
		Assert.Equal ("shortPlatform", second.name);	// levelDataReplaceIndex: "s"
		float gn = DeveloperSettings.goldenNumber;
		Assert.Equal (new Vector2 (129f * gn, -97f * gn), (Vector2)second.localPosition);
		// level 2's "v" (a start velocity), its "fc" (the camera's fixed point there); level 3's "l" (its weight object)
		Assert.Equal (new Vector2 (60f * gn, 0f), Level.level.LevelObjectIndex[1][3].GetComponent<PlatformProperties> ().startVelocity);
		Assert.Equal (new Vector2 (194f * gn, -40f * gn), Level.level.CurrentCamera.fixedCameras[1]);
		Assert.Equal (Level.level.LevelObjectIndex[2][3].gameObject, Level.level.LevelObjectIndex[2][2].GetComponent<PlatformProperties> ().weightObject);
	}

	[Fact]
	public void RunStatisticsAreSavedToSteamRemoteStorageAndReadBackAfterARestart () {
		DeveloperSettings.isDemo = false;
		try {
			LoadGameplay ();
			Statistics.instance.SubmitNewRunStatistics (new Statistics.RunStatistic {
				stageRun = new Vector2 (1, 1), parred = true, numberOfDeaths = 3, bestTime = 42.5f });
			Engine.Frame ();
			Assert.True (File.Exists (Path.Combine (dataFolder, "Steam", "remote", "HoPiKo.txt")));

			Engine.Reset ();
			Composition.AddScenes ();
			LoadGameplay ();
			Statistics.RunStatistic run = Statistics.instance.runStatistics[0];
			Assert.Equal (new Vector2 (1, 1), run.stageRun);
			Assert.Equal (42.5f, run.bestTime);
			Assert.True (run.parred);
			Assert.False (run.gameboy);
			Assert.Equal (3, run.numberOfDeaths);
			Assert.Equal (new Vector2 (1, 2), Statistics.instance.RunsToUnlock.Single ());	// unlocked by completing 1-1
		}
		finally { DeveloperSettings.isDemo = true; }
	}

	[Fact]
	public void SpeedrunTimeIsRankedAmongTheBoardsKeepingTheBestAndShownOnRunSelect () {
		// a thousand rivals faster than 30 s, one slower
		string boards = Path.Combine (dataFolder, "Steam", "leaderboards");
		Directory.CreateDirectory (boards);
		File.WriteAllLines (Path.Combine (boards, "LB_SPEEDRUN_01.txt"),
			Enumerable.Range (1, 1000).Select (i => "rival" + i + "\t" + (20000 + i)).Append ("slow\t90000"));
		LoadGameplay ();
		Text rank = HopikoMenu.menu.runSelect.rankText;

		foreach (int ms in new[] { 30000, 95000 }) {	// the slower second time keeps the first
			Leaderboards.instance.SubmitNewLeaderboardScore (1, ms);
			Engine.Frames (3);
			Leaderboards.instance.DownloadLeaderboardRank (1);
			Engine.Frames (3);
			Assert.Equal ("1 001", rank.text);
		}

		Leaderboards.instance.DownloadLeaderboardRank (2);	// no time on stage 2's board
		Engine.Frames (3);
		Assert.Equal ("--- --- ---", rank.text);
	}
}
