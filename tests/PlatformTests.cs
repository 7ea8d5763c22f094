using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Each platform kind and hazard met in a shipped level: the level is started as a demo run
/// whose levels are all that one (DeveloperSettings.autoStartStageRun and forceLoadLevel), and played with jumps.</summary>
public class PlatformTests : World
{
	// the level ids of the demo runs (worldRunData), in DeveloperSettings.demoRuns order
	static readonly int[][] demoLevels = { null, new[] { 1, 2, 3, 4, 6 }, new[] { 7, 8, 9, 10, 11 }, new[] { 12, 13, 14, 15, 5 }, new[] { 16, 4, 9, 13, 5 } };

	// Loads gameplay straight into the demo run holding level id, with that level in every slot, and returns when
	// the player has spawned on the start platform and can jump (Level.levelInPlayDelegate).
	static void Play (int id) {
		// An id found in no run gives -1, and demoRuns[-1] then throws.
		int run = Array.FindIndex (demoLevels, levels => levels != null && levels.Contains (id));
		try {
			DeveloperSettings.autoStartStageRun = DeveloperSettings.demoRuns[run];
			// forceLoadLevel is one-based: id 8 sits at index 1 of run 2, so level 2 is loaded.
			DeveloperSettings.forceLoadLevel = Array.IndexOf (demoLevels[run], id) + 1;
			SceneManager.LoadScene ("gameplay");
			// One frame for the scene to load before waiting for play.
			Engine.Frame ();
			InPlay ();
		} finally {
			// Reset even when InPlay fails, so later tests and LoadGameplay start without the
			// forced run.
			DeveloperSettings.autoStartStageRun = Vector2.zero;
			DeveloperSettings.forceLoadLevel = 0;
		}
	}

	static GameObject Piece (string name) { return Level.level.CurrentLevelObject.transform.Find (name).gameObject; }

	static T Piece<T> (string name) where T : Component { return Piece (name).GetComponent<T> (); }

	// jumps, flies until the player holds a platform or dies (at most 2 s), then waits seconds
	static void Jump (float angle, float seconds = 0f) {
		Player.AttemptJump (angle);
		Engine.Frame ();
		// At most 120 frames, 2 s at 60 fps.
		for (int i = 0; i < 120 && !Player.grabbedObject && !Player.isDead; i++) { Engine.Frame (); }
		Engine.Seconds (seconds);
	}

	/// <summary>
	/// Compares against the piece of that name under the level in play only.
	/// </summary>
	static bool On (string name) { return Player.grabbedObject == Piece (name); }

	// ---- platforms ----

	[Fact]
	public void SkinsShowTheirColoursInTheLevelInPlayAndFadeToTheBackgroundInTheLevelsAhead () {
		foreach (int id in new[] { 3, 4, 5, 6, 7, 8, 9, 10, 13, 14 }) {
			Play (id);
			Color faded = BkgBlurAndGradient.instance.GradientEndColor;
			foreach (PlatformProperties skin in UnityEngine.Object.FindObjectsOfType<PlatformProperties> ()) {
				PlatformExplode bomb = skin.GetComponent<PlatformExplode> ();
				// Only pieces with a Transitioning method take part in the fade; an exploded
				// bomb's layers no longer show its colours.
				if (skin.GetType ().GetMethod ("Transitioning") == null || (bomb && bomb.Exploded)) { continue; }	// exploders ahead go off unwatched
				// Layers with alpha 0 are left out and the rest compared by colour only, without
				// alpha.
				Color[] layers = skin.GetComponentsInChildren<tk2dSprite> ().Where (l => l.name.StartsWith ("Layer") && l.color.a > 0f).Select (l => new Color (l.color.r, l.color.g, l.color.b)).ToArray ();
				// The level in play needs at least one layer off the background colour; levels
				// ahead must match it in every layer.
				if (skin.transform.parent.gameObject == Level.level.CurrentLevelObject) { Assert.Contains (layers, c => c != faded); }
				else { Assert.All (layers, c => Assert.Equal (faded, c)); }
			}
		}
	}

	[Fact]
	public void ExploderKillsWhoStaysPastExplodeTimeButNotWhoLeftAndBlasterFiresAtFullSpeed () {
		Play (8);
		PlatformExplode bomb = Piece<PlatformExplode> ("exploderPlatform");
		Jump (0f, 0.3f);
		Assert.True (On ("exploderPlatform"));
		// After 0.3 s of a 1.5 s explode time the counter is 0.2 full.
		Assert.Equal (0.3f / 1.5f, bomb.GetComponentInChildren<tk2dClippedSprite> ().ClipRect.width, 1);	// its counter fills
		Jump (0f, 0.3f);
		Assert.True (On ("blaster1"));
		Assert.True (GameVars.inBlastBarrel);
		// By now 1.8 s have passed since the landing, past the explode time, but the player left
		// at 0.3 s.
		Engine.Seconds (1.2f);
		Assert.True (bomb.Exploded);
		Assert.False (bomb.GetComponent<Collider2D> ().enabled);
		Assert.False (Player.isDead);

		// the barrel: the jump out goes half as fast again as its multiplier gives, and leaves the multiplier full
		float speed = 56f * 10f * DeveloperSettings.goldenNumber * Mathf.Min (Player.GetJumpMultiplier () + 0.25f, 1.4f);
		Player.AttemptJump (0f);
		Assert.Equal (speed * 1.5f, Player.GetComponent<Rigidbody2D> ().velocity.magnitude, 1);
		Assert.Equal (1.4f, Player.GetJumpMultiplier ());
		Assert.False (GameVars.inBlastBarrel);

		Play (8);
		// Still alive at 1.4 s but dead by 1.6 s, either side of the 1.5 s explode time.
		Jump (0f, 1.4f);
		Assert.False (Player.isDead);
		Engine.Seconds (0.2f);
		Assert.True (Player.isDead);
	}

	[Fact]
	public void SpinnerTurnsHalfRoundOnLandingAndThePlayerHangsUnder () {
		Play (3);
		Transform spinner = Piece ("spinnerPlatform").transform;
		// It starts upside down and ends at 0 after landing; DeltaAngle maps 360 to 0.
		Assert.Equal (180f, spinner.eulerAngles.z, 1);
		Jump (0f, 0.2f);
		Assert.True (On ("spinnerPlatform"));
		Assert.Equal (0f, Mathf.DeltaAngle (0f, spinner.eulerAngles.z), 1);
		Assert.True (Player.transform.position.y < spinner.position.y);
		Jump (270f);
		Assert.Equal (-14.01f, Player.grabbedObject.transform.position.y, 1);	// the platform below it
	}

	[Fact]
	public void RocketFliesOffOnLandingExplodesAndTheSpikeyItHitsExplodes () {
		Play (5);
		Transform rocket = Piece ("rocketPlatform").transform;
		Collider2D spikey = Piece<Collider2D> ("spikey");
		Jump (0f, 0.4f);
		Assert.True (On ("rocketPlatform"));
		// The rocket has flown off within 0.4 s of the landing.
		Assert.True (rocket.position.x > 8.1f);
		Jump (90f);
		Assert.True (On ("xLongPlatform"));
		Engine.Seconds (1.2f);
		Assert.True (Piece<PlatformRocket> ("rocketPlatform").Exploding);
		Assert.False (spikey.enabled);
		Assert.False (Player.isDead);

		Play (5);
		// Staying on the rocket for 1.6 s goes up with it.
		Jump (0f, 1.6f);
		Assert.True (Player.isDead);
	}

	[Fact]
	public void GlassHoldsOnlyOnceLandedOnAndShattersWhenLeftAndPusherKicksBack () {
		Play (4);
		BoxCollider2D glass = Piece<BoxCollider2D> ("shortGlassPlatform");
		// Glass lets the player through until landed on.
		Assert.True (glass.isTrigger);
		Jump (0f, 0.2f);
		Assert.True (On ("shortGlassPlatform"));
		Assert.False (glass.isTrigger);
		Assert.Equal (ColorSchemes.colorSchemes.GetColor ("glassGlow"), glass.GetComponentInChildren<tk2dSprite> ().color);
		Jump (0f, 0.2f);
		Assert.False (glass.enabled);
		// After the player leaves, it shrinks to nothing in 0.2 s and stops colliding.
		Assert.Equal (0f, glass.transform.localScale.y, 2);

		// the pusher lights up under the player, and the jump off it pushes it back
		GameObject pusher = Piece ("longPusherPlatform");
		Assert.True (On ("longPusherPlatform"));
		tk2dSprite layer = pusher.transform.Find ("Layer02").GetComponent<tk2dSprite> ();
		Assert.Equal (ColorSchemes.colorSchemes.GetColor ("platformLayer05", false), layer.color);
		float x = pusher.transform.position.x;
		Player.AttemptJump (0f);
		Engine.Seconds (0.2f);
		Assert.True (pusher.transform.position.x < x - 0.1f);
		Assert.Equal (ColorSchemes.colorSchemes.GetColor ("platformLayer03", false), layer.color);
	}

	[Fact]
	public void OnOffIsAGhostUntilPassedThroughThenHoldsAtTheNextLanding () {
		Play (6);
		PlatformProperties onOff = Piece<PlatformProperties> ("onOffPlatform");
		Assert.False (onOff.canBeGrabbed);
		Player.AttemptJump (0f);
		// Flies at most 60 frames, until x 11.6, straight through the on-off platform without
		// grabbing it.
		for (int i = 0; i < 60 && Player.transform.position.x < 11.6f; i++) { Engine.Frame (); }
		Assert.Null (Player.grabbedObject);
		Assert.Equal (0, onOff.gameObject.layer);
		Assert.False (onOff.canBeGrabbed);
		Jump (0f);
		Assert.Equal ("shortPlatform", Player.grabbedObject.name);
		Assert.True (onOff.canBeGrabbed);
		Assert.False (onOff.GetComponent<Collider2D> ().isTrigger);
		// Back the other way, now onto the on-off platform itself.
		Jump (180f);
		Assert.True (On ("onOffPlatform"));
	}

	[Fact]
	public void TimedSpikeyGrowsSpikesEveryFewSecondsThatKillTheOccupant () {
		Play (7);
		BoxCollider2D box = Piece<BoxCollider2D> ("timedSpikeyPlatform");
		// Waits up to 3 s for the spikes to come out.
		for (int i = 0; i < 180 && !box.isTrigger; i++) { Engine.Frame (); }
		Assert.True (box.isTrigger);
		// Spikes widen the box by 1.1 while out.
		Assert.Equal (6.11f + 1.1f, box.size.x, 2);
		Assert.False (box.GetComponent<PlatformProperties> ().canBeGrabbed);
		// One second later the spikes are in again and the box is back to 6.11.
		Engine.Seconds (1f);
		Assert.False (box.isTrigger);
		Assert.Equal (6.11f, box.size.x, 2);
		Jump (0f);
		Assert.True (On ("timedSpikeyPlatform"));
		// Up to 4 s for the next spikes, which kill the player standing on it.
		for (int i = 0; i < 240 && !box.isTrigger; i++) { Engine.Frame (); }
		Assert.True (Player.isDead);
	}

	[Fact]
	public void SpikeySpinnerFlipsItsDeadlySideOnEveryJumpAndBouncePlatformGives () {
		Play (9);
		PlatformProperties spinner = Piece<PlatformProperties> ("spikeySpinnerPlatform");
		Assert.Contains ("top", spinner.deathSides);
		Jump (0f, 0.2f);
		Assert.True (On ("spikeySpinnerPlatform"));
		// Landing turns the deadly side away from the top.
		Assert.Equal (new[] { "left", "right", "bottom" }, spinner.deathSides);
		Assert.False (Player.isDead);

		Transform bounce = Piece ("bouncePlatform").transform;
		Vector3 rest = bounce.position;
		Player.AttemptJump (0f);
		// The jump off flips it back at once.
		Assert.Contains ("top", spinner.deathSides);
		for (int i = 0; i < 120 && !Player.grabbedObject; i++) { Engine.Frame (); }
		Assert.True (On ("bouncePlatform"));
		Engine.Seconds (0.05f);
		Assert.True (Vector3.Distance (bounce.position, rest) > 0.05f);
		Engine.Seconds (0.3f);
		// Back at rest, to 2 decimals, within 0.35 s of the landing.
		Assert.Equal (rest.y, bounce.position.y, 2);
	}

	[Fact]
	public void ConsoleDropsItsSpritesAndBlinksAndTheLaserStopsAtBlockingPlatformsAndKills () {
		Play (10);
		ConsolePlatform console = Piece<ConsolePlatform> ("consoleShortPlatform");
		Assert.Equal (2, console.GetComponentsInChildren<PlatformLightController> ().Length);

		// its lights blink as their random kind says (two of the seven kinds stay still, so look at more of them)
		for (int i = 0; i < 8; i++) { UnityEngine.Object.Instantiate (console.lightControllerPrefab).transform.SetParent (console.transform, false); }
		Engine.Frame ();
		tk2dSprite[] lights = console.GetComponentsInChildren<PlatformLights> ().Select (l => l.transform.Find ("Light").GetComponent<tk2dSprite> ()).ToArray ();
		Assert.Contains (lights, l => l.color.a > 0f);	// lit before any transition reached them
		console.gameObject.BroadcastMessage ("Transitioning", 1f, SendMessageOptions.DontRequireReceiver);	// as the level got in play
		Color[] was = lights.Select (l => l.color).ToArray ();
		bool blinked = false;
		// Each light is compared with its own colour from before, by index k.
		for (int i = 0; i < 60; i++) { Engine.Frame (); blinked |= lights.Where ((l, k) => l.color != was[k]).Any (); }
		Assert.True (blinked);
		Transform drop = console.transform.Find ("Drop Sprites");
		Jump (0f, 0.55f);
		Assert.True (On ("consoleShortPlatform"));
		// The drop sprites leave the console's hierarchy and fall and fade on their own.
		Assert.Null (drop.parent);
		Assert.True (drop.Find ("Terminal_1").position.y < console.transform.position.y - 1f);
		Assert.Equal (0f, drop.GetComponentInChildren<tk2dSprite> ().color.a, 1);

		LineRenderer beam = Piece<LineRenderer> ("spikeyLaser");
		Assert.Equal (-10.53f, beam.GetPosition (1).y, 0);
		// With this platform's collider off, nothing catches the jump.
		Piece<Collider2D> ("longPlatform").enabled = false;
		Jump (0f);
		Assert.True (Player.isDead);
		Assert.True (beam.GetPosition (1).y > -6f);
	}

	[Fact]
	public void TurretsShotKillsThePlayerItMeetsAndFollowWakesChasesAndExplodesOnThePlayer () {
		Play (11);
		Assert.Empty (UnityEngine.Object.FindObjectsOfType<Ammo> ());
		Engine.Seconds (0.2f);	// the first shot comes at 0.75 of fireDelay (1 s) after the first landing, 0.65 s before play
		Ammo shot = Assert.Single (UnityEngine.Object.FindObjectsOfType<Ammo> ());
		Assert.Equal (-8.99f, shot.transform.position.y, 1);	// flying right under the platforms
		Engine.Seconds (0.3f);
		Jump (220f);						// down and left, into its way
		Assert.True (Player.isDead);
		Assert.True (shot.Available);		// spent on the hit

		Restart ();
		Transform follow = Piece ("follow1").transform;
		Vector3 rest = follow.position;
		Engine.Seconds (0.5f);
		// The follower stays put until the player jumps.
		Assert.Equal (rest, follow.position);
		Jump (0f);
		Engine.Seconds (0.3f);
		Assert.True (follow.position.y < rest.y - 0.5f);
		for (int i = 0; i < 180 && !Player.isDead; i++) { Engine.Frame (); }
		Assert.True (Player.isDead);
		Assert.False (follow.GetComponent<Collider2D> ().enabled);

		Level.level.ExitToMenu ();			// the run goes, with the follower and the explosion's sound on it
		Engine.Frame ();
		for (int i = 0; i < 24; i++) {
			// Repeated requests reuse pooled sources; each must be a live object or null.
			object sound = AudioManager.PlayClipAndReturn ("land01", false);
			// The cast uses Unity's bool, which is false for a destroyed object.
			Assert.True (sound == null || (AudioObject)sound);	// a source handed out is alive
		}
	}

	[Fact]
	public void WaypointPlatformsMoveAtTheirSpeedAndTheMinecartWaitsForTheLanding () {
		Play (12);
		Transform cart = Piece ("clampPlatform").transform;
		Transform lift = Piece ("longPlatform").transform;
		// The cart travels 9.98 units, from x 8 to 17.98.
		Assert.Equal (8f, cart.position.x, 1);
		Jump (0f);
		Assert.True (lift.position.y > 4.5f);	// it went with the level's start
		Assert.True (On ("clampPlatform"));
		Assert.True (Piece<tk2dSpriteAnimator> ("clampPlatform/Clamp Left").Playing);
		float time = 15f * (9.98f / DeveloperSettings.goldenNumber) / 2f / 1000f;	// PlatformWaypoint: 15 ms a pixel over "ws" 2
		// At 80% of the travel time it is still short of 17.5; at the full time it has arrived.
		Engine.Seconds (time * 0.8f);
		Assert.True (cart.position.x < 17.5f);
		Engine.Seconds (time * 0.2f);
		Assert.Equal (17.98f, cart.position.x, 1);
	}

	[Fact]
	public void BlastGateDoublesTheFlightAndShrinksBackAndTheBigShapeBeamKills () {
		Play (15);
		GameObject gate = Piece ("blastGate");
		Player.AttemptJump (0f);
		float speed = Player.GetComponent<Rigidbody2D> ().velocity.magnitude;
		for (int i = 0; i < 60 && !Player.blastGate; i++) { Engine.Frame (); }
		Assert.True (Player.blastGate);
		// The gate doubles the speed, compared to whole units.
		Assert.Equal (speed * 2f, Player.GetComponent<Rigidbody2D> ().velocity.magnitude, 0);
		Assert.False (gate.GetComponent<Collider2D> ().enabled);
		Engine.Seconds (0.25f);
		// Back to its normal scale within 0.25 s.
		Assert.Equal (1f, gate.transform.localScale.x, 2);
		Assert.True (On ("longPlatform"));
		Jump (90f);
		Assert.True (Player.isDead);
		Assert.InRange (Player.transform.position.y, 20f, 23f);	// at the beam, 6.45 above the shape; no drift death later
	}

	[Fact]
	public void SpikeyKillsOnTouch () {
		Play (16);
		// Down and to the right, into the spikey.
		Jump (-46f);
		Assert.True (Player.isDead);
		Assert.True (Vector2.Distance (Player.transform.position, Piece ("spikey").transform.position) < 2f);
	}
}
