/*
 * Opens menu screens with taps, stick moves and clicks on named menu paths, then checks what each
 * screen shows or saves: run select times and deaths, statistics, music volume, resolution, pause,
 * locked items and the menu backdrop. Text and Click (string) find items by slash-separated paths
 * under HopikoMenu's transform, so renaming an item in that hierarchy breaks the lookups. Tests
 * that need earlier progress run inside BehindTheDemoGate and set up that progress with Finish.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu screens, opened from HopikoMenu as a person does: pad buttons and the
/// mouse on the items (one canvas unit is one screen pixel from the centre of the 1920 x 1080 screen).</summary>
public class ScreenTests : World
{
	static Transform Menu { get { return HopikoMenu.menu.transform; } }
	/// <summary>
	/// The path is resolved below the menu root, and the item found there must carry a Text
	/// component.
	/// </summary>
	static string Text (string path) { return Menu.FindChild (path).GetComponent<Text> ().text; }

	static void Click (string path) { Click (Menu.FindChild (path)); }

	[Fact]
	public void RunSelectShowsTheSelectedFinishedRunsBestTimeAndDeaths () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			// Finish takes a stage, a run, a time and a death count; after these two calls, stage
			// 1 run 2 is the first unfinished run.
			Finish (0, 1, 20f, 0);
			Finish (1, 1, 31.25f, 4);
			HopikoMenu.menu.TransitionToMenu ("StageSelect");	// as after a run: stage 1, just unlocked, is selected
			Engine.Seconds (1.5f);
			Tap ("Keyboard South");
			Engine.Seconds (2.5f);
			Assert.Equal (HopikoMenu.MenuScreens.RunSelect, HopikoMenu.menu.currentMenuScreen);
			Assert.Equal ("RUN 2", HopikoMenu.menu.CurrentSelected.name);	// the first run not yet finished
			// A run that has not been finished shows dashes instead of a best time.
			Assert.Equal ("--:--:--", Text ("RunSelect/bestTimeText"));

			Stick (Horizontal, -1f);
			Assert.Equal ("RUN 1", HopikoMenu.menu.CurrentSelected.name);
			// Moving left selects run 1, which shows its saved 31.25 s and 4 deaths; the run text
			// is zero-padded as "RUN 01".
			Assert.Equal (GameplayUI.gameplayUI.GetFormattedClock (31.25f), Text ("RunSelect/bestTimeText"));
			Assert.Equal ("4", Text ("RunSelect/deathText"));
			Assert.Equal ("RUN 01", Text ("RunSelect/RUN TEXT"));
		});
	}

	[Fact]
	public void TheStatisticsScreenShowsTheDeathsCounted () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			Tap ("Keyboard South");	// the tutorial
			Engine.Seconds (3.5f);
			Tap ("Keyboard South");	// a jump into nothing
			Engine.Seconds (2f);
			Assert.True (DeathScreen.instance.Displaying);
			Tap ("Keyboard South");	// a jump restarts
			Engine.Seconds (2f);
			Tap ("Keyboard Options");
			Click (Pause.pause.quitGameMenuItem.transform);
			Engine.Seconds (2f);

			Click ("StageSelect/Statistics");
			Engine.Seconds (1.5f);
			Assert.Equal (HopikoMenu.MenuScreens.Statistics, HopikoMenu.menu.currentMenuScreen);
			// The single drift death, made after the tutorial, is the one death counted.
			Assert.Equal ("1", Text ("Statistics/Centre/STATISTICS/DEATH COUNT/STAT TEXT"));
		});
	}

	[Fact]
	public void ChangingTheMusicVolumeInSettingsChangesTheAudioAndTheSavedSetting () {
		LoadGameplay ();
		Click ("DemoSelect/Settings");
		Engine.Seconds (1.5f);
		Assert.Equal (HopikoMenu.MenuScreens.Settings, HopikoMenu.menu.currentMenuScreen);
		// The volume starts at 3, with the first block white.
		Assert.Equal (3, AudioManager.audioManager.MusicVolume);
		Assert.Equal (Color.white, Menu.FindChild ("Settings/Centre/SETTINGS/MUSIC BUTTON/BLOCK 1").GetComponent<Image> ().color);

		Click ("Settings/Centre/SETTINGS/MUSIC BUTTON");	// 3 wraps round to 0
		Engine.Seconds (0.5f);
		Assert.Equal (0, AudioManager.audioManager.MusicVolume);
		// The new volume also goes into Statistics, and the first block is no longer white at 0.
		Assert.Equal (0, Statistics.instance.MusicVolume);
		Assert.NotEqual (Color.white, Menu.FindChild ("Settings/Centre/SETTINGS/MUSIC BUTTON/BLOCK 1").GetComponent<Image> ().color);
	}

	[Fact]
	public void PausingStopsGameTimeAndQuittingFromPauseReturnsToTheMenu () {
		LoadGameplay ();
		Stick (Vertical, -1f);
		Tap ("Keyboard South");
		Engine.Seconds (3.5f);
		Tap ("Keyboard Options");
		Assert.True (Pause.IsPaused);
		Tap ("Keyboard Options");
		Assert.False (Pause.IsPaused);

		Engine.ApplicationPause (true);	// an app suspend pauses too
		Engine.ApplicationPause (false);
		Engine.Frame ();
		Assert.True (Pause.IsPaused);
		// While paused the time scale is 0, so the clock text stays the same for a whole second.
		Assert.Equal (0f, Time.timeScale);
		string clock = GameplayUI.gameplayUI.CurrentRunTimeFormatted;
		Engine.Seconds (1f);
		Assert.Equal (clock, GameplayUI.gameplayUI.CurrentRunTimeFormatted);

		Stick (Vertical, -1f);	// RESUME, RESTART, QUIT
		Engine.Seconds (0.3f);
		Stick (Vertical, -1f);
		Engine.Seconds (0.3f);
		Tap ("Keyboard South");
		Engine.Seconds (2f);
		Assert.False (Pause.IsPaused);
		// Quitting unpauses and sets the time scale back to 1 before the demo menu returns.
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (HopikoMenu.MenuScreens.DemoSelect, HopikoMenu.menu.currentMenuScreen);
	}

	[Fact]
	public void ALockedMenuItemDoesNotInvokeItsEvent () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			int entered = 0;
			// Every stage item counts its onEntered calls, so a click on the locked stage 1 must
			// leave the count at 0 while stage 0 raises it to 1.
			foreach (SelectableMenuItem item in HopikoMenu.menu.stageItems) { item.onEntered.AddListener (() => entered++); }
			Assert.False (HopikoMenu.menu.stageItems[1].Unlocked);

			Click ("StageSelect/STAGE 1");
			Engine.Seconds (1f);
			Assert.Equal (0, entered);
			Assert.Equal (HopikoMenu.MenuScreens.StageSelect, HopikoMenu.menu.currentMenuScreen);

			Click ("StageSelect/STAGE 0");
			Engine.Seconds (1f);
			Assert.Equal (1, entered);
		});
	}

	[Fact]
	public void TheMenuShowsLevelsOneAndTwoOfTheFurthestUnfinishedRunBehindIt () {
		BehindTheDemoGate (() => {
			LoadGameplay ();
			Finish (0, 1, 20f, 0);
			Finish (1, 1, 30f, 0);
			Level.level.ExitToMenu ();
			Engine.Frame ();

			// The menu backdrop is a root transform named "Run ..."; with these two runs finished
			// there is exactly one, "Run 1, 2", holding two levels.
			Transform[] runs = UnityEngine.Object.FindObjectsOfType<Transform> ().Where (t => t.parent == null && t.name.StartsWith ("Run ")).ToArray ();
			Assert.Equal ("Run 1, 2", Assert.Single (runs).name);
			Assert.Equal (2, runs[0].Cast<Transform> ().Count (t => t.name.StartsWith ("Level ")));
		});
	}

	[Fact]
	public void SettingsOpenInAWindowOfASizeNotInTheListAtTheNativeResolution () {
		// The screen size is set before gameplay loads, and the finally block restores 1920 x 1080
		// full screen so later tests start from the default.
		Screen.width = 1600;
		Screen.height = 1000;
		try {
			LoadGameplay ();
			Click ("DemoSelect/Settings");
			Engine.Seconds (1.5f);
			Assert.Equal (HopikoMenu.MenuScreens.Settings, HopikoMenu.menu.currentMenuScreen);
			Assert.Equal ("1920|1080", Text ("Settings/Centre/SETTINGS/RESOLUTION BUTTON/TEXT"));
			Assert.True (Screen.fullScreen);
		}
		finally { Screen.width = 1920; Screen.height = 1080; Screen.fullScreen = true; }
	}
}
