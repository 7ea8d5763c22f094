/*
 * Drives the first level of a demo run with simulated stick, mouse and key input, and checks the
 * player's jumps, landings, deaths and the run clock. Each test starts with StartDemoRun (1) and
 * then moves the game on with Engine.Frame and Engine.Seconds, so every assertion reads the state
 * after a known number of frames or seconds. Flick and Drag feed input one frame at a time, while
 * Clock and HudImages read the HUD.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing a level: the demo menu's second run, stage 1 run 4, whose level 1 is a
/// start platform at x 0, a second platform at x 8 and the end point at x 16, all at y -6 or so.</summary>
public class PlayTests : World
{
	/// <summary>
	/// The clock is compared as formatted text, so a test can see it running only when the shown
	/// digits change between two reads.
	/// </summary>
	static string Clock { get { return GameplayUI.gameplayUI.CurrentRunTimeFormatted; } }

	/// <summary>Pushes the stick past 0.9 towards (x, y), then lets it go: the release below 0.88 jumps.</summary>
	static void Flick (float x, float y) {
		Input.SetAxis (Horizontal, x);
		Input.SetAxis (Vertical, y);
		Engine.Frame ();
		Engine.Frame ();
		// Both axes go back to zero in the same frame, which is the release; callers expect the
		// jump to have left the platform by the end of Flick.
		Input.SetAxis (Horizontal, 0f);
		Input.SetAxis (Vertical, 0f);
		Engine.Frame ();
	}

	/// <summary>Presses the mouse, drags it by (dx, dy) pixels and releases it.</summary>
	static void Drag (float dx, float dy) {
		// The press always starts at the same point, so (dx, dy) alone sets the drag's direction;
		// (100, 0) aims straight right, towards the platform at x 8.
		Input.mousePosition = new Vector3 (400f, 300f, 0f);
		Engine.Frame ();
		Input.SetMouseButton (0, true);
		Engine.Frame ();
		Input.mousePosition += new Vector3 (dx, dy, 0f);
		Engine.Frame ();
		Input.SetMouseButton (0, false);
		Engine.Frame ();
	}

	[Fact]
	public void AMouseDragAtThePlatformJumpsAndLandsOnItWhileTheClockRuns () {
		PlayerScript player = StartDemoRun (1);
		GameObject start = player.grabbedObject;
		Assert.True (start && GameVars.hasStarted);
		string clock = Clock;
		Vector3 startPosition = start.transform.position;
		// Without this, the kickback would move the start platform, and the position check after
		// the jump would fail.
		start.GetComponent<PlatformProperties> ().noKickback = true;	// the platform's own setting: the jump does not push it back

		Drag (100f, 0f);
		Assert.Null (player.grabbedObject);
		Engine.Seconds (0.5f);
		Assert.Equal (startPosition, start.transform.position);

		Assert.False (player.isDead);
		Assert.NotEqual (start, player.grabbedObject);
		// Landing is judged on the platform near x 8 (tolerance 0.5), on its top side, with the
		// player within 1 unit of the platform's x.
		Assert.Equal (8f, player.grabbedObject.transform.position.x, 0.5f);
		Assert.Equal ("top", player.LandedSide);
		Assert.Equal (player.grabbedObject.transform.position.x, player.transform.position.x, 1f);
		// The clock read before the drag must differ half a second later, so the run clock is
		// running during the flight.
		Assert.NotEqual (clock, Clock);
	}

	[Fact]
	public void OfTwoPlatformsInReachTheClosestIsGrabbedAndTakesTheLanding () {
		PlayerScript player = StartDemoRun (1);
		// The parent check keeps out platforms that belong to other level objects in the scene,
		// whose x could also be near 8.
		PlatformProperties next = Object.FindObjectsOfType<PlatformProperties> ().First (p => p.transform.parent.gameObject == Level.level.CurrentLevelObject && Mathf.Abs (p.transform.position.x - 8f) < 0.5f);
		PlatformProperties above = Object.Instantiate (next.gameObject).GetComponent<PlatformProperties> ();
		above.transform.SetParent (next.transform.parent);
		above.transform.position = next.transform.position + new Vector3 (0f, 2.5f, 0f);	// the flight passes between the two, nearer this one

		Flick (1f, 0f);
		for (int i = 0; i < 60 && !player.grabbedObject; i++) { Engine.Frame (); }
		// The flight meets the raised copy from below, so its landed side is "bottom"; the
		// original stays ungrabbed, with a null landedSide.
		Assert.Equal (above.gameObject, player.grabbedObject);
		Assert.True (above.isGrabbed);
		Assert.Equal ("bottom", above.landedSide);
		Assert.False (next.isGrabbed);
		Assert.Null (next.landedSide);
	}

	[Fact]
	public void QuickJumpsRaiseTheJumpMultiplierWhichSettlesBack750msAfterALanding () {
		PlayerScript player = StartDemoRun (1);
		Flick (1f, 0f);
		Assert.Equal (1f, player.GetJumpMultiplier ());
		Engine.Seconds (0.4f);
		Assert.Equal (8f, player.grabbedObject.transform.position.x, 0.5f);

		Flick (-1f, 0f);
		// The jump back comes 0.4 s after the first one, well within the window, so the multiplier
		// has risen by 0.25, from 1 to 1.25.
		Assert.Equal (1.25f, player.GetJumpMultiplier ());
		Engine.Seconds (0.4f);
		Assert.Equal (0f, player.grabbedObject.transform.position.x, 1f);
		// 0.8 s after the second jump is past 750 ms after its landing, and by then the multiplier
		// has settled to 0.75, below the starting 1.
		Engine.Seconds (0.8f);
		Assert.Equal (0.75f, player.GetJumpMultiplier ());
	}

	[Fact]
	public void AJumpIntoNothingDiesByDriftAfter950msStopsTheClockAndCountsTheDeath () {
		PlayerScript player = StartDemoRun (1);

		Tap ("Keyboard South");
		Assert.Null (player.grabbedObject);
		// 0.85 s and then 0.15 s more bracket the 950 ms drift death: the player is alive at 0.85
		// s and dead by 1.0 s.
		Engine.Seconds (0.85f);
		Assert.False (player.isDead);
		Engine.Seconds (0.15f);
		Assert.True (player.isDead);
		string clock = Clock;
		// The death icon shows in the HUD at once, while the death screen only appears after
		// another 0.5 s.
		Assert.Contains (HudImages (), i => i.sprite == GameplayUI.gameplayUI.progressIconDeathImage);
		Assert.False (DeathScreen.instance.Displaying);
		Engine.Seconds (0.5f);
		Assert.True (DeathScreen.instance.Displaying);
		Assert.Equal (clock, Clock);

		Level.level.ExitToMenu ();
		// The death count is saved under the run's Vector2 text for stage 1 run 4, and is read
		// once the run has been exited.
		Assert.Equal (1, PlayerPrefs.GetInt ("(1.0, 4.0) Deaths"));
	}

	[Fact]
	public void AJumpOnTheDeathScreenRebuildsLevelOneWithANewPlayerOnItsStart () {
		PlayerScript first = StartDemoRun (1);
		GameObject start = first.grabbedObject;
		Vector3 startPosition = first.transform.position, platformPosition = start.transform.position;
		Flick (1f, 0f);
		Engine.Seconds (0.5f);
		Flick (0f, 1f);
		Engine.Seconds (1.5f);
		Assert.True (first.isDead && DeathScreen.instance.Displaying);
		// No noKickback here, so the first jump has pushed the start platform; the restart must
		// put it back.
		Assert.NotEqual (platformPosition, start.transform.position);

		Tap ("Keyboard South");
		Engine.Seconds (1f);

		PlayerScript player = Player;
		// A destroyed Unity object tests false, so this checks that the restart replaced the old
		// player instead of reusing it.
		Assert.False (first);
		Assert.Equal (1, Level.level.CurrentLevel);
		Assert.False (player.isDead || DeathScreen.instance.Displaying);
		Assert.Equal (start, player.grabbedObject);
		Assert.Equal (platformPosition, start.transform.position);
		Assert.Equal (startPosition, player.transform.position);
		Assert.DoesNotContain (HudImages (), i => i.sprite == GameplayUI.gameplayUI.progressIconDeathImage);
		// The clock is reset to zero and must be counting again within 0.5 s.
		Assert.Equal ("00:00:00", Clock);
		Engine.Seconds (0.5f);
		Assert.NotEqual ("00:00:00", Clock);
	}

	[Fact]
	public void AStickAimMoreThan120DegreesFromFacingDoesNotJump () {
		PlayerScript player = StartDemoRun (1);
		GameObject start = player.grabbedObject;

		// An aim of (1, -1) leaves the player on the start platform with playerJumpNumber still 0,
		// while (1, -0.3) jumps and counts as jump 1.
		Flick (1f, -1f);
		Engine.Seconds (1.5f);
		Assert.Equal (start, player.grabbedObject);
		Assert.False (player.isDead);
		Assert.Equal (0, Level.level.playerJumpNumber);

		Flick (1f, -0.3f);
		Assert.Null (player.grabbedObject);
		Assert.Equal (1, Level.level.playerJumpNumber);
	}

	/// <summary>
	/// Only active, enabled images under GameplayUI count, so hidden progress icons cannot satisfy
	/// the Contains and DoesNotContain checks.
	/// </summary>
	static Image[] HudImages () {
		return Object.FindObjectsOfType<Image> ().Where (i => i.isActiveAndEnabled && i.transform.IsChildOf (GameplayUI.gameplayUI.transform)).ToArray ();
	}
}
