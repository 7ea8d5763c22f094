/*
 * Runs the game's menus as a single instance whose children are the screens, one per MenuScreens
 * value. Start waits a frame, loads save data from Statistics, then either starts a developer run
 * directly or builds a background run and opens the home screen. Update turns stick and button
 * input into selection and entering. A stick push moves to the nearest item in that direction, and
 * entering an item starts a run, opens RunSelect or goes to the screen it is named after. Screen
 * changes and run starts are coroutines that set `transitioning` to block input, play the cover
 * animation, swap screens and refresh them. The list of runs to unlock is kept here and copied to
 * Statistics when pushed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class HopikoMenu : MonoBehaviour
{
    /// <summary>
    /// Set by the first menu to wake; any later copy destroys itself.
    /// </summary>
    public static HopikoMenu menu;

    // Each screen is the child object of the same name; Gameplay is the overlay shown during a run
    public enum MenuScreens { Gameplay, StageSelect, RunSelect, DemoSelect, Settings, Statistics }
    /// <summary>
    /// Gameplay means no menu screen is up, which turns off menu input.
    /// </summary>
    public MenuScreens currentMenuScreen = MenuScreens.Gameplay;

    public RunSelectScreen runSelect;
    public SelectableMenuItem[] stageItems = new SelectableMenuItem[0]; // on StageSelect, index = stage (0 = tutorial)
    public SelectableMenuItem[] demoItems = new SelectableMenuItem[0]; // on DemoSelect, one per DeveloperSettings.demoRuns

    /// <summary>
    /// A stage whose unlock is pending, with 0 meaning none. The next StageSelect selects that
    /// stage, then resets this to 0 and pushes it to Statistics.
    /// </summary>
    public int stageToUnlock = 0;

    private Dictionary<MenuScreens, GameObject> screens = new Dictionary<MenuScreens, GameObject>();
    private SettingsScreen settingsScreen;
    private StatisticsScreen statisticsScreen;
    private Text demoPercentageText;

    private Animator transitionAnimator;
    /// <summary>
    /// The last animation played. A screen change skips the cover animation when this already names
    /// one that covers the screen.
    /// </summary>
    private string currentTransition = string.Empty;
    private GameObject fullScreenTint;
    private GameObject replayUI;

    private SelectableMenuItem currentSelected;
    /// <summary>
    /// Pairs of (stage, run). AddRunsToUnlock adds no duplicates.
    /// </summary>
    private List<Vector2> runsToUnlock = new List<Vector2>();
    private GameObject backgroundRun;
    private int selectedStage = 1;
    private bool inputLockedOverride;
    private bool transitioning;
    /// <summary>
    /// A clip name that plays once when the south button or the mouse is released, then is cleared.
    /// </summary>
    private string audioOnInputUp = string.Empty;
    /// <summary>
    /// The seconds left before a held stick can move the selection again.
    /// </summary>
    private float inputDelay;

    void Awake()
    {
        if (menu == null)
        {
            menu = this;
        }
        else
        {
            Destroy(gameObject);
            // Returns so that the duplicate does not look up screens.
            return;
        }

        // Every MenuScreens value needs a child with exactly that name.
        foreach (MenuScreens screen in Enum.GetValues(typeof(MenuScreens)))
            screens[screen] = transform.FindChild(screen.ToString()).gameObject;

        // A RunSelectScreen set in the inspector is kept; otherwise the one on the RunSelect
        // screen is used.
        if (runSelect == null) runSelect = screens[MenuScreens.RunSelect].GetComponent<RunSelectScreen>();
        settingsScreen = screens[MenuScreens.Settings].GetComponent<SettingsScreen>();
        statisticsScreen = screens[MenuScreens.Statistics].GetComponent<StatisticsScreen>();
        demoPercentageText = screens[MenuScreens.DemoSelect].transform.FindChild("DEMO PERCENTAGE TEXT").GetComponent<Text>();

        transitionAnimator = transform.FindChild("Transition").GetComponent<Animator>();
        fullScreenTint = transform.FindChild("Full Screen Tint").gameObject;
        replayUI = transform.FindChild("Replay UI").gameObject;
    }

    IEnumerator Start()
    {
        // One frame later: every other script has run Start and listens to Statistics.OnGameLoaded
        yield return null;

        // Save data must be loaded before the pending unlocks are read. The list is copied so the
        // menu's list and the one in Statistics are separate.
        Statistics.instance.InitSaveData();
        runsToUnlock = new List<Vector2>(Statistics.instance.RunsToUnlock);
        stageToUnlock = Statistics.instance.StageToUnlock;

        // The screen starts covered. Because `currentTransition` is now "Fill Screen", the first
        // TransitionToMenu skips its cover animation.
        PlayTransition("Fill Screen");

        // A nonzero (stage, run) starts that run at once, with no background run and no menu.
        if (DeveloperSettings.autoStartStageRun != Vector2.zero)
        {
            StartCoroutine(StartRun((int)DeveloperSettings.autoStartStageRun.x, (int)DeveloperSettings.autoStartStageRun.y));
            yield break;
        }

        BackgroundLevelSetup();
        TransitionToMenu(DeveloperSettings.isDemo ? "DemoSelect" : "StageSelect");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) Level.level.AppSuspended();
        else Level.level.AppResumed();
    }

    void Update()
    {
        // Checked before the input gate, so a queued sound still plays during transitions and
        // gameplay.
        if (!string.IsNullOrEmpty(audioOnInputUp) && (InputController.SouthUp || InputController.MouseUp))
        {
            AudioManager.PlayClip(audioOnInputUp);
            audioOnInputUp = string.Empty;
        }

        if (!MenuInputAllowed) return;

        Vector2 stick = InputController.AnyStick;
        // Letting go of the stick resets the delay, so the next push moves at once. A held stick
        // moves once, then again about every 0.2 seconds.
        if (stick == Vector2.zero)
        {
            inputDelay = 0f;
        }
        else if (inputDelay > 0f)
        {
            inputDelay -= Time.deltaTime;
        }
        else
        {
            inputDelay = 0.2f;
            // With nothing selected, the first push selects the first item instead of moving.
            CurrentSelected = (currentSelected == null) ? FirstItem() : NextItem(stick);
        }

        if (InputController.SouthDown)
        {
            // With nothing selected, south selects the first item instead of entering.
            if (currentSelected == null) CurrentSelected = FirstItem();
            else EnterItem(currentSelected);
        }
        else if (InputController.EastDown)
        {
            // East returns to the home screen from any other screen.
            if (currentMenuScreen != HomeScreen) TransitionToMenu(HomeScreen.ToString());
        }
    }

    #region Selection
    bool MenuInputAllowed
    {
        get { return currentMenuScreen != MenuScreens.Gameplay && !transitioning && !inputLockedOverride && !RestartAppPopupPresent(); }
    }

    MenuScreens HomeScreen
    {
        get { return DeveloperSettings.isDemo ? MenuScreens.DemoSelect : MenuScreens.StageSelect; }
    }

    public SelectableMenuItem CurrentSelected
    {
        get { return currentSelected; }
        set
        {
            // Setting the same item again does nothing, so Select is not replayed. The old item is
            // deselected before the new one is selected.
            if (currentSelected == value) return;
            if (currentSelected != null) currentSelected.Deselect();

            currentSelected = value;
            if (currentSelected == null) return;

            currentSelected.Select();
            // On RunSelect, selecting a run item tells the screen which run, numbered from 1.
            if (currentMenuScreen == MenuScreens.RunSelect && RunNumber(currentSelected) > 0) runSelect.SelectRun(RunNumber(currentSelected));
        }
    }

    public bool InputLockedOverride { get { return inputLockedOverride; } set { inputLockedOverride = value; } }

    public string AudioOnInputUp { get { return audioOnInputUp; } set { audioOnInputUp = value; } }

    /// <summary>
    /// Returns the unlocked items on the current screen in hierarchy order. GetComponentsInChildren
    /// skips inactive objects.
    /// </summary>
    List<SelectableMenuItem> ScreenItems()
    {
        List<SelectableMenuItem> items = new List<SelectableMenuItem>();
        foreach (SelectableMenuItem item in screens[currentMenuScreen].GetComponentsInChildren<SelectableMenuItem>())
        {
            if (item.Unlocked) items.Add(item);
        }
        return items;
    }

    SelectableMenuItem FirstItem()
    {
        List<SelectableMenuItem> items = ScreenItems();
        return (items.Count > 0) ? items[0] : null;
    }

    // The item lying most nearly in the stick's direction, weighted by closeness (as Unity's automatic navigation);
    // items that are not laid out are taken in order: down/right is the next one, up/left the previous one
    SelectableMenuItem NextItem(Vector2 stick)
    {
        // The stick is snapped to its larger axis, and a tie goes vertical. For example, (0.7,
        // -0.7) becomes (0, -1), which is down.
        Vector2 direction = (Mathf.Abs(stick.x) > Mathf.Abs(stick.y)) ? new Vector2(Mathf.Sign(stick.x), 0f) : new Vector2(0f, Mathf.Sign(stick.y));
        List<SelectableMenuItem> items = ScreenItems();
        Vector2 here = currentSelected.transform.position;
        SelectableMenuItem best = currentSelected;
        float bestScore = 0f;
        bool laidOut = false;

        foreach (SelectableMenuItem item in items)
        {
            Vector2 offset = (Vector2)item.transform.position - here;
            // Items at the same position, including the current one, are skipped. `laidOut`
            // becomes true once any item sits somewhere else.
            if (offset == Vector2.zero) continue;
            laidOut = true;

            float along = offset.x * direction.x + offset.y * direction.y;
            // Items level with the current one or behind it are skipped. If no item lies ahead,
            // the current item stays selected.
            if (along <= 0f) continue;

            // The score is the distance along the direction over the squared distance. An item 2
            // units straight ahead scores 2/4 = 0.5. An item 1 ahead and 3 to the side scores 1/10
            // = 0.1, so the nearer, straighter item wins.
            float score = along / offset.sqrMagnitude;
            if (score > bestScore)
            {
                bestScore = score;
                best = item;
            }
        }

        if (!laidOut)
        {
            // Down or right takes the next index, and up or left the previous one. An index out of
            // range keeps the current item. A selection missing from the list gives -1, so down or
            // right picks the first item.
            int index = items.IndexOf(currentSelected) + ((direction.x > 0f || direction.y < 0f) ? 1 : -1);
            if (index >= 0 && index < items.Count) best = items[index];
        }

        return best;
    }

    int RunNumber(SelectableMenuItem item)
    {
        // Returns the item's 1-based place in the run list, or 0 when it is not a run item.
        return runSelect.runItems.FindIndex(r => r.item == item) + 1;
    }

    void EnterItem(SelectableMenuItem item)
    {
        if (!item.Unlocked) return;

        item.EnterItem();

        // All three lookups are made; the current screen decides which one applies.
        int run = RunNumber(item);
        int stage = Array.IndexOf(stageItems, item);
        int demo = Array.IndexOf(demoItems, item);

        if (currentMenuScreen == MenuScreens.RunSelect && run > 0)
        {
            runSelect.MakeHopikoJump();
            StartCoroutine(StartRun(selectedStage, run));
        }
        else if (currentMenuScreen == MenuScreens.StageSelect && stage == 0)
        {
            // Stage 0 is the tutorial, which starts its run 1 directly without RunSelect.
            StartCoroutine(StartRun(0, 1));
        }
        else if (currentMenuScreen == MenuScreens.StageSelect && stage > 0)
        {
            // Other stages are remembered here, and RunSelect shows that stage's runs.
            selectedStage = stage;
            TransitionToMenu("RunSelect");
        }
        else if (currentMenuScreen == MenuScreens.DemoSelect && demo >= 0)
        {
            // Demo item i starts DeveloperSettings.demoRuns[i], read as (stage, run).
            StartCoroutine(StartRun((int)DeveloperSettings.demoRuns[demo].x, (int)DeveloperSettings.demoRuns[demo].y));
        }
        else if (Enum.IsDefined(typeof(MenuScreens), item.name) && item.name != MenuScreens.Gameplay.ToString())
        {
            // An item named after a screen leads to it (settings, statistics, back buttons)
            TransitionToMenu(item.name);
        }
    }

    public void MouseMoved(SelectableMenuItem item)
    {
        if (MenuInputAllowed) CurrentSelected = item;
    }

    public void MouseEnter(SelectableMenuItem item)
    {
        if (MenuInputAllowed) CurrentSelected = item;
    }

    public void MouseExit(SelectableMenuItem item)
    {
        // Clears the selection only if this item still holds it, so a selection made since then
        // stays.
        if (currentSelected == item) CurrentSelected = null;
    }

    public void MouseDown(SelectableMenuItem item)
    {
        if (!MenuInputAllowed) return;

        CurrentSelected = item;
        EnterItem(item);
    }
    #endregion

    #region Screens and transitions
    public void TransitionToMenu(string menuName)
    {
        // `menuName` must be exactly a MenuScreens name, such as "RunSelect"; Enum.Parse rejects
        // any other.
        StartCoroutine(TransitionToMenuCoroutine((MenuScreens)Enum.Parse(typeof(MenuScreens), menuName)));
    }

    IEnumerator TransitionToMenuCoroutine(MenuScreens screen)
    {
        transitioning = true;

        // Plays the cover animation only when the screen is not already covered.
        if (currentTransition != "Full Screen Transition Left A" && currentTransition != "Fill Screen")
        {
            PlayTransition("Full Screen Transition Left A");
            // Waits one frame so the animator has entered the new state before its length is read.
            yield return null;
            yield return new WaitForSeconds(TransitionCurrentClipLength());
        }

        ShowScreen(screen);

        // A screen shown for the first time runs its Start before it is refreshed
        yield return null;

        switch (screen)
        {
            case MenuScreens.StageSelect:
                for (int i = 0; i < stageItems.Length; i++)
                    stageItems[i].Unlocked = Statistics.instance.IsStageUnlocked(i);

                // A pending unlock stage is selected and consumed; otherwise the last chosen stage
                // is used. Stage 0 is the fallback when that stage is out of range or locked.
                int stage = (stageToUnlock > 0) ? stageToUnlock : selectedStage;
                if (stageToUnlock > 0)
                {
                    stageToUnlock = 0;
                    PushRunsToUnlockToStats();
                }
                if (stage >= stageItems.Length || !stageItems[stage].Unlocked) stage = 0;
                CurrentSelected = (stageItems.Length > 0) ? stageItems[stage] : null;
                break;
            case MenuScreens.RunSelect:
                runSelect.UpdateAll(selectedStage);
                break;
            case MenuScreens.DemoSelect:
                // Shown with no decimal places.
                demoPercentageText.text = Statistics.instance.GetDemoPercentage().ToString("F0") + "%";
                CurrentSelected = (demoItems.Length > 0) ? demoItems[0] : null;
                break;
            case MenuScreens.Settings:
                settingsScreen.UpdateSettings();
                break;
            case MenuScreens.Statistics:
                statisticsScreen.UpdateStatisticsScreen();
                break;
        }

        // `transitioning` clears as the reveal begins, so input works while the screen is
        // uncovering.
        PlayTransition("Full Screen Transition Right B");
        transitioning = false;
    }

    void ShowScreen(MenuScreens screen)
    {
        // The statistics screen is told when it is left.
        if (currentMenuScreen == MenuScreens.Statistics) statisticsScreen.ScreenActive = false;

        // Clearing the selection first deselects the old screen's item before the screen changes.
        CurrentSelected = null;
        currentMenuScreen = screen;

        foreach (KeyValuePair<MenuScreens, GameObject> s in screens)
            Display(s.Key, s.Key == screen);
    }

    // The Gameplay screen is the HUD's GameplayUI, which starts coroutines while the screen is hidden: only its parts hide
    void Display(MenuScreens screen, bool display)
    {
        if (screen != MenuScreens.Gameplay)
            screens[screen].SetActive(display);
        else
            foreach (Transform part in screens[screen].transform) part.gameObject.SetActive(display);
    }

    IEnumerator StartRun(int stage, int run)
    {
        transitioning = true;

        PlayTransition("Full Screen Transition Left A");
        yield return null;
        yield return new WaitForSeconds(TransitionCurrentClipLength());

        ShowScreen(MenuScreens.Gameplay);

        // The menu's background run goes; the run's levels take the parallax layers
        if (backgroundRun) Destroy(backgroundRun);
        ParallaxManager.parallaxManager.ClearLayers();
        Level.level.ClearGameObjectsInRun();
        Level.level.ClearLightShafts();

        // Stage 0, the tutorial, leaves `selectedStage` alone, so StageSelect returns to the last
        // real stage.
        if (stage > 0) selectedStage = stage;
        // Records the run as requested, including the mode numbers 12 and 13.
        runSelect.lastRunLoaded = new Vector2(stage, run);

        // Runs 12 and 13 are not levels of their own: each sets a mode and then builds run 1 of
        // the stage.
        if (run == 12)
        {
            Level.level.SetupHardcoreMode();
            Level.level.InstantiateRun(stage, 1);
        }
        else if (run == 13)
        {
            Level.level.SetupSpeedrunMode();
            Level.level.InstantiateRun(stage, 1);
        }
        else
        {
            Level.level.InstantiateRun(stage, run);
        }

        yield return null;

        GameplayUI.gameplayUI.PlayTransistionAnimation(1);

        transitioning = false;
    }

    public void BackgroundLevelSetup()
    {
        if (backgroundRun) Destroy(backgroundRun);

        int stage = Statistics.instance.HighestStageUnlocked();
        // A save with no stage unlocked still shows stage 1 behind the menu.
        if (stage < 1) stage = 1;
        backgroundRun = Level.level.InstantiateRunAsBackground(stage, Statistics.instance.LowestUnlockedUncompleteCoreRun(stage));
    }

    public void PlayTransition(string transitionName)
    {
        // Stored for the cover check in TransitionToMenuCoroutine.
        currentTransition = transitionName;
        transitionAnimator.Play(transitionName);
    }

    public float TransitionCurrentClipLength()
    {
        // The length in seconds of the state playing on layer 0. Read too soon after Play, it can
        // be the previous state's length.
        return transitionAnimator.GetCurrentAnimatorStateInfo(0).length;
    }

    public void CurrentMenuDisplay(bool display)
    {
        Display(currentMenuScreen, display);
    }

    public void DisplayReplayUI(bool display)
    {
        replayUI.SetActive(display);
    }

    public bool FullScreenTint { get { return fullScreenTint.activeSelf; } set { fullScreenTint.SetActive(value); } }

    // Only console builds raise the restart popup (on a user sign-out); PC and Steam never do
    public bool RestartAppPopupPresent()
    {
        return false;
    }
    #endregion

    #region Unlocks and settings
    public void AddRunsToUnlock(List<Vector2> runs)
    {
        foreach (Vector2 run in runs)
        {
            // Pairs already listed are skipped, and the whole list is pushed afterwards.
            if (!runsToUnlock.Contains(run)) runsToUnlock.Add(run);
        }
        PushRunsToUnlockToStats();
    }

    public bool CheckRunToUnlock(Vector2 stageRun)
    {
        return runsToUnlock.Contains(stageRun);
    }

    public void RemoveRuntoUnlock(Vector2 stageRun)
    {
        // Only the menu's list changes; Statistics gets it at the next PushRunsToUnlockToStats.
        runsToUnlock.Remove(stageRun);
    }

    public void PushRunsToUnlockToStats()
    {
        // Statistics receives a copy, so later changes here reach it only through another push.
        Statistics.instance.RunsToUnlock = new List<Vector2>(runsToUnlock);
        Statistics.instance.StageToUnlock = stageToUnlock;
    }

    public bool GameplayUIAllowed { get { return Statistics.instance.GFXSetting == 1; } }

    public bool ToggleGameplayUIAllowed
    {
        get
        {
            // Reading this flips GFXSetting between 0 and 1 and returns the new state. For
            // example, 1 becomes 0 and the result is false.
            Statistics.instance.GFXSetting = GameplayUIAllowed ? 0 : 1;
            return GameplayUIAllowed;
        }
    }

    public void UpdateGlobalSpeedrunRank(int rank)
    {
        // 0: no rank to show
        runSelect.SetGlobalRankText((rank > 0) ? rank.ToString("N0", CultureInfo.InvariantCulture).Replace(",", " ") : "--- --- ---");
    }
    #endregion
}
