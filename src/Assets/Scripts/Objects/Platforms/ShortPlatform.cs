/*
 * Colors a short platform's layered sprites, picks a random top sprite and plays an explosion
 * effect when a PlatformExplode on the same object fires onExplode. Awake chooses the layer group
 * by hasClamps, then paints and sorts it and subscribes to onExplode; OnDestroy removes that
 * handler. The explosion grows layer 0 into a fading dust blast and flashes layer 1 while Exploded
 * stays true, until StopFlash runs. ResetToStartPoint restores layer 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShortPlatform : PlatformProperties
{
  private tk2dSprite[] platformLayers = new tk2dSprite[3];
  private Color[] platformColors;
  private PlatformExplode platformExplode;
  public bool hasClamps;


  void Awake()
  {
    // Clamped platforms keep their colored layers under "Main Layers" and others under "Layers";
    // the child found must hold at least four sprites.
    if(hasClamps)
    {
      platformLayers = transform.FindChild("Main Layers").GetComponentsInChildren<tk2dSprite>();
    }
    else
    {
      platformLayers = transform.FindChild("Layers").GetComponentsInChildren<tk2dSprite>();
    }

    SetPlatformColors();
    SetLayerPositions();
    platformExplode = GetComponent<PlatformExplode>();
    // The component is optional: without it no explosion handler is attached.
    if(platformExplode) platformExplode.onExplode += OnExplode;
  }


  private void OnDestroy()
  {
    if(platformExplode) platformExplode.onExplode -= OnExplode;
  }


  private void SetPlatformColors()
  {
    platformColors = new Color[]
      {
        Color.clear,
        ColorSchemes.colorSchemes.GetColor("platformLayer02"),
        ColorSchemes.colorSchemes.GetColor("platformLayer03"),
        ColorSchemes.colorSchemes.GetColor("platformLayer03")
      };

    for(int i = 0; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = platformColors[i];
    }

    // Random.Range with ints excludes the upper bound, so the suffix runs from 1 to 6.
    platformLayers[3].SetSprite("platformShortLayer03v" + UnityEngine.Random.Range(1, 7));
  }


  private void SetLayerPositions()
  {
    Helpers.SortLayers(platformLayers, hasClamps ? 2 : 0);
  }


  public tk2dSpriteAnimator GetAnimatorOnLayer(int index)
  {
    return platformLayers[index].GetComponent<tk2dSpriteAnimator>();
  }


  public void Transitioning(float lerp)
  {
    for(int i = 1; i < platformLayers.Length; i++)
    {
      platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
    }
  }


  public void OnExplode()
  {
    platformLayers[2].color = Color.clear;
    platformLayers[3].color = Color.clear;
    platformLayers[0].color = ColorSchemes.colorSchemes.GetColor("lightDust");
    Helpers.SpriteAlpha(platformLayers[0], .4f);
    iTween.ScaleTo(platformLayers[0].gameObject, iTween.Hash("scale", new Vector3(16, 16, 1), "time", .5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "ExplodeUpdate", "onupdatetarget", gameObject));
    StartCoroutine("ExplodeSpriteFlash");
  }


  void ExplodeUpdate()
  {
    Helpers.SpriteAlpha(platformLayers[0], Mathf.Lerp(.4f, .01f, Mathf.InverseLerp(1, 16, platformLayers[0].transform.localScale.x)));
  }


  IEnumerator ExplodeSpriteFlash()
  {
    TimerManager.CreateTimer(StopFlash, 500);
    int toggle = -1;

    // Ticks every 0.05 seconds; toggle becomes 1 on the first pass, so the colors run warp,
    // darkDust, warp and so on.
    while(platformExplode.Exploded)
    {
      toggle = toggle * -1;
      platformLayers[1].color = ColorSchemes.colorSchemes.GetColor(toggle == -1 ? "darkDust" : "warp");
      yield return new WaitForSeconds(.05f);
    }
  }


  void StopFlash()
  {
    StopCoroutine("ExplodeSpriteFlash");
    platformLayers[1].color = Color.clear;
  }


  public void ResetToStartPoint()
  {
    platformLayers[0].transform.localScale = Vector3.one;
    platformLayers[0].color = platformColors[0];
  }
}
