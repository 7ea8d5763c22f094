using UnityEngine;
using Xunit;

public class EngineTests : World
{
	[Fact]
	public void KeyboardAndGamepadNamesBecomeTheControllersButtonAndStickState () {
		LoadGameplay ();

		Input.SetButton ("Keyboard South", true);
		Engine.Frame ();
		Assert.True (InputController.SouthDown);
		Assert.Equal (InputController.InputTypes.Keyboard, InputController.ActiveInputType);
		Engine.Frame ();
		Assert.False (InputController.SouthDown);	// down for one frame while held
		Input.SetButton ("Keyboard South", false);
		Engine.Frame ();
		Assert.True (InputController.SouthUp);

		// an Xbox One pad on Windows: its right stick (the active one) is read with the platform suffix
		Input.SetJoystickNames ("Controller (Xbox One For Windows)");
		Input.SetAxis ("Gamepad RightStickHorizontal Windows", 0.5f);
		Engine.Frame ();
		Assert.Equal (new Vector2 (0.5f, 0f), InputController.ActiveStick);
		Assert.Equal (InputController.InputTypes.Gamepad, InputController.ActiveInputType);
		Assert.Equal (InputController.UITargetPlatform.XBO, InputController.ActiveUITargetPlatform);
	}

	[Fact]
	public void OnOffPlatformTurnsSolidOnceThePlayerHasPassedThroughAndLanded () {
		LoadGameplay ();
		GameObject platform = (GameObject)Object.Instantiate (Level.level.FindLevelDataPrefab ("onOffPlatform"));
		BoxCollider2D box = platform.GetComponent<BoxCollider2D> ();
		Engine.Frame ();

		FlyThrough (new GameObject ("not the player"));
		Assert.Equal (LayerMask.NameToLayer ("Ignore Raycast"), platform.layer);

		GameObject player = new GameObject ("player");
		player.tag = "Player";
		FlyThrough (player);
		Assert.Equal (0, platform.layer);
		Assert.True (box.isTrigger);	// passable until the player lands somewhere

		Level.level.onPlayerLandDelegate ();
		Assert.False (box.isTrigger);
		Assert.True (platform.GetComponent<PlatformProperties> ().canBeGrabbed);
	}

	[Fact]
	public void PlayersRayMaskHitsAPlatformOnLayer0AndPassesTheIgnoreRaycastOne () {
		LoadGameplay ();
		GameObject solid = (GameObject)Object.Instantiate (Level.level.FindLevelDataPrefab ("shortPlatform"));
		GameObject ghost = (GameObject)Object.Instantiate (Level.level.FindLevelDataPrefab ("onOffPlatform"));
		ghost.transform.position = new Vector3 (0f, 3f, 0f);	// nearer the ray's start
		Engine.Frame ();

		RaycastHit2D hit = Physics2D.Raycast (new Vector2 (0f, 6f), new Vector2 (0f, -1f), 10f, 9);
		Assert.Same (solid.GetComponent<BoxCollider2D> (), hit.collider);
		Assert.Equal (0.55f, hit.point.y, 3);
		Assert.Null (Physics2D.Raycast (new Vector2 (0f, 6f), new Vector2 (0f, -1f), 4f, 9).collider);
	}

	// a body with a Rigidbody2D and a circle flies up through the platform at the origin in 0.3 s
	static void FlyThrough (GameObject go) {
		go.transform.position = new Vector3 (0f, -2f, 0f);
		Rigidbody2D body = go.AddComponent<Rigidbody2D> ();
		body.gravityScale = 0f;
		body.velocity = new Vector2 (0f, 30f);
		go.AddComponent<CircleCollider2D> ();
		Engine.Seconds (0.3f);
	}
}
