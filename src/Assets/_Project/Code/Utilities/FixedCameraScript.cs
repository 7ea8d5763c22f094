/*
 * Holds only a public scaleAmount value, 1.25 by default, which can be edited in the Inspector.
 */
using UnityEngine;

public class FixedCameraScript : MonoBehaviour {

	public float scaleAmount = 1.25f;
}
