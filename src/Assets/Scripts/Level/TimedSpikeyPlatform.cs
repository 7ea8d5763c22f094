/*
 * Tints a spiked platform's child sprites from the color scheme and sorts their depth on Awake.
 * The first layer gets the spike color. Transitioning fades every layer between the gradient end
 * color and its own scheme color.
 */
using UnityEngine;

public class TimedSpikeyPlatform : PlatformProperties
{
	tk2dSprite[] platformLayers = new tk2dSprite[3];
	Color[] platformColors = new Color[3];
	
	void Awake()
	{
		// The array found here replaces the preallocated one, and SetPlatformColors indexes 0–2,
		// so at least three child sprites are required.
		platformLayers = GetComponentsInChildren<tk2dSprite>();
		SetPlatformColors();
		SetLayerPositions();
	}

	void SetPlatformColors() {
		platformColors = new Color[]{ColorSchemes.colorSchemes.GetColor("spikeyLayer01"),ColorSchemes.colorSchemes.GetColor("platformLayer02"),ColorSchemes.colorSchemes.GetColor("platformLayer03")};
		platformLayers[0].color = platformColors[0];
		platformLayers[1].color = platformColors[1];
		platformLayers[2].color = platformColors[2];
	}

	void SetLayerPositions() {
		Helpers.SortLayers(platformLayers, 0);
	}

	public void SetSprite(int layerIndex, string spriteName) {
		platformLayers[layerIndex].SetSprite(spriteName);
	}

	public void SetSpriteRenderer(int layerIndex, bool enabled) {
		platformLayers[layerIndex].GetComponent<MeshRenderer>().enabled = enabled;
	}

	public void Transitioning(float lerp) 
	{
		for(int i = 0; i < platformLayers.Length; i++)
		{
			// lerp 0 gives the gradient end color and 1 the layer's scheme color.
			platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
		}
		
	}
}
