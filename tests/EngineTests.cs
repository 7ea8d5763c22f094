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
		// The axis name carries the Windows suffix; the joystick name set just before is what the
		// test expects to mark the pad as Xbox One.
		Input.SetAxis ("Gamepad RightStickHorizontal Windows", 0.5f);
		Engine.Frame ();
		Assert.Equal (new Vector2 (0.5f, 0f), InputController.ActiveStick);
		Assert.Equal (InputController.InputTypes.Gamepad, InputController.ActiveInputType);
		Assert.Equal (InputController.UITargetPlatform.XBO, InputController.ActiveUITargetPlatform);
	}

	[Fact]
	public void OnTheXboxOneTargetThePadIsRead () {
		// The target platform is static state shared by every test, so the finally puts Steam back
		// even when an assertion fails.
		DeveloperSettings.targetPlatform = DeveloperSettings.TargetPlatform.XBO;
		try {
			LoadGameplay ();
			Input.SetButton ("Gamepad South", true);
			Engine.Frame ();
			Assert.True (InputController.SouthDown);
		}
		finally { DeveloperSettings.targetPlatform = DeveloperSettings.TargetPlatform.Steam; }
	}
}
