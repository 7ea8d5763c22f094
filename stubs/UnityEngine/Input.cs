// Stand-in for Unity's Input (UnityEngine): the Input Manager's named buttons and axes, mouse buttons and position,
// joystick names. The host (the example or a test) sets the values with the Set* calls and mousePosition; a press or
// release shows as down/up during the next frame (edges are taken when the frame starts). Any name is accepted.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		class Button { public bool held, pressed, released, down, up; }

		static Dictionary<string, Button> buttons = new Dictionary<string, Button> ();
		static Dictionary<int, Button> mouseButtons = new Dictionary<int, Button> ();
		static Dictionary<string, float> axes = new Dictionary<string, float> ();
		static string[] joystickNames = new string[0];
		static Vector3 mouseLastFrame, mouseDelta;

		// ---- set by the host ----

		public static Vector3 mousePosition { get; set; }

		public static void SetButton (string buttonName, bool held) { Set (Find (buttons, buttonName, true), held); }
		public static void SetMouseButton (int button, bool held) { Set (Find (mouseButtons, button, true), held); }
		/// <summary>Holds the axis at the value; "Mouse X"/"Mouse Y" follow the mouse's movement unless set.</summary>
		public static void SetAxis (string axisName, float value) { axes[axisName] = value; }
		public static void SetJoystickNames (params string[] names) { joystickNames = names.ToArray (); }

		static void Set (Button b, bool held) {
			if (held && !b.held) { b.pressed = true; }
			if (!held && b.held) { b.released = true; }
			b.held = held;
		}

		static Button Find<K> (Dictionary<K, Button> table, K key, bool add) {
			Button b;
			if (!table.TryGetValue (key, out b)) {
				b = new Button ();
				if (add) { table[key] = b; }
			}
			return b;
		}

		/// <summary>Called by Engine.Frame as the frame starts.</summary>
		internal static void NewFrame () {
			foreach (Button b in buttons.Values.Concat (mouseButtons.Values)) {
				b.down = b.pressed;
				b.up = b.released;
				b.pressed = b.released = false;
			}
			anyKeyDown = buttons.Values.Concat (mouseButtons.Values).Any (b => b.down);
			mouseDelta = mousePosition - mouseLastFrame;
			mouseLastFrame = mousePosition;
		}

		internal static void Reset () {
			buttons.Clear ();
			mouseButtons.Clear ();
			axes.Clear ();
			joystickNames = new string[0];
			mousePosition = mouseLastFrame = mouseDelta = Vector3.zero;
			anyKeyDown = false;
		}

		// ---- read by the game ----

		public static bool anyKeyDown { get; private set; }

		public static bool GetButton (string buttonName) { return Find (buttons, buttonName, false).held; }
		public static bool GetButtonDown (string buttonName) { return Find (buttons, buttonName, false).down; }
		public static bool GetButtonUp (string buttonName) { return Find (buttons, buttonName, false).up; }
		public static bool GetMouseButton (int button) { return Find (mouseButtons, button, false).held; }
		public static bool GetMouseButtonDown (int button) { return Find (mouseButtons, button, false).down; }
		public static bool GetMouseButtonUp (int button) { return Find (mouseButtons, button, false).up; }

		/// <summary>No smoothing: the same as GetAxisRaw.</summary>
		public static float GetAxis (string axisName) { return GetAxisRaw (axisName); }

		public static float GetAxisRaw (string axisName) {
			float value;
			if (axes.TryGetValue (axisName, out value)) { return value; }
			// The Input Manager's mouse axes: movement over the last frame times its sensitivity 0.1.
			if (axisName == "Mouse X") { return mouseDelta.x * 0.1f; }
			if (axisName == "Mouse Y") { return mouseDelta.y * 0.1f; }
			return 0f;
		}

		public static string[] GetJoystickNames () { return joystickNames.ToArray (); }
	}
}
