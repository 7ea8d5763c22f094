/*
 * When a collider tagged Player enters the trigger for the first time, it reports level completion
 * and punches: it plays two sound clips, runs the animation's punch at the player's z rotation,
 * and broadcasts OnPunch down its own hierarchy. The hasEnded flag blocks any repeat until
 * ResetToStartPoint clears it and restores unit scale.
 */
using UnityEngine;

public class EndPoint : MonoBehaviour {

	private bool hasEnded = false;
	public GameObject animation;
	private NanobyteAnimation animationScript;
	
	public void ResetToStartPoint () {
		hasEnded = false;
		gameObject.transform.localScale = Vector3.one;
		
		if (animationScript != null) { animationScript.Reset(); }
	}
	
	public void ResetAnimations () {
		ResetToStartPoint();
	}	
	
	void Start () {
		// The animation script is cached here. ResetToStartPoint checks it for null in case the
		// reset runs before Start.
		animationScript = animation.GetComponent<NanobyteAnimation>();
	}
	
	void Punch (float angle) {
		hasEnded = true;
		
		AudioManager.PlayClip ("nanobytePunch0", 3, false, false, null);
		AudioManager.PlayClip ("bossHurt0", 3, false, false, null);
		animationScript.Punch (angle);

		gameObject.BroadcastMessage ("OnPunch", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Player") {
			float angle = other.transform.eulerAngles.z;
			
			if (!hasEnded) {
				Level.level.LevelComplete();
				Punch(angle);
			}
		}
	}
}
