using System.Collections;
using UnityEngine;

/// <summary>
/// Four child sprites under "Main Layers" are indexed directly up to [3]. Two light controllers sit
/// mirrored at the ends, and an audio cue plays on the first landing.
/// </summary>
public class ConsolePlatform : PlatformProperties {
	tk2dSprite[] platformLayers = new tk2dSprite[3];
	Color[] platformColors;

	PlatformExplode platformExplode;

	public bool isShort=true;
	public GameObject lightControllerPrefab;

	bool playAudio = true;

	void Awake(){
		// get reference to all tk2dSprites in the platform
		platformLayers = transform.FindChild("Main Layers").GetComponentsInChildren<tk2dSprite>();
		SetPlatformColors();
		Helpers.SortLayers(platformLayers,0f); // it is a longer layer so to make it look fatter, move all the children up a little

		platformExplode = GetComponent<PlatformExplode>();
		platformExplode.onExplode += OnExplode;

		// Instantiate lightcontroller
		GameObject l1 = Instantiate(lightControllerPrefab); // instantiate
		l1.transform.SetParent(transform,false);
		GameObject l2 = Instantiate(lightControllerPrefab); // instantiate
		l2.transform.SetParent(transform,false);

		// Sets how far each light controller sits from the centre: 1.2 either side when short,
		// 2.61 when long.
		float xPos = isShort ? 1.2f : 2.61f;

		l1.transform.localPosition = new Vector3(-xPos,0.369f,0f); // set its inital spawn position
		l2.transform.localPosition = new Vector3(xPos,0.369f,0f); // set its inital spawn position
		// Only the right-hand light is turned 180 degrees, so the pair mirror each other.
		l2.transform.eulerAngles = new Vector3(0f,0f,180f);
		OnPlatformEnter += PlayConsoleAudio;
	}

	void OnDestroy(){
		OnPlatformEnter -= PlayConsoleAudio;
	}

	void SetPlatformColors(){
		// Indices follow the child layer order. Layer 0 starts clear and only shows as the explode
		// circle. Layers 2 and 3 share one color.
		platformColors = new Color[]{Color.clear,
										ColorSchemes.colorSchemes.GetColor("platformLayer02",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer03",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer03",false)
										};

		for(int i=0; i<platformLayers.Length; i++){
			platformLayers[i].color = platformColors[i];
		}

		// The integer Random.Range excludes its max, so this picks texture variants 1 to 6.
		platformLayers[3].SetSprite("platformLongLayer03v"+Random.Range(1,7));

	}

	/// <summary>
	/// Starts at 1 so the clear circle layer stays clear. lerp 0 gives the gradient end color and 1
	/// gives the scheme color.
	/// </summary>
	public void Transitioning(float lerp){
		for(int i=1; i<platformLayers.Length; i++){
			platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
		}
	}

	public void OnExplode(){
		platformLayers[2].color = Color.clear;
		platformLayers[3].color = Color.clear;
		platformLayers[0].color = ColorSchemes.colorSchemes.GetColor("lightDust",false);

		Helpers.SpriteAlpha(platformLayers[0],0.4f);
		iTween.ScaleTo(platformLayers[0].gameObject,iTween.Hash("scale",new Vector3(16f,16f,1f),"time",0.5f,"easetype",iTween.EaseType.easeOutQuad,"onupdate","ExplodeUpdate","onupdatetarget",gameObject));

		StartCoroutine("ExplodeSpriteFlash");
	}

	void ExplodeUpdate(){
		// Alpha falls from 0.4 at scale 1 to 0.01 at scale 16. At scale 8.5 it is 0.205.
		Helpers.SpriteAlpha(platformLayers[0],Mathf.Lerp(0.4f,0.01f,Mathf.InverseLerp(1f,16f,platformLayers[0].transform.localScale.x)));
	}

	IEnumerator ExplodeSpriteFlash(){
		// The loop below keeps flashing while Exploded is true, so the StopFlash timer is what
		// ends it.
		TimerManager.CreateTimer(StopFlash,500f); // cant use iTween callback because we change scale variable inside of iTween and stopping iTween mid way messes stuff up

		int toggle = -1;
		// toggle alternates 1, -1, 1, and so on, so the first frame shows warp and the next
		// darkDust.
		while(platformExplode.Exploded){
			toggle *= -1;
			platformLayers[1].color = ColorSchemes.colorSchemes.GetColor(toggle==-1 ? "darkDust" : "warp",false);
			yield return new WaitForSeconds(0.05f);
		}
	}

	void StopFlash(){
		StopCoroutine("ExplodeSpriteFlash");
		platformLayers[1].color = Color.clear; // tried to set instead of stop coroutine, but because iTween sets scale inside this routine, it gets messed up. So I simply stop when scale reaches 20
	}

	public void ResetToStartPoint(){
		// this function is called every time the level restarts, use this to put the platform back in its intial state
		platformLayers[0].transform.localScale = Vector3.one;
		platformLayers[0].color = platformColors[0];
		// Rearms the one-shot landing cue for the next attempt.
		playAudio = true;
	}
	
	void PlayConsoleAudio(){
		// Plays once per attempt. Later landings are ignored until ResetToStartPoint.
		if(!playAudio) return;

		playAudio = false;
		AudioManager.PlayClip("console0",3,false,false,null);
	}
}
