/*
 * Runs the settings screen. It finds its indicator images and labels by hierarchy path and shows
 * the current resolution, windowed mode, volumes, gameplay UI, screen flash, active stick and
 * gamepad button style. Each toggle method changes one of these settings. The resolution, windowed
 * and button-style controls exist only on the two target platforms tested in Start and Setup;
 * elsewhere those buttons are locked and hidden, and the fields behind them stay unset. Each
 * setting is shown as a row of blocks, lit white up to the setting's value and faded beyond it.
 * UpdateSettings redraws every row from current state, while each toggle redraws only its own row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : MonoBehaviour
{
    Text resolutionText;
    UIText activeStickText;
    Image uiButtonsImage;
    public Sprite uiButtonsPS4;
    public Sprite uiButtonsXBO;

    Text version;

    /// <summary>
    /// Block counts set how many steps each row can show: one for on/off settings and three for
    /// each volume row.
    /// </summary>
    Image[] windowedBlocks = new Image[1];
    Image[] musicBlocks = new Image[3];
    Image[] sfxBlocks = new Image[3];
    Image[] gfxBlocks = new Image[1];
    Image[] screenFlashBlocks = new Image[1];
    
    /// <summary>
    /// White at quarter alpha, the look of an unlit block.
    /// </summary>
    Color alphad = new Color(1f, 1f, 1f, 0.25f);

    private Resolution highestNativeResolution;
    /// <summary>
    /// Index into refinedSupportedResolutions of the resolution now shown; index 0 is the native
    /// resolution.
    /// </summary>
    private int currentResolutionIndex;
    private int highestSupportedResolutionIndex;

    /// <summary>
    /// Candidate resolutions, ordered by width with the widest first.
    /// FindHighestSupportedResolution keeps only those that fit within the native resolution.
    /// </summary>
    private Vector2[] supportedResolutions = new Vector2[]{ new Vector2(2560f, 1440f), new Vector2(2560f, 1080f), new Vector2(1920f, 1200f), 
        new Vector2(1920f, 1080f), new Vector2(1680f, 1050f), new Vector2(1600f, 1200f), new Vector2(1600f, 900f), new Vector2(1536f, 864f), 
        new Vector2(1440f, 900f), new Vector2(1366f, 768f), new Vector2(1360f, 768f), new Vector2(1280f, 1024f), new Vector2(1280f, 960f), 
        new Vector2(1280f, 800f), new Vector2(1280f, 768f), new Vector2(1280f, 720f), new Vector2(1024f, 768f) };

    /// <summary>
    /// Holds the native resolution first, then the fitting entries of supportedResolutions in their
    /// listed order.
    /// </summary>
    private List<Vector2> refinedSupportedResolutions = new List<Vector2>();

    void Start()
    {
        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.DEBUG)
        {
            // These lookups come before Setup because FindHighestSupportedResolution, which Setup
            // calls, may write to windowedBlocks[0] and resolutionText.
            for (int i = 0; i < windowedBlocks.Length; i++)
                windowedBlocks[i] = transform.FindChild("Centre/SETTINGS/WINDOWED BUTTON/BLOCK " + (i + 1)).GetComponent<Image>();

            resolutionText = transform.FindChild("Centre/SETTINGS/RESOLUTION BUTTON/TEXT").GetComponent<Text>();
            uiButtonsImage = transform.FindChild("Centre/SETTINGS/UI PLATFORM BUTTON/BUTTON GROUP IMAGE").GetComponent<Image>();
        }
        Setup();
        for (int i = 0; i < musicBlocks.Length; i++)
            musicBlocks[i] = transform.FindChild("Centre/SETTINGS/MUSIC BUTTON/BLOCK " + (i + 1)).GetComponent<Image>();
        for (int i = 0; i < sfxBlocks.Length; i++)
            sfxBlocks[i] = transform.FindChild("Centre/SETTINGS/SOUND EFFECTS BUTTON/BLOCK " + (i + 1)).GetComponent<Image>();
        for (int i = 0; i < gfxBlocks.Length; i++)
            gfxBlocks[i] = transform.FindChild("Centre/SETTINGS/GAMEPLAY UI BUTTON/BLOCK " + (i + 1)).GetComponent<Image>();
        for (int i = 0; i < screenFlashBlocks.Length; i++)
            screenFlashBlocks[i] = transform.FindChild("Centre/SETTINGS/SCREEN FLASHES BUTTON/BLOCK " + (i + 1)).GetComponent<Image>();
        activeStickText = transform.FindChild("Centre/SETTINGS/ACTIVE STICK BUTTON/TEXT").GetComponent<UIText>();
    }

    public void Setup()
    {
        version = transform.FindChild("Bottom-Left/SETTINGS/VERSION").GetComponent<Text>();
        version.text = DeveloperSettings.version;

        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.DEBUG)
        {
            Image tint = transform.FindChild("Centre/SETTINGS/TINT").GetComponent<Image>();
            // On these platforms the tint gets a fixed position and size, and the resolution list
            // is built.
            tint.rectTransform.anchoredPosition = new Vector2(0f, -46f);
            tint.rectTransform.sizeDelta = new Vector2(850f, 834f);
            FindHighestSupportedResolution();
        }
        else
        {
            // Other platforms lock the resolution, windowed and button-style buttons and then hide
            // them.
            transform.FindChild("Centre/SETTINGS/RESOLUTION BUTTON").GetComponent<SelectableMenuItem>().Unlocked = false;
            transform.FindChild("Centre/SETTINGS/RESOLUTION BUTTON").gameObject.SetActive(false);
            transform.FindChild("Centre/SETTINGS/WINDOWED BUTTON").GetComponent<SelectableMenuItem>().Unlocked = false;
            transform.FindChild("Centre/SETTINGS/WINDOWED BUTTON").gameObject.SetActive(false);
            transform.FindChild("Centre/SETTINGS/UI PLATFORM BUTTON").GetComponent<SelectableMenuItem>().Unlocked = false;
            transform.FindChild("Centre/SETTINGS/UI PLATFORM BUTTON").gameObject.SetActive(false);
        }
    }

    public void UpdateSettings()
    {
        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.DEBUG)
        {
            // The fields used here are set only on these platforms, so the same platform check
            // guards them.
            resolutionText.text = Screen.width.ToString() + "|" + Screen.height.ToString();
            // A white windowed block means windowed mode.
            windowedBlocks[0].color = (!Screen.fullScreen) ? Color.white : alphad;
            uiButtonsImage.sprite = (InputController.PCGamepadUITargetPlatform == "XBO") ? uiButtonsXBO : uiButtonsPS4;
        }

        int vol = AudioManager.audioManager.MusicVolume;
        for (int i = 0; i < musicBlocks.Length; i++)
            musicBlocks[i].color = (i < vol) ? Color.white : alphad;

        vol = AudioManager.audioManager.SFXVolume;
        for (int i = 0; i < sfxBlocks.Length; i++)
            sfxBlocks[i].color = (i < vol) ? Color.white : alphad;

        // The single block is lit when gameplay UI is allowed.
        int gfx = (HopikoMenu.menu.GameplayUIAllowed) ? 1 : 0;
        for (int i = 0; i < gfxBlocks.Length; i++)
            gfxBlocks[i].color = (i < gfx) ? Color.white : alphad;

        int flash = ScreenFlash.screenFlash.ScreenFlashSetting;
        for (int i = 0; i < screenFlashBlocks.Length; i++)
            screenFlashBlocks[i].color = (i < flash) ? Color.white : alphad;

        activeStickText.SetUIText(InputController.ActiveStickName + "Stick", string.Empty);
    }

    public void ToggleWindowed()
    {
        // Flips between fullscreen and windowed at the native resolution, and resets the
        // resolution cycle to index 0.
        Screen.SetResolution(highestNativeResolution.width, highestNativeResolution.height, !Screen.fullScreen);
        windowedBlocks[0].color = (Screen.fullScreen) ? Color.white : alphad;
        resolutionText.text = highestNativeResolution.width.ToString() + "|" + highestNativeResolution.height.ToString();
        currentResolutionIndex = 0;
    }

    void FindHighestSupportedResolution()
    {
        Resolution[] resolutions = Screen.resolutions;
        // The last entry of Screen.resolutions is taken as the highest native mode, and it always
        // sits at index 0 of the refined list.
        highestNativeResolution = resolutions[resolutions.Length - 1];
        Vector2 highestNativeResolutionVector2 = new Vector2(highestNativeResolution.width, highestNativeResolution.height);
        refinedSupportedResolutions.Add(highestNativeResolutionVector2);

        for(int i = 0; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[i] == highestNativeResolutionVector2) continue; // is the supported resolution the same as the native resolution
            // A candidate is kept only if both of its sides fit. For a 1920x1080 native screen,
            // this drops both 2560 entries, 1920x1200 and 1600x1200. That keeps 12 entries after
            // the native one, for 13 in all.
            if (supportedResolutions[i].x <= highestNativeResolutionVector2.x && supportedResolutions[i].y <= highestNativeResolutionVector2.y) // is the supported resolution smaller than or equal to the native resolution
                refinedSupportedResolutions.Add(supportedResolutions[i]);
        }

        Vector2 currentScreenResolution = new Vector2(Screen.width, Screen.height);
        // If the current screen size is in the list, its index becomes the starting point of the
        // cycle.
        for (int i = 0; i < refinedSupportedResolutions.Count; i++)
        {
            if (refinedSupportedResolutions[i] == currentScreenResolution)
            {
                currentResolutionIndex = i;
                return;
            }
        }

        // Otherwise the game switches to the native resolution in fullscreen, and the indicators
        // are set to match.
        Screen.SetResolution(highestNativeResolution.width, highestNativeResolution.height, true);
        windowedBlocks[0].color = alphad;
        resolutionText.text = highestNativeResolution.width.ToString() + "|" + highestNativeResolution.height.ToString();
        currentResolutionIndex = 0;
    }

    public void ToggleResolution()
    {
        // Steps to the next list entry, wrapping past the last one back to the native resolution
        // at index 0. Every step sets windowed mode, so the windowed block is lit.
        currentResolutionIndex = (currentResolutionIndex + 1) % refinedSupportedResolutions.Count;
        Screen.SetResolution((int)refinedSupportedResolutions[currentResolutionIndex].x, (int)refinedSupportedResolutions[currentResolutionIndex].y, false);
        resolutionText.text = ((int)refinedSupportedResolutions[currentResolutionIndex].x).ToString() + "|" + ((int)refinedSupportedResolutions[currentResolutionIndex].y).ToString();
        windowedBlocks[0].color = Color.white;
    }

    public void ToggleMusicSetting()
    {
        // Reading ChangeMusicVolume yields the new level, which the blocks then show; the other
        // toggles below follow the same pattern.
        int vol = AudioManager.audioManager.ChangeMusicVolume;
        for (int i = 0; i < musicBlocks.Length; i++)
            musicBlocks[i].color = (i < vol) ? Color.white : alphad;
    }

    public void ToggleSFXSetting()
    {
        int vol = AudioManager.audioManager.ChangeSFXVolume;
        for (int i = 0; i < sfxBlocks.Length; i++)
            sfxBlocks[i].color = (i < vol) ? Color.white : alphad;
    }
    
    public void ToggleGFXSetting()
    {
        int gfx = HopikoMenu.menu.ToggleGameplayUIAllowed ? 1 : 0;
        for (int i = 0; i < gfxBlocks.Length; i++)
            gfxBlocks[i].color = (i < gfx) ? Color.white : alphad;
    }

    public void ToggleScreenFlashSetting()
    {
        int flash = ScreenFlash.screenFlash.ToggleScreenFlashSetting;
        for (int i = 0; i < screenFlashBlocks.Length; i++)
            screenFlashBlocks[i].color = (i < flash) ? Color.white : alphad;
    }

    public void ToggleActiveStickSetting()
    {
        // The toggled stick name plus "Stick" is used as the language id for the label.
        activeStickText.SetUIText(InputController.ToggleActiveStick + "Stick", string.Empty);
    }

    public void TogglePCGamepadButtons()
    {
        // Shows uiButtonsXBO when the toggled value is "XBO", and uiButtonsPS4 for any other
        // value.
        uiButtonsImage.sprite = (InputController.TogglePCGamepadUITargetPlatform == "XBO") ? uiButtonsXBO: uiButtonsPS4;
    }
}
