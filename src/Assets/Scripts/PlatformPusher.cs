/*
 * Highlights a pusher platform while the player is on it and spawns a particle trail parented to
 * it. Entering recolors layer 1 and replaces any existing trail with a fresh instance of
 * trailPrefab. Exiting restores the colour. ResetToStartPoint runs the exit recolor and also
 * removes the trail.
 */
using UnityEngine;

public class PlatformPusher : MonoBehaviour
{
	PlatformProperties platformProperties = null;
	GameObject trail = null;
	ParticleSystem trailParticle = null;
	ParticleSystem.EmissionModule trailEm;

	public GameObject trailPrefab = null;

	void Awake()
	{
		platformProperties = GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;
	}

	void PlatformEnter()
	{
		// Only whichever pusher component is present gets recolored. A platform with neither keeps
		// its colours.
		if (GetComponent<LongPusherPlatform>())
			GetComponent<LongPusherPlatform>().ChangeLayerColors(1, "platformLayer05");
		else if (GetComponent<ShortPusherPlatform>())
			GetComponent<ShortPusherPlatform>().ChangeLayerColors(1, "platformLayer05");

		// Clearing and destroying the previous trail first keeps at most one trail per platform
		// when the player enters again.
		if (trailParticle != null)
		{
			trailParticle.Clear();
		}
		if (trail != null)
		{
			Destroy(trail);
		}

		trail = Instantiate(trailPrefab);
		// With worldPositionStays false the trail takes local coordinates, so the next line puts
		// it at the platform centre, one unit along local z.
		trail.transform.SetParent(transform, false);
		trail.transform.localPosition = new Vector3(0f, 0f, 1f);
		trailParticle = trail.GetComponent<ParticleSystem>();
		trailParticle.startColor = ColorSchemes.colorSchemes.GetColor("platformLayer05");
		// startRotation is in radians, so the platform's z angle is negated and converted. A
		// platform at 90 degrees gives about -1.571.
		trailParticle.startRotation = -transform.eulerAngles.z * Mathf.Deg2Rad;
	}

	void PlatformExit()
	{
		if (GetComponent<LongPusherPlatform>())
			GetComponent<LongPusherPlatform>().ChangeLayerColors(1, "platformLayer03");
		else if (GetComponent<ShortPusherPlatform>())
			GetComponent<ShortPusherPlatform>().ChangeLayerColors(1, "platformLayer03");

	}

	void PlatformVacent()
	{
	}

	void PlatformOccupied()
	{
	}

	public void ResetToStartPoint()
	{
		PlatformExit();
		if (trailParticle != null)
		{
			trailParticle.Clear();
		}
		if (trail != null)
		{
			Destroy(trail);
		}
	}
}
