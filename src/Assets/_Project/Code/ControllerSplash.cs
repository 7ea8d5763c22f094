/*
 * Runs the splash screen as a small stage machine advanced by Update. A coroutine waits half a
 * second before starting it. The fade sprite's alpha then drops by 4 per second to zero, so a full
 * fade takes about 0.25 s. The screen holds for timeOnScreen seconds or until any key is pressed,
 * then alpha climbs back to one and nextScene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ControllerSplash : MonoBehaviour {

	public string nextScene;
	private int stage = -1;
	public tk2dSprite fade;
	public tk2dSpriteAnimator anim;
	public float timeOnScreen = 2f; 
	
	void Awake () {}
	
	void Start () {
		StartCoroutine (DelayStart());
	}
	
	IEnumerator DelayStart () {
		yield return new WaitForSeconds (0.5f);
		stage = 0;
	}
	
	void Update () {
		// This check runs before the switch, so the scene loads on the frame after alpha reaches
		// one. Moving to stage 4 makes sure LoadScene is called only once.
		if (stage == 3) { 
			stage = 4; 
			SceneManager.LoadScene (nextScene);
		}

		switch (stage) {
			case 0:
				Helpers.SpriteAlpha (fade, Mathf.Max(0f, fade.color.a - Time.deltaTime * 4f));
				
				if (fade.color.a == 0f) {
					stage = 1;
				}
				break;
				
			case 1:
				timeOnScreen = Mathf.Max(0f, timeOnScreen - Time.deltaTime);
				
				if (timeOnScreen == 0 || Input.anyKeyDown) {
					stage = 2;
				}
				break;

			case 2:
				Helpers.SpriteAlpha (fade, Mathf.Min(1f, fade.color.a + Time.deltaTime * 4f));
				
				if (fade.color.a == 1f) {
					stage = 3;
				}
				break;
		}
	}
}
