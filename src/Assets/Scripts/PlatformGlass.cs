/*
 * Drives a glass platform that turns solid and glows when landed on and shatters when the player
 * leaves. Landing makes the collider solid and recolors the first matching glass-layer component
 * found. Leaving disables the collider and flattens the platform with iTween. While idle after the
 * level starts, Update jitters the scale every frame. ResetToStartPoint restores the trigger
 * collider, the scale, the physics velocity and the plain "glass" colors, and pauses the jitter
 * until OnLevelStart.
 */
using UnityEngine;

public class PlatformGlass : MonoBehaviour
{
	PlatformProperties platformProperties;
	bool exitPlatform;
	bool sizeAltered;
	Rigidbody2D rb;
	BoxCollider2D bc;
	bool canAnimate;

	#region Mono

	void Start()
	{
		platformProperties = this.GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		rb = this.GetComponent<Rigidbody2D>();
		bc = this.GetComponent<BoxCollider2D>();
		// The jitter runs at once only when gameplay is not on screen; otherwise it waits for
		// OnLevelStart.
		if (!Level.level.GameplayOnScreen)
		{
			canAnimate = true;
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

	/// <summary>
	/// Switching off trigger mode lets the player rest on the glass instead of passing through it.
	/// </summary>
	void PlatformEnter()
	{
		bc.isTrigger = false;

		// Only the first component that matches, in this order, is recolored.
		if (this.GetComponent<LongGlassPlatform>())
		{
			this.GetComponent<LongGlassPlatform>().ChangeAllLayerColors("glassGlow");
		}
		else if (this.GetComponent<ShortGlassPlatform>())
		{
			this.GetComponent<ShortGlassPlatform>().ChangeAllLayerColors("glassGlow");
		}
		else if (this.GetComponent<LongGlassPlatformSided>())
		{
			this.GetComponent<LongGlassPlatformSided>().ChangeAllLayerColors("glassGlow");
		}
		else if (this.GetComponent<ShortGlassPlatformSided>())
		{
			this.GetComponent<ShortGlassPlatformSided>().ChangeAllLayerColors("glassGlow");
		}

		AudioManager.PlayClip("glass0" + (UnityEngine.Random.Range(1, 5)), false, false, null);
	}

	void PlatformExit()
	{
		this.GetComponent<BoxCollider2D>().enabled = false;

		exitPlatform = true;

		// Squashes the height to 0 while stretching the width 4×, over 0.1 seconds.
		iTween.ScaleTo(this.gameObject, iTween.Hash( 	"scale", new Vector3(4f, 0f, 1f),
														"time", 0.1f,
														"oncomplete", "OnComplete" 	)	);

		AudioManager.PlayClip("glassSmash0" + (UnityEngine.Random.Range(1, 7)), false, false, null);
	}

	public void ResetToStartPoint()
	{
		bc.isTrigger = true;
		// Stops the idle jitter until OnLevelStart sets canAnimate again.
		canAnimate = false;

		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;

		this.gameObject.transform.localScale = Vector3.one;

		exitPlatform = false;

		if (this.GetComponent<LongGlassPlatform>())
		{
			this.GetComponent<LongGlassPlatform>().ChangeAllLayerColors("glass");
		}
		else if (this.GetComponent<ShortGlassPlatform>())
		{
			this.GetComponent<ShortGlassPlatform>().ChangeAllLayerColors("glass");
		}
		else if (this.GetComponent<LongGlassPlatformSided>())
		{
			this.GetComponent<LongGlassPlatformSided>().ChangeAllLayerColors("glass");
		}
		else if (this.GetComponent<ShortGlassPlatformSided>())
		{
			this.GetComponent<ShortGlassPlatformSided>().ChangeAllLayerColors("glass");
		}
	}

	void PlatformVacent(){}
	void PlatformOccupied(){}

	/// <summary>
	/// Clears any motion the body picked up while shattering.
	/// </summary>
	void OnComplete()
	{
		rb.velocity = Vector2.zero;
		rb.angularVelocity = 0;
	}

	void OnLevelStart()
	{
		canAnimate = true;
	}

	/// <summary>
	/// Each frame the platform is drawn at a random uniform scale between 0.95 and 1.1, until the
	/// player leaves it.
	/// </summary>
	void Update()
	{
		if (exitPlatform || !canAnimate)
		{
			return;
		}

		if (sizeAltered)
		{
			this.gameObject.transform.localScale = Vector3.one;
		}
		else
		{
			this.gameObject.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.95f, 1.1f);
		}
	}
}
