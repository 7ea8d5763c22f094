/*
 * Turns a platform into a timed bomb driven by PlatformProperties events. While the player stands
 * on it, a 0–100 counter rises, resizing the counter sprites, shaking above 75 and beeping once
 * past 92. At 100 the platform fires onExplode, which hides the counter sprites and plays
 * particles; it then disables its collider and kills the player. While vacant, the counter falls
 * unless explodeWhilstVacent keeps it rising. An initial delay can hold the platform inactive
 * until the first landing plus the delay. ResetToStartPoint restores everything and undoes any
 * outstanding shake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatformExplode : MonoBehaviour
{
	/// <summary>
	/// One counter display sprite, grown either by x scale or by clip width according to
	/// resizeType.
	/// </summary>
	[Serializable]
	public struct PlatformExplodeCounterSprites
	{
		public tk2dClippedSprite sprite;
		public ResizeType resizeType;

		public enum ResizeType
		{
			Scale,
			ClipWidth
		}
			
		/// <summary>
		/// explodeCounter is expected as a 0–1 fraction; at 0.5 the sprite is half width in x scale
		/// or clipped to half its width.
		/// </summary>
		public void Resize(float explodeCounter)
		{
			if(resizeType == ResizeType.Scale)
			{
				sprite.scale = new Vector3(explodeCounter, 1, 1);
			}
			else if (resizeType == ResizeType.ClipWidth)
			{
				sprite.ClipRect = new Rect(0, 0, explodeCounter, 1);
			}
		}

		public void Recolor(Color newColor)
		{
			sprite.color = newColor;
		}
	}

	/// <summary>
	/// Net shake offset currently applied to the platform, kept so it can be reversed exactly.
	/// </summary>
	Vector2 shakeOffset = Vector2.zero;
	PlatformProperties platformProperties;
	Transform myTransform;
	/// <summary>
	/// One flag each for the main emitter and the two sub-emitters; a false flag makes that
	/// emitter's particles clear.
	/// </summary>
	public bool[] emitParticles = new bool[] { true, true, true };
	public float initialDelay = 0;
	public float explodeTime = 2f;
	public float recoverTime = 0.25f;
	bool activating;
	bool active = true;
	bool exploded;
	public bool explodeWhilstVacent = false;
	public bool distortOnExplode = false;
	public List<PlatformExplodeCounterSprites> explodeCounterSprites = new List<PlatformExplodeCounterSprites>();

	/// <summary>
	/// Explosion progress from 0 to 100.
	/// </summary>
	float platformExplodeCounter;
	Vector2 shakeStrength;
	public Action onExplode;

    ParticleSystem explodeParticles;
    ParticleSystem.EmissionModule explodeEm;

	void Awake()
	{
		platformProperties = this.GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		this.myTransform = this.transform;
		this.shakeStrength = DeveloperSettings.platformShakeStrength;

		for (int i = 0; i < explodeCounterSprites.Count; i++)
		{
			explodeCounterSprites[i].sprite.color = ColorSchemes.colorSchemes.GetColor("platformLayer04", false);	
		}

		if (myTransform.FindChild("Platform Explode Particles"))
		{
            explodeParticles = myTransform.FindChild("Platform Explode Particles").GetComponent<ParticleSystem>();
            explodeEm = explodeParticles.emission;
            explodeParticles.startColor = (emitParticles[0]) ? ColorSchemes.colorSchemes.GetColor("energyBeams", false) : Color.clear;
            explodeParticles.transform.FindChild("SubEmitter 1").GetComponent<ParticleSystem>().startColor = (emitParticles[1]) ? ColorSchemes.colorSchemes.GetColor("energyBeams", false) : Color.clear;
            explodeParticles.transform.FindChild("SubEmitter 2").GetComponent<ParticleSystem>().startColor = (emitParticles[2]) ? ColorSchemes.colorSchemes.GetColor("darkDust", false) : Color.clear;
		}

		this.onExplode += TurnOffCounterSprites;
        this.onExplode += PlayExplodeParticles;

		// A positive delay keeps the platform inactive until PlatformEnter starts the activation
		// timer.
		if (initialDelay > 0)
		{
			active = false;
		}
	}

	void OnDestroy()
	{
		this.onExplode -= TurnOffCounterSprites;
        this.onExplode -= PlayExplodeParticles;

		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;
	}

	/// <summary>
	/// Schedules activation only once; activating blocks repeat timers until ResetToStartPoint
	/// clears it.
	/// </summary>
	void PlatformEnter()
	{
		if (!active && !activating)
		{
			activating = true;
			TimerManager.CreateTimer(Activate, initialDelay);

			if (this.GetComponent<ExploderPlatform>())
			{
				this.GetComponent<ExploderPlatform>().AnimateLayers();
			}
		}
	}

	/// <summary>
	/// Undoes the current shake offset when the player leaves, so the platform returns to its rest
	/// position.
	/// </summary>
	void PlatformExit()
	{
		if (shakeOffset != Vector2.zero)
		{
			Vector2 spawnShake = new Vector2(-shakeOffset.x, -shakeOffset.y);
			platformProperties.AddAdditionalMovement(spawnShake);
			shakeOffset += spawnShake;
		}
	}

	/// <summary>
	/// Makes the countdown clip play only once per climb past 92; it is reset when the counter
	/// drops or the platform resets.
	/// </summary>
	bool hasBeeped = false;

	void PlatformOccupied()
	{
		if (!active || exploded)
		{
			return;
		}

		// Adds explodeTime's share of 100 per second: with explodeTime 2 and a 0.02 second frame,
		// the counter rises by 1, reaching 100 after about 2 seconds of standing.
		platformExplodeCounter = Mathf.Clamp(platformExplodeCounter + ((Time.deltaTime / explodeTime) * 100), 0f, 100f);

		ResizeCounterSprites();

		// Exact comparison works because the clamp above pins the counter to 100.
		if (platformExplodeCounter == 100 && DeveloperSettings.explodePlatforms)
		{
			exploded = true;

			if (onExplode != null)
			{
				onExplode();
			}

			if (distortOnExplode)
			{
				Distort();
			}

			this.GetComponent<Collider2D>().enabled = false;

			AudioManager.PlayClip("explode0" + (UnityEngine.Random.Range(1, 5)), false, false, null);

			// When the platform can explode vacant, the player dies only if it is the platform
			// they are holding.
			if (explodeWhilstVacent && Level.level.CurrentPlayer.GetComponent<PlayerScript>().grabbedProperties != this.GetComponent<PlatformProperties>())
			{
				return;
			}

			Level.level.CurrentPlayer.GetComponent<PlayerScript>().Die(false, false);
			Level.level.CurrentPlayer.GetComponent<PlayerScript>().PlayAnimation("death");
		}
		else if (platformExplodeCounter >= 75 && DeveloperSettings.explodePlatforms)
		{
			Shake();
		}

		// The beep check runs even after an explosion or below the shake threshold.
		if ( (!hasBeeped) && platformExplodeCounter > 92)
		{
			hasBeeped = true;
			AudioManager.PlayClip("countDown0" + UnityEngine.Random.Range(1, 3), false, false, null);
		}
	}

	/// <summary>
	/// With explodeWhilstVacent the counter keeps rising whether or not the player is present.
	/// </summary>
	void PlatformVacent()
	{
		if (!active)
		{
			return;
		}

		if (explodeWhilstVacent)
		{
			PlatformOccupied();
			return;
		}

		if (platformExplodeCounter == 0)
		{
			return;
		}

		// Falls faster than it rises: with recoverTime 0.25 and a 0.02 second frame, the counter
		// drops by 8 per frame.
		float timeToRecover = ((Time.deltaTime / recoverTime) * 100);
		platformExplodeCounter = Mathf.Clamp(platformExplodeCounter - (timeToRecover), 0f, 100f);

		ResizeCounterSprites();

		hasBeeped = false;
	}

	/// <summary>
	/// Alternates between a fresh random offset and its exact inverse on successive calls, so the
	/// platform jitters around its rest spot.
	/// </summary>
	void Shake()
	{
		Vector2 spawnShake = Vector2.zero;

		if (shakeOffset == Vector2.zero)
		{
			float strength = UnityEngine.Random.Range(shakeStrength.x, shakeStrength.y);
			// The unit-sphere vector is converted to Vector2 by dropping z, so the 2D offset can
			// be shorter than strength.
			spawnShake = (UnityEngine.Random.onUnitSphere * strength);
		}
		else
		{
			spawnShake = new Vector2(-shakeOffset.x, -shakeOffset.y);
		}

		shakeOffset += spawnShake;
		platformProperties.AddAdditionalMovement(spawnShake);
	}

	void ResizeCounterSprites()
	{
		for (int i = 0; i < explodeCounterSprites.Count; i++)
		{
			// Converts the 0–100 counter into the 0–1 fraction that Resize expects.
			explodeCounterSprites[i].Resize(0.01f * platformExplodeCounter);				
		}
	}

	void Activate()
	{
		active = true;
	}

	void Distort()
	{
		iTween.ScaleTo(this.gameObject, Vector3.one * 0.75f, 0.25f);
		iTween.RotateTo(this.gameObject, myTransform.eulerAngles + (Vector3.forward * UnityEngine.Random.Range(-15, 15)), 0.25f);
	}

	void TurnOffCounterSprites()
	{
		for (int i = 0; i < explodeCounterSprites.Count; i++)
		{
			explodeCounterSprites[i].sprite.GetComponent<Renderer>().enabled = false;				
		}
	}

	void PlayExplodeParticles()
	{
        if (!explodeParticles)
        {
            return;
        }

        // Toggling emission around Clear drops leftover particles before the burst restarts.
        explodeEm.enabled = false;
        explodeParticles.Clear();
        explodeEm.enabled = true;

        explodeParticles.Play();
	}

	/// <summary>
	/// Leaves active false even when initialDelay is 0, so the next landing sets a timer before the
	/// counter can rise.
	/// </summary>
	public void ResetToStartPoint()
	{
		hasBeeped = false;

		exploded = false;

        if (explodeParticles)
        {
            explodeEm.enabled = false;
            explodeParticles.Clear();
        }

		active = false;
		activating = false;

		platformExplodeCounter = 0;
		ResizeCounterSprites();

		this.gameObject.transform.localScale = Vector3.one;
		this.GetComponent<Collider2D>().enabled = true;

		if (shakeOffset != Vector2.zero)
		{			
			Vector2 spawnShake = new Vector2(-shakeOffset.x, -shakeOffset.y);
			platformProperties.AddAdditionalMovement(spawnShake);
			shakeOffset += spawnShake;
		}

		for (int i = 0; i < explodeCounterSprites.Count; i++)
		{
			explodeCounterSprites[i].sprite.GetComponent<Renderer>().enabled = true;				
		}
	}

	public bool Exploded
	{
		get
		{
			return exploded;
		}
	}
}
