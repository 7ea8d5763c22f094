/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class LayerManager : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
