/*
 * Shows the button sprite that matches InputController.ActiveUITargetPlatform, and picks it again
 * whenever the input method changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{
    Image image;
    public List<PlatformButton> platformButtons;

    [Serializable]
    public struct PlatformButton
    {
        public InputController.UITargetPlatform platform;
        public Sprite buttonSprite;
    }

    void Start()
    {
        image = GetComponent<Image>();
        // Subscribed here and removed in OnDestroy, so a destroyed button is not called back.
        InputController.inputMethodChanged += SetUIButton;
        SetUIButton();
    }

    void OnDestroy()
    {
        InputController.inputMethodChanged -= SetUIButton;
    }

    void SetUIButton()
    {
        InputController.UITargetPlatform activePlatform = InputController.ActiveUITargetPlatform;
        // The first entry matching the platform wins; if none matches, the sprite is cleared.
        for (int i = 0; i < platformButtons.Count; i++)
        {
            if (platformButtons[i].platform == activePlatform)
            {
                image.sprite = platformButtons[i].buttonSprite;
                return;
            }
        }

        image.sprite = null;
    }
}
