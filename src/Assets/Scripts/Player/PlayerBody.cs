/*
 * Drives the layered player sprite. Each child animator plays its own per-layer clip, takes its
 * own scheme color and is stacked in z. A ghost gets one translucent color on every layer and a
 * clear glow. MakeTracerColor recolors the layers, and NormalColor rebuilds the colors from
 * isGhost.
 */
using UnityEngine;

public class PlayerBody : MonoBehaviour {

	public tk2dSprite playerGlow;
	public tk2dSpriteAnimator[] playerLayers = new tk2dSpriteAnimator[7];
	Color glowColor = ColorSchemes.colorSchemes.GetColor("tracer");

	bool isVisible;

	public string currentAnimation;

	public bool isGhost;

	void Awake()
	{
		// Replaces the 7-slot array with every animator found under this object.
		playerLayers = GetComponentsInChildren<tk2dSpriteAnimator>();
		playerGlow = transform.FindChild("playerGlow").GetComponent<tk2dSprite>();
		glowColor.a = .5f;

		SetPlayerBodyColors();
	}

	public void SetVisible(bool cond)
	{
		for(int i = 0; i < playerLayers.Length; i++)
		{
			playerLayers[i].GetComponent<Renderer>().enabled = cond;
		}
		playerGlow.GetComponent<Renderer>().enabled = cond;
	}

	public void PlayAnimation(string clipName)
	{
		// Skipping a repeated name keeps the running clips from restarting on every call.
		if(clipName == currentAnimation)
			return; // no point in animating the same thing
		else
			currentAnimation = clipName;
		
		for(int i = 0; i < playerLayers.Length; i++)
		{
			// For clipName "run", the first layer plays "runLayer01" and the second "runLayer02".
			playerLayers[i].Play( clipName + "Layer0" + (i+1));
		}
	}

	void SetPlayerBodyColors()
    {
		Color ghostColor = ColorSchemes.colorSchemes.GetColor("playerLayer01");
		ghostColor.a = 0.8f;

		for(int i = 0; i < playerLayers.Length; i++)
		{
			// isGhost is read here during Awake, so a later change only shows after NormalColor is
			// called.
			playerLayers[i].GetComponent<tk2dSprite>().color = isGhost ? ghostColor : ColorSchemes.colorSchemes.GetColor("playerLayer0" + (i+1));
			Transform layer = playerLayers[i].transform;
			// z is the increment times (Length - i); with 7 layers the first gets 7 increments and
			// the last 1.
			layer.localPosition = new Vector3(layer.localPosition.x, layer.localPosition.y, DeveloperSettings.subLayerZIncrements * (playerLayers.Length - i));
		}

		playerGlow.color = isGhost ? Color.clear : glowColor;
		Transform glow = playerGlow.transform;
		glow.localPosition = new Vector3(glow.localPosition.x, glow.localPosition.y, DeveloperSettings.GetLayerZ("playerGlow"));
    }

	public void MakeTracerColor() {
		Color tracerColor = ColorSchemes.colorSchemes.GetColor("tracer");

		for(int i = 0; i < playerLayers.Length; i++)
		{
			playerLayers[i].GetComponent<tk2dSprite>().color = tracerColor;
		}
	}

	public void NormalColor() {
		SetPlayerBodyColors();
	}

	public bool IsVisible
	{
		get{return isVisible;}
		set{ isVisible = value; 
			SetVisible(isVisible);}
	}
}
