/*
 * Plays the end-of-run summary as a chain of ten coroutine phases, then waits for the player to
 * continue or leave. Display prepares the screen from the per-level par results and starts phase
 * 1. Each SummaryScreenPhaseN records N in phase and, when it ends, starts phase N+1 by name; the
 * chain runs through an optional end sequence, cheers, level markers, the final rank and up to
 * four unlock popups. Update counts down a short input delay, lets the player jump ahead from
 * phases 2 to 9, and in the last phase sends button presses to ProgressToNextRun or ExitToMenu.
 * Both of those go through Exit, which plays a transition, hides the screen, resets phase to 0 and
 * hands control back to Level. Start must have found every child object before Display is called,
 * because Display and every phase use those references.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Uses UIText to display the Run Complete Screen
public class RunCompleteScreen : MonoBehaviour
{
    // Phases
    private int amountOfPhases = 10;
    /// <summary>
    /// Number of the phase coroutine that is running, or 0 while the screen is not in use. Each
    /// SummaryScreenPhaseN sets it to N on its first line, and Update builds coroutine names from
    /// it to stop and start phases. The number and the method-name suffix must therefore stay in
    /// step.
    /// </summary>
    private int phase = 0;

    // Flag used to halt the process at the end so that player input is respected
    private bool awaitingUserInput = false;

    // Input delay between phases
    private float inputDelay = 0.25f;

    // The whole screen
    GameObject screen;

    // Always one instance
    public static RunCompleteScreen runCompleteScreen;

    // End game popup
    GameObject endGamePopup;
    /// <summary>
    /// The Text versions and the English image versions numbered 1 to 7 show the same steps of the
    /// end sequence. Phase 1 enables one set or the other, depending on Language.language.IsEnglish
    /// when it starts.
    /// </summary>
    Text endGameText1;
    Text endGameText2;
    Text endGameText3;
    Text endGameText4;
    Text endGameText5;
    Text endGameText6;
    Text endGameText7;
    Image endGameTextImage1;
    Image endGameTextImage2;
    Image endGameTextImage3;
    Image endGameTextImage4;
    Image endGameTextImage5;
    Image endGameTextImage6;
    Image endGameTextImage7;
    Image endGameImage1;
    Image endGameImage2;

    //
    // Summary Progress Boxes
    //
    Image[] summaryBoxes = new Image[5];
    /// <summary>
    /// The five summary arrays are parallel: index i is the same progress slot in each. Start fills
    /// them from box i+1, and Display sets them from parredLevels[i].
    /// </summary>
    Image[] summaryMarkers = new Image[5];
    Image[] summaryMarkerBkgs = new Image[5];
    Image[] summaryMarkerBkgFlash = new Image[5];
    /// <summary>
    /// Clip name for each slot, chosen in Display. It is a random squat clip for a level that made
    /// par and an empty string otherwise. Phase 3 plays it when that slot's marker appears.
    /// </summary>
    string[] summaryAudioClip = new string[5];

    //
    // Final Rank And Background
    //
    Image finalRank;
    Image finalRankBkg;
    /// <summary>
    /// Phases 3 and 5 compare the current sprite with the two par sprites by reference to decide
    /// whether to flash or animate. The sprite that Display assigns therefore also carries the par
    /// result.
    /// </summary>
    public Sprite parredMarkerSprite;
    public Sprite completeMarkerSprite;
    public Sprite parredFinalRankSprite;
    public Sprite completeFinalRankSprite;
    Image[] finalRankFlashes = new Image[5];

    //
    // Run Stats
    //
    GameObject runStats;
    public Sprite pcGameboySprite;
    public Sprite ps4GameboySprite;
    public Sprite xboxGameboySprite;
    Image gameboy;
    Text runTimeText;

    //
    // Display Text (also used for the final message -- "new high score" etc.)
    //
    UIText displayText;

    // Jumping Hopiko behind the text
    Animator[] jumpingHopiko = new Animator[3];

    // Cheer Text
    UIText[] cheerText = new UIText[3];
    /// <summary>
    /// Starting positions are read once in Start. Update moves the texts upward during phase 2, and
    /// phase 2 puts them back here before each new display.
    /// </summary>
    RectTransform[] cheerTransform = new RectTransform[3];
    Vector2[] cheerStartingPos = new Vector2[3];

    // Text on the console
    public GameObject continueText;
    UIText consoleClearText;

    // Tint (used on the popups too)
    Image popupTint;

    // New track available popup
    GameObject newTrackPopup;
    /// <summary>
    /// Holds every Graphic below each popup, collected once in Start. The popup phases set them all
    /// to white and then flash them between clear and white.
    /// </summary>
    Graphic[] newTrackPopupGraphics;

    // Hardcore unlocked popup
    GameObject hardcoreUnlockedPopup;
    Graphic[] hardcoreUnlockedPopupGraphics;

    // Speedrun unlocked popup
    GameObject speedrunUnlockedPopup;
    Graphic[] speedrunUnlockedPopupGraphics;

    // Bonus unlocked popup
    GameObject bonusUnlockedPopup;
    Graphic[] bonusUnlockedPopupGraphics;

    // If the gameboy was retreived
    bool gotGameboy = false;

    // Viewed the popup
    bool viewedBonusPopup = false;
    /// <summary>
    /// Both flags last as long as the component, so they carry over from run to run until
    /// ResetViewedPopups clears them. The hardcore/speedrun flag is set in phase 8, not phase 7, so
    /// the speedrun and hardcore popups both appear in the same pass.
    /// </summary>
    bool viewedHardcoreSpeedrunPopup = false;

    /// <summary>
    /// Keeps the first instance in the static field and destroys the GameObject of any later one,
    /// so the whole later object and its children go away, not just this component.
    /// </summary>
    private void Awake()
    {
        if (runCompleteScreen == null)
        {
            runCompleteScreen = this;
        }
        else
        {
            // Immediately destroy another other run completes
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Finds every part of the screen by its hierarchy path. A path that does not match returns
    /// null from FindChild, and the following GetComponent or gameObject access then throws.
    /// </summary>
    private void Start()
    {
        screen = transform.FindChild("Screen").gameObject;

        // End game popup
        endGamePopup = screen.transform.FindChild("END GAME POPUP").gameObject;
        endGameText1 = endGamePopup.transform.FindChild("END GAME TEXT 1").GetComponent<Text>();
        endGameText2 = endGamePopup.transform.FindChild("END GAME TEXT 2").GetComponent<Text>();
        endGameText3 = endGamePopup.transform.FindChild("END GAME TEXT 3").GetComponent<Text>();
        endGameText4 = endGamePopup.transform.FindChild("END GAME TEXT 4").GetComponent<Text>();
        endGameText5 = endGamePopup.transform.FindChild("END GAME TEXT 5").GetComponent<Text>();
        endGameText6 = endGamePopup.transform.FindChild("END GAME TEXT 6").GetComponent<Text>();
        endGameText7 = endGamePopup.transform.FindChild("END GAME TEXT 7").GetComponent<Text>();
        // The English image versions sit one level deeper, under their own container.
        endGameTextImage1 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 1").GetComponent<Image>();
        endGameTextImage2 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 2").GetComponent<Image>();
        endGameTextImage3 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 3").GetComponent<Image>();
        endGameTextImage4 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 4").GetComponent<Image>();
        endGameTextImage5 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 5").GetComponent<Image>();
        endGameTextImage6 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 6").GetComponent<Image>();
        endGameTextImage7 = endGamePopup.transform.FindChild("END GAME ENGLISH TEXT IMAGES/END GAME TEXT IMAGE 7").GetComponent<Image>();
        endGameImage1 = endGamePopup.transform.FindChild("END GAME IMAGE 1").GetComponent<Image>();
        endGameImage2 = endGamePopup.transform.FindChild("END GAME IMAGE 2").GetComponent<Image>();


        //
        // Summary Progress Boxes
        //

        summaryMarkerBkgs[0] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 1/SUMMARY PROGRESS MARKER 1 BKG").GetComponent<Image>();
        summaryMarkerBkgFlash[0] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 1/SUMMARY PROGRESS MARKER 1 BKG/SUMMARY PROGRESS MARKER 1 BKG FLASH").GetComponent<Image>();
        summaryMarkers[0] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 1/SUMMARY PROGRESS MARKER 1").GetComponent<Image>();
        summaryBoxes[0] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 1/SUMMARY PROGRESS BOX 1").GetComponent<Image>();

        summaryMarkerBkgs[1] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 2/SUMMARY PROGRESS MARKER 2 BKG").GetComponent<Image>();
        summaryMarkerBkgFlash[1] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 2/SUMMARY PROGRESS MARKER 2 BKG/SUMMARY PROGRESS MARKER 1 BKG FLASH").GetComponent<Image>();
        summaryMarkers[1] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 2/SUMMARY PROGRESS MARKER 2").GetComponent<Image>();
        summaryBoxes[1] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 2/SUMMARY PROGRESS BOX 2").GetComponent<Image>();

        summaryMarkerBkgs[2] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 3/SUMMARY PROGRESS MARKER 3 BKG").GetComponent<Image>();
        summaryMarkerBkgFlash[2] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 3/SUMMARY PROGRESS MARKER 3 BKG/SUMMARY PROGRESS MARKER 1 BKG FLASH").GetComponent<Image>();
        summaryMarkers[2] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 3/SUMMARY PROGRESS MARKER 3").GetComponent<Image>();
        summaryBoxes[2] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 3/SUMMARY PROGRESS BOX 3").GetComponent<Image>();

        summaryMarkerBkgs[3] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 4/SUMMARY PROGRESS MARKER 4 BKG").GetComponent<Image>();
        summaryMarkerBkgFlash[3] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 4/SUMMARY PROGRESS MARKER 4 BKG/SUMMARY PROGRESS MARKER 1 BKG FLASH").GetComponent<Image>();
        summaryMarkers[3] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 4/SUMMARY PROGRESS MARKER 4").GetComponent<Image>();
        summaryBoxes[3] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 4/SUMMARY PROGRESS BOX 4").GetComponent<Image>();

        summaryMarkerBkgs[4] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 5/SUMMARY PROGRESS MARKER 5 BKG").GetComponent<Image>();
        summaryMarkerBkgFlash[4] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 5/SUMMARY PROGRESS MARKER 5 BKG/SUMMARY PROGRESS MARKER 1 BKG FLASH").GetComponent<Image>();
        summaryMarkers[4] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 5/SUMMARY PROGRESS MARKER 5").GetComponent<Image>();
        summaryBoxes[4] = screen.transform.FindChild("SUMMARY PROGRESS MARKERS/SUMMARY PROGRESS BOX 5/SUMMARY PROGRESS BOX 5").GetComponent<Image>();

        //
        // Final Rank and Bkg
        //
        finalRank = screen.transform.FindChild("FINAL RANK IMAGE").GetComponent<Image>();
        finalRankBkg = screen.transform.FindChild("FINAL RANK IMAGE BKG").GetComponent<Image>();

        // Looks up the flash images named with suffixes 1 to 5; the loop count matches the
        // five-element array.
        for (int i = 0; i < 5; i++)
            finalRankFlashes[i] = screen.transform.FindChild("FINAL RANK IMAGE BKG FLASH " + (i + 1)).GetComponent<Image>();

        //
        // Run Stats
        //
        runStats = screen.transform.FindChild("RUN STATS").gameObject;
        runTimeText = runStats.transform.FindChild("TIME/RUN TIME TEXT").GetComponent<Text>();
        gameboy = runStats.transform.FindChild("GAMEBOY ICON").GetComponent<Image>();

        // Set gameboy asset depending on platform target:

        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4)
        {
            // PS4 Gameboy
            gameboy.sprite = ps4GameboySprite;
            // The console icons are set to unit scale, while the PC branch keeps the scale already
            // set on the object.
            gameboy.rectTransform.localScale = Vector3.one;
        }
        else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO)
        {
            // Xbox Gameboy
            gameboy.sprite = xboxGameboySprite;
            gameboy.rectTransform.localScale = Vector3.one;
        }
        else
        {
            // PC Gameboy
            gameboy.sprite = pcGameboySprite;
        }

        // Display text
        displayText = screen.transform.FindChild("DISPLAY TEXT").GetComponent<UIText>();

        // Jumping Hopiko and Cheer Texts
        for (int i = 0; i < jumpingHopiko.Length; i++)
        {
            // GetComponentInChildren lets the Animator sit on the named object or below it. The
            // same index pairs each Hopiko with a cheer text, so there must be exactly three of
            // each.
            jumpingHopiko[i] = screen.transform.FindChild("JUMPING HOPIKO " + (i + 1)).GetComponentInChildren<Animator>();

            cheerText[i] = screen.transform.FindChild("CHEER TEXT " + (i + 1)).GetComponent<UIText>();
            cheerTransform[i] = cheerText[i].GetComponent<RectTransform>();
            cheerStartingPos[i] = cheerTransform[i].anchoredPosition;
        }

        // Text on the console
        consoleClearText = screen.transform.FindChild("CONSOLE CLEAR TEXT").GetComponent<UIText>();

        //
        // For the popup
        //
        popupTint = screen.transform.FindChild("POPUP TINT").GetComponent<Image>();

        // New track available popup
        newTrackPopup = screen.transform.FindChild("NEW TRACK POPUP").gameObject;
        // The tint Image is shared by all four popups; each popup's graphics are gathered here so
        // its flash loop can recolour all of them at once.
        newTrackPopupGraphics = newTrackPopup.GetComponentsInChildren<Graphic>();

        // Hardcore / Speedrun unlocked popups
        hardcoreUnlockedPopup = screen.transform.FindChild("HARDCORE UNLOCKED POPUP").gameObject;
        hardcoreUnlockedPopupGraphics = hardcoreUnlockedPopup.GetComponentsInChildren<Graphic>();

        speedrunUnlockedPopup = screen.transform.FindChild("SPEEDRUN UNLOCKED POPUP").gameObject;
        speedrunUnlockedPopupGraphics = speedrunUnlockedPopup.GetComponentsInChildren<Graphic>();

        // Bonus unlocked popup
        bonusUnlockedPopup = screen.transform.FindChild("BONUS UNLOCKED POPUP").gameObject;
        bonusUnlockedPopupGraphics = bonusUnlockedPopup.GetComponentsInChildren<Graphic>();
    }

    /// <summary>
    /// Drives skipping and the final choice. While phase is 0 and awaitingUserInput is false,
    /// neither branch below does anything.
    /// </summary>
    private void Update()
    {
        // While the delay is positive, each frame only counts it down and ignores input. Display
        // resets it to 0.25, so presses in the first quarter second after the screen appears are
        // dropped.
        if (inputDelay > 0)
        {
            inputDelay -= Time.deltaTime;
            return;
        }

        // Await user input at the end
        if (awaitingUserInput)
        {
            // This branch is only reached after phase 10 or the replay path sets the flag. South
            // continues and East leaves for the menu. Exit clears the flag on its first frame, so
            // a second press cannot start a second exit.
            if (InputController.SouthDown)
                ProgressToNextRun();
            else
            if (InputController.EastDown)
                ExitToMenu();
        }
        else
        {
            // All but the final phase can be skipped by button press
            if (phase > 1 && phase < amountOfPhases)
            {
                // Move cheer texts
                if (phase == 2)
                {
                    for (int i = 0; i < cheerTransform.Length; i++)
                    {
                        // Moves the texts up at 50 units per second, independent of frame rate,
                        // and only while phase 2 is running. Over phase 2's 3-second wait that is
                        // about 150 units.
                        cheerTransform[i].anchoredPosition += new Vector2(0, 50 * Time.deltaTime);
                    }
                }

                // A press stops the running phase by name and starts the next one. StartCoroutine
                // runs the new phase up to its first yield straight away, so phase is already
                // updated before the next frame. Each phase hides the previous popup and phase 4
                // re-lights all markers, so a skip leaves nothing half-shown. Phase 1 is outside
                // the range check, so the end sequence always plays in full.
                if (InputController.SouthDown || InputController.MouseDown)
                {
                    // Kill current phase
                    StopCoroutine("SummaryScreenPhase" + (phase).ToString());

                    // Activate new phase
                    StartCoroutine("SummaryScreenPhase" + (phase + 1).ToString());
                }
            }
        }
    }

    /// <summary>
    /// Uses the same condition that phase 10 uses to show only the central back button. In
    /// alternate mode, runs 10 and 11, tutorial and demo, the confirm button therefore leads to the
    /// menu rather than the next run. Keep the two conditions identical.
    /// </summary>
    public void ProgressToNextRun()
    {
        if (Level.level.AlternateMode || Level.level.CurrentRun == 10 || Level.level.CurrentRun == 11 || Level.level.TutorialMode || DeveloperSettings.isDemo)
        {
            StartCoroutine(Exit(true));
        }
        else
        {
            StartCoroutine(Exit(false));
        }
    }

    /// <summary>
    /// Returns to the menu through the shared Exit path. It does nothing unless the screen is
    /// waiting for input.
    /// </summary>
    public void ExitToMenu()
    {
        StartCoroutine(Exit(true));
    }

    /// <summary>
    /// Sets the replay flag so that Exit(false) calls ResetRun instead of ContinueToNextRun. The
    /// next Display call sees the flag, clears it and goes straight back to the waiting state.
    /// </summary>
    public void ShowReplay()
    {
        if (Level.level.AlternateMode)
            return;

        Level.level.IsReplayMode = true;
        StartCoroutine(Exit(false));
    }

    /// <summary>
    /// Resets every part of the screen for a new result and then starts the phase chain.
    /// parredLevels[i] says whether level i made par and must have at most five entries.
    /// _gotGameboy dims or lights the icon. alternateParredAll chooses the rank in alternate mode
    /// only.
    /// </summary>
    public void Display(bool[] parredLevels, bool _gotGameboy, bool alternateParredAll = false)
    {
        // Set HUD tint on
        HopikoMenu.menu.FullScreenTint = true;

        // No current menus activate
        HopikoMenu.menu.CurrentMenuDisplay(false);

        // Input delay
        inputDelay = 0.25f;

        // If a replay, do not activate screen, skip to phase 10
        if (Level.level.IsReplayMode)
        {
            // After a replay the screen is shown again as Exit left it, without rebuilding it. The
            // children keep their phase-10 state, and input is accepted at once.
            Level.level.IsReplayMode = false;
            HopikoMenu.menu.DisplayReplayUI(false);

            // Activate the object
            screen.SetActive(true);

            // Phase 10 is outside Update's skip range, so no phase advances here. Displaying stays
            // true and only the final input handling runs.
            phase = amountOfPhases;

            awaitingUserInput = true;

            return;
        }

        // Set the time text
        runTimeText.text = ( "  " + GameplayUI.gameplayUI.CurrentRunTimeFormatted);

        // Shared colours
        finalRankBkg.color = ColorSchemes.colorSchemes.GetColor("mapParBg", true);

        // Turn the final rank images off
        finalRankBkg.enabled = false;
        finalRank.enabled = false;
        // Starts from the par rank. It is replaced by the complete rank below when any level
        // missed par, or in alternate mode when alternateParredAll is false.
        finalRank.sprite = parredFinalRankSprite;

        // No console input check answer
        continueText.SetActive(false);

        // The runStats can be opened, but hidden to be set active at the right time during the animation
        // apart from in a replay where they are left hidden
        gameboy.gameObject.SetActive(Level.level.CurrentRun != 11);
        // gotGameboy is kept for phase 3, which plays the switch-on sound only when it is true.
        // When it is false, the icon here is drawn in the button colour at alpha 0.4.
        gotGameboy = _gotGameboy;
        gameboy.color = ColorSchemes.colorSchemes.GetColor("button", true);

        if (!gotGameboy)
            gameboy.color = new Color(gameboy.color.r, gameboy.color.g, gameboy.color.b, 0.4f);

        // Run stats hidden for now
        runStats.SetActive(false);

        // Stays true unless a false entry is found. It therefore stays true in alternate mode and
        // when parredLevels is empty. For example, {true, true, false, true, true} sets it to
        // false at index 2.
        bool perfectRun = true;

        if (!Level.level.AlternateMode)
        {
            // Summary Progress Boxes
            for (int i = 0; i < parredLevels.Length; i++)
            {
                // Hide all of the markers to be illuminated later
                summaryMarkers[i].color = Color.clear;
                // Indexes the five-slot arrays with parredLevels' index. More than five entries
                // throws IndexOutOfRangeException; with fewer, the loop leaves the later slots
                // untouched.
                summaryBoxes[i].color = Color.clear;

                // Generate a marker image depending on whether or not the run scored a par for that level
                if (parredLevels[i])
                {
                    // Par score
                    summaryMarkers[i].sprite = parredMarkerSprite;
                    // Markers that made par take the par background colour read from finalRankBkg.
                    // That is why the colour is set before this loop and only switched to the
                    // transition colour after it. Alpha 0 hides the background until phase 3
                    // raises it.
                    summaryMarkerBkgs[i].color = new Color(finalRankBkg.color.r, finalRankBkg.color.g, finalRankBkg.color.b, 0);

                    // Random.Range with int bounds excludes the upper bound, so this gives squat01
                    // or squat02.
                    summaryAudioClip[i] = "squat0" + UnityEngine.Random.Range(1, 3);
                }
                else
                {
                    // No par score
                    perfectRun = false;

                    summaryMarkers[i].sprite = completeMarkerSprite;
                    summaryMarkerBkgs[i].color = new Color(ColorSchemes.colorSchemes.GetColor("transition", true).r, ColorSchemes.colorSchemes.GetColor("transition", true).g, ColorSchemes.colorSchemes.GetColor("transition", true).b, 0);

                    // Slots that missed par get an empty clip name, which phase 3 still passes to
                    // PlayClip.
                    summaryAudioClip[i] = "";
                }
            }
        }
        else
        {
            // Turn data off for alt mode
            for (int i = 0; i < 5; i++)
            {
                // Alternate mode has no per-level data, so all five slots stay clear. Phases 3 and
                // 4 also skip their marker work in this mode.
                summaryBoxes[i].color = Color.clear;
                summaryMarkers[i].color = Color.clear;
                summaryMarkerBkgs[i].color = Color.clear;
            }

            // Different icon for alt mode, no par mechanic
            if (!alternateParredAll)
            {
                // With no par data, the rank depends only on alternateParredAll: true keeps the
                // par sprite and colour, and false gives the complete rank.
                finalRank.sprite = completeFinalRankSprite;
                finalRankBkg.color = ColorSchemes.colorSchemes.GetColor("transition", true);
            }
        }

        // Not a perfect run
        if (!perfectRun)
        {
            finalRank.sprite = completeFinalRankSprite;
            finalRankBkg.color = ColorSchemes.colorSchemes.GetColor("transition", true);
        }

        // Set the final rank flash up with the correct colour - has to be before the animation
        for (int i = 0; i < finalRankFlashes.Length; i++)
        {
            // Flashes start at zero scale and take the final background colour. This loop runs
            // after every colour choice above, so par and complete ranks get matching flashes.
            finalRankFlashes[i].rectTransform.localScale = new Vector3(0, 0, 1);
            finalRankFlashes[i].color = finalRankBkg.color;
        }

        // Turn popups off
        newTrackPopup.SetActive(false);
        // All popups start hidden. Phases 6 to 9 turn each one on only when its unlock check
        // passes.
        hardcoreUnlockedPopup.SetActive(false);
        speedrunUnlockedPopup.SetActive(false);
        bonusUnlockedPopup.SetActive(false);

        endGamePopup.SetActive(false);

        // Runs synchronously up to its first yield. When Display returns, phase is therefore 1, or
        // already 2 if no end sequence is due.
        StartCoroutine("SummaryScreenPhase1");
    }

    /// <summary>
    /// Shows the screen and, if Statistics asks for it, plays the one-off end sequence before
    /// handing over to phase 2.
    /// </summary>
    IEnumerator SummaryScreenPhase1()
    {
        phase = 1;

        // Activate screen
        screen.SetActive(true);

        if (Statistics.instance.viewEndSequence)
        {
            displayText.gameObject.SetActive(false);
            consoleClearText.gameObject.SetActive(false);

            // Show a tint on the full screen
            popupTint.GetComponent<Animator>().Play("FadeIn");

            // The language is read once, so the sequence uses a single set of steps from start to
            // finish.
            bool EnglishFlag = Language.language.IsEnglish; 

            // With the half-second fades at both ends, the full sequence takes 17 seconds: 0.5 +
            // 1.5 + 1.5 + 1.5 + 2 + 1.5 + 2 + 1.5 + 4.5 + 0.5.
            yield return new WaitForSeconds(0.5f);

            // Lauch end sequence ==============================================================
            // Activate popup
            endGamePopup.SetActive(true);

            if (EnglishFlag)
            {
                endGameTextImage1.enabled = true;
                AudioManager.PlayClip("squat01");
                yield return new WaitForSeconds(1.5f);

                endGameTextImage2.enabled = true;
                AudioManager.PlayClip("squat02");
                yield return new WaitForSeconds(1.5f);

                endGameTextImage3.enabled = true;
                AudioManager.PlayClip("squat01");
                yield return new WaitForSeconds(1.5f);

                endGameTextImage4.enabled = true;
                AudioManager.PlayClip("gameBoySwitchOn");
                yield return new WaitForSeconds(2f);

                // The first four lines are cleared together before the picture steps begin.
                endGameTextImage1.enabled = false;
                endGameTextImage2.enabled = false;
                endGameTextImage3.enabled = false;
                endGameTextImage4.enabled = false;

                endGameImage1.enabled = true;
                AudioManager.PlayClip("squat01");
                yield return new WaitForSeconds(1.5f);

                endGameImage1.enabled = false;
                endGameImage2.enabled = true;
                endGameTextImage5.enabled = true;
                AudioManager.PlayClip("bossHurt02");

                yield return new WaitForSeconds(2f);

                endGameTextImage6.enabled = true;
                AudioManager.PlayClip("gameBoySwitchOn");

                yield return new WaitForSeconds(1.5f);
                // imageBoom
                endGameImage2.enabled = false;
                endGameTextImage5.enabled = false;
                endGameTextImage6.enabled = false;
                endGameTextImage7.enabled = true;
                AudioManager.PlayClip("explode01");

                yield return new WaitForSeconds(4.5f);
                // imageBoom
                endGameTextImage6.enabled = false;
                endGameTextImage7.enabled = false;
            }
            else
            {
                endGameText1.enabled = true;
                AudioManager.PlayClip("squat01");
                yield return new WaitForSeconds(1.5f);

                endGameText2.enabled = true;
                AudioManager.PlayClip("squat02");
                yield return new WaitForSeconds(1.5f);

                endGameText3.enabled = true;
                AudioManager.PlayClip("squat01");
                yield return new WaitForSeconds(1.5f);

                endGameText4.enabled = true;
                AudioManager.PlayClip("gameBoySwitchOn");
                yield return new WaitForSeconds(2f);

                endGameText1.enabled = false;
                endGameText2.enabled = false;
                endGameText3.enabled = false;
                endGameText4.enabled = false;

                endGameImage1.enabled = true;
                AudioManager.PlayClip("squat01");
                yield return new WaitForSeconds(1.5f);

                endGameImage1.enabled = false;
                endGameImage2.enabled = true;
                endGameText5.enabled = true;
                AudioManager.PlayClip("bossHurt02");

                yield return new WaitForSeconds(2f);

                endGameText6.enabled = true;
                AudioManager.PlayClip("gameBoySwitchOn");

                yield return new WaitForSeconds(1.5f);
                // imageBoom
                endGameImage2.enabled = false;
                endGameText5.enabled = false;
                endGameText6.enabled = false;
                endGameText7.enabled = true;
                AudioManager.PlayClip("explode01");

                yield return new WaitForSeconds(4.5f);
                // imageBoom
                endGameText6.enabled = false;
                endGameText7.enabled = false;
            }

            // Called only after the whole sequence has played, because Update never skips phase 1.
            Statistics.instance.ViewedEndSequence();

            // Hide the tint
            popupTint.GetComponent<Animator>().Play("FadeOut");

            // Gives the tint its fade-out time before the cheers start.
            yield return new WaitForSeconds(0.5f);
        }

        // Phase 1 starts phase 2 itself. Without the end sequence this happens in the same frame
        // that Display was called.
        StartCoroutine("SummaryScreenPhase2");
    }

    /// <summary>
    /// Starts the celebration: randomised Hopiko jumps, cheer texts and the main message, held for
    /// 3 seconds.
    /// </summary>
    IEnumerator SummaryScreenPhase2()
    {
        phase = 2;

        // Initialize Jumping Hopiko and Cheer Texts
        for (int i = 0; i < jumpingHopiko.Length; i++)
        {
            jumpingHopiko[i].playbackTime = UnityEngine.Random.Range(jumpingHopiko[i].recorderStartTime, jumpingHopiko[i].recorderStopTime);
            // Starting the Jump state at a random normalised time between 0 and 0.75 keeps the
            // three Hopikos out of step.
            jumpingHopiko[i].Play("Jump", -1, UnityEngine.Random.Range(0f, 0.75f));

            Image[] jumpingHopikoLayers = jumpingHopiko[i].GetComponentsInChildren<Image>();
            for (int j = 0; j < jumpingHopikoLayers.Length; j++)
            {
                // Colours each child Image by its order, from playerLayer01 upward; the name
                // pattern assumes single-digit layer numbers.
                jumpingHopikoLayers[j].color = ColorSchemes.colorSchemes.GetColor("playerLayer0" + (j + 1), true);
            }

            // Undoes the upward movement that Update applied during the previous phase 2.
            cheerTransform[i].anchoredPosition = cheerStartingPos[i];
            // Random.Range(1, 5) with ints picks a key from Cheer1 to Cheer4.
            cheerText[i].SetUIText("Cheer" + UnityEngine.Random.Range(1, 5));

            // Play cheers
            cheerText[i].GetComponent<Text>().color = Color.white;
            cheerText[i].GetComponent<Animator>().Play("Cheer Text Display");
            // The float form of Range includes both ends, so each cheer plays at 1.0 to 1.5 times
            // speed.
            cheerText[i].GetComponent<Animator>().speed = UnityEngine.Random.Range(1.0f, 1.5f);
        }

        // Clear console
        consoleClearText.SetUIText("ConsoleClear");
        consoleClearText.GetComponent<Text>().color = ColorSchemes.colorSchemes.GetColor("button", true);

        consoleClearText.gameObject.SetActive(true);

        // Show "RUN COMPLETE!" text
        displayText.SetUIText("RunCompleteMainCheer" + UnityEngine.Random.Range(1, 7));
        displayText.GetComponent<Text>().color = Color.white;
        // The message key above is RunCompleteMainCheer1 to RunCompleteMainCheer6, because the int
        // Range(1, 7) excludes 7.
        displayText.gameObject.SetActive(true);

        // Wait 3 seconds
        yield return new WaitForSeconds(3f);

        // Reached only if phase 2 was not skipped; a skip starts phase 3 from Update instead.
        StartCoroutine("SummaryScreenPhase3");
    }

    /// <summary>
    /// Removes the cheers, shows the run stats and, outside alternate mode, lights the progress
    /// markers one after another.
    /// </summary>
    IEnumerator SummaryScreenPhase3()
    {
        phase = 3;

        // Turn Cheer Texts off
        for (int i = 0; i < cheerText.Length; i++)
        {
            cheerText[i].GetComponent<Animator>().Play("Cheer Text Hide");
        }

        consoleClearText.gameObject.SetActive(false);

        // Gameboy sound
        if (gotGameboy)
            AudioManager.PlayClip("gameBoySwitchOn", false);

        // Hide text
        displayText.gameObject.SetActive(false);

        // Activate run stats
        runStats.SetActive(true);

        if (!Level.level.AlternateMode)
        {
            // Turn on empty markers
            for (int i = 0; i < summaryBoxes.Length; i++)
            {
                // StartCoroutine runs this body up to the 0.5-second wait at once. The boxes are
                // therefore always white before a skip can reach phase 4, which only re-lights the
                // markers.
                summaryBoxes[i].color = Color.white;
            }

            // The markers appear 0.4, 0.2, 0.1 and 0.1 seconds apart after this wait, so the fifth
            // lights 1.3 seconds into the phase.
            yield return new WaitForSeconds(0.5f);

            // Turn individual level markers on

            // Level 1
            summaryMarkers[0].color = Color.white;
            // Raising the background alpha reveals the colour chosen in Display. Only markers that
            // made par, matched by sprite reference, play the flash animation.
            summaryMarkerBkgs[0].ImageAlpha(1);
            if (summaryMarkers[0].sprite == parredMarkerSprite)
                summaryMarkerBkgs[0].GetComponent<Animator>().Play("SummaryProgressBoxFlash");
            AudioManager.PlayClip(summaryAudioClip[0], false);

            yield return new WaitForSeconds(0.4f);
            // Level 2
            summaryMarkers[1].color = Color.white;
            summaryMarkerBkgs[1].ImageAlpha(1);
            if (summaryMarkers[1].sprite == parredMarkerSprite)
                summaryMarkerBkgs[1].GetComponent<Animator>().Play("SummaryProgressBoxFlash");
            AudioManager.PlayClip(summaryAudioClip[1], false);

            yield return new WaitForSeconds(0.2f);
            // Level 3
            summaryMarkers[2].color = Color.white;
            summaryMarkerBkgs[2].ImageAlpha(1);
            if (summaryMarkers[2].sprite == parredMarkerSprite)
                summaryMarkerBkgs[2].GetComponent<Animator>().Play("SummaryProgressBoxFlash");
            AudioManager.PlayClip(summaryAudioClip[2], false);

            yield return new WaitForSeconds(0.1f);
            // Level 4
            summaryMarkers[3].color = Color.white;
            summaryMarkerBkgs[3].ImageAlpha(1);
            if (summaryMarkers[3].sprite == parredMarkerSprite)
                summaryMarkerBkgs[3].GetComponent<Animator>().Play("SummaryProgressBoxFlash");
            AudioManager.PlayClip(summaryAudioClip[3], false);

            yield return new WaitForSeconds(0.1f);
            // Level 5
            summaryMarkers[4].color = Color.white;
            summaryMarkerBkgs[4].ImageAlpha(1);
            if (summaryMarkers[4].sprite == parredMarkerSprite)
                summaryMarkerBkgs[4].GetComponent<Animator>().Play("SummaryProgressBoxFlash");
            AudioManager.PlayClip(summaryAudioClip[4], false);
        }

        // In alternate mode this phase has no yield, so phases 3 and 4 and the start of phase 5
        // run within a single frame.
        StartCoroutine("SummaryScreenPhase4");
    }

    /// <summary>
    /// Makes sure every marker is lit, then holds for one second outside alternate mode.
    /// </summary>
    IEnumerator SummaryScreenPhase4()
    {
        phase = 4;

        if (!Level.level.AlternateMode)
        {
            // Repeats phase 3's final state, so skipping phase 3 part-way still shows all five
            // markers.
            summaryMarkers[0].color = Color.white;
            summaryMarkerBkgs[0].ImageAlpha(1);
            summaryMarkers[1].color = Color.white;
            summaryMarkerBkgs[1].ImageAlpha(1);
            summaryMarkers[2].color = Color.white;
            summaryMarkerBkgs[2].ImageAlpha(1);
            summaryMarkers[3].color = Color.white;
            summaryMarkerBkgs[3].ImageAlpha(1);
            summaryMarkers[4].color = Color.white;
            summaryMarkerBkgs[4].ImageAlpha(1);

            // Pause
            yield return new WaitForSeconds(1f);
        }

        // In alternate mode there is no pause here, so the rank follows straight away.
        StartCoroutine("SummaryScreenPhase5");
    }

    /// <summary>
    /// Replaces the progress markers with the final rank.
    /// </summary>
    IEnumerator SummaryScreenPhase5()
    {
        phase = 5;

        // Turn Summary Progress Markers off
        for (int i = 0; i < summaryBoxes.Length; i++)
        {
            summaryBoxes[i].color = Color.clear;
        }

        for (int i = 0; i < summaryMarkers.Length; i++)
        {
            summaryMarkers[i].color = Color.clear;
            summaryMarkerBkgs[i].color = Color.clear;
        }

        // Animate the final rank in
        finalRank.enabled = true;
        finalRankBkg.enabled = true;

        // Only the par rank plays the sound and the FinalRankImage animation; the complete rank is
        // simply enabled.
        if (finalRank.sprite == parredFinalRankSprite)
        {
            AudioManager.PlayClip("runParred0", 3, false, false, null);
            screen.GetComponent<Animator>().Play("FinalRankImage");

            // The par rank waits 0.75 seconds in total and the complete rank 0.5.
            yield return new WaitForSeconds(0.25f);
        }

        // Pause
        yield return new WaitForSeconds(0.5f);

        StartCoroutine("SummaryScreenPhase6");
    }

    /// <summary>
    /// Shows the bonus popup once when the unlock check passes for the current stage with 11.
    /// </summary>
    IEnumerator SummaryScreenPhase6()
    {
        phase = 6;

        // Setting the flag before the first yield means that skipping this phase still marks the
        // popup as seen.
        if (!viewedBonusPopup && HopikoMenu.menu.CheckRunToUnlock(new Vector2(Level.level.CurrentStage, 11)))
        {
            viewedBonusPopup = true;

            // If tint is off, show a tint on the full screen
            if (popupTint.color.a < 0.5f)
                popupTint.GetComponent<Animator>().Play("FadeIn");

            // The tint fades in only if it is not already mostly visible, so popups that follow
            // one another do not restart the fade.
            yield return new WaitForSeconds(0.5f);

            bonusUnlockedPopup.SetActive(true);

            for (int i = 0; i < bonusUnlockedPopupGraphics.Length; i++)
            {
                bonusUnlockedPopupGraphics[i].color = Color.white;
            }

            // Toggles every 0.05 seconds for 2 seconds, about 40 toggles. The first toggle clears
            // the graphics, and the loop can end on either state; the next phase deactivates the
            // popup whatever its state.
            float timeToStop = Time.time + 2f;

            int tocker = 0;
            while (Time.time < timeToStop)
            {
                yield return new WaitForSeconds(0.05f);
                for (int i = 0; i < bonusUnlockedPopupGraphics.Length; i++)
                {
                    bonusUnlockedPopupGraphics[i].color = (tocker == 0) ? Color.clear : Color.white;
                }

                // Alternates between 0 and 1 to choose the colour for the next toggle.
                tocker = (tocker == 0) ? 1 : 0;
            }
        }

        StartCoroutine("SummaryScreenPhase7");
    }

    /// <summary>
    /// Shows the speedrun popup for the same unlock check, with the current stage and 12.
    /// </summary>
    IEnumerator SummaryScreenPhase7()
    {
        phase = 7;

        // Hide Bonus popup
        bonusUnlockedPopup.SetActive(false);

        // Only reads the shared flag, so phase 8 still passes the same check and shows the
        // hardcore popup next.
        if (!viewedHardcoreSpeedrunPopup && HopikoMenu.menu.CheckRunToUnlock(new Vector2(Level.level.CurrentStage, 12)))
        {
            // If tint is off, show a tint on the full screen
            if (popupTint.color.a < 0.5f)
                popupTint.GetComponent<Animator>().Play("FadeIn");

            yield return new WaitForSeconds(0.5f);

            speedrunUnlockedPopup.SetActive(true);

            for (int i = 0; i < speedrunUnlockedPopupGraphics.Length; i++)
            {
                speedrunUnlockedPopupGraphics[i].color = Color.white;
            }

            float timeToStop = Time.time + 2f;

            int tocker = 0;
            while (Time.time < timeToStop)
            {
                yield return new WaitForSeconds(0.05f);
                for (int i = 0; i < speedrunUnlockedPopupGraphics.Length; i++)
                {
                    speedrunUnlockedPopupGraphics[i].color = (tocker == 0) ? Color.clear : Color.white;
                }

                tocker = (tocker == 0) ? 1 : 0;
            }
        }

        StartCoroutine("SummaryScreenPhase8");
    }

    /// <summary>
    /// Shows the hardcore popup for the same unlock as phase 7.
    /// </summary>
    IEnumerator SummaryScreenPhase8()
    {
        phase = 8;

        // Hide Speedrun popup
        speedrunUnlockedPopup.SetActive(false);

        // Sets the shared flag before its first yield, so a skip here still suppresses both popups
        // on later displays until ResetViewedPopups.
        if (!viewedHardcoreSpeedrunPopup && HopikoMenu.menu.CheckRunToUnlock(new Vector2(Level.level.CurrentStage, 12)))
        {
            viewedHardcoreSpeedrunPopup = true;

            // If tint is off, show a tint on the full screen
            if (popupTint.color.a < 0.5f)
                popupTint.GetComponent<Animator>().Play("FadeIn");

            yield return new WaitForSeconds(0.5f);

            hardcoreUnlockedPopup.SetActive(true);

            for (int i = 0; i < hardcoreUnlockedPopupGraphics.Length; i++)
            {
                hardcoreUnlockedPopupGraphics[i].color = Color.white;
            }

            float timeToStop = Time.time + 2f;

            int tocker = 0;
            while (Time.time < timeToStop)
            {
                yield return new WaitForSeconds(0.05f);
                for (int i = 0; i < hardcoreUnlockedPopupGraphics.Length; i++)
                {
                    hardcoreUnlockedPopupGraphics[i].color = (tocker == 0) ? Color.clear : Color.white;
                }

                tocker = (tocker == 0) ? 1 : 0;
            }
        }

        StartCoroutine("SummaryScreenPhase9");
    }

    /// <summary>
    /// Shows the new-track popup when AudioManager reports that tracks were unlocked.
    /// </summary>
    IEnumerator SummaryScreenPhase9()
    {
        phase = 9;

        // Hide Hardcore popup
        hardcoreUnlockedPopup.SetActive(false);

        // Has no viewed flag. It is evaluated whenever phase 9 starts, including when the phase is
        // reached by skipping.
        if (AudioManager.audioManager.UnlockNewTracks())
        {
            // If tint is off, show a tint on the full screen
            if (popupTint.color.a < 0.5f)
                popupTint.GetComponent<Animator>().Play("FadeIn");

            yield return new WaitForSeconds(0.5f);

            newTrackPopup.SetActive(true);

            for (int i = 0; i < newTrackPopupGraphics.Length; i++)
            {
                newTrackPopupGraphics[i].color = Color.white;
            }

            float timeToStop = Time.time + 2f;

            int tocker = 0;
            while (Time.time < timeToStop)
            {
                yield return new WaitForSeconds(0.05f);
                for (int i = 0; i < newTrackPopupGraphics.Length; i++)
                {
                    newTrackPopupGraphics[i].color = (tocker == 0)? Color.clear : Color.white;
                }

                tocker = (tocker == 0) ? 1 : 0;
            }
        }

        StartCoroutine("SummaryScreenPhase10");
    }

    /// <summary>
    /// Ends the sequence: clears the popups and tint, shows the button prompts and starts accepting
    /// input.
    /// </summary>
    IEnumerator SummaryScreenPhase10()
    {
        phase = 10;

        // Hide New Track popup
        newTrackPopup.SetActive(false);

        // Fades out only a tint that a popup phase turned on; otherwise the tint is left alone.
        if (popupTint.color.a > 0.5f)
            popupTint.GetComponent<Animator>().Play("FadeOut");

        // No pause
        yield return 0;

        // Show text on the console
        continueText.SetActive(true);

        // Show only Central Back Button on alt mode, Back / Play Button on normal mode

        if (Level.level.AlternateMode || Level.level.CurrentRun == 10 || Level.level.CurrentRun == 11 || Level.level.TutorialMode || DeveloperSettings.isDemo)
        {
            // The layout matches the routing in ProgressToNextRun: a single central back button
            // when only the menu is possible, and play and back buttons otherwise.
            continueText.transform.FindChild("PLAY BUTTON").gameObject.SetActive(false);
            continueText.transform.FindChild("BACK BUTTON").gameObject.SetActive(false);
            continueText.transform.FindChild("CENTRAL BACK BUTTON").gameObject.SetActive(true);
        }
        else
        {
            continueText.transform.FindChild("PLAY BUTTON").gameObject.SetActive(true);
            continueText.transform.FindChild("BACK BUTTON").gameObject.SetActive(true);
            continueText.transform.FindChild("CENTRAL BACK BUTTON").gameObject.SetActive(false);
        }

        // Start listening for input
        awaitingUserInput = true;
    }

    /// <summary>
    /// Leaves the screen only from the waiting state. toMenu chooses between the menu and the next
    /// run, or a replay reset.
    /// </summary>
    IEnumerator Exit(bool toMenu)
    {
        // The flag is cleared before the first yield, so extra calls made during the transition do
        // nothing.
        if (awaitingUserInput)
        {
            awaitingUserInput = false;

            // Waits one frame after starting the transition so that its clip is playing, then
            // waits the clip's length before hiding the screen underneath it.
            HopikoMenu.menu.PlayTransition("Full Screen Transition Left A");

            // No pause
            yield return 0;

            // Wait for the hopiko menu to convert.
            yield return new WaitForSeconds(HopikoMenu.menu.TransitionCurrentClipLength());

            // Turn tint off
            HopikoMenu.menu.FullScreenTint = false;

            // Turn off the screen
            screen.SetActive(false);

            // Clearing phase makes Displaying false and keeps Update from treating later presses
            // as skips.
            phase = 0;

            // Two more frames pass after the screen is hidden before Level changes state.
            yield return StartCoroutine(Helpers.WaitFrames(2));

            if (toMenu)
            {
                Level.level.ExitToMenu(true);
            }
            else
            {
                // ShowReplay leaves IsReplayMode set, so a replay resets the run instead of
                // advancing to the next one.
                if (!Level.level.IsReplayMode)
                    Level.level.ContinueToNextRun();
                else
                    Level.level.ResetRun();
            }
        }
    }

    /// <summary>
    /// Lets the bonus and hardcore/speedrun popups appear again on a later display.
    /// </summary>
    public void ResetViewedPopups()
    {
        viewedBonusPopup = false;
        viewedHardcoreSpeedrunPopup = false;
    }

    /// <summary>
    /// True from the moment Display returns until Exit finishes its transition, and also throughout
    /// the replay waiting state.
    /// </summary>
    public bool Displaying
    {
        get
        {
            return phase > 0;
        }
    }
}
