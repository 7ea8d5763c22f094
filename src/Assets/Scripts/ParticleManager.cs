using UnityEngine;

// The player's shared particle bursts (jump, landing, blaster, spawn), and the pause of them all while the game
// freezes on a death.
public class ParticleManager : MonoBehaviour
{
	public static ParticleManager particleManager;

	public ParticleBurst jumpingParticles;
	public ParticleBurst landingParticles;
	public ParticleBurst blasterParticles;
	public ParticleBurst spawnParticles;

	void Awake()
	{
		// Only the first instance stays as the static reference; later copies destroy themselves.
		if(particleManager == null)
		{
			particleManager = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	ParticleBurst[] All
	{
		// Built anew on each call. All four bursts must be assigned, or Play and Pause hit a null.
		get { return new ParticleBurst[] { jumpingParticles, landingParticles, blasterParticles, spawnParticles }; }
	}

	public void PlayAll()
	{
		foreach(ParticleBurst burst in All)
		{
			burst.Play();
		}
	}

	public void PauseAll()
	{
		foreach(ParticleBurst burst in All)
		{
			burst.Pause();
		}
	}
}
