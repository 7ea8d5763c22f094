/*
 * Runs a timed turret that fires bursts of pooled ammo upward along its own up axis, with a recoil
 * animation and a swell of its body before each shot. All turrets share one static pool and one
 * pool parent object; ResetToStartPoint destroys both and clears the list. OnLevelStart starts the
 * timer, Update counts toward fireDelay / 16.66 and calls Fire, and Fire restarts the timer before
 * shooting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpikeyTurret : MonoBehaviour 
{
	Transform myTransform;
	Collider2D myCollider;
	static Transform ammoPoolParent;
	static List<Ammo> ammoPool = new List<Ammo>();
	bool canShoot;
	public GameObject ammoPrefab;
	/// <summary>
	/// Delay between bursts in milliseconds; it is divided by 16.66 for the Update counter and by
	/// 1000 for tween times.
	/// </summary>
	public float fireDelay = 1000f;
	/// <summary>
	/// Negative means the timer is stopped.
	/// </summary>
	private float frameCount = -1;
	public float firePower = 5;
	public float ammoLifetime = 10;
	public int burst = 1;
	public float timeBetweenBurstAmmo = 0.25f;
	ParticleSystem myParticles;
	GameObject body;


	void Start()
	{
		myTransform = transform;
		myCollider = GetComponent<Collider2D>();

		if(ammoPoolParent == null)
		{
			GameObject go = new GameObject("Ammo Pool");
			ammoPoolParent = go.transform;
		}

		body = myTransform.FindChild("Body").gameObject;

		myParticles = transform.Find("Body/Turret Particles").GetComponent<ParticleSystem>();
		Color newColor = ColorSchemes.colorSchemes.GetColor("energyBeams");
		newColor.a = 0.2f;
		myParticles.startColor = newColor;

		Level.level.levelEndDelegate += OnLevelComplete;
	}

	public void ResetToStartPoint()
	{
		if(ammoPool.Count > 0)
		{
			for(int i =0; i < ammoPool.Count;++i)
			{
				Destroy(ammoPool[i].gameObject);
			}
			if(ammoPoolParent != null)
			{
				Destroy(ammoPoolParent.gameObject);
			}

			ammoPool.Clear();
		}

		canShoot = false;
	}

	void OnLevelComplete()
	{
		canShoot = false;
	}

	public void OnLevelStart()
	{
		canShoot = true;

		// ScaleUp runs inside StartTimer with fireDelay briefly at 75%, and the original is then
		// restored. Starting the counter at a quarter of the threshold makes the first shot come
		// sooner: 1000 gives a start of about 15 against a threshold of about 60.
		float _fireDelay = fireDelay;
		fireDelay *= 0.75f;
		StartTimer ();
		fireDelay = _fireDelay;
		frameCount = (fireDelay * 0.25f) / 16.66f;
	}

	void Fire()
	{
		// The timer restarts even when the turret cannot shoot, so the cycle keeps running until
		// frameCount is set negative.
		StartTimer ();
		
		if(gameObject.activeInHierarchy && canShoot)
		{	
			StartCoroutine(FireBurst ());
		}

		ScaleUp ();
	}

	void ResetITween()
	{
		iTween.Stop(gameObject, true);
	}
	
	IEnumerator FireBurst()
	{
		iTween.Stop(gameObject, true);
		body.transform.localScale = new Vector3(1,1,1);
		// canShoot is checked before each shot, so a level end stops a burst midway and also skips
		// the sound below.
		for (int i=0; i<burst; ++i) 
		{
			if(!canShoot)
				break;

			GetAvailableAmmo().Fire(myTransform.position, myTransform.up * firePower, ammoLifetime, myCollider.enabled);
			
			myParticles.Emit(10);

			float timeBack = 0.15f + UnityEngine.Random.value * 0.15f;

			// Recoil: the body jumps down one unit and eases back over 0.15 to 0.3 s.
			body.transform.localPosition = new Vector3(0,-1,0);
			iTween.MoveTo(body, iTween.Hash("islocal", true, "time", timeBack, "easeType", "easeInOutQuad", "y", 0));
			
			// No wait after the last shot of the burst.
			if(burst - i > 1)
			{
				yield return new WaitForSeconds(timeBetweenBurstAmmo);
			}
		}

		if (canShoot) 
		{
			AudioManager.PlayClip("turret0");
		}
	}

	void ScaleUp()
	{			
		// With fireDelay 1000 the body waits 0.5 s and then grows to 1.2 over 0.3 s; FireBurst
		// stops this tween and resets the scale to one.
		iTween.ScaleTo(body, iTween.Hash("islocal", true, "delay", (fireDelay* 0.5f)/1000, "time", (fireDelay* 0.3f)/1000, "easeType", "easeInQuad", "scale", Vector3.one * 1.2f));
	}

	void StartTimer()
	{
		ScaleUp ();
		frameCount = 0f;
	}
	
	void Update() 
	{
		if(frameCount >= 0f) 
		{
			frameCount += Helpers.CoronaDT;
			if(frameCount >= (fireDelay  / 16.66f))
			{
				frameCount = -1f;
				Fire ();
			}
		}
	}

	Ammo GetAvailableAmmo()
	{
		// Reuses the first available ammo; otherwise it instantiates one under the shared parent,
		// adds it to the pool and calls Init before returning it.
		for(int i =0;i<ammoPool.Count;++i)
		{
			if(ammoPool[i].Available)
				return ammoPool[i];
		}
		//creating new ammo
		GameObject go = Instantiate(ammoPrefab);
		go.transform.parent = ammoPoolParent;
		Ammo newAmmo = go.GetComponent<Ammo>();
		ammoPool.Add (newAmmo);
		newAmmo.Init();

		return newAmmo;
	}
	
	void OnDestroy()
	{
		Level.level.levelEndDelegate -= OnLevelComplete;
	}
}
