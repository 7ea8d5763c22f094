/*
 * Tints a two-sided glass platform's pair of child sprites with the "glass" scheme color, then
 * lets callers recolor both or fade them from the background gradient end color back to glass.
 */
using UnityEngine;

public class ShortGlassPlatformSided : PlatformProperties
{
  private tk2dSprite[] platformLayers = new tk2dSprite[2];
  private Color[] platformColors;


  void Awake()
  {
    platformLayers = GetComponentsInChildren<tk2dSprite>();
    SetPlatformColors();
  }


  void SetPlatformColors()
  {
    platformColors = new Color[]
      {
        ColorSchemes.colorSchemes.GetColor("glass"),
        ColorSchemes.colorSchemes.GetColor("glass")
      };

    // Both layers are written directly, so the object needs at least two child sprites.
    platformLayers[0].color = platformColors[0];
    platformLayers[1].color = platformColors[1];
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
