/*
 * Cycles a platform on a timer between a harmless state and a lethal spiky state while the level
 * is active. Level callbacks start the cycle when a new level activates and stop it when the
 * player dies. Update counts myTimer down through buildUpTime while the counter sprites grow. It
 * then starts EnableSpikey, and after spikeyTime it calls DisableSpikey. Touching the enlarged
 * trigger, or being on the platform when an occupied event fires while it is spiky, kills the
 * player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlatformTimedSpikey : MonoBehaviour
{
	PlatformProperties platformProperties;
	public float buildUpTime = 3f;
	public float spikeyTime = 1f;
	float myTimer;
	bool active = false;
	bool isSpikey = false;
	bool onPlatform = false;
	BoxCollider2D myCollider = null;
	TimedSpikeyPlatform timedSpikey;
	public List<PlatformExplode.PlatformExplodeCounterSprites> explodeCounterSprites = new List<PlatformExplode.PlatformExplodeCounterSprites>();
	
	void Start()
	{
		platformProperties = GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		Level.level.playerDiedDelegate += Deactivate;
		Level.level.newLevelActivatedDelegate += Activate;

		timedSpikey = GetComponent<TimedSpikeyPlatform>();
		myCollider = GetComponent<BoxCollider2D>();
		myTimer = buildUpTime;
	}
	
	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;

		Level.level.playerDiedDelegate -= Deactivate;
		Level.level.newLevelActivatedDelegate -= Activate;
	}
	
	void PlatformEnter()
	{
		onPlatform = true;
	}
	
	void PlatformExit()
	{
		onPlatform = false;
	}
	
	void PlatformVacent()
	{
	}
	
	void Activate()
	{
		active = true;
	}
	
	void Deactivate()
	{
		active = false;
	}
	
	void PlatformOccupied()
	{
		if (onPlatform && isSpikey)
		{
			// onPlatform is cleared so a later occupied event does not kill the player again.
			Level.level.CurrentPlayer.GetComponent<PlayerScript>().Die();
			onPlatform = false;
		}
	}
	
	void Update()
	{
		if (!active)
			return;
		
		myTimer -= Time.deltaTime;
		if (myTimer > 0f)
		{
			ResizeCounterSprites();
			return;
		}
		
		// Each expiry flips the state once. EnableSpikey re-arms the timer to spikeyTime and
		// DisableSpikey re-arms it to buildUpTime.
		if (!isSpikey)
		{
			StartCoroutine(EnableSpikey());
		}
		else
		{
			DisableSpikey();
		}
	}
	
	IEnumerator EnableSpikey()
	{
		isSpikey = true;
		timedSpikey.SetSprite(1, "spikeyOnoffLayer01Frame02");
		myTimer = spikeyTime;
		platformProperties.canBeGrabbed = false;
		
		yield return new WaitForSeconds(0.05f);
		
		// This check skips the spike-out if DisableSpikey ran during the 0.05 second wait.
		if (isSpikey)
		{
			timedSpikey.SetSprite(1, "spikeyOnoffLayer01Frame01");
			timedSpikey.SetSpriteRenderer(0, true);
			// Growing by 1.1 on both axes and switching to a trigger lets OnTriggerEnter2D catch a
			// player next to the platform. The default 6.11 by 1.1 becomes 7.21 by 2.2.
			myCollider.size += Vector2.one * 1.1f;
			myCollider.isTrigger = true;
		}
	}
	
	void DisableSpikey()
	{
		platformProperties.canBeGrabbed = true;
		timedSpikey.SetSpriteRenderer(0, false);
		// Setting a fixed size, instead of subtracting the growth, means repeated calls cannot
		// drift the collider.
		myCollider.size = new Vector2(6.11f, 1.1f);
		myCollider.isTrigger = false;
		myTimer = buildUpTime;
		isSpikey = false;
	}

	private void ResizeCounterSprites()
	{
		if (isSpikey)
			return;
		for (int i = 0; i < explodeCounterSprites.Count; i++)
		{
			// Counter fill follows the countdown. With buildUpTime 3 and 1.5 seconds left, each
			// counter gets 0.5.
			explodeCounterSprites[i].Resize(Mathf.InverseLerp(buildUpTime, 0f, myTimer));
		}
	}

	public void Transitioning(float lerp)
	{
		for (int i = 0; i < explodeCounterSprites.Count; i++)
		{
			explodeCounterSprites[i].Recolor(Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, Color.red, lerp));
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag == "Player")
		{
			if (!isSpikey)
				return;

			other.GetComponent<PlayerScript>().Die();
		}
	}
	
	public void ResetToStartPoint()
	{
		onPlatform = false;
		timedSpikey.SetSpriteRenderer(0, false);
		if (isSpikey)
		{
			StopCoroutine(EnableSpikey());
			DisableSpikey();
		}
		myTimer = buildUpTime;
		// Runs after the timer is re-armed, so the counters show an empty fill of 0.
		ResizeCounterSprites();
		platformProperties.isGrabbed = false;
		platformProperties.canBeGrabbed = true;
		timedSpikey.SetSprite(1, "spikeyOnoffLayer01Frame01");
		// This final call leaves the collider, grab flag and timer at their non-spiky defaults
		// whether or not the platform was spiky.
		DisableSpikey();
	}
}
