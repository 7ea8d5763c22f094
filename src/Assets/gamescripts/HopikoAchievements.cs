/*
 * Unlocks Steam achievements through one shared instance that gameplay code reaches via the static
 * field. Each public trigger funnels into EarnAchievement, which does nothing while Steam is not
 * initialised and skips achievements Steam already reports as unlocked. Death thresholds are
 * checked against the stored total plus the run's deaths.
 */
using UnityEngine;
using Steamworks;

public class HopikoAchievements : MonoBehaviour
{
    public static HopikoAchievements instance;

    // Steam API names: the ones used directly and the ones Statistics builds for Enum.Parse
    public enum SteamAchievement
    {
        ACHI_COMPLETE_RUN,
        ACHI_PARRED_RUN,
        ACHI_COLLECT_GAMEBOY,
        ACHI_DEATH_UNDERASECOND,
        ACHI_DEATH_100,
        ACHI_DEATH_1000,
        ACHI_DEATH_5000,
        ACHI_MAX_COREGAME,
        ACHI_COMPLETE_COREGAME,
        ACHI_MAX_STAGE_01, ACHI_MAX_STAGE_02, ACHI_MAX_STAGE_03, ACHI_MAX_STAGE_04, ACHI_MAX_STAGE_05,
        ACHI_COMPLETE_BONUS_01, ACHI_COMPLETE_BONUS_02, ACHI_COMPLETE_BONUS_03, ACHI_COMPLETE_BONUS_04, ACHI_COMPLETE_BONUS_05,
        ACHI_COMPLETE_HARDCORE_01, ACHI_COMPLETE_HARDCORE_02, ACHI_COMPLETE_HARDCORE_03, ACHI_COMPLETE_HARDCORE_04, ACHI_COMPLETE_HARDCORE_05,
        ACHI_MAX_HARDCORE_01, ACHI_MAX_HARDCORE_02, ACHI_MAX_HARDCORE_03, ACHI_MAX_HARDCORE_04, ACHI_MAX_HARDCORE_05,
        ACHI_COMPLETE_SPEEDRUN_01, ACHI_COMPLETE_SPEEDRUN_02, ACHI_COMPLETE_SPEEDRUN_03, ACHI_COMPLETE_SPEEDRUN_04, ACHI_COMPLETE_SPEEDRUN_05,
        ACHI_MAX_SPEEDRUN_01, ACHI_MAX_SPEEDRUN_02, ACHI_MAX_SPEEDRUN_03, ACHI_MAX_SPEEDRUN_04, ACHI_MAX_SPEEDRUN_05,
        ACHI_UNLOCK_STAGE_02, ACHI_UNLOCK_STAGE_03, ACHI_UNLOCK_STAGE_04, ACHI_UNLOCK_STAGE_05,
        ACHI_UNLOCK_BONUS_01, ACHI_UNLOCK_BONUS_02, ACHI_UNLOCK_BONUS_03, ACHI_UNLOCK_BONUS_04, ACHI_UNLOCK_BONUS_05,
        ACHI_UNLOCK_HARDCOREANDSPEEDRUN_01, ACHI_UNLOCK_HARDCOREANDSPEEDRUN_02, ACHI_UNLOCK_HARDCOREANDSPEEDRUN_03, ACHI_UNLOCK_HARDCOREANDSPEEDRUN_04, ACHI_UNLOCK_HARDCOREANDSPEEDRUN_05
    }

    void Awake()
    {
        // The first instance to wake keeps the slot; any later copy destroys its whole GameObject.
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }

    public void EarnAchievement(SteamAchievement achievement)
    {
        if (!SteamManager.Initialized)
            return;

        // The enum member's name is the achievement's API name, so renaming a member changes which
        // achievement is set.
        string achievementName = achievement.ToString();
        bool achieved;
        // If the query itself fails, the code falls through and sets the achievement anyway; a
        // confirmed unlock skips both calls below.
        if (SteamUserStats.GetAchievement(achievementName, out achieved) && achieved)
            return;

        SteamUserStats.SetAchievement(achievementName);
        // SetAchievement alone only changes the local state, and StoreStats sends it to Steam.
        SteamUserStats.StoreStats();
    }

    public void RunParred()
    {
        EarnAchievement(SteamAchievement.ACHI_PARRED_RUN);
    }

    public void PortableCollected()
    {
        EarnAchievement(SteamAchievement.ACHI_COLLECT_GAMEBOY);
    }

    // Called before Statistics stores the run's new deaths, so they are added to the stored total
    public void DeathCount(int deaths)
    {
        // For example, a stored 95 plus 7 deaths gives 102, which earns only ACHI_DEATH_100.
        // Crossing several thresholds at once fires each one, and repeats are filtered by
        // EarnAchievement.
        int totalDeaths = Statistics.instance.GetTotalDeathCount() + deaths;

        if (totalDeaths >= 100) EarnAchievement(SteamAchievement.ACHI_DEATH_100);
        if (totalDeaths >= 1000) EarnAchievement(SteamAchievement.ACHI_DEATH_1000);
        if (totalDeaths >= 5000) EarnAchievement(SteamAchievement.ACHI_DEATH_5000);
    }

    // Percentage of the 50 core runs completed
    public void GameProgress(float progress)
    {
        if (progress >= 100f)
            EarnAchievement(SteamAchievement.ACHI_COMPLETE_COREGAME);
    }
}
