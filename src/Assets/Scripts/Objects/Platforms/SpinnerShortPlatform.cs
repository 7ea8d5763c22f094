/*
 * Paints a short spinner's first three child sprites once in Awake, using the platformLayer02 and
 * platformLayer03 scheme colors.
 */
using UnityEngine;

public class SpinnerShortPlatform : PlatformProperties
{
  private tk2dSprite[] platformLayers = new tk2dSprite[3];


  void Awake()
  {
    platformLayers = GetComponentsInChildren<tk2dSprite>();
    SetPlatformColors();
  }


  void SetPlatformColors()
  {
    platformLayers[0].color = ColorSchemes.colorSchemes.GetColor("platformLayer02");
    platformLayers[1].color = ColorSchemes.colorSchemes.GetColor("platformLayer03");
    platformLayers[2].color = ColorSchemes.colorSchemes.GetColor("platformLayer03");
  }
}
