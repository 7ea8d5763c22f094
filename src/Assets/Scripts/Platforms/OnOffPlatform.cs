/*
 * Colors a three-layer on/off platform and fades it between half and full opacity. Awake collects
 * the child sprites, applies the invisible palette at the current alpha and sorts the layers.
 * SpriteAlpha is meant to be called each frame and raises alpha by 1 per second until it reaches
 * 1. Transitioning blends the invisible palette in from the background gradient and resets alpha
 * to 0.5.
 */
using UnityEngine;

public class OnOffPlatform : PlatformProperties
{
	Color[] platformColors;
	tk2dSprite[] platformLayers = new tk2dSprite[2];
	public float alpha = 0.5f;

	void Awake()
	{
		platformLayers = this.GetComponentsInChildren<tk2dSprite>();

		SetPlatformColors(true);

		Helpers.SortLayers(platformLayers, 0f);
	}

	/// <summary>
	/// invisible chooses layer 1 in "platformLayer01" and layer 2 in white; otherwise both use
	/// "platformLayer03". Alpha is then applied to all three layers.
	/// </summary>
	public void SetPlatformColors(bool invisible)
	{
		platformLayers[0].color = ColorSchemes.colorSchemes.GetColor("platformLayer02", false);
		platformLayers[1].color = invisible ? ColorSchemes.colorSchemes.GetColor("platformLayer01", false) : ColorSchemes.colorSchemes.GetColor("platformLayer03", false);
		platformLayers[2].color = invisible ? Color.white: ColorSchemes.colorSchemes.GetColor("platformLayer03", false);

		Helpers.SpriteAlpha(platformLayers[0], alpha);
		Helpers.SpriteAlpha(platformLayers[1], alpha);
		Helpers.SpriteAlpha(platformLayers[2], alpha);
	}

	/// <summary>
	/// Starting from 0.5, alpha reaches 1 after about half a second of calls; once it reaches 1 the
	/// next call writes 1 again and stops changing it.
	/// </summary>
	public void SpriteAlpha()
	{
		if (alpha <= 1f)
		{
			alpha = Mathf.Min(1f, alpha + (Time.deltaTime * 1f) );

			Helpers.SpriteAlpha(platformLayers[0], alpha);
			Helpers.SpriteAlpha(platformLayers[1], alpha);
			Helpers.SpriteAlpha(platformLayers[2], alpha);
		}
	}

	public void SetSprite(int index, string spriteName)
	{
		platformLayers[index].SetSprite(spriteName);
	}

	public void Transitioning(float lerp)
	{
		platformLayers[0].color = Color.Lerp( BkgBlurAndGradient.instance.GradientEndColor, ColorSchemes.colorSchemes.GetColor("platformLayer02", false), lerp );
		platformLayers[1].color = Color.Lerp( BkgBlurAndGradient.instance.GradientEndColor, ColorSchemes.colorSchemes.GetColor("platformLayer01", false), lerp );
		platformLayers[2].color = Color.Lerp( BkgBlurAndGradient.instance.GradientEndColor, Color.white, lerp );
	
		// Each transition step puts the platform back at half opacity, so any fade in progress
		// starts over.
		alpha = 0.5f;
		Helpers.SpriteAlpha(platformLayers[0], alpha);
		Helpers.SpriteAlpha(platformLayers[1], alpha);
		Helpers.SpriteAlpha(platformLayers[2], alpha);
	}
}
