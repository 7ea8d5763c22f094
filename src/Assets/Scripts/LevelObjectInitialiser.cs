using UnityEngine;

// Places an object of the level data at its start and puts it back there whenever the level restarts.
// pathSpeed is the object's "av": its angular velocity in degrees a second (negated for Unity's y-up world),
// which it spins at from the player's first landing until the player dies.
public class LevelObjectInitialiser : MonoBehaviour
{
	[SerializeField] private Vector3 startPosition;
	[SerializeField] private Vector3 startRotation;
	[SerializeField] private float pathSpeed;
	private bool spinning;

	public void SetData(Vector3 position, Vector3 rotation, float speed)
	{
		startPosition = position;
		startRotation = rotation;
		pathSpeed = speed;

		PlaceAtStart();
	}

	private void PlaceAtStart()
	{
		transform.localPosition = startPosition;
		transform.localEulerAngles = startRotation;
	}

	public void OnLevelStart()
	{
		spinning = pathSpeed != 0f;

		Rigidbody2D rb = GetComponent<Rigidbody2D>();

		if(rb != null)
		{
			rb.angularVelocity = pathSpeed;
		}
	}

	public void OnPlayerDeath()
	{
		spinning = false;

		Rigidbody2D rb = GetComponent<Rigidbody2D>();

		if(rb != null)
		{
			rb.angularVelocity = 0f;
		}
	}

	public void ResetToStartPoint()
	{
		spinning = false;

		Rigidbody2D rb = GetComponent<Rigidbody2D>();

		if(rb != null)
		{
			rb.velocity = Vector2.zero;
			rb.angularVelocity = 0f;
		}

		PlaceAtStart();
	}

	private void Update()
	{
		// a body spins by its angular velocity; an object without one is turned here
		if(spinning && GetComponent<Rigidbody2D>() == null)
		{
			transform.Rotate(new Vector3(0f, 0f, pathSpeed * Time.deltaTime));
		}
	}
}
