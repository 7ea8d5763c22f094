using UnityEngine;

/// <summary>
/// Caches the assigned camera's transform once at start.
/// </summary>
public class IntroCamera : MonoBehaviour {

	public GameObject cam;
	private Transform camTransform;

	private Transform layer1;
	private Transform layer2;
	private Transform layer3;
	private float depth = 2.0f;

	// Use this for initialization
	void Start () {
		// cam must be assigned before Start, or this throws.
		camTransform = cam.transform;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
