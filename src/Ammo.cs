using UnityEngine;

// SpikeyTurret's pooled bullet: fired from the turret, it flies until its lifetime runs out or it hits the player,
// whom it kills. An exploded or spent bullet is hidden and Available for the next shot.
public class Ammo : MonoBehaviour
{
	Transform myTransform;
	Collider2D myCollider;
	Vector3 velocity;
	float lifeLeft;
	bool available = true;

	public bool Available
	{
		get { return available; }
	}

	public void Init()
	{
		myTransform = transform;
		myCollider = GetComponent<Collider2D>();

		Hide();
	}

	public void Fire(Vector3 position, Vector3 newVelocity, float lifetime, bool colliderEnabled)
	{
		available = false;
		velocity = newVelocity;
		lifeLeft = lifetime;

		myTransform.position = position;
		gameObject.SetActive(true);

		// a turret on a level not in play has its collider off, and so do its bullets
		if(myCollider != null)
		{
			myCollider.enabled = colliderEnabled;
		}
	}

	public void Explode()
	{
		if(!available)
		{
			Hide();
		}
	}

	void Hide()
	{
		available = true;
		velocity = Vector3.zero;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if(available)
			return;

		myTransform.position += velocity * Time.deltaTime;

		lifeLeft -= Time.deltaTime;

		if(lifeLeft <= 0f)
		{
			Explode();
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Player")
		{
			other.GetComponent<PlayerScript>().Die(false, false);
			Explode();
		}
	}
}
