/*
 * Colors a spiked spinner's sprite layers from a fixed four-color palette and fades all of them
 * with the background gradient. On request, it tweens the vertical scale of a single layer.
 */
using UnityEngine;

public class SpikeySpinnerPlatform : PlatformProperties
{
  private tk2dSprite[] platformLayers = new tk2dSprite[0];
  private Color[] platformColors;


  void Awake()
  {
    platformLayers = GetComponentsInChildren<tk2dSprite>();
    SetPlatformColors();
    Helpers.SortLayers(platformLayers);
  }


  void SetPlatformColors()
  {
    platformColors = new Color[]
      {
        ColorSchemes.colorSchemes.GetColor("platformLayer02"),
        ColorSchemes.colorSchemes.GetColor("spikeyLayer01"),
        ColorSchemes.colorSchemes.GetColor("platformLayer03"),
        ColorSchemes.colorSchemes.GetColor("spikeyLayer01")
      };

    // Expects no more than four child sprites, one per palette entry.
    for(int i = 0; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = platformColors[i];
    }
  }


  public void Transitioning(float lerp)
  {
    for(int i = 0; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
    }
  }


  public void FlipLayer(int index, int dir, float time, float delay)
  {
    // The y scale eases to dir after the delay, so dir -1 mirrors the layer vertically and 1
    // restores it.
    iTween.ScaleTo(platformLayers[index].gameObject, iTween.Hash("delay", delay, "easetype", iTween.EaseType.easeInOutQuad, "y", dir, "time", time));
  }
}
