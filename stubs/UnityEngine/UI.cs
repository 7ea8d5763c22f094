// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button; UnityEngine.RectTransform,
// UnityEngine.Canvas; UnityEngine.Events.UnityEvent). Written from the game's calls; nothing is drawn, the state is kept.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>A UI element's placement. Here a Component beside the Transform: the Transform members the game uses
	/// go to the object's Transform, and anchoredPosition is the local x/y (anchors and pivot at the centre).</summary>
	public sealed class RectTransform : Component
	{
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition {
			get { return transform.localPosition; }
			set { transform.localPosition = new Vector3 (value.x, value.y, transform.localPosition.z); }
		}

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 localPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }
		public Vector3 localScale { get { return transform.localScale; } set { transform.localScale = value; } }
		public Transform FindChild (string path) { return transform.FindChild (path); }
	}

	/// <summary>A canvas in Screen Space - Camera: each frame it stands one unit in front of worldCamera, turned as it
	/// is, one unit a screen pixel with (0, 0) at the screen's centre, so the mouse meets the UI's colliders where they
	/// are shown.</summary>
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;

		void Awake () { LateUpdate (); }

		void LateUpdate () {
			// A null worldCamera throws here; Unity then draws the canvas as Screen Space -
			// Overlay.
			Transform view = worldCamera.transform;
			float unit = 2f * worldCamera.orthographicSize / Screen.height;
			// The distance is fixed at one unit; Unity uses the canvas's planeDistance, 100 by
			// default.
			transform.position = view.position + view.rotation * Vector3.forward;
			transform.rotation = view.rotation;
			transform.localScale = new Vector3 (unit, unit, 1f);
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	/// <summary>Listeners are added by the composition code. Instantiate shares the event with the original.</summary>
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) { listeners.Add (call); }

		public void Invoke () {
			foreach (UnityAction call in listeners.ToArray ()) { call (); }
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent (typeof (RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform {
			get {
				RectTransform r = GetComponent<RectTransform> ();
				return r != null ? r : gameObject.AddComponent<RectTransform> ();
			}
		}

		// Sprites carry no pixel size here, so there is no native size to take.
		public virtual void SetNativeSize () { }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	/// <summary>Navigation: the explicit neighbour if the composition sets one, else Unity's automatic rule (the
	/// active selectable that lies most nearly in that direction, weighted by closeness).</summary>
	[RequireComponent (typeof (RectTransform))]
	public class Selectable : MonoBehaviour
	{
		public Selectable selectOnUp, selectOnDown;

		public Selectable FindSelectableOnUp () { return selectOnUp != null ? selectOnUp : FindSelectable (Vector3.up); }
		public Selectable FindSelectableOnDown () { return selectOnDown != null ? selectOnDown : FindSelectable (Vector3.down); }

		Selectable FindSelectable (Vector3 direction) {
			Vector3 here = transform.position;
			Selectable best = null;
			float bestScore = float.NegativeInfinity;
			foreach (GameObject go in Engine.gameObjects.ToArray ()) {
				if (go.isAsset || go.destroyed) { continue; }
				foreach (Selectable s in go.components.OfType<Selectable> ()) {
					// Interactable state is not checked here; Unity's automatic navigation skips
					// selectables that are not interactable.
					if (s == this || !s.isActiveAndEnabled) { continue; }
					Vector3 offset = s.transform.position - here;
					float along = offset.x * direction.x + offset.y * direction.y + offset.z * direction.z;
					if (along <= 0f) { continue; }
					float score = along / (offset.magnitude * offset.magnitude);
					if (score > bestScore) { bestScore = score; best = s; }
				}
			}
			return best;
		}
	}

	public class Button : Selectable { }
}
