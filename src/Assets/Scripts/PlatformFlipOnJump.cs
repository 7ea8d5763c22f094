/*
 * Flips a spiked spinner platform each time the player jumps. Every jump toggles dir between 1 and
 * −1. It flips spinner layers 1 and 2 in that direction and rewrites PlatformProperties.deathSides
 * so the top or the bottom becomes deadly along with both sides. The enter, exit, occupied and
 * vacant handlers are subscribed but empty.
 */
using UnityEngine;

public class PlatformFlipOnJump : MonoBehaviour
{
	PlatformProperties platformProperties;
	SpikeySpinnerPlatform spikeySpinner;
	/// <summary>
	/// Starts at −1, so the first jump sets it to 1.
	/// </summary>
	int dir = -1;

	#region Mono

	void Start()
	{
		platformProperties = this.GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		spikeySpinner = this.GetComponent<SpikeySpinnerPlatform>();
		Level.level.onPlayerJumpDelegate += OnPlayerJump;
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;
		Level.level.onPlayerJumpDelegate -= OnPlayerJump;
	}

	#endregion


	void PlatformEnter(){}
	void PlatformExit(){}
	void PlatformVacent(){}
	void PlatformOccupied(){}

	void OnPlayerJump()
	{
		dir *= -1;

		// dir 1 makes "top" deadly and dir −1 makes "bottom" deadly; "left" and "right" are always
		// deadly.
		platformProperties.deathSides = new string[] {"left", "right", (dir == 1) ? "top" : "bottom"};

		spikeySpinner.FlipLayer(1, dir, .025f, UnityEngine.Random.Range(0.05f, 0.1f));
		spikeySpinner.FlipLayer(2, dir, .025f, UnityEngine.Random.Range(0.05f, 0.1f));
	}

	/// <summary>
	/// Calls one extra flip when needed so that dir ends at 1 and the top is deadly again.
	/// </summary>
	void ResetToStartPoint()
	{
		if (dir != 1)
		{
			OnPlayerJump();
		}
	}
}
