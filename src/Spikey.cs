/*
 * Drives a spiky hazard made of six layered sprites: it colours and depth-orders them from the
 * colour scheme, turns the eye and pupil toward the current player, and kills the player on
 * trigger contact. A rocket hit runs a one-time explosion that hides the layers, flickers and
 * expands the base sprite, and plays particles; ResetToStartPoint undoes it. The player is only
 * known after the level's new-level delegate fires, so until then Update does nothing.
 */
using System;
using UnityEngine;
using System.Collections;

public class Spikey : MonoBehaviour
{
	private const float MAX_EYE_LOOK_DISTANCE = 0.1f;
	private const float RELATIVE_PUPIL_MAX_DISTANCE = 0.4f;
	private const float SPEED_OF_EYE_MOVEMENT = 10f;

	Transform player;
	float lookAngle;
	float lookDistance; 
	bool exploded;
	Collider2D myCollider;
	Transform body;

	ParticleSystem explodeParticles;
	ParticleSystem.EmissionModule explodeEm;

	tk2dSpriteAnimator[] spikeyLayers = new tk2dSpriteAnimator[2];
	tk2dSprite[] spikeyLayersSprites = new tk2dSprite[6];
	Color[] spikeyColors = new Color[6];

	public string varient = "01";

	void Awake()
	{
		// Replaces the two-slot array with whatever animators are in the children; only index 0 is
		// used later.
		spikeyLayers = GetComponentsInChildren<tk2dSpriteAnimator>();
		tk2dSprite[] temp = GetComponentsInChildren<tk2dSprite>();
		// Takes the first six sprites found in the children, so the hierarchy must hold at least
		// six; by later use, index 2 is the eye and 3 the pupil.
		for (int i = 0; i < spikeyLayersSprites.Length; ++i)
		{
			spikeyLayersSprites[i] = temp[i];
		}

		if( transform.FindChild("Platform Explode Particles") )
		{
			explodeParticles = transform.FindChild("Platform Explode Particles").GetComponent<ParticleSystem>();
			explodeEm = explodeParticles.emission;
			
			explodeParticles.startColor = ColorSchemes.colorSchemes.GetColor("tracer");
			explodeParticles.transform.FindChild("SubEmitter 1").GetComponent<ParticleSystem>().startColor = ColorSchemes.colorSchemes.GetColor("energyBeams");
			explodeParticles.transform.FindChild("SubEmitter 2").GetComponent<ParticleSystem>().startColor = Color.clear;
		}

		SetSpikeyLayers();
		myCollider = GetComponent<Collider2D>();

		body = transform.FindChild("Body");
		if(body != null)
		{
			// Random size between 1.0 and 1.2 so neighbouring hazards do not look identical.
			float scale = UnityEngine.Random.Range(1.0f, 1.2f);
			body.localScale = new Vector3(scale, scale, 1);
		}
	}

	void Start()
	{
		Level.level.newLevelActivatedDelegate += GetPlayer;
	}
	
	void OnDestroy()
	{
		Level.level.newLevelActivatedDelegate -= GetPlayer;
	}

	void Update ()
	{
		if(!player)
		{
			return;
		}

		PositionEyeAndPupil();
	}

	void OnTriggerEnter2D(Collider2D other) 
	{
		if(other.tag == "Player")
		{
			other.GetComponent<PlayerScript>().Die(false,false);
		}
	}

	private void PositionEyeAndPupil()
	{
		// With SPEED 10 at 60 fps the lerp factor is about 0.167 per frame; a frame longer than
		// 0.1 s makes the factor reach 1 and snaps straight to the target.
		lookDistance = Mathf.Lerp (lookDistance, MAX_EYE_LOOK_DISTANCE, SPEED_OF_EYE_MOVEMENT * Time.deltaTime);
		
		float targetAngle = Helpers.AngleOf(transform.position, player.position);
		lookAngle = Mathf.LerpAngle (lookAngle, targetAngle, SPEED_OF_EYE_MOVEMENT * Time.deltaTime);
		
		Vector2 eyePos = Helpers.GetPower(lookAngle, lookDistance);
		// The pupil moves 0.4 of the eye's offset, e.g. 0.04 when the eye is at the full 0.1.
		Vector2 pupilPos = Helpers.GetPower(lookAngle, lookDistance * RELATIVE_PUPIL_MAX_DISTANCE);
		
		spikeyLayersSprites[2].transform.localPosition = new Vector3(eyePos.x, eyePos.y, spikeyLayersSprites[2].transform.localPosition.z);
		spikeyLayersSprites[3].transform.localPosition = new Vector3(pupilPos.x, pupilPos.y, spikeyLayersSprites[3].transform.localPosition.z);
	}

	private void SetSpikeyLayers()
	{
		// Layer 0 starts clear and only becomes visible during the explosion flicker; layers 1 and
		// 5 share the same scheme colour.
		spikeyColors = new Color[]{Color.clear, ColorSchemes.colorSchemes.GetColor("spikeyLayer01"), ColorSchemes.colorSchemes.GetColor("platformLayer01"), ColorSchemes.colorSchemes.GetColor("spikeyEye01"), ColorSchemes.colorSchemes.GetColor("spikeyEye02"), ColorSchemes.colorSchemes.GetColor("spikeyLayer01")};
		
		spikeyLayersSprites[0].color = spikeyColors[0];
		spikeyLayersSprites[1].color = spikeyColors[1];
		spikeyLayersSprites[2].color = spikeyColors[2];
		spikeyLayersSprites[3].color = spikeyColors[3];
		spikeyLayersSprites[4].color = spikeyColors[4];
		spikeyLayersSprites[5].color = spikeyColors[5];

		//Z Increments ////////////////////////////////////////////////////////////////
		spikeyLayersSprites[0].transform.localPosition += (Vector3.forward * (DeveloperSettings.subLayerZIncrements)*4);
		spikeyLayersSprites[1].transform.localPosition += (Vector3.forward * (DeveloperSettings.subLayerZIncrements)*3);
		spikeyLayersSprites[2].transform.localPosition += (Vector3.forward * (DeveloperSettings.subLayerZIncrements)*2);
		spikeyLayersSprites[3].transform.localPosition += (Vector3.forward * (DeveloperSettings.subLayerZIncrements));
		spikeyLayersSprites[4].transform.localPosition += (Vector3.back * (DeveloperSettings.subLayerZIncrements));
		spikeyLayersSprites[5].transform.localPosition += (Vector3.forward * (DeveloperSettings.subLayerZIncrements)*4);
		// An empty variant keeps the sprites as set and plays no clip.
		if(varient == "")
			return;

		// About one in four non-tube hazards play the alternate v2 clip.
		if(UnityEngine.Random.value > 0.75f && !gameObject.name.Contains("tube"))
		{
			spikeyLayers[0].Play("Spikey" + varient + "Layer01v2");
		}else{
			spikeyLayers[0].Play("Spikey" + varient + "Layer01");
		}
	}

	/// <summary>
	/// Blends every layer between the background gradient's end colour at 0 and its own scheme
	/// colour at 1, including the clear layer 0.
	/// </summary>
	public void Transitioning(float lerp)
	{
		for(int i =0;i<spikeyLayersSprites.Length;++i)
		{
			spikeyLayersSprites[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, spikeyColors[i], lerp);
		}
	}

	void GetPlayer()
	{
		player = Level.level.CurrentPlayer.transform;
	}

	public void HitRocket()
	{
		StartCoroutine(Explode());
	}

	IEnumerator Explode()
	{
		// The exploded flag makes later rocket hits start a coroutine that does nothing until
		// ResetToStartPoint clears it.
		if(!exploded)
		{
			for(int i =1; i < spikeyLayersSprites.Length;++i)
			{
				spikeyLayersSprites[i].color = Color.clear;
			}
			exploded = true;
			myCollider.enabled = false;

			if (explodeParticles)
			{
				// Disabling emission and clearing before playing restarts the burst cleanly even
				// if particles from an earlier explosion remain.
				explodeEm.enabled = false;
				explodeParticles.Clear();
				explodeEm.enabled = true;
				explodeParticles.Play();
			}

			int tocker = 0;
			float endTime = Time.time + 0.25f;
			// Alternates layer 0 between white and clear every 0.04 s for a quarter second.
			while(Time.time < endTime)
			{
				spikeyLayersSprites[0].color = (tocker == 0) ? Color.white : Color.clear;

				tocker = ((tocker == 0) ? 1 : 0);

				yield return new WaitForSeconds(0.04f);
			}
			spikeyLayersSprites[0].color = new Color(1,1,1, 0.4f);

			// The tween name includes the instance id so each hazard's tween stays separate;
			// ExplodeUpdate is called on each step.
			iTween.ScaleTo(spikeyLayersSprites[0].gameObject, iTween.Hash("name", "spikeyTweenExplode"+ gameObject.GetInstanceID(), "scale", new Vector3(16,16,1), "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "ExplodeUpdate", "onupdatetarget", gameObject));
		}
	}

	void ExplodeUpdate()
	{
		// Maps scale 1 to 16 onto alpha 0.4 to 0.01; at scale 8.5 the inverse lerp is 0.5, giving
		// alpha 0.205.
		Helpers.SpriteAlpha(spikeyLayersSprites[0], Mathf.Lerp(0.4f, 0.01f, Mathf.InverseLerp(1, 16, spikeyLayersSprites[0].transform.localScale.x)));
	}

	public void ResetToStartPoint()
	{
		// Only an exploded hazard is restored: scale back to one, collider on, and every layer
		// back to its scheme colour, which makes layer 0 clear again.
		if(exploded)
		{
			if (explodeParticles)
			{
				explodeEm.enabled = false;
				explodeParticles.Clear();
			}
			
			exploded = false;
			myCollider.enabled = true;
			spikeyLayersSprites[0].transform.localScale = Vector3.one;
			for(int i =0; i < spikeyLayersSprites.Length;++i)
			{
				spikeyLayersSprites[i].color = spikeyColors[i];
			}
		}
	}
}
