/*
 * Turns a semi-transparent pass-through platform into a solid grabbable one once the player has
 * passed through it. Start hooks the platform events and the level's landing callback. Leaving the
 * trigger runs ActivatePlatform, which swaps the sprites and sets readyToBeGrabbed. The next
 * landing then makes the collider solid and grabbable. ResetToStartPoint puts back the
 * pass-through state.
 */
using UnityEngine;

public class PlatformOnOff : MonoBehaviour
{
	PlatformProperties platformProperties = null;

	OnOffPlatform onOffPlat = null;

	bool active = false;

	bool readyToBeGrabbed = false;

	void Start()
	{
		platformProperties = GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		Level.level.onPlayerLandDelegate += OnPlayerLand;

		// Assumes the PlatformProperties component on this object is an OnOffPlatform, because the
		// cast throws for any other subtype.
		onOffPlat = (OnOffPlatform)platformProperties;
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;

		Level.level.onPlayerLandDelegate -= OnPlayerLand;
	}

	void PlatformEnter()
	{
	}

	void PlatformExit()
	{
	}

	void PlatformVacent()
	{
	}

	void PlatformOccupied()
	{
	}

	void OnPlayerLand()
	{
		// Grabbing is enabled at the first landing after activation, not when the player exits.
		// The flag is cleared so later landings do nothing.
		if (readyToBeGrabbed)
		{
			AllowGrabbable();
			readyToBeGrabbed = false;
		}
	}

	void Update()
	{
		if (!active)
			return;
		onOffPlat.SpriteAlpha();
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.tag == "Player")
		{
			ActivatePlatform();
		}
	}

	void ActivatePlatform()
	{
		active = true;
		onOffPlat.SetSprite(0, "platformLongLayer01");
		onOffPlat.SetSprite(1, "platformLongLayer02");
		// The integer Random.Range excludes its upper bound, so the third layer uses variant 1 to
		// 6.
		onOffPlat.SetSprite(2, "platformLongLayer03v" + Random.Range(1, 7));
		onOffPlat.SetPlatformColors(false);

		AudioManager.PlayClip("onOff", false, true, null, false);

		gameObject.layer = 0;
		readyToBeGrabbed = true;
	}

	void AllowGrabbable()
	{
		GetComponent<BoxCollider2D>().isTrigger = false;
		platformProperties.canBeGrabbed = true;
	}

	public void ResetToStartPoint()
	{
		// Layer 2 is Unity's built-in Ignore Raycast layer. ActivatePlatform moves the object back
		// to Default (0).
		gameObject.layer = 2;

		active = false;
		GetComponent<BoxCollider2D>().isTrigger = true;
		platformProperties.canBeGrabbed = false;
		onOffPlat.SetSprite(0, "platformOnOffLayer01");
		onOffPlat.SetSprite(1, "platformOnOffLayer02");
		onOffPlat.SetSprite(2, "platformOnOffLayer03");
		onOffPlat.SetPlatformColors(true);
		onOffPlat.alpha = 0.5f;

		readyToBeGrabbed = false;
	}
}
