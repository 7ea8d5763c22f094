/*
 * Spins a platform half a turn when it is entered and forces the landing angles while the spin
 * lasts. Start registers the handlers, sets fixed landing points and creates a helper spinner
 * object that it hands to PlatformProperties. PlatformEnter sets the forced angles, tweens the
 * rotation and turns off camera facing influence. FinishSpin, run by a timer, lifts the angle
 * forcing and the camera restriction.
 */
using UnityEngine;

public class PlatformSpin : MonoBehaviour
{
	PlatformProperties platformProperties = null;
	Transform myTransform = null;
	GameObject spinner = null;

	float spinTime = 0.1f;

	CameraScript cameraScript = null;

	void Start()
	{
		myTransform = transform;

		platformProperties = GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		// The two landing points mirror each other vertically, 18 golden-number units below and
		// above the centre.
		platformProperties.forcedTopLandingPoint = new Vector2(0f, -18f * DeveloperSettings.goldenNumber);
		platformProperties.forcedBottomLandingPoint = new Vector2(0f, 18f * DeveloperSettings.goldenNumber);

		spinner = new GameObject();
		platformProperties.spinnerRotation = spinner;

		cameraScript = Level.level.CurrentCamera.GetComponent<CameraScript>();
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;
		Destroy(spinner);
	}

	void FinishSpin()
	{
		platformProperties.forceTopAngle.isEnabled = false;
		platformProperties.forceBottomAngle.isEnabled = false;
		cameraScript.allowFacingInfluence = true;
	}

	void PlatformEnter()
	{
		GameObject obj = gameObject;
		// Platforms with waypoints rotate the spinner object instead of their own transform.
		if (platformProperties.hasWaypoints)
			obj = spinner;

		// Both angles come from the current z. At z = 30 the tween target is -150, the forced top
		// angle -240 and the bottom angle -60.
		platformProperties.forceTopAngle.angle = obj.transform.rotation.eulerAngles.z - 180f - 90f;
		platformProperties.forceBottomAngle.angle = obj.transform.rotation.eulerAngles.z - 180f + 90f;
		platformProperties.forceTopAngle.isEnabled = true;
		platformProperties.forceBottomAngle.isEnabled = true;
		// iTween time is in seconds, so the half turn takes 0.1 seconds with an eased start and
		// end.
		iTween.RotateTo(obj, iTween.Hash("z", obj.transform.rotation.eulerAngles.z - 180f, "easeType", "easeInOutQuad", "time", spinTime));

		//Awesomeness visualizers
		if (GetComponent<SpinnerPlatform>())
			GetComponent<SpinnerPlatform>().ChangeLayerColor(3, "platformLayer04");
		// The integer range excludes 4, so one of three spinner clips plays.
		AudioManager.PlayClip("spinner0" + Random.Range(1, 4));

		// FinishSpin restores camera influence. ResetToStartPoint does the same in case this timer
		// has not fired yet.
		TimerManager.CreateTimer(FinishSpin, 100f);
		cameraScript.allowFacingInfluence = false;
	}

	void PlatformExit()
	{
		//Awesomeness visualizers
		if (GetComponent<SpinnerPlatform>())
			GetComponent<SpinnerPlatform>().ChangeLayerColor(3, "platformLayer03");
	}

	void PlatformVacent()
	{
	}

	void PlatformOccupied()
	{
	}
	
	public void ResetToStartPoint()
	{
		//Awesomeness visualizers
		if (GetComponent<SpinnerPlatform>())
			GetComponent<SpinnerPlatform>().ChangeLayerColor(3, "platformLayer03");

		if (cameraScript != null)
			cameraScript.allowFacingInfluence = true;
	}
}
