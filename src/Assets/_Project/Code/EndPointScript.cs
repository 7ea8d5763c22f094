/*
 * Caches the BossParticles child in Awake, then clears its particles on ResetToStartPoint.
 */
using UnityEngine;

public class EndPointScript : MonoBehaviour {

	private BossParticles particles;
	
	void Awake () {
		particles = transform.FindChild ("BossParticles").GetComponent<BossParticles>();
	}
	
	void ResetToStartPoint () {
		particles.ClearParticles();
	}
}
