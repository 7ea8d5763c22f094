/*
 * Casts a 150-unit beam from the emitter each frame, draws it with a LineRenderer, and shortens it
 * to the hit point when it meets a laser-blocking platform or the player. Hitting a player kills
 * them and hitting a drifter calls its kill routine; at a visible hit point the end particles and
 * two impact sprites are placed and randomised. Each frame CheckLaserHit resets both endpoints and
 * FlickerLaser then jitters them, and all writes go through the LinePosition properties so the
 * renderer stays in sync.
 */
using UnityEngine;

public class SpikeyLaser : MonoBehaviour {

	BoxCollider2D boxCollider2D;
	LineRenderer line;
	Vector3 linePosition0, linePosition1;
	Transform[] laserCollideSpritesTransform = new Transform[2];
	tk2dSprite[] laserCollideSprites = new tk2dSprite[2];
	Vector3[] laserCollideSpriteScales = new Vector3[2];

	Transform startParticles;
	Transform endParticles;

	ParticleSystem startParticlesSystem;
	ParticleSystem endParticlesSystem;

	Transform levelParent;
	float hitDepth;

	/// <summary>
	/// Becomes 0.3 plus the parent's z in Start, placing the drawn line relative to the level.
	/// </summary>
	float laserRendererDepth = 0.3f;

	Color particleColor;

	int layerMask;

	void Start()
	{
		levelParent = transform.parent;
		hitDepth = levelParent.position.z;

		laserRendererDepth += hitDepth;

		// Bit mask of the Ignore Raycast layer; the cast uses its complement to skip that layer.
		layerMask = 1 << LayerMask.NameToLayer("Ignore Raycast");
	}

	void Awake()
	{
		// Awake runs before Start, so the line and sprites are set up before depths are read from
		// the parent.
		startParticles = transform.Find("Laser Particle Effect");
		endParticles = transform.Find("Laser Particle Effect End");

		particleColor = ColorSchemes.colorSchemes.GetColor("energyBeams");

		startParticlesSystem = startParticles.GetComponent<ParticleSystem>();
		endParticlesSystem = endParticles.GetComponent<ParticleSystem>();

		startParticlesSystem.startColor = particleColor;
		endParticlesSystem.startColor = particleColor;

		line = GetComponent<LineRenderer>();
		LinePosition0 = transform.localPosition;
		line.SetColors(particleColor, particleColor);

		laserCollideSpritesTransform[0] = transform.FindChild("Collide Sprites/Collide Sprite 1");
		laserCollideSpritesTransform[1] = transform.FindChild("Collide Sprites/Collide Sprite 2");

		laserCollideSprites[0] = laserCollideSpritesTransform[0].GetComponent<tk2dSprite>();
		laserCollideSprites[1] = laserCollideSpritesTransform[1].GetComponent<tk2dSprite>();

		laserCollideSpriteScales[0] = laserCollideSprites[0].scale;
		laserCollideSpriteScales[1] = laserCollideSprites[1].scale;

		laserCollideSprites[0].color = new Color(particleColor.r, particleColor.g, particleColor.b, 0.25f);
		laserCollideSprites[1].color = new Color(particleColor.r, particleColor.g, particleColor.b, 0.6f);

		boxCollider2D = gameObject.GetComponent<BoxCollider2D>();
	}

	void Update () 
	{
		hitDepth = levelParent.position.z;
		CheckLaserHit();
		FlickerLaser();
	}

	void FlickerLaser()
	{
		float zAngle = transform.eulerAngles.z;
		float amount = UnityEngine.Random.Range(-0.15f, 0.15f);

		// The offset is along angle z, while the beam runs along z + 90, so the beam jitters
		// sideways by up to 0.15. CheckLaserHit resets both endpoints first, so the jitter does
		// not build up.
		Vector3 offset = Helpers.GetPower(zAngle, amount);
		LinePosition0 += offset;
		LinePosition1 += offset;
	}

	void CheckLaserHit()
	{
		Vector2 end = Helpers.GetPower(transform.eulerAngles.z + 90, 150);
		// The beam starts 0.75 units out from the emitter in the beam direction.
		Vector2 pos = (Vector2)transform.localPosition + Helpers.GetPower(transform.eulerAngles.z + 90, 0.75f);
		LinePosition0 = new Vector3(pos.x, pos.y, laserRendererDepth);
		LinePosition1 = new Vector3(end.x, end.y, laserRendererDepth);

		// The emitter's own box collider is turned off during the cast so the ray does not hit it,
		// then restored to its earlier state.
		bool colliderWasEnabled = boxCollider2D.enabled;
		if (colliderWasEnabled) 
		{
			boxCollider2D.enabled = false;
		}

		// Only colliders within 0.1 of the parent's z are considered, so hazards at other depths
		// are ignored.
		RaycastHit2D hit = Physics2D.Raycast(pos, end.normalized, 150, ~layerMask, hitDepth - 0.1f, hitDepth + 0.1f);

		if (colliderWasEnabled) 
		{
			boxCollider2D.enabled = true;
		}

		// linePosition0 was just set to pos, so this turns the offset into the beam end at pos
		// plus 150 along the direction.
		end += new Vector2(linePosition0.x, linePosition0.y);
		
		if (hit.collider) 
		{
			PlatformProperties pp = hit.transform.GetComponent<PlatformProperties>();
			// Only blocking platforms and players trim the beam and show the impact effects; other
			// hits leave the end as set above.
			if(pp != null && pp.blocksLaser)
			{
				LinePosition1 = new Vector3(hit.point.x, hit.point.y, laserRendererDepth);
				endParticles.position = LinePosition1;
				
				foreach(Transform t in laserCollideSpritesTransform)
				{
					t.position = LinePosition1;
				}

				Vector3 turretRocketEffectDir = transform.eulerAngles;
				// Turned a half circle so the end particles spray back toward the emitter.
				turretRocketEffectDir.z += 180;
				endParticles.eulerAngles= turretRocketEffectDir;

				// One shared random factor from 0.5 to 1 scales both impact sprites from their
				// original scales, and each sprite gets a random spin.
				float lscale = UnityEngine.Random.Range(0.5f, 1.0f);
				for(int i = 0; i < laserCollideSpritesTransform.Length;++i)
				{
					laserCollideSpritesTransform[i].Rotate(Vector3.forward, UnityEngine.Random.Range(0,360));
					laserCollideSprites[i].scale = laserCollideSpriteScales[i] * lscale;
				}
			}

			if(hit.transform.tag == "Drifter")
			{
				hit.transform.GetComponent<drifterScript>().KillPlayer();
			}
			if (hit.transform.tag == "Player") 
			{
				hit.transform.GetComponent<PlayerScript>().Die(false, true);
				
				LinePosition1 = new Vector3(hit.point.x, hit.point.y, laserRendererDepth);
				endParticles.position = LinePosition1;

				foreach(Transform t in laserCollideSpritesTransform)
				{
					t.position = LinePosition1;
				}
				
				Vector3 turretRocketEffectDir = transform.eulerAngles;
				turretRocketEffectDir.z += 180;
				endParticles.eulerAngles= turretRocketEffectDir;
				
				float lscale = UnityEngine.Random.Range(0.5f, 1.0f);
				for(int i = 0; i < laserCollideSpritesTransform.Length;++i)
				{
					laserCollideSpritesTransform[i].Rotate(Vector3.forward, UnityEngine.Random.Range(0,360));
					laserCollideSprites[i].scale = laserCollideSpriteScales[i] * lscale;
				}
			}
		}else
		{
			LinePosition1 = new Vector3(end.x, end.y, laserRendererDepth);
		}


	}

	Vector3 LinePosition0
	{
		get
		{
			return linePosition0;
		}
		set
		{
			linePosition0 = value;
			line.SetPosition(0, linePosition0);
		}
	}

	Vector3 LinePosition1
	{
		get
		{
			return linePosition1;
		}
		set
		{
			linePosition1 = value;
			line.SetPosition(1, linePosition1);
		}
	}

	public void Transitioning(float lerp)
	{
		// At 0 everything takes the gradient's end colour and at 1 the energy-beam colour; the
		// impact sprites keep their 0.25 and 0.6 alphas.
		Color newColor = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, particleColor, lerp);
		
		startParticlesSystem.startColor = newColor;
		endParticlesSystem.startColor = newColor;
		line.SetColors(newColor, newColor);
		
		laserCollideSprites[0].color = new Color(newColor.r, newColor.g, newColor.b, 0.25f);
		laserCollideSprites[1].color = new Color(newColor.r, newColor.g, newColor.b, 0.6f);
	}
}
