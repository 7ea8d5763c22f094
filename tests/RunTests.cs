/*
 * Plays the five levels of the demo run with fixed jump angles and checks the level change, the
 * run summary screen, the saved statistics and the gameboy pickup; a test behind the demo gate
 * also plays a full-game run through to the next run. Win and PlayToTheSummary advance by wall
 * time: one second per jump, five seconds per punch and transition, and twelve for the summary.
 * These waits have to keep pace with the game's own timings, or later assertions read the wrong
 * screen or level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Finishing levels and runs on the demo menu's second run, stage 1 run 4:
/// levels 1, 2 (a gameboy in the first jump's path), 3, 4 and 6 of levelData.json. Jumps go through
/// PlayerScript.AttemptJump; the stick path is PlayTests'.</summary>
public class RunTests : World
{
	// the angles that win each of the run's five levels (0 right, 270 down, 180 left)
	static readonly float[][] wins = {
		new float[] { 0, 0 }, new float[] { 0, 0 }, new float[] { 0, 270, 0 }, new float[] { 0, 0, 0 }, new float[] { 0, 180, 270 } };

	/// <summary>Plays the current level's jumps, a second apart, until the punch at its end point begins.</summary>
	static void Win (int level) {
		// level must be 1 to 5 and picks wins[level - 1]; for example, Win (5) plays 0, 180 and
		// then 270.
		foreach (float angle in wins[level - 1]) {
			Player.AttemptJump (angle);
			// The second between jumps lets each flight land before the next AttemptJump is made.
			Engine.Seconds (1f);
		}
	}

	/// <summary>Wins the five levels, each after the last one's punch and transition, and waits out the summary's phases.</summary>
	static void PlayToTheSummary () {
		for (int level = 1; level <= 5; level++) {
			Win (level);
			// Five seconds cover the punch and the move to the next level; the first test checks
			// level 2 after the same wait.
			Engine.Seconds (5f);
		}
		// After level 5, the 12 s let the summary run through its phases before the tests read its
		// screen.
		Engine.Seconds (12f);
	}

	[Fact]
	public void TouchingTheEndPointPunchesTheBossAndMovesToTheNextLevel () {
		StartDemoRun (1);
		Level level = Level.level;
		// The first level object and player are kept so they can be checked after the transition
		// has replaced them.
		GameObject first = level.CurrentLevelObject, firstPlayer = level.CurrentPlayer;
		Win (1);
		// Just after the winning jumps the level is still 1: the punch has begun, but the move to
		// level 2 has not.
		Assert.Equal (1, level.CurrentLevel);

		Engine.Seconds (5f);

		Assert.Equal (2, level.CurrentLevel);
		// A destroyed player tests false, so the first level's player is gone and a new one hangs
		// on level 2.
		Assert.False (firstPlayer);
		Assert.True (Player.transform.IsChildOf (level.CurrentLevelObject.transform));
		Assert.True (Player.grabbedObject);
		Assert.False (first.transform.Find ("endPoint1").gameObject.activeSelf);
		// The true argument also includes inactive platforms, so every platform of the old level
		// must have its collider off.
		Assert.All (first.GetComponentsInChildren<PlatformProperties> (true), p => Assert.False (p.GetComponent<Collider2D> ().enabled));
		Assert.All (level.CurrentLevelObject.GetComponentsInChildren<PlatformProperties> (), p => Assert.True (p.GetComponent<Collider2D> ().enabled));
	}

	[Fact]
	public void FinishingLevelFiveShowsTheRunTimeWhichLevelsWereParredAndTheGameboyThenBackLeadsToTheMenu () {
		StartDemoRun (1);
		// This wait before the first jump takes level 1 past its par, which is why marker 1 is
		// complete while markers 2 to 5 are parred.
		Engine.Seconds (3.5f);		// level 1's par is 3 s
		PlayToTheSummary ();

		RunCompleteScreen summary = RunCompleteScreen.runCompleteScreen;
		Transform screen = summary.transform.Find ("Screen");
		float time = GameplayUI.gameplayUI.CurrentRunTime;
		Assert.True (screen.gameObject.activeSelf);
		// The run time text is the formatted clock with two leading spaces.
		Assert.Equal ("  " + GameplayUI.gameplayUI.GetFormattedClock (time), screen.Find ("RUN STATS/TIME/RUN TIME TEXT").GetComponent<Text> ().text);
		Sprite[] markers = Enumerable.Range (1, 5).Select (i => screen.Find ("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX " + i + "/SUMMARY PROGRESS MARKER " + i).GetComponent<Image> ().sprite).ToArray ();
		Assert.Equal (new[] { summary.completeMarkerSprite, summary.parredMarkerSprite, summary.parredMarkerSprite, summary.parredMarkerSprite, summary.parredMarkerSprite }, markers);
		Assert.Equal (summary.completeFinalRankSprite, screen.Find ("FINAL RANK IMAGE").GetComponent<Image> ().sprite);
		Assert.Equal (1f, screen.Find ("RUN STATS/GAMEBOY ICON").GetComponent<Image> ().color.a);
		Assert.True (screen.Find ("CONTINUE TEXT/CENTRAL BACK BUTTON").gameObject.activeSelf);
		Assert.False (screen.Find ("CONTINUE TEXT/PLAY BUTTON").gameObject.activeSelf);

		// the demo keeps the run's statistic in PlayerPrefs
		Assert.Equal (time, PlayerPrefs.GetFloat ("(1.0, 4.0) Best Time"));
		// Parred is 0 because level 1 missed its par; Gameboy is 1 because the gameboy in level
		// 2's first jump path was collected.
		Assert.Equal (1, PlayerPrefs.GetInt ("(1.0, 4.0) Completed"));
		Assert.Equal (0, PlayerPrefs.GetInt ("(1.0, 4.0) Parred"));
		Assert.Equal (1, PlayerPrefs.GetInt ("(1.0, 4.0) Gameboy"));

		Tap ("Keyboard South");		// PLAY, which a demo turns into BACK
		Engine.Seconds (3f);
		Assert.False (screen.gameObject.activeSelf);
		Assert.Equal (HopikoMenu.MenuScreens.DemoSelect, HopikoMenu.menu.currentMenuScreen);
		Assert.False (Level.level.CurrentPlayer);
	}

	[Fact]
	public void TheGameboyTakesTwoSecondsOffTheClockAndComesBackWhenTheRunRestarts () {
		StartDemoRun (1);
		Win (1);
		Engine.Seconds (5f);
		Gameboy gameboy = Level.level.CurrentLevelObject.GetComponentInChildren<Gameboy> ();
		Image marker = GameplayUI.gameplayUI.transform.Find ("Top-Left/GAMEPLAY/RUN PROGRESS/GAMEBOY MARKER").GetComponent<Image> ();
		// An alpha of 0.2 marks the gameboy as not yet collected in this run.
		Assert.Equal (0.2f, marker.color.a, 3);

		Player.AttemptJump (0f);
		float before = 0f;
		// before holds the run time at the start of the pickup frame; for example, with before
		// 4.000 and a 0.016 s frame, the expected time is 4.016 - 2 = 2.016.
		for (int frame = 0; frame < 60 && !gameboy.CollectedThisRun; frame++) {
			before = GameplayUI.gameplayUI.CurrentRunTime;
			Engine.Frame ();
		}
		Assert.Equal (before + Time.deltaTime - 2f, GameplayUI.gameplayUI.CurrentRunTime, 3);
		Assert.Equal (1f, marker.color.a);
		Assert.Contains (FloatingTextPool.floatingText.GetComponentsInChildren<TextMesh> (), t => t.text == "-2 SEC" && t.color.a > 0f);
		Assert.False (gameboy.GetComponentInChildren<Renderer> ().enabled);

		// Dying and then resetting the run must undo the pickup: the marker returns to 0.2 and the
		// gameboy is visible again.
		Player.Die ();
		Engine.Seconds (1f);
		Level.level.ResetRun ();
		Engine.Seconds (2f);
		Assert.False (gameboy.CollectedThisRun);
		Assert.Equal (0.2f, marker.color.a, 3);
		Assert.True (gameboy.GetComponentInChildren<Renderer> ().enabled);
	}

	[Fact]
	public void OutsideTheDemoAParredRunGoesIntoItsStatisticAndAClickOnPlayStartsTheStagesNextRun () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			// Each pair is a stage and a run, finished through Finish in 30 s, which leaves stage
			// 1 run 4 as the next run to unlock.
			foreach (Vector2 done in new[] { new Vector2 (0, 1), new Vector2 (1, 1), new Vector2 (1, 2), new Vector2 (1, 3) }) {
				Finish ((int)done.x, (int)done.y, 30f);
			}
			HopikoMenu.menu.TransitionToMenu ("StageSelect");
			Engine.Seconds (1.5f);
			Tap ("Keyboard South");
			Engine.Seconds (4.5f);		// run select shows run 4 unlocking, then takes input
			Assert.Equal ("RUN 4", HopikoMenu.menu.CurrentSelected.name);
			Tap ("Keyboard South");
			Engine.Seconds (3.5f);
			PlayToTheSummary ();

			RunCompleteScreen summary = RunCompleteScreen.runCompleteScreen;
			Transform screen = summary.transform.Find ("Screen");
			// Every level was parred here, so the final rank is the parred sprite and PLAY is
			// shown instead of the central back button.
			Assert.Equal (summary.parredFinalRankSprite, screen.Find ("FINAL RANK IMAGE").GetComponent<Image> ().sprite);
			Assert.True (screen.Find ("CONTINUE TEXT/PLAY BUTTON").gameObject.activeSelf);
			Assert.False (screen.Find ("CONTINUE TEXT/CENTRAL BACK BUTTON").gameObject.activeSelf);
			// The run's statistic for stage 1 run 4 keeps the run time as its best time, with both
			// parred and gameboy set.
			Statistics.RunStatistic run = Statistics.instance.GetRunStatistic (1, 4);
			Assert.Equal (GameplayUI.gameplayUI.CurrentRunTime, run.bestTime);
			Assert.True (run.parred && run.gameboy);

			// PLAY starts the stage's next run, run 5, at level 1, with a player in place.
			Click (screen.Find ("CONTINUE TEXT/PLAY BUTTON"));
			Engine.Seconds (3f);
			Assert.False (screen.gameObject.activeSelf);
			Assert.Equal (5, Level.level.CurrentRun);
			Assert.Equal (1, Level.level.CurrentLevel);
			Assert.True (Level.level.CurrentPlayer);
		});
	}
}
