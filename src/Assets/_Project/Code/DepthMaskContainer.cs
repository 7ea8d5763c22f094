/*
 * Lays four child pieces named top, right, bottom and left around an inside rectangle so they fill
 * the space out to an outside rectangle, then moves the container to the given position. Start
 * caches the children, so it must run before SetDepthMaskContainer.
 */
using UnityEngine;

public class DepthMaskContainer : MonoBehaviour {

    Transform myTransform;
	Transform top;
	Transform right;
	Transform bottom;
	Transform left;
	
	void Start () {
        myTransform = this.transform;
		top = myTransform.FindChild ("top");
		right = myTransform.FindChild ("right");
		bottom = myTransform.FindChild ("bottom");
		left = myTransform.FindChild ("left");
	}

	/// <summary>
	/// For inside (10,6) and outside (20,16): top and bottom scale to (10,5) at y = ∓5.5, and left
	/// and right scale to (5,16) at x = ∓7.5. The side pieces take the full outside height, so they
	/// cover the corners.
	/// </summary>
	public void SetDepthMaskContainer (Vector2 inside, Vector2 outside, Vector2 position) {
		top.localScale = new Vector3 (inside.x, (outside.y - inside.y) * 0.5f, 1f);
		bottom.localScale = new Vector3 (inside.x, (outside.y - inside.y) * 0.5f, 1f);
		right.localScale = new Vector3 ((outside.x - inside.x) * 0.5f, outside.y, 1f);
		left.localScale = new Vector3 ((outside.x - inside.x) * 0.5f, outside.y, 1f);

		top.transform.localPosition = new Vector3 (0f, -(inside.y * 0.5f + top.localScale.y * 0.5f), top.transform.localPosition.z);
		bottom.transform.localPosition = new Vector3 (0f, inside.y * 0.5f + top.localScale.y * 0.5f, bottom.transform.localPosition.z);

		right.transform.localPosition = new Vector3 (inside.x * 0.5f + left.localScale.x * 0.5f, 0f, right.transform.localPosition.z);
		left.transform.localPosition = new Vector3 (-(inside.x * 0.5f + left.localScale.x * 0.5f), 0f, left.transform.localPosition.z);

        myTransform.localPosition = position;
	}
}
