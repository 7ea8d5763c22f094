// Stand-in for Unity's mouse events on colliders (UnityEngine's SendMouseEvents, run each frame before Update): the
// collider under the mouse, seen through the main (orthographic) camera, gets OnMouseEnter, OnMouseOver and
// OnMouseExit; mouse button 0 gives OnMouseDown to it, then OnMouseDrag while held, OnMouseUp and (released over it)
// OnMouseUpAsButton. Messages go to every MonoBehaviour on the collider's object.
namespace UnityEngine
{
	internal static class SendMouseEvents
	{
		static GameObject lastHit, downHit;

		internal static void Send () {
			GameObject hit = UnderMouse ();
			if (Input.GetMouseButtonDown (0)) {
				if (hit) { downHit = hit; Message (hit, "OnMouseDown"); }
			}
			else if (!Input.GetMouseButton (0)) {
				if (downHit) {
					if (hit == downHit) { Message (downHit, "OnMouseUpAsButton"); }
					Message (downHit, "OnMouseUp");
				}
				downHit = null;
			}
			else if (downHit) { Message (downHit, "OnMouseDrag"); }

			if (hit != lastHit && lastHit) { Message (lastHit, "OnMouseExit"); }
			if (hit != lastHit && hit) { Message (hit, "OnMouseEnter"); }
			if (hit) { Message (hit, "OnMouseOver"); }
			lastHit = hit;
		}

		// The screen point (pixels from the bottom left) in the world at the camera's orthographic scale.
		static GameObject UnderMouse () {
			Camera cam = Camera.main;
			if (cam == null || Screen.height <= 0) { return null; }
			// The point is always worked out as for an orthographic camera, unlike Unity, which
			// also handles perspective cameras.
			float unit = 2f * cam.orthographicSize / Screen.height;
			Vector3 offset = new Vector3 ((Input.mousePosition.x - Screen.width * 0.5f) * unit, (Input.mousePosition.y - Screen.height * 0.5f) * unit, 0f);
			Vector3 point = cam.transform.position + cam.transform.rotation * offset;
			// Only 2D colliders are tested here; Unity also hits 3D colliders.
			Collider2D hit = Physics2D.PointHit (point, cam.transform.position.z);
			return hit ? hit.gameObject : null;
		}

		static void Message (GameObject target, string message) {
			target.SendMessage (message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
