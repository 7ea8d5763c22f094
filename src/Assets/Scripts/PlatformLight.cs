/*
 * Tracks whether the player has landed on this platform, setting a flag on enter and clearing it
 * on reset.
 */
using UnityEngine;

public class PlatformLight : MonoBehaviour
{
	PlatformProperties platformProperties;
	bool moved;

	#region Mono

	void Start()
	{
		platformProperties = this.GetComponent<PlatformProperties>();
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

	#endregion

	void PlatformEnter()
	{
		moved = true;
	}

	void PlatformExit(){}
	void PlatformVacent(){}
	void PlatformOccupied(){}

	/// <summary>
	/// Clears the landed flag; this has the same result whether or not it was set.
	/// </summary>
	public void ResetToStartPoint()
	{
		if (!moved)
		{
			return;
		}

		moved = false;
	}
}
