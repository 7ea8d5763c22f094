using UnityEngine;

// One of ParticleManager's emitters: a particle system that bursts where it is asked to, each particle coloured
// somewhere between two colours.
public class ParticleBurst : MonoBehaviour
{
	Transform myTransform;
	ParticleSystem particles;

	void Awake()
	{
		myTransform = transform;
		particles = GetComponent<ParticleSystem>();
	}

	public void Emit(int count, Vector3 position, Vector3 eulerAngles, Color color1, Color color2)
	{
		myTransform.position = position;
		myTransform.eulerAngles = eulerAngles;

		// Particles are emitted one at a time so each gets its own random colour between the two.
		// startColor keeps the last one afterwards.
		for(int i = 0; i < count; i++)
		{
			particles.startColor = Color.Lerp(color1, color2, Random.value);
			particles.Emit(1);
		}
	}

	public void Play()
	{
		particles.Play();
	}

	public void Pause()
	{
		particles.Pause();
	}
}
