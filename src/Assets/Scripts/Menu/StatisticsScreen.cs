/*
 * Fills the statistics screen with totals read from Statistics.instance and
 * AudioManager.audioManager. It also keeps the play-time label ticking while the screen is active.
 * Start looks up each label by hierarchy path, so UpdateStatisticsScreen only works after Start
 * has run. UpdateStatisticsScreen fills every label once and turns on the per-frame time refresh,
 * and the ScreenActive setter lets the caller turn that refresh off.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticsScreen : MonoBehaviour
{
    float totalTimeSeconds;
    Text totalTime;
    Text deathCount;
    Text totalLevelsPlayed;
    Text runsCompleted;
    Text runsAced;
    Text portablesCollected;
    Text bonusRunsCompleted;
    Text bonusRunsAced;
    Text speedrunsCompleted;
    Text hardcoreRunsCompleted;
    Text tracksUnlocked;
    bool screenActive;

    void Start()
    {
        totalTime = transform.FindChild("Centre/STATISTICS/TOTAL TIME/STAT TEXT").GetComponent<Text>();
        deathCount = transform.FindChild("Centre/STATISTICS/DEATH COUNT/STAT TEXT").GetComponent<Text>();
        totalLevelsPlayed = transform.FindChild("Centre/STATISTICS/TOTAL LEVELS PLAYED/STAT TEXT").GetComponent<Text>();
        runsCompleted = transform.FindChild("Centre/STATISTICS/RUNS COMPLETED/STAT TEXT").GetComponent<Text>();
        runsAced = transform.FindChild("Centre/STATISTICS/RUNS ACED/STAT TEXT").GetComponent<Text>();
        portablesCollected = transform.FindChild("Centre/STATISTICS/PORTABLES COLLECTED/STAT TEXT").GetComponent<Text>();
        bonusRunsCompleted = transform.FindChild("Centre/STATISTICS/BONUS RUNS COMPLETED/STAT TEXT").GetComponent<Text>();
        bonusRunsAced = transform.FindChild("Centre/STATISTICS/BONUS RUNS ACED/STAT TEXT").GetComponent<Text>();
        speedrunsCompleted = transform.FindChild("Centre/STATISTICS/SPEEDRUNS COMPLETED/STAT TEXT").GetComponent<Text>();
        hardcoreRunsCompleted = transform.FindChild("Centre/STATISTICS/HARDCORE RUNS COMPLETED/STAT TEXT").GetComponent<Text>();
        tracksUnlocked = transform.FindChild("Centre/STATISTICS/TRACKS UNLOCKED/STAT TEXT").GetComponent<Text>();
    }

    public void UpdateStatisticsScreen()
    {
        screenActive = true;
        totalTimeSeconds = Statistics.instance.TimePlayedSecs;
        totalTime.text = GameplayUI.gameplayUI.GetFormattedClockHMS(totalTimeSeconds);
        deathCount.text = Statistics.instance.GetTotalDeathCount().ToString();
        totalLevelsPlayed.text = Statistics.instance.LevelsPlayed.ToString();
        // Counts are shown against fixed totals: for example, 12 completed runs appear as 12
        // followed by "|50".
        runsCompleted.text = Statistics.instance.GetTotalRunsCompleted().ToString() + "|50";
        runsAced.text = Statistics.instance.GetTotalRunsParred().ToString() + "|50";
        portablesCollected.text = Statistics.instance.GetTotalCollectableCount().ToString() + "|50";
        bonusRunsCompleted.text = Statistics.instance.GetBonusRunsCompleted().ToString() + "|5";
        bonusRunsAced.text = Statistics.instance.GetBonusRunsParred().ToString() + "|5";
        speedrunsCompleted.text = Statistics.instance.GetSpeedrunsCompleted().ToString() + "|5";
        hardcoreRunsCompleted.text = Statistics.instance.GetHardcoreRunsCompleted().ToString() + "|5";
        tracksUnlocked.text = AudioManager.audioManager.NumberOfUnlockedTracks().ToString() + "|14";
    }

    void Update()
    {
        // Only the play time changes while the screen is open, so only that label is redrawn each
        // frame.
        if (!screenActive) return;
        totalTimeSeconds = Statistics.instance.TimePlayedSecs;
        totalTime.text = GameplayUI.gameplayUI.GetFormattedClockHMS(totalTimeSeconds);
    }

    /// <summary>
    /// Write-only. Setting it to false stops the per-frame time refresh until
    /// UpdateStatisticsScreen runs again.
    /// </summary>
    public bool ScreenActive { set { screenActive = value; } }
}
