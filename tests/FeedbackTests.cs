using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Language, colours, music, input glyphs and feedback in the demo menu's runs:
/// run 1 is stage 1 run 4 (a start platform at x 0, a second one at x 8, the end point at x 16), run 4 is stage 2
/// run 8 (the same layout in the "stage02" colours; its level 2 is level data 3).</summary>
public class FeedbackTests : World
{
	/// <summary>Pushes the stick right, then lets it go: a jump to the right.</summary>
	static void JumpRight () {
		Input.SetAxis (Horizontal, 1f);
		Engine.Frame ();
		Engine.Frame ();
		Input.SetAxis (Horizontal, 0f);
		Engine.Frame ();
	}

	/// <summary>Jumps up into nothing and waits for the death screen; returns its prompt.</summary>
	static Text DieAndShowRestart () {
		Tap ("Keyboard South");
		// 1.6 seconds must cover the jump, the fall and the death screen's arrival, or the next
		// assert fails.
		Engine.Seconds (1.6f);
		Assert.True (DeathScreen.instance.Displaying);
		return DeathScreen.instance.transform.Find ("RESTART TEXT").GetComponent<Text> ();
	}

	[Fact]
	public void ALanguageChangeRetextsThePromptOnScreen () {
		StartDemoRun (1);
		Text restart = DieAndShowRestart ();
		Assert.Equal ("CLICK TO RETRY", restart.text);

		Language.SetNewLanguage (Language.Languages.de);
		// No frame passes between the change and the check: the text on screen is replaced at
		// once.
		Assert.Equal ("KLICKEN ZUM WIEDERHOLEN", restart.text);
	}

	[Fact]
	public void TheRunsSchemeColoursItsPlatformsAndALevelTakesItsColoursWhenReached () {
		StartDemoRun (4);
		// stage02's platformLayer02, as listed in colorsRGB.
		Color platformLayer02 = new Color (0.95f, 0.427f, 0.804f);	// stage02's, in colorsRGB
		tk2dSprite start = Layer (Level.level.CurrentLevelObject.name), next = Layer ("Level 3");
		Assert.Equal (platformLayer02, start.color);
		Assert.Equal (BkgBlurAndGradient.instance.GradientEndColor, next.color);	// not yet reached: the background's

		JumpRight ();
		Engine.Seconds (0.5f);
		JumpRight ();							// into the end point: level 1 complete
		// Five seconds must cover the level's completion and the move to level 2.
		Engine.Seconds (5f);
		Assert.Equal (2, Level.level.CurrentLevel);
		Assert.Equal (platformLayer02, next.color);
		Assert.Equal (Color.magenta, ColorSchemes.colorSchemes.GetColor ("noSuchColour"));	// a key the scheme lacks
	}

	[Fact]
	public void ShuffleNeverPlaysALockedTrackUntilItUnlocks () {
		StartDemoRun (1);
		AudioManager audio = AudioManager.audioManager;
		Assert.Equal (AudioManager.PlaylistSettings.Shuffle, audio.currentPlaylistSetting);
		// Three of the four tracks are unlocked at this point.
		Assert.Equal (3, audio.NumberOfUnlockedTracks ());		// "Stage Three" waits for a complete stage 3 run

		// Six picks under Shuffle with only three tracks unlocked: the locked track must not come
		// up in any of them.
		for (int i = 0; i < 6; i++) { Assert.NotEqual ("04 Stage Three", NextTrack ()); }
		audio.UnlockAllTracks ();
		Assert.Contains ("04 Stage Three", new[] { NextTrack (), NextTrack (), NextTrack () });
	}

	[Fact]
	public void MusicStopsOnTheWayBackToTheMenuAndPlaysAgainInTheNextRun () {
		BehindTheDemoGate (() => {
			BuildRun (1, 4);
			Engine.Frame ();
			AudioSource music = MusicSource ();
			Assert.True (music.isPlaying);
			Level.level.ExitToMenu ();
			Engine.Seconds (1f);
			// One second on the way to the menu is enough for the music to stop.
			Assert.False (music.isPlaying);
			Level.level.InstantiateRun (1, 4);
			Engine.Seconds (2f);
			// Two seconds after the new run starts, the same source plays again.
			Assert.True (music.isPlaying);
		});
	}

	[Fact]
	public void AGamepadPressAfterTheMouseSwitchesTheInputAndThePromptsGlyphs () {
		StartDemoRun (1);
		Text restart = DieAndShowRestart ();
		// A mouse move makes the mouse the active input before the pad is pressed.
		Input.mousePosition += new Vector3 (5f, 0f, 0f);
		Engine.Frame ();
		Assert.Equal (InputController.InputTypes.Mouse, InputController.ActiveInputType);

		int changes = 0;
		System.Action count = () => changes++;
		// The event is static, so the handler is removed in finally, or it would still count in
		// later tests.
		InputController.inputMethodChanged += count;
		try {
			Input.SetJoystickNames ("Controller (Xbox One For Windows)");
			Tap ("Gamepad North");
			Assert.Equal (InputController.InputTypes.Gamepad, InputController.ActiveInputType);
			// Exactly one change: from mouse to gamepad.
			Assert.Equal (1, changes);
			// The prompt now shows the Xbox pad's A glyph instead of the click text.
			Assert.Equal ("PRESS A TO RETRY", restart.text);
			Assert.True (DeathScreen.instance.Displaying);
		}
		finally { InputController.inputMethodChanged -= count; }
	}

	[Fact]
	public void APlayerComesWithItsGlowHalfSeenAndItsLayersKeepTheirDepthsAfterTheSpawnFlash () {
		StartDemoRun (1);
		DieAndShowRestart ();
		float glowAlpha = 0f;
		float[] depths = null;
		// Reads the glow and the layer depths as the level starts, before the spawn's flash.
		Level.level.levelStartDelegate += () => {
			glowAlpha = Player.GetComponent<PlayerBody> ().playerGlow.color.a;
			depths = Depths (Player.GetComponent<PlayerBody> ());
		};
		Tap ("Keyboard South");								// restart: a new player
		Engine.Seconds (2f);								// its spawn's tracer colour is over
		// The glow comes in at half alpha.
		Assert.Equal (0.5f, glowAlpha);
		// The depths read at level start are the same ones found after the flash.
		Assert.Equal (depths, Depths (Player.GetComponent<PlayerBody> ()));
	}

	[Fact]
	public void ALandingLightsGridPixelsWhereThePlayerLands () {
		PlayerScript player = StartDemoRun (1);
		// Waits up to 600 frames, until at most 30 grid pixels are lit.
		for (int i = 0; i < 600 && LitPixels (p => true) > 30; i++) { Engine.Frame (); }	// room in the pool the background's bursts share
		JumpRight ();
		// Up to 60 frames for the player to grab the platform it lands on.
		for (int i = 0; i < 60 && !player.grabbedObject; i++) { Engine.Frame (); }

		Vector2 landed = player.transform.localPosition;
		// The landing is within one unit of the second platform at x 8.
		Assert.Equal (8f, landed.x, 1f);
		// At least two lit pixels lie within 3 units of where the player landed.
		Assert.True (LitPixels (p => Vector2.Distance (p, landed) < 3f) >= 2);
	}

	[Fact]
	public void ADeathFlashesTheScreenUnlessFlashesAreTurnedOff () {
		StartDemoRun (1);
		// The brightest flash alpha while dying is 0.5.
		Assert.Equal (0.5f, BrightestFlashWhileDying ());

		Assert.Equal (0, ScreenFlash.screenFlash.ToggleScreenFlashSetting);	// the settings screen's toggle
		Tap ("Keyboard South");								// restart from the death screen
		Engine.Seconds (2f);
		Assert.Equal (0f, BrightestFlashWhileDying ());
	}

	[Fact]
	public void CheatsShrinkThePlayerMuteTheMusicInvertColoursAndTestDeathsUntilTheCountIsSpent () {
		try {
			// These settings are static and outlive the test, so finally puts them all back.
			DeveloperSettings.tinyPlayer = DeveloperSettings.autoStartMuteMusic = DeveloperSettings.invertedColor = true;
			DeveloperSettings.testingDeaths = true;
			DeveloperSettings.deathsToTest = 2;
			StartDemoRun (1);
			// The tiny-player cheat scales the body to a quarter.
			Assert.Equal (Vector3.one * 0.25f, Player.transform.Find ("Body").localScale);
			Assert.True (AudioManager.audioManager.MuteMusic);
			// Inverted colour is 1 minus each channel of stage01's platformLayer02 (0.427, 0.887,
			// 0.95), which gives (0.573, 0.113, 0.05).
			Assert.Equal (new Color (1f - 0.427f, 1f - 0.887f, 1f - 0.95f), Layer (Level.level.CurrentLevelObject.name).color);	// stage01's platformLayer02

			Engine.Seconds (6f);						// the input controller taps by itself: deaths and restarts
			// Once the count is spent, the player stays dead on the death screen.
			Assert.Equal (0, DeveloperSettings.deathsToTest);
			Assert.True (Player.isDead && DeathScreen.instance.Displaying);
		}
		finally {
			DeveloperSettings.tinyPlayer = DeveloperSettings.autoStartMuteMusic = DeveloperSettings.invertedColor = false;
			DeveloperSettings.testingDeaths = false;
			// 500 is the value the test puts back afterwards.
			DeveloperSettings.deathsToTest = 500;
		}
	}

	static float BrightestFlashWhileDying () {
		tk2dSprite flash = ScreenFlash.screenFlash.GetComponent<tk2dSprite> ();
		Tap ("Keyboard South");
		float brightest = 0f;
		// 90 frames to catch the flash's peak alpha.
		for (int i = 0; i < 90; i++) {
			Engine.Frame ();
			brightest = Mathf.Max (brightest, flash.color.a);
		}
		Assert.True (Player.isDead);
		return brightest;
	}

	static float[] Depths (PlayerBody body) {
		return body.playerLayers.Select (l => l.transform.localPosition.z).Concat (new[] { body.playerGlow.transform.localPosition.z }).ToArray ();
	}

	static int LitPixels (System.Func<Vector2, bool> where) {
		// A zero position counts as an unused pixel in the pool, so it is not counted as lit.
		return GridParticles.instance.positions.Count (p => p != Vector2.zero && where (p));
	}

	// the middle layer of a level's start platform
	static tk2dSprite Layer (string level) {
		// First throws if the level has no ShortPlatform.
		ShortPlatform start = Object.FindObjectsOfType<ShortPlatform> ().First (p => p.transform.parent.name == level);
		return start.transform.Find ("Layers").GetComponentsInChildren<tk2dSprite> ()[1];
	}

	static AudioSource MusicSource () {
		// Only the music clip is longer than 60 seconds; Single throws if no source, or more than
		// one, matches.
		return AudioManager.audioManager.GetComponentsInChildren<AudioSource> ().Single (s => s.clip && s.clip.length > 60f);
	}

	// lets the playing track run out: the playlist picks the next
	static string NextTrack () {
		AudioSource music = AudioManager.audioManager.GetComponentsInChildren<AudioSource> ().Single (s => s.isPlaying && s.clip && s.clip.length > 60f);
		// Moving the time to the clip's end finishes the track; two frames give the playlist time
		// to start the next one.
		music.time = music.clip.length;
		Engine.Frame ();
		Engine.Frame ();
		return AudioManager.audioManager.CurrentTrackName ();
	}
}
