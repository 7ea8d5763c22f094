/*
 * Shows a full-screen flash by setting the alpha of one tk2dSprite and then clearing it, either
 * after a count of frames or by easing it down over 0.5 seconds of game time. The first instance
 * becomes the static screenFlash and any later one destroys its own object. The on/off setting is
 * cached from Statistics when a game loads, and flipped through ToggleScreenFlashSetting.
 */
using UnityEngine;
using System;

public class ScreenFlash : MonoBehaviour 
{
	public static ScreenFlash screenFlash;

	private tk2dSprite flash;
	/// <summary>
	/// Counts Update calls left before a frame-based flash is hidden; 0 means none is pending.
	/// </summary>
	int flashTicker;
	int screenFlashSetting;
	const float flashFadeTime = 0.5f;
	Func<float, float> flashEasing;
	float flashAlpha;
	float flashFadeTimer;

	// Use this for initialization
	void Start () 
	{
		if(screenFlash == null)
		{
			screenFlash = this;
		}
		else
		{
			Destroy(gameObject);
		}

		flash = GetComponent<tk2dSprite>();
		
		Statistics.instance.OnGameLoaded += OnGameLoad;
	}

	void OnDestroy()
	{
		Statistics.instance.OnGameLoaded -= OnGameLoad;
	}

	void OnGameLoad()
	{
		screenFlashSetting = Statistics.instance.ScreenFlashSetting;
	}

	void Update() 
	{
		if (flashTicker > 0) 
		{
			--flashTicker;
			if (flashTicker == 0) 
			{
				Helpers.SpriteAlpha (flash, 0);
			}
		}
		// Worked example: alpha 0.8 with a linear easing gives t = 0.25 / 0.5 = 0.5 after 0.25 s,
		// so alpha 0.8 * 0.5 = 0.4; at t = 1 the easing is dropped and the sprite stays at its
		// last alpha.
		if (flashEasing != null)
		{
			// fade from the flash's alpha to 0 along the easing, on game time
			flashFadeTimer += Time.deltaTime;
			float t = Mathf.Clamp(flashFadeTimer / flashFadeTime, 0f, 1f);
			Helpers.SpriteAlpha(flash, flashAlpha * (1f - flashEasing(t)));
			if (t >= 1f)
				flashEasing = null;
		}
	}

	public void Flash(float alpha, int frames) 
	{
		// Reads the live Statistics value, not the cached field, so a setting of 0 suppresses
		// flashes even before OnGameLoad has run.
		if (Statistics.instance.ScreenFlashSetting == 0)
			return;
		Helpers.SpriteAlpha(flash, alpha);
		// Frames 3 keeps the flash up for three Updates, and the third one sets alpha to 0;
		// clearing flashEasing stops any eased fade from overwriting it.
		flashTicker = frames;
		flashEasing = null;
	}

	public void Flash(float alpha, Func<float, float> easing) 
	{
		if (Statistics.instance.ScreenFlashSetting == 0)
			return;
		Helpers.SpriteAlpha(flash, alpha);
		// Zeroing the ticker stops an earlier frame-based flash from cutting this fade short.
		flashTicker = 0;
		flashAlpha = alpha;
		flashFadeTimer = 0f;
		flashEasing = easing;
	}


	public int ScreenFlashSetting 
	{
		get { return screenFlashSetting; }
	}

	public bool ScreenFlashesEnabled
	{
		get { return screenFlashSetting == 1; }
	}
	
	public int ToggleScreenFlashSetting
	{
		// Reading this property flips the setting between 1 and 0 and saves it, so each read is a
		// toggle: 1 becomes 0, and 0 or any other value becomes 1.
		get 
		{
			screenFlashSetting = (screenFlashSetting == 1) ? 0 : 1;
			Statistics.instance.ScreenFlashSetting = screenFlashSetting;
			
			return screenFlashSetting; 
		}
	}
}
