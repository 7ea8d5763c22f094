using UnityEngine;

// A level object that pulls the camera: Level gives a platform linked to it this amount as its weightScale,
// and the camera leans this far (0..1) from the player towards it while the player is on that platform.
public class CameraWeight : MonoBehaviour {

	public float amount = 0.5f;
}
