using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatisticsTests : World
{
	[Fact]
	public void TwoFinishedDemoRunsAddToThePlayerPrefsCountersAndTheDemoPercentage () {
		LoadGameplay ();
		Finish (1, 4, time: 20f, deaths: 2, parred: true, gameboy: true);
		Finish (1, 4, time: 15f, deaths: 3);
		Finish (1, 4, time: 0f, deaths: 1);	// a run left unfinished: only its deaths, as Level.ExitToMenu submits them

		// The zero-time submission is not counted as completed. Deaths from all three add up: 2 +
		// 3 + 1 = 6.
		Assert.Equal (2, PlayerPrefs.GetInt ("(1.0, 4.0) Completed"));
		Assert.Equal (1, PlayerPrefs.GetInt ("(1.0, 4.0) Parred"));
		Assert.Equal (1, PlayerPrefs.GetInt ("(1.0, 4.0) Gameboy"));
		Assert.Equal (6, PlayerPrefs.GetInt ("(1.0, 4.0) Deaths"));
		// The best time is the lower of 20 and 15. The unfinished run's 0 is not taken.
		Assert.Equal (15f, PlayerPrefs.GetFloat ("(1.0, 4.0) Best Time"));
		Assert.False (Statistics.instance.GetRunStatistic (1, 4).Complete);	// the demo keeps no save data

		// one of the five demo runs complete (10), parred (5) and with its gameboy (5), however often
		HopikoMenu.menu.TransitionToMenu ("DemoSelect");
		Engine.Seconds (1.5f);
		Assert.Equal ("20%", HopikoMenu.menu.transform.FindChild ("DemoSelect/DEMO PERCENTAGE TEXT").GetComponent<Text> ().text);
	}

	[Fact]
	public void RunsAndSettingsSavedComeBackAfterARestartAndReachTheirListeners () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			// Reading each toggle acts as one button press. Music goes from 3 round to 0, the
			// flash goes to 0, the stick goes to "Left", and the glyphs go to "PS4".
			int music = AudioManager.audioManager.ChangeMusicVolume;	// as the settings screen's buttons
			int flash = ScreenFlash.screenFlash.ToggleScreenFlashSetting;
			string stick = InputController.ToggleActiveStick;
			string glyphs = InputController.TogglePCGamepadUITargetPlatform;
			Finish (0, 1);
			Finish (1, 1, time: 31.25f, deaths: 4, parred: true, gameboy: true);
			// The list is copied before Engine.Reset replaces the Statistics instance.
			List<Statistics.RunStatistic> runs = new List<Statistics.RunStatistic> (Statistics.instance.runStatistics);
			Engine.Frame ();	// the autosave

			// HOPIKO_DATA still points at the same folder, so the restart reads back the saved
			// file. The scenes must be registered again after the reset.
			Engine.Reset ();
			Composition.AddScenes ();
			LoadGameplay ();
			// The lists are compared element by element, so every run statistic must come back
			// equal.
			Assert.Equal (runs, Statistics.instance.runStatistics);
			Assert.Equal (new object[] { 0, 0, "Left", "PS4" }, new object[] { music, flash, stick, glyphs });
			Assert.Equal (music, AudioManager.audioManager.MusicVolume);
			Assert.Equal (flash, ScreenFlash.screenFlash.ScreenFlashSetting);
			Assert.Equal (stick, InputController.ActiveStickName);
			Assert.Equal (glyphs, InputController.PCGamepadUITargetPlatform);
		});
	}

	[Fact]
	public void FinishedRunsUnlockTheNextRunsStagesBonusHardcoreSpeedrunAndTheEndSequence () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			Finish (0, 1);	// the tutorial opens stage 1 with its popup
			Assert.True (Unlocked (1, 1) && !Unlocked (1, 2));
			Assert.Equal (1, HopikoMenu.menu.stageToUnlock);

			Finish (1, 1, gameboy: true);
			Assert.True (Unlocked (1, 2) && !Unlocked (1, 3));
			Finish (1, 2, gameboy: true);	// core runs open the next pair
			Assert.True (Unlocked (1, 3) && Unlocked (1, 4) && !Unlocked (1, 5));
			Finish (1, 3, gameboy: true);
			Assert.True (Unlocked (1, 5) && Unlocked (1, 6) && !Unlocked (1, 7));

			Finish (1, 4, gameboy: true);
			Finish (1, 5, gameboy: true);
			// Runs 1 to 5 give five gameboys, one short of what the bonus run needs.
			Assert.False (Unlocked (1, 11));
			Finish (1, 6, gameboy: true);	// the sixth gameboy opens the bonus run
			Assert.True (Unlocked (1, 11));

			Finish (1, 7);
			Finish (1, 8);
			Finish (1, 9);	// runs 9 and 10 open the next stage with its popup
			Assert.True (Unlocked (2, 1) && Unlocked (2, 2) && !Unlocked (2, 3));
			Assert.Equal (2, HopikoMenu.menu.stageToUnlock);
			Assert.False (Unlocked (1, 12) || Unlocked (1, 13));
			Finish (1, 10);	// all ten core runs open hardcore and speedrun
			Assert.True (Unlocked (1, 12) && Unlocked (1, 13));

			// Four stages of ten core runs each. The end sequence must stay off until the very
			// last run is submitted.
			for (int stage = 2; stage <= 5; stage++) {
				for (int run = 1; run <= 10; run++) {
					Assert.False (Statistics.instance.viewEndSequence);
					Finish (stage, run);
				}
			}
			Assert.True (Statistics.instance.viewEndSequence);	// hardcore open in every stage
		});
	}

	[Fact]
	public void AFinishedRunEarnsItsAchievementsAndTheTutorialNone () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			// Achievements are written as lines of this file inside the test's data folder.
			string achievements = Path.Combine (dataFolder, "Steam", "achievements.txt");
			Finish (0, 1, parred: true, gameboy: true);	// the tutorial earns none
			// With the tutorial alone, the file is never created.
			Assert.False (File.Exists (achievements));

			Finish (1, 1, parred: true, gameboy: true);
			Assert.Equal (new[] { "ACHI_COLLECT_GAMEBOY", "ACHI_COMPLETE_RUN", "ACHI_PARRED_RUN" }, File.ReadAllLines (achievements));
		});
	}

	[Fact]
	public void AnEmptyRemoteSaveStartsFromBlankDataAndTellsTheListeners () {
		string remote = Path.Combine (dataFolder, "Steam", "remote");
		Directory.CreateDirectory (remote);
		// A zero-byte save file stands for an empty remote save.
		File.WriteAllBytes (Path.Combine (remote, "HoPiKo.txt"), new byte[0]);
		BehindTheDemoGate (() => {
			LoadGameplay ();
			// Five stages of 13 runs each, plus the tutorial, gives 66 statistics.
			Assert.Equal (5 * 13 + 1, Statistics.instance.runStatistics.Count);
			Assert.True (Unlocked (0, 1) && !Unlocked (1, 1));
			// OnGameLoaded makes 20 background particles; more come when all are in flight
			Assert.True (BackgroundParticleManager.instance.transform.Cast<Transform> ().Count () >= 20);
		});
	}

	static bool Unlocked (int stage, int run) { return Statistics.instance.IsRunUnlocked (stage, run); }
}
