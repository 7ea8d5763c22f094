using UnityEngine;

public class ScreenFlash : MonoBehaviour 
{
	public static ScreenFlash screenFlash;

	private tk2dSprite flash;
	int flashTicker;
	int screenFlashSetting;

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
	}

	public void Flash(float alpha, int frames) 
	{
		if (Statistics.instance.ScreenFlashSetting == 0)
			return;
		Helpers.SpriteAlpha(flash, alpha);
		flashTicker = frames;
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
		get 
		{
			screenFlashSetting = (screenFlashSetting == 1) ? 0 : 1;
			Statistics.instance.ScreenFlashSetting = screenFlashSetting;
			
			return screenFlashSetting; 
		}
	}
}
