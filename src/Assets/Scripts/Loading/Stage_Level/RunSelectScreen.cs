/*
 * Builds the run-select screen for one stage. UpdateAll is called with a stage number: it colours
 * every run button and progress icon from the saved statistics, totals the stage's completion
 * percentages and chooses which run is selected. Coroutines then replay any freshly earned medals
 * or unlocks. FlashIcons runs first and sets flashingIcons; AnimateLock and MoveHopikoMarker wait
 * on that flag, so lock animations and the marker's move to the next run happen only after the
 * flashes. The menu's InputLockedOverride is held while these animations run. Update scrolls long
 * music track names, and SelectRun fills the detail panel for the highlighted run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class RunSelectScreen : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Per-button references for one run. The list is indexed by run number minus one, so run 1 is
    /// runItems[0].
    /// </summary>
    [Serializable]
    public struct RunItem
    {
        public SelectableMenuItem item;
        public Image completeImage;
        public Image parredImage;
        public Image gameboyImage;
        public Image lockImage;
        public Text number;

        public float bestTime;
        public float numberOfDeaths;
    }

    /// <summary>
    /// Number of characters of the track name shown at once. Longer names scroll back and forth.
    /// </summary>
    private const int trackNameDisplaySize = 10;

    private int currentTrackNameLength;
    private int trackNameOffset;
    /// <summary>
    /// Scroll step for the track name: +1 moves the window right and -1 moves it left. It flips at
    /// each end.
    /// </summary>
    private int trackNameOffsetDirection = 1;
    /// <summary>
    /// Seconds until the next scroll step. It is counted down in Update.
    /// </summary>
    private float scrollingTrackNameTimer;

    private Transform myTransform;

    public UIText stageText;

    public List<RunItem> runItems = new List<RunItem>();

    private int stageSelected;
    public UIText runText;

    public Image completeIcon;
    public Image completeIconBkg;

    public Image parredIcon;
    public Image parredIconBkg;

    public RectTransform gameboyDetails;
    public Image gameboyIcon;
    public Image gameboyIconBkg;

    public Image clockIcon;
    public Text bestTimeText;

    public Image deathIcon;
    public Text deathText;

    public Image rankIcon;
    public Text rankText;

    public Text completePercentageText;
    public Text parredPercentageText;
    public Text gameboyPercentageText;

    public Image completePercentageImage;
    public Image parredPercentageImage;
    public Image gameboyPercentageImage;

    public Sprite pcGameboySmall;
    public Sprite pcGameboyLarge01;
    public Sprite pcGameboyLarge02;

    public Sprite ps4GameboySmall;
    public Sprite ps4GameboyLarge01;
    public Sprite ps4GameboyLarge02;

    public Sprite xboxGameboySmall;
    public Sprite xboxGameboyLarge01;
    public Sprite xboxGameboyLarge02;

    public Sprite lockSprite;
    public Sprite unlockSprite;

    private UIText togglePlaylistSetting;

    private Text currentTrackName;

    // HOPIKO AND MOVING CENTER-PIECE STUFF
    private RectTransform hopikoMarker;
    /// <summary>
    /// Seven colour layers of the marker. Each is tinted by UpdateAll from the playerLayer01 to
    /// playerLayer07 colour entries.
    /// </summary>
    private Image[] hopikoMarkerLayers = new Image[7];

    private Color mapParBg;
    private Color stripIconOnBg;

    private Color buttonText;
    /// <summary>
    /// buttonText at 20% alpha. It is the dimmed look for locked, uncompleted or not-yet-earned
    /// items.
    /// </summary>
    private Color buttonTextAlphad;

    private Color deathX;
    private Color deathXAlphad;

    private Color worldInfo;
    
    /// <summary>
    /// x holds the stage and y the 1-based run last played. Vector2.zero means there is no pending
    /// return.
    /// </summary>
    public Vector2 lastRunLoaded;
    /// <summary>
    /// Set when coming back from a run's summary. It lets UpdateAll keep the previous selection,
    /// start the medal flash and move the marker on to the next run.
    /// </summary>
    public bool returnedFromSummaryScreen;

    /// <summary>
    /// True while FlashIcons is running. AnimateLock and MoveHopikoMarker wait for it to clear.
    /// </summary>
    private bool flashingIcons;
    #endregion

    #region Monobehaviours
    /// <summary>
    /// Looks up child objects by hierarchy path once. UpdateAll and the scrolling code use these
    /// cached references, so it must run before them.
    /// </summary>
    private void Start()
    {
        myTransform = this.transform;

        hopikoMarker = myTransform.FindChild("HOPIKO MARKER").GetComponent<RectTransform>();

        hopikoMarkerLayers[0] = hopikoMarker.FindChild("HOPIKO LAYER 1").GetComponent<Image>();
        hopikoMarkerLayers[1] = hopikoMarker.FindChild("HOPIKO LAYER 2").GetComponent<Image>();
        hopikoMarkerLayers[2] = hopikoMarker.FindChild("HOPIKO LAYER 3").GetComponent<Image>();
        hopikoMarkerLayers[3] = hopikoMarker.FindChild("HOPIKO LAYER 4").GetComponent<Image>();
        hopikoMarkerLayers[4] = hopikoMarker.FindChild("HOPIKO LAYER 5").GetComponent<Image>();
        hopikoMarkerLayers[5] = hopikoMarker.FindChild("HOPIKO LAYER 6").GetComponent<Image>();
        hopikoMarkerLayers[6] = hopikoMarker.FindChild("HOPIKO LAYER 7").GetComponent<Image>();

        currentTrackName = myTransform.FindChild("Bottom-Left/RUNSELECT/BUTTONS/NEXT TRACK BUTTON/NEXT TRACK TEXT").GetComponent<Text>();
        togglePlaylistSetting = myTransform.FindChild("Bottom-Left/RUNSELECT/BUTTONS/TOGGLE AUDIO SETTING BUTTON/TOGGLE TEXT").GetComponent<UIText>();
    }

    public void UpdateAll(int _stage)
    {
        // Stored for SelectRun, which is called later with only a run number.
        stageSelected = _stage;

        mapParBg = ColorSchemes.colorSchemes.GetColor("mapParBg", true);
        worldInfo = ColorSchemes.colorSchemes.GetColor("worldInfo", true);

        stripIconOnBg = Color.black;

        buttonText = ColorSchemes.colorSchemes.GetColor("buttonText", true);
        // Same colour as buttonText with alpha fixed at 0.2.
        buttonTextAlphad = new Color(buttonText.r, buttonText.g, buttonText.b, 0.2f);

        deathX = ColorSchemes.colorSchemes.GetColor("gameoverX", true);
        deathXAlphad = new Color(deathX.r, deathX.g, deathX.b, 0.2f);

        stageText.ChangeSuffix(" 0" + _stage); // set the main display in the upper left to the current stage
        stageText.GetComponent<Text>().color = worldInfo;

        for (int i = 0; i < hopikoMarkerLayers.Length; i++)
        {
            hopikoMarkerLayers[i].color = ColorSchemes.colorSchemes.GetColor("playerLayer0" + (i + 1), true);
        }

        // Resets the marker's scale, because JumpHopikoMarker leaves it stretched on the y axis.
        hopikoMarker.localScale = new Vector3(1.55f, 1.55f, 1f);

        DisplayCurrentTrackName();


        // Keeps the previously played run selected when it belongs to this stage. The exception is
        // run 10 after returning from its summary, which falls through to the else branch and
        // picks a fresh target.
        if (lastRunLoaded.x == _stage && /*For Stage Select Only*/((lastRunLoaded.y == 10f && returnedFromSummaryScreen) == false))
        {
            HopikoMenu.menu.CurrentSelected = runItems[(int)lastRunLoaded.y - 1].item;
        }
        else
        {
            // Selects the lowest unlocked run that is not yet complete. Clearing
            // returnedFromSummaryScreen here means the flash and the marker move further down are
            // skipped on this path.
            lastRunLoaded = new Vector2(_stage, Statistics.instance.LowestUnlockedUncompleteCoreRun(_stage));
            HopikoMenu.menu.CurrentSelected = runItems[(int)lastRunLoaded.y - 1].item;
            returnedFromSummaryScreen = false;
        }

        bool runToUnlock = false;


        List<Statistics.RunStatistic> tempRunStats = Statistics.instance.GetStageStatistic(_stage);

        // Run number whose medals are about to flash. 0 matches no run, so all icons show
        // normally.
        int iconFlashingRunNumber = 0;
        if ((int)Level.level.LastStageRunCompletedFlash.x == _stage && returnedFromSummaryScreen)
        {
            iconFlashingRunNumber = (int)Level.level.LastStageRunCompletedFlash.y;

            StartCoroutine(FlashIcons());            
        }

        float percentCompleteTotal = 0f;
        float percentParredTotal = 0f;
        float percentGameboyTotal = 0f;

        // Core runs only: the last three statistics entries are skipped. For example, with 13
        // entries t covers 0 to 9 (runs 1 to 10), and entries 10 to 12 are run 11 (Bonus), 12
        // (Hardcore) and 13 (Speedrun), as labelled by SelectRun.
        for (int t = 0; t < tempRunStats.Count - 3; t++)
        {
            runItems[t].item.Unlocked = tempRunStats[t].unlocked;

            if (runItems[t].lockImage)
            {
                // A pending unlock is consumed here: the lock animation is queued and the run is
                // removed from the pending set. Otherwise the lock jumps straight to its settled
                // animator state.
                if (HopikoMenu.menu.CheckRunToUnlock(tempRunStats[t].stageRun))
                {
                    Debug.Log("ANIMATING LOCK ON: " + tempRunStats[t].stageRun);
                    // Started by name with the lock image as its one argument.
                    StartCoroutine("AnimateLock", runItems[t].lockImage);

                    HopikoMenu.menu.RemoveRuntoUnlock(tempRunStats[t].stageRun);

                    runToUnlock = true;
                }
                else
                {
                    if (runItems[t].item.Unlocked)
                    {
                        runItems[t].lockImage.transform.parent.GetComponent<Animator>().Play("Unlocked");
                    }
                    else
                    {
                        runItems[t].lockImage.transform.parent.GetComponent<Animator>().Play("Locked");
                    }
                }
            }
            else if (HopikoMenu.menu.CheckRunToUnlock(tempRunStats[t].stageRun))
            {
                Debug.LogError("NO LOCK IMAGE ON RUN TO UNLOCK (" + tempRunStats[t].stageRun + ")");
            }

            if (tempRunStats[t].Complete)
            {
                runItems[t].item.unselectedColor = Color.white;

                // The run that is about to flash starts dimmed, so FlashIcons can reveal its icon.
                runItems[t].completeImage.color = ((int)tempRunStats[t].stageRun.y == iconFlashingRunNumber && Level.level.LastStageRunCompleteCompletedFlash) ? buttonTextAlphad : Color.white;
                // Each completed core run adds an equal share. With 13 entries that is 100/10 =
                // 10, so 7 completed runs give 70.
                percentCompleteTotal += 100f / (tempRunStats.Count - 3);

                if (tempRunStats[t].parred)
                {
                    runItems[t].parredImage.color = ((int)tempRunStats[t].stageRun.y == iconFlashingRunNumber && Level.level.LastStageRunCompleteParredFlash) ? buttonTextAlphad : Color.white;
                    percentParredTotal += 100f / (tempRunStats.Count - 3);
                }

                if (tempRunStats[t].gameboy)
                {
                    runItems[t].gameboyImage.color = ((int)tempRunStats[t].stageRun.y == iconFlashingRunNumber && Level.level.LastStageRunCompleteGameboyFlash) ? buttonTextAlphad : Color.white;
                    percentGameboyTotal += 100f / (tempRunStats.Count - 3);
                }
            }
            else
            {
                // An incomplete run dims its button and all three medal icons, whatever the parred
                // and gameboy flags say.
                runItems[t].item.unselectedColor = buttonTextAlphad;
                runItems[t].completeImage.color = buttonTextAlphad;
                runItems[t].parredImage.color = buttonTextAlphad;
                runItems[t].gameboyImage.color = buttonTextAlphad;
            }

            if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4)
            {
                runItems[t].gameboyImage.sprite = ps4GameboySmall;
            }
            else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO)
            {
                runItems[t].gameboyImage.sprite = xboxGameboySmall;
            }
            else
            {
                runItems[t].gameboyImage.sprite = pcGameboySmall;
            }
            // The sprites differ per platform, so the image is resized to the chosen sprite.
            runItems[t].gameboyImage.SetNativeSize();


            runItems[t].item.RefreshColor();
            runItems[t].number.color = buttonText;
        }

        // The three extra runs get lock handling and a button colour only. They do not add to the
        // percentages and have no medal icons set here.
        for (int t = tempRunStats.Count - 3; t < tempRunStats.Count; t++)
        {
            runItems[t].item.Unlocked = tempRunStats[t].unlocked;

            if (runItems[t].lockImage)
            {
                if (HopikoMenu.menu.CheckRunToUnlock(tempRunStats[t].stageRun))
                {
                    Debug.Log("ANIMATING LOCK ON: " + tempRunStats[t].stageRun);
                    StartCoroutine("AnimateLock", runItems[t].lockImage);

                    HopikoMenu.menu.RemoveRuntoUnlock(tempRunStats[t].stageRun);

                    runToUnlock = true;
                }
                else
                {
                    if (runItems[t].item.Unlocked)
                    {
                        runItems[t].lockImage.transform.parent.GetComponent<Animator>().Play("Unlocked");
                    }
                    else
                    {
                        runItems[t].lockImage.transform.parent.GetComponent<Animator>().Play("Locked");
                    }
                }
            }

            if (tempRunStats[t].Complete)
            {
                runItems[t].item.unselectedColor = Color.white;
            }
            else
            {
                runItems[t].item.unselectedColor = buttonTextAlphad;
            }
            runItems[t].item.RefreshColor();
        }

        // "F0" rounds to a whole number. For example, 33.33 becomes "33" and the text reads "
        // :33%".
        completePercentageText.text = " :" + percentCompleteTotal.ToString("F0") + "%";
        parredPercentageText.text = " :" + percentParredTotal.ToString("F0") + "%";
        gameboyPercentageText.text = " :" + percentGameboyTotal.ToString("F0") + "%";

        completePercentageText.color = worldInfo;
        parredPercentageText.color = worldInfo;
        gameboyPercentageText.color = worldInfo;

        completePercentageImage.color = worldInfo;
        parredPercentageImage.color = worldInfo;
        gameboyPercentageImage.color = worldInfo;

        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4)
        {
            gameboyPercentageImage.sprite = ps4GameboySmall;
            gameboyIcon.sprite = ps4GameboyLarge02;
            gameboyIconBkg.sprite = ps4GameboyLarge01;
            // The PS4 and Xbox sprites also move the gameboy details panel to a fixed offset. The
            // PC branch leaves its position unchanged.
            gameboyDetails.localPosition = new Vector3(-190, -22, 0f);
        }
        else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO)
        {
            gameboyPercentageImage.sprite = xboxGameboySmall;
            gameboyIcon.sprite = xboxGameboyLarge02;
            gameboyIconBkg.sprite = xboxGameboyLarge01;
            gameboyDetails.localPosition = new Vector3(-190, -22, 0f);
        }
        else
        {
            gameboyPercentageImage.sprite = pcGameboySmall;
            gameboyIcon.sprite = pcGameboyLarge02;
            gameboyIconBkg.sprite = pcGameboyLarge01;
        }

		// Placeholder shown until SetGlobalRankText replaces it with the downloaded rank.
		rankText.text = "--- --- ---";

		Leaderboards.instance.DownloadLeaderboardRank (_stage);

		// Pending unlocks are written back to the statistics once, after every run in the loop has
		// been checked.
		if (runToUnlock)
        {
            HopikoMenu.menu.PushRunsToUnlockToStats();
        }

        // Passing runToUnlock makes the marker wait longer so the lock animation can finish first.
        StartCoroutine(MoveHopikoMarker(runToUnlock));
    }

    /// <summary>
    /// Replays the medals earned in the last run. It waits one second, then for each flagged medal
    /// (complete, then parred, then gameboy) plays a sound and blinks for half a second. Afterwards
    /// it clears the flags and releases the input lock.
    /// </summary>
    IEnumerator FlashIcons()
    {
        HopikoMenu.menu.InputLockedOverride = true;
        flashingIcons = true;

        // Converted to a list index. A stored run of 4 flashes runItems[3].
        int flashRun = (int)Level.level.LastStageRunCompletedFlash.y - 1;

        float timeToComplete = Time.time + 1;
        int tocker = 0;
        int ticker = 0;

       yield return 0;

        while (Time.time < timeToComplete)
        {
            yield return 0;
        }

        if (Level.level.LastStageRunCompleteCompletedFlash)
        {
            AudioManager.PlayClip("complete0");

            timeToComplete = Time.time + 0.5f;

            while (Time.time < timeToComplete)
            {
                // Toggles every fourth frame: ticker is set to 3, counts down over three frames,
                // then toggles again at 0. At 60 fps the half second gives about 8 toggles.
                if (ticker == 0)
                {
                    if (runItems[flashRun].completeImage)
                    {
                        runItems[flashRun].completeImage.color = tocker == 0 ? Color.white : buttonTextAlphad;
                    }

                    completeIcon.color = tocker == 0 ? Color.white : Color.clear;
                    completeIconBkg.color = tocker == 0 ? stripIconOnBg : buttonTextAlphad;

                    tocker = (tocker == 0) ? 1 : 0;

                    ticker = 3;
                }
                else
                {
                    ticker--;
                }
                yield return 0;
            }
            // Both counters are reset so the next medal's blink starts in the visible state.
            tocker = 0;
            ticker = 0;

            if (runItems[flashRun].completeImage)
            {
                runItems[flashRun].completeImage.color = Color.white;
            }
            completeIcon.color = Color.white;
            completeIconBkg.color = stripIconOnBg;
        }

        if (Level.level.LastStageRunCompleteParredFlash)
        {
            AudioManager.PlayClip("complete0");
            timeToComplete = Time.time + 0.5f;

            while (Time.time < timeToComplete)
            {
                if (ticker == 0)
                {
                    if (runItems[flashRun].parredImage)
                    {
                        runItems[flashRun].parredImage.color = tocker == 0 ? Color.white : buttonTextAlphad;
                    }

                    parredIcon.color = tocker == 0 ? Color.white : Color.clear;
                    parredIconBkg.color = tocker == 0 ? stripIconOnBg : buttonTextAlphad;

                    tocker = (tocker == 0) ? 1 : 0;

                    ticker = 3;
                }
                else
                {
                    ticker--;
                }
                yield return 0;
            }
            tocker = 0;
            ticker = 0;

            if (runItems[flashRun].parredImage)
            {
                runItems[flashRun].parredImage.color = Color.white;
            }
            parredIcon.color = Color.white;
            parredIconBkg.color = stripIconOnBg;
        }

        if (Level.level.LastStageRunCompleteGameboyFlash)
        {
            AudioManager.PlayClip("complete0");
           
            timeToComplete = Time.time + 0.5f;

            while (Time.time < timeToComplete)
            {
                if (ticker == 0)
                {
                    if (runItems[flashRun].gameboyImage)
                    {
                        runItems[flashRun].gameboyImage.color = tocker == 0 ? Color.white : buttonTextAlphad;
                    }

                    // The gameboy icon dims to buttonTextAlphad and its background clears. This is
                    // the opposite of the other two medals and matches how SelectRun shows an
                    // unearned gameboy.
                    gameboyIcon.color = tocker == 0 ? Color.white : buttonTextAlphad;
                    gameboyIconBkg.color = tocker == 0 ? stripIconOnBg : Color.clear;

                    tocker = (tocker == 0) ? 1 : 0;

                    ticker = 3;
                }
                else
                {
                    ticker--;
                }
                yield return 0;

            }
            tocker = 0;
            ticker = 0;
            if (runItems[flashRun].gameboyImage)
            {
                runItems[flashRun].gameboyImage.color = Color.white;
            }
            gameboyIcon.color = Color.white;
            gameboyIconBkg.color = stripIconOnBg;
        }

        // Clears the pending flash so that a later UpdateAll or SelectRun does not replay or hide
        // these icons.
        Level.level.SetRunSelectFlashes(Vector2.zero, false, false, false);
        flashingIcons = false;
        HopikoMenu.menu.InputLockedOverride = false;
    }

    /// <summary>
    /// Plays the unlock animation once no medal flash is running. Input stays locked for the 0.75 s
    /// shown locked plus 0.25 s after the unlock, one second in total.
    /// </summary>
    IEnumerator AnimateLock(Image lockImage)
    {
        while (flashingIcons)
        {
            yield return 0;
        }

        HopikoMenu.menu.InputLockedOverride = true;

        lockImage.transform.parent.GetComponent<Animator>().Play("Locked");
        yield return new WaitForSeconds(0.75f);
        lockImage.transform.parent.GetComponent<Animator>().Play("Unlock");
        AudioManager.PlayClip("unlock01", false);
        yield return new WaitForSeconds(0.25f);


        HopikoMenu.menu.InputLockedOverride = false;
    }

    /// <summary>
    /// After a summary return, waits for the flashes, then moves the selection to the run after the
    /// one just played. For example, if lastRunLoaded.y is 4, it selects runItems[4], which is run
    /// 5.
    /// </summary>
    IEnumerator MoveHopikoMarker(bool waitForUnlocks)
    {
        while(flashingIcons)
        {
            yield return 0;
        }
        

        // Runs from 10 upward are excluded, so finishing run 10 or an extra run leaves the
        // selection where it is.
        if (returnedFromSummaryScreen && /*Keep Hopiko on stage select only*/(lastRunLoaded.y < 10))
        {
            HopikoMenu.menu.InputLockedOverride = true;

            // The extra 0.75 s covers AnimateLock's one-second sequence when a run was unlocked.
            yield return new WaitForSeconds(((waitForUnlocks) ? 1.75f : 1f));

            HopikoMenu.menu.CurrentSelected = runItems[(int)lastRunLoaded.y].item;
            HopikoMenu.menu.InputLockedOverride = false;
        }

        // Cleared so the next UpdateAll does not treat this return as pending.
        lastRunLoaded = Vector2.zero;
    }

    public void MakeHopikoJump()
    {
        StartCoroutine(JumpHopikoMarker());
    }

    /// <summary>
    /// Plays a squat for 0.2 s, then stretches the marker's y scale from its current value to 32
    /// between 0.2 s and 0.4 s. For example, at t = 0.3 the scale is halfway. The stretch is not
    /// undone here; UpdateAll resets it.
    /// </summary>
    IEnumerator JumpHopikoMarker()
    {
        Vector3 startScale = hopikoMarker.localScale;
        hopikoMarker.GetComponent<Animator>().Play("Hopiko Squat");
        float t = 0;
        // t counts real frame time, so the phase lengths do not depend on the frame rate.
        while (t <= 0.2f)
        {
            t += Time.deltaTime;
            yield return 0;
        }

        hopikoMarker.GetComponent<Animator>().Play("Hopiko Logo");
        while (t <= 0.4f)
        {
            t += Time.deltaTime;
            hopikoMarker.localScale = new Vector3(startScale.x, Mathf.Lerp(startScale.y, 32, Mathf.InverseLerp(0.2f, 0.4f, t)), startScale.z);
            yield return 0;
        }
    }

    private void Update()
    {
        ScrollingTrackName();
    }
    #endregion

    #region Music-Realted
    public void ToggledPlaylistSetting()
    {
        // Shows the audio manager's current playlist setting as the button text.
        togglePlaylistSetting.SetUIText(AudioManager.audioManager.displayPlaylistSetting.ToString(), string.Empty);
    }

    /// <summary>
    /// Must be called whenever the track changes. The scroller re-reads the name each step but
    /// reuses the length cached here, so the two must match.
    /// </summary>
    public void DisplayCurrentTrackName()
    {
        string track = AudioManager.audioManager.CurrentTrackName();

        trackNameOffset = 0;
        trackNameOffsetDirection = 1;
        currentTrackNameLength = track.Length;
        // Names up to ten characters are shown whole; longer ones are cut to the first ten.
        currentTrackName.text = track.Substring(0, Mathf.Min(currentTrackNameLength, trackNameDisplaySize));

        scrollingTrackNameTimer = 0.25f;
    }

    private void ScrollingTrackName()
    {
        // Scrolling pauses, and its timer freezes, while another menu screen is open.
        if (HopikoMenu.menu.currentMenuScreen != HopikoMenu.MenuScreens.RunSelect)
        {
            return;
        }

        if (scrollingTrackNameTimer > 0)
        {
            scrollingTrackNameTimer -= Time.deltaTime;
            return;
        }

        // One character step every 0.25 s.
        scrollingTrackNameTimer = 0.25F;

        if (currentTrackNameLength <= trackNameDisplaySize)
        {
            return;
        }

        trackNameOffset += trackNameOffsetDirection;

        // When the step leaves the valid range, the offset is pulled back and the direction
        // reversed, and an extra 0.75 s pause is added. For example, with a 14-character name the
        // offsets run 0 to 4; the step to 5 clamps back to 4, so the text holds for a full second
        // before scrolling left.
        if (trackNameOffset < 0 || trackNameOffset > currentTrackNameLength - trackNameDisplaySize)
        {
            trackNameOffset = Mathf.Clamp(trackNameOffset, 0, currentTrackNameLength - trackNameDisplaySize);
            trackNameOffsetDirection *= -1;
            scrollingTrackNameTimer += 0.75f;
        }

        // Within the scroll, the substring length is always the display size, because names that
        // fit were returned from earlier.
        currentTrackName.text = AudioManager.audioManager.CurrentTrackName().Substring(trackNameOffset, Mathf.Min(currentTrackNameLength, trackNameDisplaySize));
    }
    #endregion

    /// <summary>
    /// run is 1-based: runs 1 to 10 are numbered, and 11, 12 and 13 are the Bonus, Hardcore and
    /// Speedrun entries. It moves the marker onto the run's button and fills the detail panel from
    /// that run's statistics.
    /// </summary>
    public void SelectRun(int run)
    {

        // True when this is the run whose medals FlashIcons is about to reveal. Its big icons are
        // then kept in the unearned look until the flash shows them.
        bool flashRun = ((int)Level.level.LastStageRunCompletedFlash.x == stageSelected && (int)Level.level.LastStageRunCompletedFlash.y == run);
        if (run < 11)
        {
            // Pads single digits, so run 4 shows "Run 04" and run 10 shows "Run 10".
            runText.SetUIText("Run", ((run > 9) ? " " : " 0") + run);
        }
        else if (run == 11)
        {
            runText.SetUIText("Bonus", string.Empty);
        }
        else if (run == 12)
        {
            runText.SetUIText("Hardcore", string.Empty);
        }
        else if (run == 13)
        {
            runText.SetUIText("Speedrun", string.Empty);
        }

        RectTransform selectedTrans = runItems[run - 1].item.GetComponent<RectTransform>();
        hopikoMarker.position = new Vector3(selectedTrans.position.x, selectedTrans.position.y, 0);

        Statistics.RunStatistic tStat = Statistics.instance.GetRunStatistic(stageSelected, run);

        completeIcon.color = (tStat.Complete && !flashRun) ? Color.white : Color.clear;
        completeIconBkg.color = (tStat.Complete && !flashRun) ? stripIconOnBg : buttonTextAlphad;

        parredIcon.color = (tStat.parred && !flashRun) ? Color.white : Color.clear;
        parredIconBkg.color = (tStat.parred && !flashRun) ? stripIconOnBg : buttonTextAlphad;

        // The gameboy medal panel is hidden for the Bonus run only.
        gameboyIcon.transform.parent.gameObject.SetActive(!(run == 11));
        gameboyIcon.color = (tStat.gameboy && !flashRun) ? Color.white : buttonTextAlphad;
        gameboyIconBkg.color = (tStat.gameboy && !flashRun) ? stripIconOnBg : Color.clear;
        
        clockIcon.color = (tStat.Complete) ? Color.white : buttonTextAlphad;
        bestTimeText.color = Color.white;
        bestTimeText.text = (tStat.Complete) ? GameplayUI.gameplayUI.GetFormattedClock(tStat.bestTime) : "--:--:--";
        

        // A run with no deaths that is not complete shows "---" with a dimmed icon. A completed
        // run with zero deaths still shows "0".
        deathIcon.color = ((tStat.numberOfDeaths > 0) || (tStat.Complete)) ? deathX : deathXAlphad;
        deathText.color = deathX;
        deathText.text =(((tStat.numberOfDeaths > 0) || (tStat.Complete)) ? tStat.numberOfDeaths.ToString() : "---");
        
        // The global rank is shown for the Speedrun entry only.
        if (run != 13)
        {
            rankIcon.color = Color.clear;
            rankText.color = Color.clear;
        }
        else
        {
            rankIcon.color = buttonTextAlphad;
            rankText.color = Color.white;
        }
    }

    /// <summary>
    /// Replaces the placeholder rank text set in UpdateAll. Its colour is left to SelectRun, so the
    /// text stays invisible unless the Speedrun entry is selected.
    /// </summary>
    public void SetGlobalRankText(string txt)
    {
        Debug.Log("SET GLOBAL RANK TXT: " + txt);
		rankText.text = txt;
    }
}
