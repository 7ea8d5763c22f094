/*
 * Subscribes four empty handlers to the PlatformProperties events in Start and unsubscribes them
 * in OnDestroy, as a base to build other platform behaviors on.
 */
using UnityEngine;

public class PlatformMechanicTemplate : MonoBehaviour
{
	PlatformProperties platformProperties;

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

	/// <summary>
	/// Event handlers that do nothing, kept so the subscriptions above have targets.
	/// </summary>
	void PlatformEnter(){}
	void PlatformExit(){}
	void PlatformVacent(){}
	void PlatformOccupied(){}
}
