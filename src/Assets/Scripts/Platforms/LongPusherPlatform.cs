/*
 * Colors a three-layer pusher platform and sorts its sprite layers on Awake. Transitioning blends
 * every layer from the background gradient's end color toward its scheme color. SetPlatformColors
 * stores the scheme colors and then applies a full blend. ChangeLayerColors replaces one layer's
 * color without updating the stored colors.
 */
using UnityEngine;

public class LongPusherPlatform : PlatformProperties
{
	tk2dSprite[] platformLayers = new tk2dSprite[3];
	Color[] platformColors = new Color[3];

	void Awake()
	{
		// Replaces the preallocated array; SetPlatformColors needs at least three child sprites to
		// index.
		platformLayers = this.GetComponentsInChildren<tk2dSprite>();

		SetPlatformColors();

		Helpers.SortLayers(platformLayers, 1.1f);
	}

	void SetPlatformColors()
	{
		platformColors = new Color[]{	ColorSchemes.colorSchemes.GetColor("platformLayer02", false), 
										ColorSchemes.colorSchemes.GetColor("platformLayer03", false), 
										ColorSchemes.colorSchemes.GetColor("platformLayer03", false)
									};

		platformLayers[0].color = platformColors[0];
		platformLayers[1].color = platformColors[1];
		platformLayers[2].color = platformColors[2];

		Transitioning(1f);
	}

	public void ChangeLayerColors(int layerIndex, string newName)
	{
		platformLayers[layerIndex].color = ColorSchemes.colorSchemes.GetColor(newName, false);
	}

	/// <summary>
	/// lerp 0 shows every layer in the gradient end color and 1 shows the scheme colors; 0.5 is
	/// halfway between them.
	/// </summary>
	public void Transitioning(float lerp)
	{
		for (int i = 0; i < platformLayers.Length; i++)
		{
			platformLayers[i].color = Color.Lerp( BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp );
		}
	}
}
