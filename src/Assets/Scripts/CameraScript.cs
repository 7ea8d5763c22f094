using System;
using UnityEngine;

// The gameplay camera, on the main camera; it registers itself as Level.level.CurrentCamera. It follows the player
// in play (leaning towards the weight object of the platform the player is on), or holds a level's fixed camera
// point and scale. Landings kick it, shakes shake it, punches zoom it in and the end of a level out, a death holds
// it where the player died, and it turns a little with the player's facing. Levels lie 4 apart in z, and it keeps
// its start distance to the level in play.
public class CameraScript : MonoBehaviour
{
	public bool canMoveZ;
	public bool isInPunch;
	public bool isInPunch2;
	public bool isInEndPunch;
	public bool isInEndPunch2;
	public bool allowFacingInfluence = true;

	public Ease playerRotation = new Ease(0f, true);

	public GameObject cameraWeightObject;
	public float cameraWeightAmount;

	public Vector2[] fixedCameras = new Vector2[5];
	public float[] fixedScales = new float[5];

	private const float levelDepth = 4f;
	private const float followEase = 0.1f;
	private const float zoomEase = 0.08f;
	private const float facingInfluence = 0.1f;
	private const float shakeSize = 8f;			// in pixels (Helpers.CoronaNumber)
	private const float quickShakeSize = 12f;
	private const float shakeFade = 0.9f;		// per frame
	private const float quickShakeFade = 0.7f;
	private const float landFade = 0.85f;

	private Camera cam;
	private Transform myTransform;
	private float baseSize = 5f;
	private float zOffset;

	private Ease posX = new Ease(0f);
	private Ease posY = new Ease(0f);
	private Ease posZ = new Ease(0f);
	private Ease size = new Ease(5f);

	private Vector2 landOffset = Vector2.zero;
	private float shake;
	private float quickShake;
	private float heldShake;

	private bool zoomingIn;
	private bool dead;
	private bool deathCam;
	private Vector2 deathPosition;
	private bool snapToPlayer = true;
	private GameObject followedPlayer;

	void Awake()
	{
		myTransform = transform;
		cam = GetComponent<Camera>();

		if(cam != null)
		{
			baseSize = cam.orthographicSize;
		}

		Vector3 p = myTransform.position;
		// Start distance measured from level 1 at z 4. A camera starting at z -10 gives zOffset
		// -14, and level 3 then targets -14 + 3 * 4 = -2.
		zOffset = p.z - levelDepth;
		posX = new Ease(p.x);
		posY = new Ease(p.y);
		posZ = new Ease(p.z);
		size = new Ease(baseSize);

		// Level.Awake may come after this one: Start registers again
		if(Level.level != null)
		{
			Level.level.CurrentCamera = this;
		}
	}

	void Start()
	{
		if(Level.level != null)
		{
			Level.level.CurrentCamera = this;
		}
	}

	public void Shake()
	{
		// Max, so a new shake never cuts a bigger running one short.
		shake = Mathf.Max(shake, shakeSize);
	}

	public void DoQuickShake()
	{
		// A quick shake restarts at full size on every call.
		quickShake = quickShakeSize;
	}

	public void SetShake(float amount)
	{
		heldShake = amount;
	}

	public void ResetShake()
	{
		shake = 0f;
		quickShake = 0f;
		heldShake = 0f;
	}

	public void StartZoom()
	{
		zoomingIn = true;
	}

	public void CameraLand(float angle, float weightModifier, Vector2 force)
	{
		// the landing pushes the view the way the player came in (against its facing, angle)
		landOffset += Helpers.GetPower(angle + 180f, weightModifier) + force;
	}

	public void DeathCam(Vector3 position)
	{
		deathCam = true;
		deathPosition = position;
	}

	public void OnDeath()
	{
		dead = true;
		Shake();
	}

	/// <summary>
	/// Unlike MoveToNewPlayer, this also clears every shake and the facing tilt.
	/// </summary>
	public void Reset()
	{
		ResetShake();
		ClearPunch();

		dead = false;
		deathCam = false;
		cameraWeightObject = null;
		landOffset = Vector2.zero;
		playerRotation = new Ease(0f, true);
		snapToPlayer = true;
	}

	public void MoveToNewPlayer()
	{
		ClearPunch();

		dead = false;
		deathCam = false;
		cameraWeightObject = null;
		landOffset = Vector2.zero;
		snapToPlayer = true;
	}

	private void ClearPunch()
	{
		isInPunch = false;
		isInPunch2 = false;
		isInEndPunch = false;
		isInEndPunch2 = false;
		zoomingIn = false;
	}

	public void SetBackgroundColor(Color[] colors)
	{
		// the far colour of the background gradient, the one levels fade towards
		if(cam != null)
		{
			cam.backgroundColor = colors[1];
		}
	}

	/// <summary>
	/// The first matching state wins. Values below 1 shrink the orthographic size and zoom in;
	/// values above 1 zoom out.
	/// </summary>
	private float ZoomFactor()
	{
		if(zoomingIn) return 0.1f;
		if(isInEndPunch2) return 1.5f;
		if(isInEndPunch) return 1.2f;
		if(isInPunch2) return 0.6f;
		if(isInPunch) return 0.7f;
		if(dead) return 0.9f;
		return 1f;
	}

	void LateUpdate()
	{
		if(Level.level == null)
			return;

		// CurrentLevel counts from 1. Levels past the array reuse its last entry: level 7 with 5
		// entries uses index 4.
		int levelIndex = Mathf.Clamp(Level.level.CurrentLevel - 1, 0, fixedCameras.Length - 1);
		GameObject player = Level.level.CurrentPlayer;
		float targetSize = baseSize;

		// (0,0) marks a level with no fixed camera, so a fixed point can't sit at the origin. A
		// fixed camera outranks the death camera and following.
		if(fixedCameras[levelIndex] != Vector2.zero)
		{
			posX.Actual = fixedCameras[levelIndex].x;
			posY.Actual = fixedCameras[levelIndex].y;
			targetSize *= fixedScales[levelIndex];
		}
		else if(deathCam)
		{
			posX.Actual = deathPosition.x;
			posY.Actual = deathPosition.y;
		}
		else if(player != null)
		{
			Vector2 target = player.transform.position;

			if(cameraWeightObject != null)
			{
				// Lerp towards the weight object. With player x 0, object x 8 and an amount of
				// 0.25, the target is x 2.
				target += ((Vector2)cameraWeightObject.transform.position - target) * cameraWeightAmount;
			}

			posX.Actual = target.x;
			posY.Actual = target.y;
		}

		size.Actual = targetSize * ZoomFactor();

		if(player != null && allowFacingInfluence && !dead)
		{
			// DeltaAngle maps the facing into -180..180, so 350° becomes -10° and tilts the camera
			// -1°.
			playerRotation.Actual = Mathf.DeltaAngle(0f, player.transform.eulerAngles.z) * facingInfluence;
		}

		// a player that has just spawned is jumped to (a transition covers the screen then)
		bool snap = player != null && (snapToPlayer || player != followedPlayer);

		// Z moves only with canMoveZ or on a snap.
		if(canMoveZ || snap)
		{
			posZ.Actual = zOffset + (levelIndex + 1) * levelDepth;
		}

		if(snap)
		{
			snapToPlayer = false;
			followedPlayer = player;
			// Eased is set equal to actual, so the next ease starts at rest instead of gliding
			// across.
			posX.Eased = posX.Actual;
			posY.Eased = posY.Actual;
			posZ.Eased = posZ.Actual;
			size.Eased = size.Actual;
		}

		posX.GetEased(followEase);
		posY.GetEased(followEase);
		posZ.GetEased(followEase);
		size.GetEased(zoomEase);
		playerRotation.GetEased(followEase);

		float dt = Helpers.CoronaDT;
		// The fades are per frame, raised to dt. A shake of 8 becomes 7.2 at dt 1 and 6.48 at dt
		// 2.
		shake *= (float)Math.Pow(shakeFade, dt);
		quickShake *= (float)Math.Pow(quickShakeFade, dt);
		landOffset = landOffset * (float)Math.Pow(landFade, dt);

		// The held shake never fades; it stays until SetShake or ResetShake changes it.
		Vector2 shakeOffset = Helpers.GetPower(Helpers.RandomAngle(), Helpers.CoronaNumber(shake + quickShake + heldShake));
		Vector2 offset = landOffset + shakeOffset;

		myTransform.position = new Vector3(posX.Eased + offset.x, posY.Eased + offset.y, posZ.Eased);
		myTransform.eulerAngles = new Vector3(0f, 0f, playerRotation.Eased);

		if(cam != null)
		{
			cam.orthographicSize = size.Eased;
		}
	}
}
