using System.Collections;
using UnityEngine;

public class LongPlatform : PlatformProperties {
	/// <summary>
	/// hasClamps decides which child holds the four layers. Index 3 is used directly, so all four
	/// must exist.
	/// </summary>
	tk2dSprite[] platformLayers; // 4 children, one is the gradient mask, one will change color when touched, one is main leaf color, one is texture
	Color[] platformColors;

	public bool hasClamps;
	PlatformExplode platformExplode;

	void Awake(){
		// get reference to all tk2dSprites in the platform
		if(hasClamps){
			// The clamp sprites sit outside "Main Layers", so they are not recolored or sorted
			// here.
			platformLayers = transform.FindChild("Main Layers").GetComponentsInChildren<tk2dSprite>();
		} else{
			platformLayers = transform.FindChild("Layers").GetComponentsInChildren<tk2dSprite>();
		}
		
		SetPlatformColors();
		SetLayerPositions();

		platformExplode = GetComponent<PlatformExplode>();
		if(platformExplode){ // unexecutable platforms dont have platformExplode on them
			platformExplode.onExplode += OnExplode;
		}
	}

	void OnDestroy(){
		if(platformExplode){ // unexecutable platforms dont have platformExplode on them
			platformExplode.onExplode -= OnExplode;
		}
	}

	void SetPlatformColors(){
		platformColors = new Color[]{Color.clear,
										ColorSchemes.colorSchemes.GetColor("platformLayer02",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer03",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer03",false)
										};

		for(int i=0; i<platformLayers.Length; i++){
			platformLayers[i].color = platformColors[i];
		}

		// The int Random.Range excludes 7, so this picks variants 1 to 6.
		platformLayers[3].SetSprite("platformLongLayer03v"+Random.Range(1,7));

	}

	void SetLayerPositions(){
		// Clamped platforms sort with an offset of 2 instead of 0.
		Helpers.SortLayers(platformLayers,hasClamps?2:0); // it is a longer layer so to make it look fatter, move all the children up a little
	}

	public tk2dSpriteAnimator GetAnimatorOnLayer(int index){
		return platformLayers[index].GetComponent<tk2dSpriteAnimator>();
	}

	public void Transitioning(float lerp){
		// Starts at 1 so the clear explode circle on layer 0 stays untouched.
		for(int i=1; i<platformLayers.Length; i++){
			platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
		}
	}

	public void OnExplode(){ // layer 1 is the flashing layer, so only set layer 0 "circle"
		platformLayers[2].color = Color.clear;
		platformLayers[3].color = Color.clear;
		platformLayers[0].color = ColorSchemes.colorSchemes.GetColor("lightDust",false);

		Helpers.SpriteAlpha(platformLayers[0],0.4f);

		iTween.ScaleTo(platformLayers[0].gameObject,iTween.Hash("scale",new Vector3(16f,16f,1f),"time",0.5f,"easetype",iTween.EaseType.easeOutQuad,"onupdate","ExplodeUpdate","onupdatetarget",gameObject));

		StartCoroutine("ExplodeSpriteFlash");
	}

	void ExplodeUpdate(){
		// base animateCircleAlpha on scale
		Helpers.SpriteAlpha(platformLayers[0],Mathf.Lerp(0.4f,0.01f,Mathf.InverseLerp(1f,16f,platformLayers[0].transform.localScale.x)));
	}

	IEnumerator ExplodeSpriteFlash(){
		// Flashing continues while Exploded is true. This timer is what clears it.
		TimerManager.CreateTimer(StopFlash,500f); // cant use iTween callback because we change scale variable inside of iTween and stopping iTween mid way messes stuff up

		int toggle = -1;
		// Only reached from OnExplode, which is subscribed only when platformExplode exists.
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
	}
}
