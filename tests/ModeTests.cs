using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial run, hardcore and speedrun (behind the demo gate) with the speedrun leaderboard, and replays.
public class ModeTests : World
{
	static void Jump (PlayerScript player, float angle) {
		player.AttemptJump (angle);
		// 1.5 s is long enough for a flight to land or to die.
		Engine.Seconds (1.5f);
	}

	// After the end point is reached: a tap skips the punch, as a player may, and the next level (or the summary) comes.
	static void NextLevel () {
		int level = Level.level.CurrentLevel, run = Level.level.CurrentRun;
		Engine.Seconds (0.3f);
		Tap ("Keyboard South");
		// Capped at 600 frames (10 s at 60 fps), so a level that never ends fails the asserts
		// instead of hanging.
		for (int i = 0; i < 600 && level == Level.level.CurrentLevel && run == Level.level.CurrentRun && !RunCompleteScreen.runCompleteScreen.Displaying; i++) { Engine.Frame (); }
	}

	// Finishes the current level through its end point, brought to the player a moment after the start instead of flown to.
	static void FinishLevel () {
		PlayerScript player = InPlay ();
		Engine.Seconds (0.2f);
		// The end point is moved onto the player rather than reached by flight.
		Level.level.CurrentEndPoint.transform.position = player.transform.position;
		NextLevel ();
	}

	// Skips the summary's phases until it waits for the player.
	static void SummaryShown () {
		RunCompleteScreen summary = RunCompleteScreen.runCompleteScreen;
		// At most 60 taps 0.25 s apart, 15 s in all.
		for (int i = 0; i < 60 && !summary.continueText.activeInHierarchy; i++) { Tap ("Keyboard South"); Engine.Seconds (0.25f); }
		Assert.True (summary.continueText.activeInHierarchy, "the summary never waited for input");
	}

	// From stage select (stage 1 unlocked): stage 1, then the run on run select.
	static void StartStageOneRun (int run) {
		Tap ("Keyboard South");
		Engine.Seconds (2f);
		Assert.Equal (HopikoMenu.MenuScreens.RunSelect, HopikoMenu.menu.currentMenuScreen);
		// runItems is zero-based: run 12 is runItems[11].
		HopikoMenu.menu.CurrentSelected = HopikoMenu.menu.runSelect.runItems[run - 1].item;
		Tap ("Keyboard South");
	}

	// The game behind the demo gate with stage 1's runs (hardcore and speedrun too) unlocked from a blank save.
	static void Unlocked (Vector2 unlockedRuns, Action test) {
		BehindTheDemoGate (() => {
			DeveloperSettings.unlockedRuns = unlockedRuns;
			try {
				LoadGameplay ();
				test ();
			} finally {
				// Reset even when the test throws, so the unlocks never leak into later tests.
				DeveloperSettings.unlockedRuns = new Vector2 (0, 1);
			}
		});
	}

	[Fact]
	public void TutorialRunShowsItsSignsCompletesUnlocksStageOneAndLeadsToStageSelect () {
		Unlocked (new Vector2 (0, 1), () => {
			Assert.Equal ("STAGE 0", HopikoMenu.menu.CurrentSelected.name);
			Tap ("Keyboard South");

			// level 1 (data 467): the sign shows until the first jump
			PlayerScript player = InPlay ();
			Assert.Equal (0, Level.level.CurrentStage);
			GameObject sign = Level.level.CurrentLevelObject.transform.Find ("directionSign1/animation").gameObject;
			Assert.True (sign.activeInHierarchy);
			Jump (player, 0f);
			Assert.False (sign.activeInHierarchy);
			Jump (player, 0f);
			NextLevel ();

			// level 2 (data 470): the sign shows after the first landing and hides at the second jump
			player = InPlay ();
			sign = Level.level.CurrentLevelObject.transform.Find ("directionSign2/animation").gameObject;
			Assert.False (sign.activeInHierarchy);
			Jump (player, 90f);
			Assert.True (sign.activeInHierarchy);
			Jump (player, 0f);
			Assert.False (sign.activeInHierarchy);
			NextLevel ();

			// One array of jump angles for each of levels 3, 4 and 5.
			foreach (float[] angles in new[] { new[] { 0f, 270f, 0f }, new[] { 0f, 0f, 0f }, new[] { 0f, 0f } }) {
				player = InPlay ();
				foreach (float angle in angles) { Jump (player, angle); }
				NextLevel ();
			}

			SummaryShown ();
			Assert.True (Statistics.instance.IsRunUnlocked (1, 1));
			Tap ("Keyboard South");
			Engine.Seconds (3f);
			Assert.Equal (HopikoMenu.MenuScreens.StageSelect, HopikoMenu.menu.currentMenuScreen);
			Assert.Equal ("STAGE 1", HopikoMenu.menu.CurrentSelected.name);
		});
	}

	[Fact]
	public void HardcoreDeathRestartsAtRunOneLevelOne () {
		Unlocked (new Vector2 (2, 0), () => {
			// Run 12 of stage 1 is the hardcore run, as the HardcoreMode assert shows.
			StartStageOneRun (12);
			for (int i = 0; i < 6; i++) { FinishLevel (); }
			// Runs hold five levels each: six finishes leave run 2 level 2, the seventh of 50
			// counted across the whole mode.
			Assert.Equal (new[] { 2, 2, 7 }, new[] { Level.level.CurrentRun, Level.level.CurrentLevel, Level.level.CurrentHardcoreLevel });
			Assert.Equal ("7|50", GameplayUI.gameplayUI.transitionText.text);

			InPlay ().Die ();
			Restart ();
			Assert.True (Level.level.HardcoreMode);
			// A hardcore death throws away all progress: back to run 1, level 1, overall 1.
			Assert.Equal (new[] { 1, 1, 1 }, new[] { Level.level.CurrentRun, Level.level.CurrentLevel, Level.level.CurrentHardcoreLevel });
			Assert.Equal ("1|50", GameplayUI.gameplayUI.transitionText.text);
		});
	}

	[Fact]
	public void SpeedrunDeathReturnsToTheRunsCheckpointAndKeepsTheClock () {
		Unlocked (new Vector2 (2, 0), () => {
			// Run 13 is the speedrun.
			StartStageOneRun (13);
			for (int i = 0; i < 6; i++) { FinishLevel (); }
			Assert.Equal (new[] { 2, 2, 7 }, new[] { Level.level.CurrentRun, Level.level.CurrentLevel, Level.level.CurrentSpeedrunLevel });

			InPlay ().Die ();
			// Read after the death and before the restart, so a reset clock would show as a
			// smaller value.
			float clock = GameplayUI.gameplayUI.CurrentRunTime;
			Restart ();
			Assert.True (Level.level.SpeedrunMode);
			// The checkpoint is the start of the current run: run 2 level 1 is overall level 6.
			Assert.Equal (new[] { 2, 1, 6 }, new[] { Level.level.CurrentRun, Level.level.CurrentLevel, Level.level.CurrentSpeedrunLevel });
			Assert.Equal ("6|50", GameplayUI.gameplayUI.transitionText.text);
			Assert.True (GameplayUI.gameplayUI.CurrentRunTime > clock, "the clock went back");
		});
	}

	[Fact]
	public void FinishedSpeedrunReachesTheLeaderboardAndItsRankTheRunSelect () {
		Unlocked (new Vector2 (2, 0), () => {
			string board = Path.Combine (dataFolder, "Steam", "leaderboards", "LB_SPEEDRUN_01.txt");
			Directory.CreateDirectory (Path.GetDirectoryName (board));
			// Times are in milliseconds (see the floor of bestTime * 1000 below); a real run falls
			// between these two, so it ranks 2.
			File.WriteAllLines (board, new[] { "ace\t1000", "slow\t99999999" });

			StartStageOneRun (13);
			// 50 levels of five per run end on run 10 level 5.
			for (int i = 0; i < 50; i++) { FinishLevel (); }
			Assert.Equal (new[] { 10, 5, 50 }, new[] { Level.level.CurrentRun, Level.level.CurrentLevel, Level.level.CurrentSpeedrunLevel });
			SummaryShown ();
			Statistics.RunStatistic speedrun = Statistics.instance.GetRunStatistic (1, 13);
			Assert.True (speedrun.Complete);

			Tap ("Keyboard South");
			Engine.Seconds (3f);
			Assert.Contains ("local\t" + Mathf.FloorToInt (speedrun.bestTime * 1000), File.ReadAllLines (board));
			Assert.Equal (HopikoMenu.MenuScreens.RunSelect, HopikoMenu.menu.currentMenuScreen);
			Assert.Equal ("2", HopikoMenu.menu.runSelect.rankText.text);
			// Stage 2's board file is never written, so the rank shows as dashes.
			Leaderboards.instance.DownloadLeaderboardRank (2);	// no time on stage 2's board
			Engine.Frames (3);
			Assert.Equal ("--- --- ---", HopikoMenu.menu.runSelect.rankText.text);
		});
	}

	[Fact]
	public void RecordedLevelPlaysBackTheAttemptsAlongTheirRecordedPositions () {
		// Set outside Unlocked and reset in the finally, so it lasts the whole test and no longer.
		DeveloperSettings.replaysEnabled = true;
		try {
			Unlocked (new Vector2 (1, 1), () => {
				StartStageOneRun (1);

				// level 1 (data 1: s, s, end): a death after the first jump, then won by 0, 0
				PlayerScript player = InPlay ();
				player.AttemptJump (90f);
				Engine.Seconds (0.5f);
				player.Die ();
				player = Restart ();
				Jump (player, 0f);
				Jump (player, 0f);
				NextLevel ();
				for (int i = 0; i < 4; i++) { FinishLevel (); }
				SummaryShown ();

				// playback: the winning attempt drives the player, the death a ghost, frame by frame from the level's start
				var attempts = ReplayRecorder.instance.GetPlayerLevelData (0).levelRecordings;
				// Two recordings: the death first, then the winning attempt.
				Assert.Equal (2, attempts.Count);
				RunCompleteScreen.runCompleteScreen.ShowReplay ();
				PlayerBody ghostBody = null;
				// Waits up to 600 frames for the ghost body to appear in the level.
				for (int i = 0; i < 600 && ghostBody == null; i++) {
					Engine.Frame ();
					ghostBody = Level.level.CurrentLevelObject.GetComponentsInChildren<PlayerBody> ().FirstOrDefault (b => b.isGhost);
				}
				Assert.NotNull (ghostBody);
				Transform ghost = ghostBody.transform;
				Transform replayed = Level.level.CurrentPlayer.transform;
				var died = attempts[0].Playerframes;
				for (int i = 0; i < died.Count; i++) {
					Engine.Frame ();
					// Frame i of the playback matches recorded frame i of the death exactly.
					Assert.Equal (died[i].pos, ghost.localPosition);
				}
				// meanwhile the replayed player has flown the winning attempt's first jump onto the middle platform
				Assert.Equal (attempts[1].Playerframes[died.Count - 1].pos, replayed.localPosition);
				Assert.True (replayed.localPosition.x > 5f);
			});
		} finally {
			DeveloperSettings.replaysEnabled = false;
		}
	}
}
