/*
 * Plays the clamp sprite animations of a platform when the player lands, and rewinds them on
 * reset. In Start it subscribes to PlatformProperties events and sets waypointsPlayOnLand on that
 * component. It also collects every child tk2dSpriteAnimator whose name contains "Clamp". Only the
 * enter event and ResetToStartPoint act on that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformClamps : MonoBehaviour
{
	PlatformProperties platformProperties;
	List<tk2dSpriteAnimator> anims = new List<tk2dSpriteAnimator>();

	#region Mono

	void Start()
	{
		platformProperties = this.GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		platformProperties.waypointsPlayOnLand = true;

		tk2dSpriteAnimator[] platformAnimators = this.GetComponentsInChildren<tk2dSpriteAnimator>();

		foreach (tk2dSpriteAnimator platformAnim in platformAnimators)
		{
			// The name match is case-sensitive and matches anywhere in the name; animators without
			// "Clamp" are ignored.
			if (platformAnim.name.Contains("Clamp"))
			{
				anims.Add(platformAnim);
			}
		}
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
		if (anims.Count == 0)
		{
			return;
		}

		for (int i = 0; i < anims.Count; i++)
		{
			anims[i].Play();
		}
	}

	void PlatformExit(){}
	void PlatformVacent(){}
	void PlatformOccupied(){}

	/// <summary>
	/// Stops each clamp animation and shows frame 0 again, so the next landing replays it from the
	/// start.
	/// </summary>
	public void ResetToStartPoint()
	{
		if (anims.Count == 0)
		{
			return;
		}

		for (int i = 0; i < anims.Count; i++)
		{
			anims[i].Stop();
			anims[i].SetFrame(0);
		}
	}
}
