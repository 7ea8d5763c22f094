using UnityEngine;

public class BigShapeLaserCollider : MonoBehaviour
{
	/*######
	## Events
	#######*/

	private void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Player")
		{
			other.GetComponent<PlayerScript>().Die(false, true);
		}
		else if(other.tag == "Ammo" && other.GetComponent<Ammo>() != null)
		{
			other.GetComponent<Ammo>().Explode();
		}
	}
}
