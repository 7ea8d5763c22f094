/*
 * Drives a rocket platform that flies off once it is entered and explodes after a fixed delay or
 * on collision. Start caches and colours the exhaust and blast particle systems. PlatformEnter
 * sets activated and keeps the grabbing object's transform. Update then accelerates the platform
 * and counts toward Explode. Explode stops the exhaust, plays the blast, notifies RocketPlatform
 * and kills the player if they still hold this platform. ResetToStartPoint clears every flag,
 * timer and speed so the cycle can run again.
 */
using UnityEngine;

public class PlatformRocket : MonoBehaviour
{
	PlatformProperties platformProperties = null;

	public float autoDestructTimer = 3f;
	public float accelerationPerSec = 1f;
	public float maxSpeed = 7f;

	public bool activated = false;
	float timeSinceActivated = 0f;
	bool exploding = false;
	public bool Exploding { get { return exploding; } }

	float currentSpeed = 0f;
	BoxCollider2D myBoxCollider = null;

	ParticleSystem rocketParticles = null;
	ParticleSystem rocketParticles2 = null;
	Transform myTransform = null;

	ParticleSystem explodeParticles;
	ParticleSystem.EmissionModule explodeEm;

	float explodingTime = 0f;
	Transform playerTransform = null;
	Vector3 grabPos;

	void Start()
	{
		platformProperties = GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		myTransform = transform;
		rocketParticles = myTransform.FindChild("Rocket Particle System").GetComponentInChildren<ParticleSystem>();
		rocketParticles.startColor = ColorSchemes.colorSchemes.GetColor("lightDust");
		rocketParticles2 = myTransform.FindChild("Rocket Particle System2").GetComponentInChildren<ParticleSystem>();
		rocketParticles2.startColor = ColorSchemes.colorSchemes.GetColor("lightDust");
		myBoxCollider = GetComponent<BoxCollider2D>();

		explodeParticles = myTransform.FindChild("Layers/Platform Explode Particles").GetComponent<ParticleSystem>();
		explodeEm = explodeParticles.emission;
		explodeParticles.startColor = ColorSchemes.colorSchemes.GetColor("tracer");
		explodeParticles.transform.FindChild("SubEmitter 1").GetComponent<ParticleSystem>().startColor = ColorSchemes.colorSchemes.GetColor("energyBeams");
		explodeParticles.transform.FindChild("SubEmitter 2").GetComponent<ParticleSystem>().startColor = ColorSchemes.colorSchemes.GetColor("darkDust");
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;
	}

	void Update()
	{
		if (!activated)
			return;

		// Speed grows by accelerationPerSec each second up to maxSpeed. With the defaults of 1 and
		// 7, speed is 1.5 when the 1.5 second limit is reached.
		currentSpeed = Mathf.Min(maxSpeed, currentSpeed + accelerationPerSec * Time.deltaTime);
		// The InverseLerp factor is 1 until exploding starts, then falls linearly to 0 over 0.75
		// seconds of explodingTime. At 0.375 seconds the rocket moves at half speed. Translate
		// works in local space, so the rocket travels along its own left.
		transform.Translate(Vector3.left * currentSpeed * Mathf.InverseLerp(0.75f, 0f, explodingTime));

		if (exploding)
		{
			explodingTime += Time.deltaTime;
		}
		else
		{
			timeSinceActivated += Time.deltaTime;
			if (timeSinceActivated >= 1.5f)
			{
				Explode();
			}
		}
	}

	void PlatformEnter()
	{
		activated = true;

		GetComponent<RocketPlatform>().ChangeLayerColor(3, "playerLayer05");

		ParticleSystem.EmissionModule em = rocketParticles.emission;
		em.enabled = true;
		rocketParticles.Play();
		em = rocketParticles2.emission;
		em.enabled = true;
		rocketParticles2.Play();

		// The integer range excludes 3, so the clip is rocket01 or rocket02.
		AudioManager.PlayClip("rocket0" + Random.Range(1, 3));

		// Explode reads this transform to tell whether something is still attached. PlatformExit
		// clears it.
		playerTransform = platformProperties.GrabbedObject.transform;
		grabPos = playerTransform.localPosition - myTransform.localPosition;
	}

	void LateUpdate()
	{
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if (col.gameObject.name != "player1")
			Explode();

		// The hit object can react through an optional HitRocket method. Objects without one are
		// ignored.
		col.gameObject.SendMessage("HitRocket", SendMessageOptions.DontRequireReceiver);
		Explode();

		// The player dies only if the platform they currently hold is this one.
		if (Level.level.CurrentPlayer.GetComponent<PlayerScript>().grabbedProperties == GetComponent<PlatformProperties>())
		{
			Level.level.CurrentPlayer.GetComponent<PlayerScript>().Die();
		}
	}

	void PlatformExit()
	{
		playerTransform = null;
	}

	void PlatformVacent()
	{
	}

	void PlatformOccupied()
	{
	}

	public void ResetToStartPoint()
	{
		if (myBoxCollider != null)
			myBoxCollider.enabled = true;

		activated = false;
		currentSpeed = 0f;
		timeSinceActivated = 0f;
		exploding = false;
		explodingTime = 0f;

		if (rocketParticles)
		{
			ParticleSystem.EmissionModule em = rocketParticles.emission;
			em.enabled = false;
		}
		if (rocketParticles2)
		{
			ParticleSystem.EmissionModule em = rocketParticles2.emission;
			em.enabled = false;
		}
		explodeEm.enabled = false;
		explodeParticles.Clear();
	}

	void Explode()
	{
		// The guard turns repeat calls into no-ops, so the collision handler's calls and Update's
		// call together produce one explosion.
		if (exploding)
			return;

		if (playerTransform != null)
		{
			// With a rider still attached, clearing activated stops Update immediately, so the
			// rocket halts in place. Without a rider it keeps flying and slows to a stop over 0.75
			// seconds.
			activated = false;
		}

		ParticleSystem.EmissionModule em = rocketParticles.emission;
		em.enabled = false;
		em = rocketParticles2.emission;
		em.enabled = false;

		// Disabling the collider ends further collisions after the blast. ResetToStartPoint turns
		// it back on.
		myBoxCollider.enabled = false;

		exploding = true;
		AudioManager.PlayClip("explode0" + Random.Range(1, 5));

		// Emission is switched off and the system cleared before re-enabling, so each blast starts
		// from an empty particle system.
		explodeEm.enabled = false;
		explodeParticles.Clear();
		explodeEm.enabled = true;
		explodeParticles.Play();

		GetComponent<RocketPlatform>().OnExplode();

		if (Level.level.CurrentPlayer.GetComponent<PlayerScript>().grabbedProperties == GetComponent<PlatformProperties>())
		{
			Level.level.CurrentPlayer.GetComponent<PlayerScript>().Die();
		}
	}
}
