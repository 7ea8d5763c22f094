/*
 * Tints a glass platform's sprite with the "glass" scheme color, and lets callers recolor it or
 * fade it between the background gradient end color and that glass color.
 */
using UnityEngine;

public class ShortGlassPlatform : PlatformProperties
{
  private tk2dSprite[] platformLayers = new tk2dSprite[1];
  private Color[] platformColors = new Color[1];


  void Awake()
  {
    platformLayers = GetComponentsInChildren<tk2dSprite>();
    SetPlatformColors();
  }


  void SetPlatformColors()
  {
    // Only slot 0 is stored, so Transitioning expects a single child sprite.
    platformColors[0] = ColorSchemes.colorSchemes.GetColor("glass");
    platformLayers[0].color = platformColors[0];
  }

	
  public void ChangeAllLayerColors(string newName)
  {
    for(int i = 0; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = ColorSchemes.colorSchemes.GetColor(newName);
    }
  }


  public void Transitioning(float lerp)
  {
    for(int i = 0; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
    }
  }
}
