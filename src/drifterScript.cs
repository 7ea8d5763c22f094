using UnityEngine;

// A drifting platform ("Drifter" tag) the player can ride. A laser that hits it kills the player riding it.
public class drifterScript : MonoBehaviour
{
	public void KillPlayer()
	{
		PlatformProperties props = GetComponent<PlatformProperties>();

		if(props == null || props.GrabbedObject == null)
		{
			return;
		}

		PlayerScript rider = props.GrabbedObject.GetComponent<PlayerScript>();

		if(rider != null)
		{
			rider.Die(false, true);
		}
	}
}
