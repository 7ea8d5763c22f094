using System.Collections;
using UnityEngine;

/// <summary>
/// Needs at least four child sprites. Layer 3 also needs a tk2dSpriteAnimator for AnimateLayers and
/// ResetToStartPoint.
/// </summary>
public class ExploderPlatform : PlatformProperties {
	tk2dSprite[] platformLayers = new tk2dSprite[3];
	Color[] platformColors;

	PlatformExplode platformExplode;

	Color darkDust;
	Color warp;

	void Awake(){
		// get reference to all tk2dSprites in the platform
		platformLayers = GetComponentsInChildren<tk2dSprite>();
		SetPlatformColors();
		Helpers.SortLayers(platformLayers,0f); // it is a longer layer so to make it look fatter, move all the children up a little

		platformExplode = GetComponent<PlatformExplode>();
		platformExplode.onExplode += OnExplode;

		darkDust = ColorSchemes.colorSchemes.GetColor("darkDust",false);
		// The flash colors are built once here with fixed alphas, darkDust at 0.5 and warp at
		// 0.25. The flash loop then reuses them every 0.05 s.
		darkDust = new Color(darkDust.r,darkDust.g,darkDust.b,0.5f);

		warp = ColorSchemes.colorSchemes.GetColor("warp",false);
		warp = new Color(warp.r,warp.g,warp.b,0.25f);
	}

	void OnDestroy(){
		platformExplode.onExplode -= OnExplode;
	}

	void SetPlatformColors(){
		platformColors = new Color[]{Color.clear,
										ColorSchemes.colorSchemes.GetColor("platformLayer02",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer03",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer04",false)
										};

		for(int i=0; i<platformLayers.Length; i++){
			platformLayers[i].color = platformColors[i];
		}
	}

	public void AnimateLayers(){
		// Plays from frame 1. ResetToStartPoint puts it back on frame 0.
		platformLayers[3].GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
	}

	public void Transitioning(float lerp){
		for(int i=1; i<platformLayers.Length; i++){
			platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
		}
	}

	public void ResetToStartPoint(){
		// this function is called every time the level restarts, use this to put the platform back in its intial state
		platformLayers[0].transform.localScale = Vector3.one;
		platformLayers[0].color = platformColors[0];
		platformLayers[3].GetComponent<tk2dSpriteAnimator>().SetFrame(0);
	}

	void OnExplode(){ // layer 1 is the flashing layer, so only set layer 0 "circle"
		platformLayers[2].color = Color.clear;
		platformLayers[3].color = Color.clear;
		// Same circle burst as the other exploding platforms, but tinted with "explosions".
		platformLayers[0].color = ColorSchemes.colorSchemes.GetColor("explosions",false);

		Helpers.SpriteAlpha(platformLayers[0],0.4f);

		iTween.ScaleTo(platformLayers[0].gameObject,iTween.Hash("scale",new Vector3(16f,16f,1f),"time",0.5f,"easetype",iTween.EaseType.easeOutQuad,"onupdate","ExplodeUpdate","onupdatetarget",gameObject));

		StartCoroutine("ExplodeSpriteFlash");
	}

	void ExplodeUpdate(){
		// base animateCircleAlpha on scale
		Helpers.SpriteAlpha(platformLayers[0],Mathf.Lerp(0.4f,0.01f,Mathf.InverseLerp(1f,16f,platformLayers[0].transform.localScale.x)));
	}

	IEnumerator ExplodeSpriteFlash(){
		// A shorter flash window than the 500 used by ConsolePlatform and LongPlatform.
		TimerManager.CreateTimer(StopFlash,350f); // cant use iTween callback because we change scale variable inside of iTween and stopping iTween mid way messes stuff up

		int toggle = -1;
		while(platformExplode.Exploded){
			toggle *= -1;
			platformLayers[1].color = toggle==-1 ? darkDust : warp;
			yield return new WaitForSeconds(0.05f);
		}
	}

	void StopFlash(){
		StopCoroutine("ExplodeSpriteFlash");
		platformLayers[1].color = Color.clear; // tried to set instead of stop coroutine, but because iTween sets scale inside this routine, it gets messed up. So I simply stop when scale reaches 20
	}
}
