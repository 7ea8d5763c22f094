/*
 * Pushes the platform briefly along a chosen angle and eases it back whenever the player lands on
 * or leaves it. The push is listened for through PlatformProperties events. Each push runs two
 * chained iTween moves of 0.1 seconds each. If the platform follows waypoints, a temporary
 * GameObject is moved instead and stored in platformProperties.bounceObject. It is destroyed after
 * the 0.2 seconds both tweens take, and the completion callback clears the reference.
 */
using UnityEngine;

public class PlatformBounce : MonoBehaviour
{
	PlatformProperties platformProperties;
	PlayerScript playerScript;
	float amountToMove;

	#region Mono

	void Start()
	{
		amountToMove = Helpers.CoronaNumber(10f);

		platformProperties = this.GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;
	}

	#endregion


	/// <summary>
	/// Named as the oncomplete callback of the return tween below.
	/// </summary>
	void OnAnimationComplete()
	{
		platformProperties.bounceObject = null;
	}

	/// <summary>
	/// isLeave is true when the player is leaving the platform and false when landing; it fixes the
	/// push distance to amountToMove and forces a push even at low speed.
	/// </summary>
	void OnBounce(bool isLeave)
	{
		// The player is looked up lazily on the first bounce and cached after that.
		if (playerScript == null)
		{
			playerScript = Level.level.CurrentPlayer.GetComponent<PlayerScript>();
		}

		if (!platformProperties.canBounce)
		{
			return;
		}

		string direction = playerScript.LandedSide;

		Rigidbody2D rb = playerScript.GetComponent<Rigidbody2D>();

		if (rb == null)
		{
			return;
		}

		Vector2 storedVelo = rb.velocity;
		float storedSqrMag = storedVelo.sqrMagnitude;
		// Picks the push multiplier from the player's squared speed, then doubles it: above 600
		// gives 4, above 550 gives 2, otherwise 1. For example, a velocity of (20, 15) has a
		// squared magnitude of 625, so the push is 4 × amountToMove.
		float factor = 0.5f;

		if (storedSqrMag > 600)
		{
			factor = 2.0f;
		}
		else if (storedSqrMag > 550)
		{
			factor = 1.0f;
		}

		factor *= 2.0f;

		// Landings slower than a squared speed of 10 do not bounce, but leaving always does.
		if (storedSqrMag > 10 || isLeave)
		{
			//bouncing forwards, height stays same.
			float bounceAngle = Helpers.AngleOf(storedVelo);

			/*bouncing upwards, height lifts upwards.
			* used when landing directly ontop of platform.
			*/
			if (direction != string.Empty)
			{
				// Overrides the velocity angle with the platform's normal: for example, with z
				// rotation 30, a "top" landing pushes at 120 degrees and any other side pushes at
				// −60 degrees.
				bounceAngle = (this.gameObject.transform.eulerAngles.z) + ((direction == "top") ? (90) : (-90));	
			}

			float theDistance = (amountToMove * factor);

			if (isLeave)
			{
				theDistance = amountToMove;
			}

			Vector2 power = Helpers.GetPower(bounceAngle, theDistance);
			Vector3 storedPos = this.transform.position;

			float smoothTime = 0.1f;

			Vector2 targetPosition = new Vector2(storedPos.x + power.x, storedPos.y + power.y);
			Vector2 originalPosition = new Vector2(storedPos.x, storedPos.y);

			GameObject bounceObject = new GameObject();
			platformProperties.bounceObject = bounceObject;
			GameObject movingObject = this.gameObject;

			if (platformProperties.hasWaypoints)
			{
				movingObject = bounceObject;

				targetPosition = new Vector2 (power.x, power.y);
				originalPosition = new Vector2 (0, 0);
			}

			iTween.MoveTo(	movingObject, iTween.Hash(  "time", smoothTime,
														"easeType", "easeOutQuad",
														"x", targetPosition.x,
														"y", targetPosition.y	)	);
			// Starts once the outward move has finished, so together the two tweens last 0.2
			// seconds.
			iTween.MoveTo(	movingObject, iTween.Hash(  "delay", smoothTime,
														"time", 0.1f,
														"easeType", "easeInQuad",
														"x", originalPosition.x,
														"y", originalPosition.y,
														"oncomplete", "OnAnimationComplete"	)	);

			// Destroyed exactly when both tweens end; the object is created even when it is not
			// moved.
			GameObject.Destroy(bounceObject, smoothTime + 0.1f);
		}
	}
		
	void PlatformEnter()
	{
		OnBounce(false);
	}

	void PlatformExit()
	{
		OnBounce(true);
	}

	void PlatformVacent(){}
	void PlatformOccupied(){}
}
