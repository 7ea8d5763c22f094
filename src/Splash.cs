/*
 * Shows a splash screen: after half a second it fades a cover sprite out, waits timeOnScreen
 * seconds or until any key is pressed, fades the cover back in, and loads nextScene once. Any
 * animation event on the animator plays this object's AudioSource.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Threading;
using System.Globalization;

public class Splash : MonoBehaviour 
{
	public string nextScene;
	public tk2dSprite fade;
	public tk2dSpriteAnimator anim;
	/// <summary>
	/// -1 waits for DelayStart, 0 fades out, 1 holds, 2 fades in, 3 loads and 4 is idle.
	/// </summary>
	int stage = -1;

	public float timeOnScreen = 2;

	
	void Awake()
	{
		Time.timeScale = 1;
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		// This second assignment replaces the invariant culture set just before, so the thread
		// runs with en-US.
		Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
		
		Debug.LogError("CULTURE INFO:"+CultureInfo.CurrentCulture.Name);
	}

	void Start()
	{
		anim.AnimationEventTriggered += PlaySound;

		StartCoroutine(DelayStart());

	}
	
	IEnumerator DelayStart()
	{
		yield return new WaitForSeconds(0.5f);
		
		stage = 0;
	}
	
	void Update()
	{
		if(stage == 3)
		{
			// Moving to 4 before loading makes sure the scene load is requested only once.
			stage = 4;
			SceneManager.LoadScene(nextScene);
		}

		switch(stage)
		{
		case 0:
			// At 4 per second the cover fades from 1 to 0 in a quarter second; clamping to 0 makes
			// the exact equality check below reachable.
			Helpers.SpriteAlpha(fade, Mathf.Max(0, fade.color.a - Time.deltaTime * 4));
			if(fade.color.a == 0)
			{
				stage = 1;
			}
			break;
		case 1:
			timeOnScreen = Mathf.Max(0, timeOnScreen - Time.deltaTime);
			
			if(timeOnScreen == 0 || Input.anyKeyDown)
			{
				stage = 2;
			}
			break;
		case 2:
			Helpers.SpriteAlpha(fade, Mathf.Min(1, fade.color.a + Time.deltaTime * 4));
			if(fade.color.a == 1)
			{
				stage = 3;
			}
			break;
		}
	}
	
	public void PlaySound(tk2dSpriteAnimator sa, tk2dSpriteAnimationClip ac, int i)
	{
		GetComponent<AudioSource>().Play();
	}
}
