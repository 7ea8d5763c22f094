/*
 * Reads mouse, keyboard and gamepad input once per frame, decides which of them is the active
 * input method, and exposes the results through static properties backed by a single instance.
 * Update branches on DeveloperSettings.targetPlatform. PC and Steam go through GetPCInput, which
 * tries a gamepad reader chosen by joystick name, then the mouse, then the keyboard, and stops at
 * the first that saw input. PS4 and XBO call their reader directly. The readers set the static
 * flags InputThisFrame and ButtonPressedThisFrame, and LateUpdate clears them. Changing the active
 * input type recomputes the UI target platform and raises inputMethodChanged, and stick choice and
 * PC gamepad button style are loaded from and saved to Statistics.instance.
 */
using UnityEngine;
using System;

public class InputController : MonoBehaviour {
	public enum InputTypes { Gamepad, Mouse, Keyboard }
	/// <summary>
	/// Starts as Mouse and is meant to change only through the ActiveInputType setter, so that
	/// every change recomputes the UI platform and fires inputMethodChanged.
	/// </summary>
	InputTypes activeInputType = InputTypes.Mouse;
	/// <summary>
	/// Derived value, written only by CalculateUITargetPlatform.
	/// </summary>
	UITargetPlatform uiTargetPlatform;
	/// <summary>
	/// Button style used when a gamepad is active on PC or Steam; replaced from the saved string in
	/// OnGameLoad and flipped by TogglePCGamepadUITargetPlatform.
	/// </summary>
	UITargetPlatform uiTargetPlatformPCGamepad = UITargetPlatform.XBO;
	/// <summary>
	/// Rebuilt by GetGamepadCount on each PC frame; holds the first non-empty joystick name.
	/// </summary>
	string gamepadName = string.Empty;
	int gamepadCount;
	public enum UITargetPlatform { PC, PS4, XBO }

	/// <summary>
	/// Raised after the active input type changes and after the PC gamepad style is toggled;
	/// checked for null before each call.
	/// </summary>
	public static Action inputMethodChanged;

	/// <summary>
	/// Appended to some Input Manager axis and button names to pick a per-OS variant, e.g. "Gamepad
	/// RightTrigger" + " Mac" gives "Gamepad RightTrigger Mac". Stays empty if the target platform
	/// matches no branch in Start.
	/// </summary>
	string inputKeySuffix = string.Empty;
	/// <summary>
	/// Holds "Right" or "Left"; ActiveStick compares it with the exact string "Right".
	/// </summary>
	string activeStick = "Right";

	/// <summary>
	/// Once a Mac trigger has reported a nonzero value, its reading is remapped every frame from
	/// the range -1..1 to 0..1. Before that, a raw 0 is left as 0 instead of becoming 0.5.
	/// </summary>
	bool macLeftTriggerUnlocked = false;
	bool macRightTriggerUnlocked = false;
	Timer testingDeathTimer;
	bool isTesting = false;

	/// <summary>
	/// Every static property below dereferences this, so none of them can be read before Start has
	/// run.
	/// </summary>
	public static InputController inputController = null; //static instance of InputController which allows it to be accessed by any other script.

	/// <summary>
	/// Static, so any script can read or set them. The readers set them during Update and
	/// ClearInput resets them in LateUpdate.
	/// </summary>
	static bool inputThisFrame;
	static bool buttonPressedThisFrame;


	bool mouseDown;
	bool mouseUp;
	Vector2 mousePosition;
	Vector2 mousePositionLastFrame;

	// Gamepad
	bool northUp;
	bool northDown;
	bool north;

	bool southUp;
	bool southDown;

	bool eastUp;
	bool eastDown;
	bool east;

	bool westUp;
	bool westDown;
	bool west;

	Vector2 dpad;
	bool dpadNorthUp;
	bool dpadNorthDown;
	bool dpadNorth;

	bool dpadSouthUp;
	bool dpadSouthDown;
	bool dpadSouth;

	bool dpadEastUp;
	bool dpadEastDown;
	bool dpadEast;

	bool dpadWestUp;
	bool dpadWestDown;
	bool dpadWest;

	bool options;


	bool leftShoulderUp;
	bool leftShoulderDown;
	bool leftShoulder;

	bool rightShoulderUp;
	bool rightShoulderDown;
	bool rightShoulder;

	float leftTrigger = 0f;
	float rightTrigger = 0f;
	Vector2 leftStick;
	Vector2 rightStick;

	/// <summary>
	/// Each call inverts the mouse state, producing alternating press and release frames. On PC,
	/// GetPCInput stops reading the real button while death testing is on, so these values are the
	/// ones that persist.
	/// </summary>
	void TestDeath() {
		if (DeveloperSettings.deathsToTest > 0) {
			if (mouseDown) {
				mouseDown = false;
				mouseUp = true;
			} else {
				mouseDown = true;
				mouseUp = false;
			}
		}
	}

	void Start() {
		// Whichever instance runs Start last becomes the one that the static properties read.
		if (inputController != this) {
			inputController = this;
		}

		if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PC || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam) {
			// Seeds the previous position so that MouseMoved does not report movement from (0,0)
			// on the first frame.
			mousePositionLastFrame = Input.mousePosition;

			// Counts every entry returned, including the empty names that GetGamepadCount skips.
			ActiveInputType = Input.GetJoystickNames().Length > 0 ? InputTypes.Gamepad : InputTypes.Mouse;
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
				inputKeySuffix = " Mac";
			} else {
				inputKeySuffix = " Windows";
			}
		}
		else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4) {
			inputKeySuffix = " PS4";
		} else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO) {
			inputKeySuffix = " XBO";
		}
		// On PS4 and XBO the setter above never runs, so this call is what sets the UI platform
		// there. It also covers PC when the type stays Mouse and the setter does nothing.
		CalculateUITargetPlatform();

		// Subscription is removed in OnDestroy, which uses the same null check.
		if (Statistics.instance) {
			Statistics.instance.OnGameLoaded += OnGameLoad;
		}
	}


	public void StartTesting() {
		// The flag keeps repeated calls from handing TestDeath to TimerManager more than once.
		if (!isTesting) {
			isTesting = true;
			testingDeathTimer = TimerManager.CreateTimer(TestDeath, 100f, 999999);
		}
	}

	void OnDestroy() {
		if (Statistics.instance) {
			Statistics.instance.OnGameLoaded -= OnGameLoad;
		}
	}

	/// <summary>
	/// Enum.Parse throws if the saved string is not exactly "PC", "PS4" or "XBO". The loaded style
	/// is applied only on the next CalculateUITargetPlatform call.
	/// </summary>
	void OnGameLoad() {
		activeStick = Statistics.instance.ActiveStickSetting;

		uiTargetPlatformPCGamepad = (UITargetPlatform)Enum.Parse(typeof(UITargetPlatform), Statistics.instance.PCGamepadUITargetPlatform);
	}

	/// <summary>
	/// Runs before every LateUpdate of the frame, so other scripts see this frame's flags until
	/// ClearInput resets them. The boolean results of the console readers are not used here.
	/// </summary>
	void Update() {
		if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PC || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam) {
			GetPCInput();
		}
		else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4) {
			GetPS4Input();
		}
		else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO) {
			GetXBOInput();
		}
	}

	/// <summary>
	/// Unity runs LateUpdate after every Update, so other scripts' Update calls read the flags
	/// before they are cleared.
	/// </summary>
	void LateUpdate() {
		ClearInput();
	}

	/// <summary>
	/// Counts only non-empty joystick names. For example, ["", "Wireless Controller"] gives a count
	/// of 1 and gamepadName "Wireless Controller".
	/// </summary>
	void GetGamepadCount() {
		gamepadCount = 0;
		gamepadName = string.Empty;

		string[] names = Input.GetJoystickNames();
		for (int i = 0, len = names.Length; i < len; i++) {
			if (!string.IsNullOrEmpty(names[i])) {
				gamepadCount++;
				if (string.IsNullOrEmpty(gamepadName))
				{
					gamepadName = names[i];
				}
			}
		}
	}

	/// <summary>
	/// Checks gamepad, then mouse, then keyboard, and returns at the first with input. Fields of
	/// the sources it skips keep whatever values they last held.
	/// </summary>
	void GetPCInput() {
		GetGamepadCount();

		if (gamepadCount > 0) {
			// Each reader runs only if its name test passes, thanks to short-circuiting. A reader
			// that returns false, because the pad was idle, lets the frame fall through to mouse
			// and keyboard. A name that matches none of the tests is never read.
			if ((gamepadName.Contains("360") && GetXB360Input()) || //Microsoft X-Box 360 pad
				(gamepadName.Contains("One") && GetXBOInput()) ||   //Microsoft X-Box One Controller
				(gamepadName == "Wireless Controller" && GetPS4Input())	//DUALSHOCK 4
			) {
				return;
			}
		}

		// Check to see if testing death
		if (DeveloperSettings.testingDeaths && DeveloperSettings.deathsToTest > 0) {
		} else {
			// Get mouse input otherwise
			mouseDown = Input.GetMouseButtonDown(0);
			// Taken from the real left button only when death testing is off.
			mouseUp = Input.GetMouseButtonUp(0);

		}

		// Compared against the snapshot taken in the last LateUpdate to decide MouseMoved.
		mousePosition = Input.mousePosition;
		if (MouseDown || MouseUp) {
			ActiveInputType = InputTypes.Mouse;
			InputThisFrame = true;
			if (MouseDown) {
				ButtonPressedThisFrame = true;
			}
		}

		// A click or any cursor movement claims the frame for the mouse, so keyboard keys are not
		// read on that frame.
		if (InputThisFrame || MouseMoved) {
			ActiveInputType = InputTypes.Mouse;
			InputThisFrame = true;
			return;
		}

		// Check for Keyboard Input
		northUp = Input.GetButtonUp("Keyboard North");
		northDown = Input.GetButtonDown("Keyboard North");

		southUp = Input.GetButtonUp("Keyboard South");
		southDown = Input.GetButtonDown("Keyboard South");

		eastUp = Input.GetButtonUp("Keyboard East");
		eastDown = Input.GetButtonDown("Keyboard East");

		westUp = Input.GetButtonUp("Keyboard West");
		westDown = Input.GetButtonDown("Keyboard West");

        //Pause handled differently since the animator can be paused
        if (!Pause.IsPaused)
        {
            // The keyboard has a single stick, so rightStick copies leftStick and ActiveStick
            // returns the same vector whichever stick is selected.
            leftStick = new Vector2(Input.GetAxis("Keyboard LeftStickHorizontal"), Input.GetAxis("Keyboard LeftStickVertical"));
            rightStick = leftStick;
        }
        else
        {
            // GetAxisRaw returns unsmoothed values, so keys give exactly -1, 0 or 1.
            leftStick = new Vector2(Input.GetAxisRaw("Keyboard LeftStickHorizontal"), Input.GetAxisRaw("Keyboard LeftStickVertical"));
            rightStick = leftStick;
        }
        
		options = Input.GetButtonDown("Keyboard Options");

		leftShoulderDown = Input.GetButtonDown("Keyboard LeftShoulder");

		rightShoulderDown = Input.GetButtonDown("Keyboard RightShoulder");

		// AnyStick adds leftStick and rightStick, which are equal here, plus the last dpad value.
		// For example, leftStick.x = 0.3 with a zero dpad gives 0.6.
		if (AnyStick != Vector2.zero || Options || SouthDown || SouthUp || NorthUp || NorthDown || EastUp || EastDown || WestUp || WestDown || LeftShoulderDown || RightShoulderDown) {
			ActiveInputType = InputTypes.Keyboard;
			ButtonPressedThisFrame = true;
			InputThisFrame = true;
			return;
		}
	}

	/// <summary>
	/// Returns true, telling GetPCInput to stop, when any button edge, trigger, dpad axis or stick
	/// is nonzero this frame.
	/// </summary>
	bool GetXB360Input() {
        //Pause handled differently since the animator can be paused
        if (!Pause.IsPaused)
        {
            leftStick = new Vector2(Input.GetAxis("Gamepad LeftStickHorizontal"), Input.GetAxis("Gamepad LeftStickVertical"));
            rightStick = new Vector2(Input.GetAxis("Gamepad RightStickHorizontal" + inputKeySuffix), Input.GetAxis("Gamepad RightStickVertical" + inputKeySuffix));
            dpad = new Vector2(Input.GetAxis("Gamepad DPadHorizontal" + inputKeySuffix), Input.GetAxis("Gamepad DPadVertical" + inputKeySuffix));
        }
        else
        {
            leftStick = new Vector2(Input.GetAxisRaw("Gamepad LeftStickHorizontal"), Input.GetAxisRaw("Gamepad LeftStickVertical"));
            rightStick = new Vector2(Input.GetAxisRaw("Gamepad RightStickHorizontal" + inputKeySuffix), Input.GetAxisRaw("Gamepad RightStickVertical" + inputKeySuffix));
            dpad = new Vector2(Input.GetAxisRaw("Gamepad DPadHorizontal" + inputKeySuffix), Input.GetAxisRaw("Gamepad DPadVertical" + inputKeySuffix));
        }
        
        northUp = Input.GetButtonUp("Gamepad North");
		northDown = Input.GetButtonDown("Gamepad North");
		north = Input.GetButton("Gamepad North");

		southUp = Input.GetButtonUp("Gamepad South");
		southDown = Input.GetButtonDown("Gamepad South");

		eastUp = Input.GetButtonUp("Gamepad East");
		eastDown = Input.GetButtonDown("Gamepad East");
		east = Input.GetButton("Gamepad East");

		westUp = Input.GetButtonUp("Gamepad West");
		westDown = Input.GetButtonDown("Gamepad West");
		west = Input.GetButton("Gamepad West");

		options = Input.GetButtonDown("Gamepad Options" + inputKeySuffix);

		leftShoulderDown = Input.GetButtonDown("Gamepad LeftShoulder");
		leftShoulder = Input.GetButton("Gamepad LeftShoulder");
		leftShoulderUp = Input.GetButtonUp("Gamepad LeftShoulder");

		rightShoulderDown = Input.GetButtonDown("Gamepad RightShoulder");
		rightShoulder = Input.GetButton("Gamepad RightShoulder");
		rightShoulderUp = Input.GetButtonUp("Gamepad RightShoulder");

		leftTrigger = Input.GetAxis("Gamepad LeftTrigger" + inputKeySuffix);
		rightTrigger = Input.GetAxis("Gamepad RightTrigger" + inputKeySuffix);

		// Worked remap with InverseLerp(-1, 1, v): a raw -1 gives 0, a raw 0 gives 0.5, and a raw
		// 1 gives 1. This only happens after the trigger has first reported nonzero.
		if (inputKeySuffix == " Mac") {
			if (leftTrigger != 0f || macLeftTriggerUnlocked) {
				macLeftTriggerUnlocked = true;
				leftTrigger = Mathf.InverseLerp(-1f, 1f, leftTrigger);
			}
			if (rightTrigger != 0f || macRightTriggerUnlocked) {
				macRightTriggerUnlocked = true;
				rightTrigger = Mathf.InverseLerp(-1f, 1f, rightTrigger);
			}
		}

		// A trigger or dpad held off zero counts as a button press on every frame it is held, not
		// just on the frame it was first pressed.
		if (NorthUp || NorthDown || SouthUp || SouthDown || EastUp || EastDown || WestUp || WestDown || Options || LeftShoulderUp || LeftShoulderDown || RightShoulderUp || RightShoulderDown || LeftTrigger != 0 || RightTrigger != 0 || DPadVertical != 0 || DPadHorizontal != 0) {
			ButtonPressedThisFrame = true;
			InputThisFrame = true;
		}

		// Stick movement alone marks the frame as gamepad input without setting
		// ButtonPressedThisFrame.
		if (InputThisFrame || AnyStick != Vector2.zero) {
			ActiveInputType = InputTypes.Gamepad;
			InputThisFrame = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Reads the "DS4" names. South, east, west, right stick, dpad and triggers take the suffix,
	/// while north, options and the shoulders do not. Returns true on the same conditions as
	/// GetXB360Input.
	/// </summary>
	bool GetPS4Input() {
        //Pause handled differently since the animator can be paused
        if (!Pause.IsPaused)
        {
            leftStick = new Vector2(Input.GetAxis("DS4 LeftStickHorizontal"), Input.GetAxis("DS4 LeftStickVertical"));
            rightStick = new Vector2(Input.GetAxis("DS4 RightStickHorizontal" + inputKeySuffix), Input.GetAxis("DS4 RightStickVertical" + inputKeySuffix));
            dpad = new Vector2(Input.GetAxis("DS4 DPadHorizontal" + inputKeySuffix), Input.GetAxis("DS4 DPadVertical" + inputKeySuffix));
        }
        else
        {
            leftStick = new Vector2(Input.GetAxisRaw("DS4 LeftStickHorizontal"), Input.GetAxisRaw("DS4 LeftStickVertical"));
            rightStick = new Vector2(Input.GetAxisRaw("DS4 RightStickHorizontal" + inputKeySuffix), Input.GetAxisRaw("DS4 RightStickVertical" + inputKeySuffix));
            dpad = new Vector2(Input.GetAxisRaw("DS4 DPadHorizontal" + inputKeySuffix), Input.GetAxisRaw("DS4 DPadVertical" + inputKeySuffix));
        }

        northUp = Input.GetButtonUp("DS4 North");
		northDown = Input.GetButtonDown("DS4 North");
		north = Input.GetButton("DS4 North");

		southUp = Input.GetButtonUp("DS4 South" + inputKeySuffix);
		southDown = Input.GetButtonDown("DS4 South" + inputKeySuffix);

		eastUp = Input.GetButtonUp("DS4 East" + inputKeySuffix);
		eastDown = Input.GetButtonDown("DS4 East" + inputKeySuffix);
		east = Input.GetButton("DS4 East" + inputKeySuffix);

		westUp = Input.GetButtonUp("DS4 West" + inputKeySuffix);
		westDown = Input.GetButtonDown("DS4 West" + inputKeySuffix);
		west = Input.GetButton("DS4 West" + inputKeySuffix);

		options = Input.GetButtonDown("DS4 Options");

		leftShoulderUp = Input.GetButtonUp("DS4 LeftShoulder");
		leftShoulderDown = Input.GetButtonDown("DS4 LeftShoulder");
		leftShoulder = Input.GetButton("DS4 LeftShoulder");

		rightShoulderUp = Input.GetButtonUp("DS4 RightShoulder");
		rightShoulderDown = Input.GetButtonDown("DS4 RightShoulder");
		rightShoulder = Input.GetButton("DS4 RightShoulder");

		leftTrigger = Input.GetAxis("DS4 LeftTrigger" + inputKeySuffix);
		// Only the right trigger is made non-negative, so a raw -0.7 reads as 0.7 while the left
		// trigger keeps its sign.
		rightTrigger = Mathf.Abs(Input.GetAxis("DS4 RightTrigger" + inputKeySuffix));

		if ((NorthUp || NorthDown || SouthUp || SouthDown || EastUp || EastDown || WestUp || WestDown || Options || LeftShoulderUp || LeftShoulderDown || RightShoulderUp || RightShoulderDown || LeftTrigger != 0 || RightTrigger != 0 || DPadVertical != 0 || DPadHorizontal != 0)) {
			ButtonPressedThisFrame = true;
			InputThisFrame = true;
		}

		if (InputThisFrame || AnyStick != Vector2.zero) {
			ActiveInputType = InputTypes.Gamepad;
			InputThisFrame = true;
			return true;
		}

		return false;
	}

	public static void PS4LightBar(Color _color) {
	}

	/// <summary>
	/// Same names as the 360 reader, but with no Mac remap and with an absolute value on the right
	/// trigger. Used directly on the XBO target and on PC for pad names containing "One".
	/// </summary>
	bool GetXBOInput() {
        //Pause handled differently since the animator can be paused
        if (!Pause.IsPaused)
        {
            leftStick = new Vector2(Input.GetAxis("Gamepad LeftStickHorizontal"), Input.GetAxis("Gamepad LeftStickVertical"));
            rightStick = new Vector2(Input.GetAxis("Gamepad RightStickHorizontal" + inputKeySuffix), Input.GetAxis("Gamepad RightStickVertical" + inputKeySuffix));
            dpad = new Vector2(Input.GetAxis("Gamepad DPadHorizontal" + inputKeySuffix), Input.GetAxis("Gamepad DPadVertical" + inputKeySuffix));
        }
        else
        {
            leftStick = new Vector2(Input.GetAxisRaw("Gamepad LeftStickHorizontal"), Input.GetAxisRaw("Gamepad LeftStickVertical"));
            rightStick = new Vector2(Input.GetAxisRaw("Gamepad RightStickHorizontal" + inputKeySuffix), Input.GetAxisRaw("Gamepad RightStickVertical" + inputKeySuffix));
            dpad = new Vector2(Input.GetAxisRaw("Gamepad DPadHorizontal" + inputKeySuffix), Input.GetAxisRaw("Gamepad DPadVertical" + inputKeySuffix));
        }
        
        northUp = Input.GetButtonUp("Gamepad North");
		northDown = Input.GetButtonDown("Gamepad North");
		north = Input.GetButton("Gamepad North");

		southUp = Input.GetButtonUp("Gamepad South");
		southDown = Input.GetButtonDown("Gamepad South");

		eastUp = Input.GetButtonUp("Gamepad East");
		eastDown = Input.GetButtonDown("Gamepad East");
		east = Input.GetButton("Gamepad East");

		westUp = Input.GetButtonUp("Gamepad West");
		westDown = Input.GetButtonDown("Gamepad West");
		west = Input.GetButton("Gamepad West");

		options = Input.GetButtonDown("Gamepad Options" + inputKeySuffix);

		leftShoulderDown = Input.GetButtonDown("Gamepad LeftShoulder");
		leftShoulder = Input.GetButton("Gamepad LeftShoulder");
		leftShoulderUp = Input.GetButtonUp("Gamepad LeftShoulder");

		rightShoulderDown = Input.GetButtonDown("Gamepad RightShoulder");
		rightShoulder = Input.GetButton("Gamepad RightShoulder");
		rightShoulderUp = Input.GetButtonUp("Gamepad RightShoulder");

		leftTrigger = Input.GetAxis("Gamepad LeftTrigger" + inputKeySuffix);
		rightTrigger = Mathf.Abs(Input.GetAxis("Gamepad RightTrigger" + inputKeySuffix));

		if (NorthUp || NorthDown || SouthUp || SouthDown || EastUp || EastDown || WestUp || WestDown || Options || LeftShoulderUp || LeftShoulderDown || RightShoulderUp || RightShoulderDown || LeftTrigger != 0 || RightTrigger != 0 || DPadVertical != 0 || DPadHorizontal != 0) {
			ButtonPressedThisFrame = true;
			InputThisFrame = true;
		}

		if (InputThisFrame || AnyStick != Vector2.zero) {
			ActiveInputType = InputTypes.Gamepad;
			InputThisFrame = true;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only the mouse snapshot and the two static flags are reset here. Button, stick and trigger
	/// fields keep their values until a reader overwrites them.
	/// </summary>
	void ClearInput() {
		mousePositionLastFrame = mousePosition;
		InputThisFrame = false;
		ButtonPressedThisFrame = false;
	}

	/// <summary>
	/// The setter does nothing when the value is unchanged. It recomputes the UI platform before
	/// raising the event, so handlers already see the new ActiveUITargetPlatform.
	/// </summary>
	public static InputTypes ActiveInputType {
		get { return inputController.activeInputType; }
		set {
			if (inputController.activeInputType != value) {
				inputController.activeInputType = value;
				CalculateUITargetPlatform();
				if (inputMethodChanged != null) {
					inputMethodChanged();
				}
			}
		}
	}

	public static UITargetPlatform ActiveUITargetPlatform {
		get { return inputController.uiTargetPlatform; }
	}

	/// <summary>
	/// For example, Steam with a gamepad active and a saved "PS4" gives PS4, while Steam with
	/// keyboard or mouse gives PC. If the target platform matches no branch, the previous value is
	/// kept.
	/// </summary>
	static void CalculateUITargetPlatform() {
		if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PC || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam) {
			if (inputController.activeInputType == InputTypes.Gamepad) {
				inputController.uiTargetPlatform = inputController.uiTargetPlatformPCGamepad;
			} else {
				inputController.uiTargetPlatform = UITargetPlatform.PC;
			}
		}
		else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4) {
			inputController.uiTargetPlatform = UITargetPlatform.PS4;
		}
		else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO) {
			inputController.uiTargetPlatform = UITargetPlatform.XBO;
		}
	}

	public static string PCGamepadUITargetPlatform {
		get { return inputController.uiTargetPlatformPCGamepad.ToString(); }
	}

	/// <summary>
	/// Reading this property changes state. XBO becomes PS4, and any other value, PC included,
	/// becomes XBO. The result is saved to Statistics.instance, and the event fires on every read.
	/// </summary>
	public static string TogglePCGamepadUITargetPlatform {
		get {
			inputController.uiTargetPlatformPCGamepad = inputController.uiTargetPlatformPCGamepad == UITargetPlatform.XBO ? UITargetPlatform.PS4 : UITargetPlatform.XBO;
			Statistics.instance.PCGamepadUITargetPlatform = inputController.uiTargetPlatformPCGamepad.ToString();

			CalculateUITargetPlatform();
			if (inputMethodChanged != null) {
				inputMethodChanged();
			}
			return inputController.uiTargetPlatformPCGamepad.ToString();
		}
	}

	public static bool InputThisFrame { get { return inputThisFrame; } set { inputThisFrame = value; } }
	public static bool ButtonPressedThisFrame { get { return buttonPressedThisFrame; } set { buttonPressedThisFrame = value; } }
	public static bool MouseDown { get { return inputController.mouseDown; } }
	public static bool MouseUp { get { return inputController.mouseUp; } }
	public static Vector2 MousePosition { get { return inputController.mousePosition; } }
	/// <summary>
	/// Only the PC path updates mousePosition, so on consoles this compares two stale values.
	/// </summary>
	public static bool MouseMoved { get { return inputController.mousePosition != inputController.mousePositionLastFrame; } }

	public static bool NorthUp { get { return inputController.northUp; } }
	public static bool NorthDown { get { return inputController.northDown; } }
	public static bool North { get { return inputController.north; } }
	public static bool SouthUp { get { return inputController.southUp; } }
	public static bool SouthDown { get { return inputController.southDown; } }
	public static bool EastUp { get { return inputController.eastUp; } }
	public static bool EastDown { get { return inputController.eastDown; } }
	public static bool East { get { return inputController.east; } }
	public static bool WestUp { get { return inputController.westUp; } }
	public static bool WestDown { get { return inputController.westDown; } }
	public static bool West { get { return inputController.west; } }

	public static float DPadHorizontal { get { return inputController.dpad.x; } }
	public static float DPadVertical { get { return inputController.dpad.y; } }
	public static bool DPadNorthUp { get { return inputController.dpadNorthUp; } }
	public static bool DPadNorthDown { get { return inputController.dpadNorthDown; } }
	public static bool DPadNorth { get { return inputController.dpadNorth; } }
	public static bool DPadSouthUp { get { return inputController.dpadSouthUp; } }
	public static bool DPadSouthDown { get { return inputController.dpadSouthDown; } }
	public static bool DPadSouth { get { return inputController.dpadSouth; } }
	public static bool DPadEastUp { get { return inputController.dpadEastUp; } }
	public static bool DPadEastDown { get { return inputController.dpadEastDown; } }
	public static bool DPadEast { get { return inputController.dpadEast; } }
	public static bool DPadWestUp { get { return inputController.dpadWestUp; } }
	public static bool DPadWestDown { get { return inputController.dpadWestDown; } }
	public static bool DPadWest { get { return inputController.dpadWest; } }

	public static bool Options { get { return inputController.options; } }

	public static bool LeftShoulderUp { get { return inputController.leftShoulderUp; } }
	public static bool LeftShoulderDown { get { return inputController.leftShoulderDown; } }
	public static bool LeftShoulder { get { return inputController.leftShoulder; } }

	public static bool RightShoulderUp { get { return inputController.rightShoulderUp; } }
	public static bool RightShoulderDown { get { return inputController.rightShoulderDown; } }
	public static bool RightShoulder { get { return inputController.rightShoulder; } }

	public static float LeftTrigger { get { return inputController.leftTrigger; } }
	public static float RightTrigger { get { return inputController.rightTrigger; } }

	public static float LeftStickHorizontal { get { return inputController.leftStick.x; } }
	public static float LeftStickVertical { get { return inputController.leftStick.y; } }

	/// <summary>
	/// Any stored value other than exactly "Right" selects the left stick.
	/// </summary>
	public static Vector2 ActiveStick {
		get { return inputController.activeStick == "Right" ? inputController.rightStick : inputController.leftStick; }
	}

	public static Vector2 SecondaryStick {
		get { return inputController.activeStick == "Right" ? inputController.leftStick : inputController.rightStick; }
	}

	public static string ActiveStickName { get { return inputController.activeStick; } }

	/// <summary>
	/// Reading this flips the choice and saves it to Statistics.instance. A value that is not
	/// "Right" becomes "Right".
	/// </summary>
	public static string ToggleActiveStick {
		get {
			inputController.activeStick = inputController.activeStick == "Right" ? "Left" : "Right";
			Statistics.instance.ActiveStickSetting = inputController.activeStick;
			return inputController.activeStick;
		}
	}

	/// <summary>
	/// Adds both sticks and the dpad per axis and clamps each axis to -1..1. For example, 0.8 + 0.5
	/// + 0 = 1.3, which is clamped to 1.
	/// </summary>
	public static Vector2 AnyStick {
		get { return new Vector2(Mathf.Clamp(inputController.leftStick.x + inputController.rightStick.x + inputController.dpad.x, -1, 1), Mathf.Clamp(inputController.leftStick.y + inputController.rightStick.y + inputController.dpad.y, -1, 1)); }
	}
}
