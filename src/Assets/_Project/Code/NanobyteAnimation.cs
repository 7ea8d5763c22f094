using UnityEngine;

// The Nanobyte boss on the end point. Punched, it is knocked away from the player (its eye shocked), then it
// vanishes: it teleports away when PlayerScript plays "bossTeleport", or on the last level dies at "killBoss".
// Reset puts it back whole.
public class NanobyteAnimation : MonoBehaviour {

	private const float teleportTime = 2.35f;
	private const float dieTime = 1.75f;
	private const float vanishTime = 0.3f;
	private const float knockDistance = 40f;

	private Transform myTransform;
	private Vector3 startPosition;
	private Vector3 startScale;
	private BossEye eye;

	private bool punched = false;
	private float punchedFor;
	private float vanishAt;
	private float knockAngle;
	private Ease knock = new Ease(0);

	void Awake () {
		myTransform = transform;
		startPosition = myTransform.localPosition;
		startScale = myTransform.localScale;
		eye = GetComponentInChildren<BossEye>();
	}

	public void Reset () {
		punched = false;
		knock = new Ease(0);

		myTransform.localPosition = startPosition;
		myTransform.localScale = startScale;

		if (eye != null) { eye.ResetShock(); }
	}

	public void Punch (float angle) {
		punched = true;
		punchedFor = 0f;
		vanishAt = (Level.level.CurrentLevel == 5) ? dieTime : teleportTime;

		// PlayerScript.Punch sends the player off along its facing (angle + 90): the boss goes the other way
		knockAngle = angle - 90f;
		knock.Actual = Helpers.CoronaNumber(knockDistance);

		if (eye != null) { eye.Punch(angle); }
	}

	void Update () {
		if (!punched) { return; }

		punchedFor += Time.deltaTime;
		knock.GetEased(0.1f);

		Vector2 offset = Helpers.GetPower(knockAngle, knock.Eased);
		myTransform.localPosition = startPosition + new Vector3(offset.x, offset.y, 0f);

		float shrink = Mathf.Clamp((punchedFor - vanishAt) / vanishTime, 0f, 1f);
		myTransform.localScale = startScale * (1f - shrink);
	}
}
