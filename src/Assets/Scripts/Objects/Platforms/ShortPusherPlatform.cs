/*
 * Colors a short pusher platform's three sprite layers from the scheme and sorts them with an
 * extra argument of 1.1. Unlike the other platforms, it fades every layer, the first included,
 * between the background gradient end color and the palette.
 */
using UnityEngine;

public class ShortPusherPlatform : PlatformProperties
{
  private tk2dSprite[] platformLayers = new tk2dSprite[3];
  private Color[] platformColors = new Color[3];


  void Awake()
  {
    platformLayers = GetComponentsInChildren<tk2dSprite>();
    SetPlatformColors();
    Helpers.SortLayers(platformLayers, 1.1f);
  }


  void SetPlatformColors()
  {
    platformColors = new Color[]
      {
        ColorSchemes.colorSchemes.GetColor("platformLayer02"),
        ColorSchemes.colorSchemes.GetColor("platformLayer03"),
        ColorSchemes.colorSchemes.GetColor("platformLayer03")
      };

    // A lerp of 1 yields the palette colors exactly, so this applies the initial colors.
    Transitioning(1);
  }


  public void ChangeLayerColors(int layerIndex, string newName)
  {
    platformLayers[layerIndex].color = ColorSchemes.colorSchemes.GetColor(newName);
  }


  public void Transitioning(float lerp)
  {
    for(int i = 0; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
    }
  }
}
