using UnityEngine;

/// <summary>
/// Three child sprites: glass, a dark backing, and platformLayer03. Transitioning blends all three
/// of them.
/// </summary>
public class LightLongPlatformSided : PlatformProperties {
	tk2dSprite[] platformLayers = new tk2dSprite[3];
	Color[] platformColors;

	void Awake(){
		// get reference to all tk2dSprites in the platform
		platformLayers = GetComponentsInChildren<tk2dSprite>();
		SetPlatformColors();
		Helpers.SortLayers(platformLayers,0f); // it is a longer layer so to make it look fatter, move all the children up a little
	}

	void SetPlatformColors(){
		Color darkBGColor = ColorSchemes.colorSchemes.GetColor("bgLayer01",false);
		// The middle layer is the first background color at half alpha.
		darkBGColor = new Color(darkBGColor.r,darkBGColor.g,darkBGColor.b,0.5f);

		platformColors = new Color[]{
									ColorSchemes.colorSchemes.GetColor("glass",false),
									darkBGColor,
									ColorSchemes.colorSchemes.GetColor("platformLayer03",false)
									};

		platformLayers[0].color = platformColors[0];
		platformLayers[1].color = platformColors[1];
		platformLayers[2].color = platformColors[2];
	}

	public void Transitioning(float lerp){
		for(int i=0; i<platformLayers.Length; i++){
			platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
		}
	}


}
