/*
 * Keeps the player's progress for every stage and run, plus a few settings, as a single scene-wide
 * instance, and loads and saves them through ES2 readers and writers, either to a local file or,
 * for the Steam build, through Steam remote storage. InitSaveData must run first: it either reads
 * the saved keys in ReadStatistics or builds a default slate in CreateBlankData, and both end by
 * raising OnGameLoaded. Gameplay then reports finished runs through SubmitNewRunStatistics, which
 * merges the result, unlocks follow-on runs, awards achievements and sets the saveGame flag.
 * Update sees that flag and writes everything back in a fixed key layout that ReadStatistics
 * mirrors.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class Statistics : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; later copies destroy their own GameObject, so every caller reaches
    /// the first instance.
    /// </summary>
    public static Statistics instance;
    
    /// <summary>
    /// Raised at the end of both ReadStatistics and CreateBlankData, so listeners fire once data
    /// exists whether or not a save was found.
    /// </summary>
    public System.Action OnGameLoaded;
    
    [Serializable]
    public struct RunStatistic
    {
        /// <summary>
        /// Stage in x and run in y, stored as whole numbers; stage 0 run 1 is the tutorial entry,
        /// and runs 11, 12 and 13 are treated as bonus, hardcore and speedrun runs elsewhere in
        /// this class.
        /// </summary>
        public Vector2 stageRun;
        public bool unlocked;
        public bool parred;
        public bool gameboy;
        public int numberOfDeaths;
        /// <summary>
        /// Zero means never finished; Complete relies on this, so any positive time counts as a
        /// completion.
        /// </summary>
        public float bestTime;
        public string replayData;
        public int hardcoreLevelCount;
        public bool Complete { get { return bestTime > 0f; } }
        public bool GotReplay { get { return !string.IsNullOrEmpty( replayData ); } }
    }
    /// <summary>
    /// Filled stage by stage (stage 1 runs 1..N, then stage 2, and so on) with the tutorial entry
    /// appended last; lookups scan by stageRun rather than by index.
    /// </summary>
    public List<RunStatistic> runStatistics = new List<RunStatistic>();
    
    ////////// Game Stats
    
    public float timePlayed;
    public int levelsPlayed;
    public int musicVolume;
    public int sfxVolume;
    public int gfxSetting;
    public int screenFlashSetting;
    /// <summary>
    /// Kept as text and written under the "gs_as" key; CreateBlankData starts it at "Right".
    /// </summary>
    public string activeStickSetting;
    public string pcGamepadUITargetPlatform;
    
    /// <summary>
    /// Cleared and set by the Level suspend and resume events; only gates the play-time counter in
    /// Update.
    /// </summary>
    private bool appInFocus = true;
    
    ////////// Run Menu
    
    public List<Vector2> runsToUnlock = new List<Vector2>();
    /// <summary>
    /// Saved and loaded under "stu" together with runsToUnlock; its property setter marks the game
    /// for saving.
    /// </summary>
    public int stageToUnlock = 0;
    
    /// <summary>
    /// Pending request to show the end sequence, raised when every stage's run 12 is unlocked;
    /// viewedEndSequence is the persisted record that it was seen.
    /// </summary>
    public bool viewEndSequence;
    public bool viewedEndSequence;
    /// <summary>
    /// Dirty flag polled by Update; it stays true until a SaveGame call succeeds, so a failed save
    /// is retried on the next frame.
    /// </summary>
    public bool saveGame = false;
    /// <summary>
    /// Once set by UnlockAllCheat it blocks the autosave in Update for the rest of the session.
    /// </summary>
    public bool usedCheat = false;
    
    /// <summary>
    /// While true the autosave in Update is held back even if saveGame is set.
    /// </summary>
    public bool waitingForSystem = false;
    public bool initWhenReady = false;
    
    /// <summary>
    /// Same name is used for the local file and for the Steam remote-storage file.
    /// </summary>
    private string saveFileName = "HoPiKo.txt";
    
    /// <summary>
    /// Keeps one instance alive; duplicates created by a reloaded scene remove themselves.
    /// </summary>
    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }
    
    
	/// <summary>
	/// Needs Level.level to exist by now; the handlers are detached again in OnDestroy so a
	/// destroyed instance stops receiving them.
	/// </summary>
	void Start()
    {
        Level.level.newLevelActivatedDelegate += OnPlayerUnlocked;
        
        Level.level.onAppSuspended += OnAppSuspend;
        Level.level.onAppResumed += OnAppResume;
    }
    
    void OnDestroy()
    {
        Level.level.newLevelActivatedDelegate -= OnPlayerUnlocked;
        
        Level.level.onAppSuspended -= OnAppSuspend;
        Level.level.onAppResumed -= OnAppResume;
    }
    
    /// <summary>
    /// Writes directly on quit, without waiting for the saveGame flag.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveGame();
    }
    
    void OnAppSuspend()
    {
        appInFocus = false;
    }
    
    void OnAppResume()
    {
        appInFocus = true;
    }
    
    /// <summary>
    /// Play time only grows while the app is focused; the autosave below replaces saveGame with the
    /// inverse of SaveGame's result, so it clears only on success.
    /// </summary>
    void Update()
    {
        if (appInFocus)
            timePlayed += Time.deltaTime;
        
        if (saveGame && !usedCheat && !waitingForSystem)
        {
            if (DeveloperSettings.savingEnabled)
                saveGame = !SaveGame();
        }
    }
    
    
    /// <summary>
    /// Runs on each Level new-level event and only counts them; the value is saved under "gs_lp".
    /// </summary>
    void OnPlayerUnlocked()
    {
        levelsPlayed++;
    }
    
    /// <summary>
    /// Chooses where saved data comes from; every path ends in ReadStatistics or CreateBlankData,
    /// so OnGameLoaded is always raised once. Steam needs an initialised manager, an existing file
    /// and a size of at least one byte; PC needs the file to exist; any other platform or any
    /// failed check falls through to the blank slate at the bottom.
    /// </summary>
    public void InitSaveData()
    {
        // Force a blank save slate if dev mode
        if (!DeveloperSettings.loadingEnabled || DeveloperSettings.isDemo)
        {
            CreateBlankData();
            return;
        }
        
        // One settings object is reused for either branch; its save location is set before the
        // reader is built.
        ES2Settings es2Settings = new ES2Settings();

        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam)
        {
            if (SteamManager.Initialized)
            {
                Debug.Log("STEAM INITIALIZED");

                if (Steamworks.SteamRemoteStorage.FileExists(saveFileName))
                {
                    int size = Steamworks.SteamRemoteStorage.GetFileSize(saveFileName);
                    Debug.Log("BYTE COUNT: "+size);

                    if (size < 1)
                    {
                        CreateBlankData();
                        return;
                    }

                    // The remote file is read whole into a byte buffer of the reported size, and
                    // the ES2 reader is then built over those bytes instead of a path.
                    byte[] byteLoad = new byte[size];
                    Steamworks.SteamRemoteStorage.FileRead(saveFileName, byteLoad, size);
                    Debug.Log("BYTE LENGTH: " + byteLoad.Length);

                    if (byteLoad.Length > 0)
                    {
                        // Uses the same PlayerPrefs location that GetWriter gives the Steam
                        // writer, so the byte layout written in CloseWriter reads back the same
                        // way.
                        es2Settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
                        ES2Reader reader = ES2Reader.Create(byteLoad, es2Settings);
                        Debug.Log("GOT READER");
                        ReadStatistics(reader);
                        Debug.Log("RETURNING");
                        return;
                    }
                }
                else
                    Debug.LogError("STEAM SAVE FILE DOES NOT EXIST");
            }
            else
                Debug.LogError("FAILED TO LOAD: STEAM MANAGER NOT INITIALIZED");
        }
        else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PC)
        {
            es2Settings.saveLocation = ES2Settings.SaveLocation.File;

            if (ES2.Exists(saveFileName, es2Settings))
            {
                ES2Reader reader = ES2Reader.Create(saveFileName, es2Settings);

                ReadStatistics(reader);
                return;
            }
        }
         
        // Reached when no branch above returned, for example when the Steam file is missing or
        // empty, or the PC file does not exist.
        CreateBlankData();
    }

    /// <summary>
    /// Rebuilds the whole list from keyed values, so the list order matches CreateBlankData. Keys
    /// are "s{stage}r{run}" plus a suffix, e.g. stage 2 run 3 best time is "s2r3bt";
    /// WriteRunStatistic forms the same text from the float vector because a whole float such as 2f
    /// prints as "2".
    /// </summary>
    void ReadStatistics(ES2Reader reader)
    {
        runStatistics.Clear();

        string keyId = String.Empty;

        // Loop bounds come from DeveloperSettings, so changing the stage or run counts changes
        // which keys are read.
        for (int stage = 1; stage < DeveloperSettings.numberOfStages+1; stage++)
        {
            for (int run = 1; run < DeveloperSettings.numberOfRunsPerStage+1; run++)
            {
                RunStatistic runStat = new RunStatistic();

                keyId = "s" + stage + "r" + run;

                runStat.stageRun = new Vector2(stage, run);
                runStat.unlocked = reader.Read<bool>(keyId + "ul");
                runStat.parred = reader.Read<bool>(keyId + "par");
                runStat.gameboy = reader.Read<bool>(keyId + "gb");
                runStat.numberOfDeaths = reader.Read<int>(keyId + "dth");
                runStat.bestTime = reader.Read<float>(keyId + "bt");
                runStat.replayData = reader.Read<string>(keyId + "r");
                runStat.hardcoreLevelCount = reader.Read<int>(keyId + "hlc");

                runStatistics.Add(runStat);
            }
        }
        
        // The tutorial is read separately and appended last; its unlocked flag is forced true
        // instead of reading "s0r1ul".
        RunStatistic tutorialStat = new RunStatistic();
		keyId = "s0r1";

		tutorialStat.stageRun = new Vector2(0, 1);
		tutorialStat.unlocked = true;
		tutorialStat.parred = reader.Read<bool>(keyId + "par");
		tutorialStat.gameboy = reader.Read<bool>(keyId + "gb");
		tutorialStat.numberOfDeaths = reader.Read<int>(keyId + "dth");
		tutorialStat.bestTime = reader.Read<float>(keyId + "bt");
		tutorialStat.replayData = reader.Read<string>(keyId + "r");
		tutorialStat.hardcoreLevelCount = reader.Read<int>(keyId + "hlc");
	    
		runStatistics.Add(tutorialStat);

		timePlayed = reader.Read<float>("gs_tp");
		levelsPlayed = reader.Read<int>("gs_lp");
		musicVolume = reader.Read<int>("gs_mv");
		sfxVolume = reader.Read<int>("gs_sv");
		gfxSetting = reader.Read<int>("gs_g");
		screenFlashSetting = reader.Read<int>("gs_sf");
        activeStickSetting = reader.Read<string>("gs_as");
        pcGamepadUITargetPlatform = reader.Read<string>("gs_ui");

        ////////// Run Menu
        
        stageToUnlock = reader.Read<int>("stu");

        // Ten fixed slots "rtu0".."rtu9" are read; a slot holding (-1,-1) is the empty marker
        // written by WriteRunsToUnlock and is skipped, so the list can come back shorter than ten.
        runsToUnlock = new List<Vector2>();
        for( int i = 0; i < 10; i++ )
        {
            Vector2 runToUnlock = reader.Read<Vector2>("rtu"+i);
            
            if (runToUnlock != -Vector2.one)
                runsToUnlock.Add( runToUnlock );
        }

        viewedEndSequence = reader.Read<bool>("es");
        // The reader is disposed here, after the last key, so callers of ReadStatistics must not
        // use it afterwards.
        reader.Dispose();


        if (OnGameLoaded != null) OnGameLoaded();
    }

    void CheckDataCorruption()
    {
    }

    /// <summary>
    /// Builds the default slate with the same layout as ReadStatistics.
    /// DeveloperSettings.unlockedRuns acts as a (stage, run) threshold: with (2,3), every stage 1
    /// run and stage 2 runs 1 to 3 start unlocked, while everything from stage 2 run 4 onward stays
    /// locked.
    /// </summary>
    void CreateBlankData()
    {
        runStatistics.Clear();
        
        for (int stage = 1; stage < DeveloperSettings.numberOfStages+1; stage++)
        {
            for (int run = 1; run < DeveloperSettings.numberOfRunsPerStage+1; run++)
            {
                RunStatistic runStat = new RunStatistic();

                runStat.stageRun = new Vector2(stage, run);

                if (stage < DeveloperSettings.unlockedRuns.x)
                {
                    runStat.unlocked = true;
                }
                else if (stage == DeveloperSettings.unlockedRuns.x)
                {
                    if (run <= DeveloperSettings.unlockedRuns.y) runStat.unlocked = true;
                    else runStat.unlocked = false;
                }
                else
                {
                    runStat.unlocked = false;
                }
                
                runStat.replayData = string.Empty;
                    
                runStatistics.Add( runStat );
            }
        }
        
        // A best time of 1 makes the tutorial count as Complete, so starting with anything beyond
        // (0,1) unlocked skips the tutorial requirement.
        RunStatistic tutorialStat = new RunStatistic();
		tutorialStat.stageRun = new Vector2(0, 1);
		tutorialStat.unlocked = true;
		if (DeveloperSettings.unlockedRuns != new Vector2( 0, 1 ))
		    tutorialStat.bestTime = 1; // Complete if unlocked areas beyond tutorial
		tutorialStat.replayData = string.Empty;

		runStatistics.Add(tutorialStat);

		timePlayed = 0;
		levelsPlayed = 0;
		// Default settings for a new player; volume 3 for both music and effects.
		musicVolume = 3;
		sfxVolume = 3;
		gfxSetting = 1;
		screenFlashSetting = 1;
        activeStickSetting = "Right";
        pcGamepadUITargetPlatform = "XBO";

        ////////// Run Menu
            
        stageToUnlock = 0;

        viewedEndSequence = false;
        
        // Marks the fresh slate dirty so Update writes a save file on the next frame.
        saveGame = true;
        
        if (OnGameLoaded != null) OnGameLoaded();
    }

	/// <summary>
	/// Writes the seven per-run values under the same key names ReadStatistics reads; the
	/// tutorial's "ul" key is written too even though loading ignores it.
	/// </summary>
	void WriteRunStatistic(ES2Writer writer, RunStatistic runStat)
    {
        string keyId = "s"+runStat.stageRun.x+"r"+runStat.stageRun.y;
        
        writer.Write<bool>(runStat.unlocked, keyId+"ul");
        writer.Write<bool>(runStat.parred, keyId+"par");
        writer.Write<bool>(runStat.gameboy, keyId+"gb");
        writer.Write<int>(runStat.numberOfDeaths, keyId+"dth");
        writer.Write<float>(runStat.bestTime, keyId+"bt");
        writer.Write<string>( runStat.replayData, keyId+"r" );
        writer.Write<int>(runStat.hardcoreLevelCount, keyId + "hlc");
    }

	/// <summary>
	/// Returns a file writer for PC and a writer with no file name for Steam, whose bytes
	/// CloseWriter later sends to remote storage; any other platform gets null, which makes
	/// SaveGame throw and return false.
	/// </summary>
	ES2Writer GetWriter()
    {
        ES2Settings es2Settings = new ES2Settings();
        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PC)
        {
            es2Settings.saveLocation = ES2Settings.SaveLocation.File;
			return ES2Writer.Create(saveFileName, es2Settings);
        }
        else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam)
        {
            es2Settings.saveLocation = ES2Settings.SaveLocation.PlayerPrefs;
			return ES2Writer.Create(es2Settings);
        }

		return null;
    }

	/// <summary>
	/// Finishes a save: with saving disabled the writer is only disposed, otherwise Steam takes the
	/// stream's bytes through FileWrite and PC calls writer.Save. The writer is disposed at the end
	/// on every path that gets this far.
	/// </summary>
	void CloseWriter(ES2Writer writer)
    {
        if (!DeveloperSettings.savingEnabled)
        {
			writer.Dispose();
            return;
        }

        // The bytes are read before the platform check, so on PC they are read but not used.
        byte[] data = writer.stream.ReadAllBytes();

		if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam)
		{
			if (SteamManager.Initialized)
			{
				Steamworks.SteamRemoteStorage.FileWrite(saveFileName, data, data.Length);
			}
		    else
                Debug.LogError("FAILED TO SAVE: STEAM MANAGED NOT INITIALISED");
		}
		else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PC)
		{
			writer.Save();
		}

		writer.Dispose();
	}
    
    /// <summary>
    /// Returns copies of every entry whose stage matches, in list order; stage 0 yields just the
    /// tutorial entry, and an unknown stage yields an empty list.
    /// </summary>
    public List<RunStatistic> GetStageStatistic( int stage )
    {
        List<RunStatistic> stageStats = new List<RunStatistic>();
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == stage)
            {
                stageStats.Add( runStatistics[i] );
            }
        }
        
        return stageStats;
    }
    
    /// <summary>
    /// Stage 0 returns a fresh default struct without looking at the list; a missing pair logs an
    /// error and also returns a default struct, so callers see zeros and a null replay either way.
    /// </summary>
    public RunStatistic GetRunStatistic( int _stage, int _run )
    {
        if (_stage == 0)
        {
            return new RunStatistic();
        }
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].stageRun.y == _run)
                    return runStatistics[i];
            }
        }
        
        Debug.LogError( "Couldn't find RunStatistic for: " + _stage + ", " + _run );
        return new RunStatistic();
    }
    
    /// <summary>
    /// Linear search for the exact pair; an unknown pair logs an error and reads as locked.
    /// </summary>
    public bool IsRunUnlocked( int _stage, int _run )
    {
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].stageRun.y == _run)
                    return runStatistics[i].unlocked;
            }
        }
        
        Debug.LogError( "Couldn't find RunStatistic for: " + _stage + ", " + _run );
        return false;
    }
    
    /// <summary>
    /// A stage's unlock state is that of its first entry with run below 2, which is run 1 in the
    /// list built here.
    /// </summary>
    public bool IsStageUnlocked( int _stage )
    {
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].stageRun.y < 2)
                    return runStatistics[i].unlocked;
            }
        }
        
        Debug.LogError( "Couldn't find Stage Statistic for: " + _stage );
        return false;
    }
    
    /// <summary>
    /// Starts at 1, so a stage with nothing complete still reports run 1; e.g. runs 1, 2 and 5
    /// complete gives 5.
    /// </summary>
    public int HighestCompleteRun( int _stage )
    {
        int highestRun = 1;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].Complete)
                {
                    if (runStatistics[i].stageRun.y > highestRun)
                        highestRun = (int)runStatistics[i].stageRun.y;
                }
            }
        }

        return highestRun;
    }

    /// <summary>
    /// Searches only core runs 1 to 10 that are unlocked but not Complete; the 100 start value
    /// means nothing was found, in which case run 1 is returned.
    /// </summary>
    public int LowestUnlockedUncompleteCoreRun( int _stage )
    {
        int lowestRun = 100;

        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].stageRun.y < 11)
                {
                    if (runStatistics[i].unlocked)
                    {
                        if (!runStatistics[i].Complete)
                        {
                            if (runStatistics[i].stageRun.y < lowestRun)
                                lowestRun = (int)runStatistics[i].stageRun.y;
                        }
                    }
                }
            }
        }

        if (lowestRun == 100) lowestRun = 1;

        return lowestRun;
    }
    
    /// <summary>
    /// Walks stages in order and stops at the first whose run 1 is locked: with stages 1 and 2 open
    /// and stage 3 locked it returns 2, and with stage 1 locked it returns 0.
    /// </summary>
    public int HighestStageUnlocked()
    {
        for (int i = 1; i < DeveloperSettings.numberOfStages+1; i++)
        {
            if (!IsRunUnlocked( i, 1 )) return i -1;
        }

        return DeveloperSettings.numberOfStages;
    }
    
    
    /// <summary>
    /// Counts parred core runs (1 to 10) in one stage; bonus, hardcore and speedrun entries are
    /// left out.
    /// </summary>
    public int GetParredRunCountInStage( int _stage )
    {
        int parred = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].stageRun.y < 11)
                {
                    if (runStatistics[i].parred)
                    {
                        parred++;
                    }
                }
            }
        }
        
        return parred;
    }
    
    /// <summary>
    /// Counts collectables across all stages above 0 and core runs only, so neither the tutorial
    /// nor runs 11 and above add to it.
    /// </summary>
    public int GetTotalCollectableCount()
    {
        int gotCollectable = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x > 0)
            {
                if (runStatistics[i].stageRun.y < 11)
                {
                    if (runStatistics[i].gameboy)
                    {
                        gotCollectable++;
                    }
                }
            }
        }
        
        return gotCollectable;
    }

    /// <summary>
    /// Sums the per-stage core counts for stages 1 to numberOfStages, so the tutorial is never
    /// counted.
    /// </summary>
    public int GetTotalRunsParred()
    {
        int parred = 0;

        for (int i = 1; i < DeveloperSettings.numberOfStages + 1; i++)
        {
            parred += GetParredRunCountInStage( i );
        }

        return parred;
    }
    
    /// <summary>
    /// Counts Complete core runs (1 to 10) in one stage; GetTotalRunsCompleted and the progress
    /// percentage build on it.
    /// </summary>
    public int GetCompletedRunCountInStage( int _stage )
    {
        int completed = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x == _stage)
            {
                if (runStatistics[i].stageRun.y < 11)
                {
                    if (runStatistics[i].Complete)
                    {
                        completed++;
                    }
                }
            }
        }
        
        return completed;
    }
    
    public int GetTotalRunsCompleted()
    {
        int total = 0;
        
        for( int i = 1; i < DeveloperSettings.numberOfStages+1; i++ )
        {
            total += GetCompletedRunCountInStage(i);
        }
        
        return total;
    }
    
    /// <summary>
    /// Scans all stages for run 11 entries with a positive best time.
    /// </summary>
    public int GetBonusRunsCompleted()
    {
        int total = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.y == 11)
            {
                if (runStatistics[i].Complete)
                {
                    total++;
                }
            }
        }
        
        return total;
    }
    
    public int GetBonusRunsParred()
    {
        int total = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.y == 11)
            {
                if (runStatistics[i].parred)
                {
                    total++;
                }
            }
        }
        
        return total;
    }
    
    /// <summary>
    /// Run 13 entries are the ones CheckForAchievements submits to the leaderboard.
    /// </summary>
    public int GetSpeedrunsCompleted()
    {
        int total = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.y == 13)
            {
                if (runStatistics[i].Complete)
                {
                    total++;
                }
            }
        }
        
        return total;
    }

    /// <summary>
    /// Run 12 entries count here; the same entries drive the hardcore achievements.
    /// </summary>
    public int GetHardcoreRunsCompleted()
    {
        int total = 0;

        for (int i = 0; i < runStatistics.Count; i++)
        {
            if (runStatistics[i].stageRun.y == 12)
            {
                if (runStatistics[i].Complete)
                {
                    total++;
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Adds deaths from every entry, tutorial and bonus runs included.
    /// </summary>
    public int GetTotalDeathCount()
    {
        int total = 0;
        
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            total += runStatistics[i].numberOfDeaths;
        }
        
        return total;
    }
    

    /// <summary>
    /// Entry point for a finished run. Outside the demo the matching entry is merged by
    /// UpdateRunStatistic and an unknown pair only logs; the demo instead keeps running counters in
    /// PlayerPrefs and does not touch runStatistics or set the save flag.
    /// </summary>
    public void SubmitNewRunStatistics( RunStatistic updateData )
    {
        if (!DeveloperSettings.isDemo)
        {
            for (int i = 0; i < runStatistics.Count; i++)
            {
                if (runStatistics[i].stageRun.x == updateData.stageRun.x)
                {
                    if (runStatistics[i].stageRun.y == updateData.stageRun.y)
                    {
                        UpdateRunStatistic(i, updateData);
                        return;
                    }
                }
            }

            Debug.LogError("Couldn't Find Run Statistic for Stage:" + updateData.stageRun.x + " Run: " + updateData.stageRun.y);
        }
        else
        {
            // Need to update playerprefs for demo build
            
            // Complete
            if (updateData.bestTime > 0)
                PlayerPrefs.SetInt( updateData.stageRun.ToString()+" Completed", PlayerPrefs.GetInt(updateData.stageRun.ToString()+" Completed")+1 );
            // Demo keys are the vector's text form plus a suffix; GetDemoStatistics builds the
            // same text, so the two must stay in step.
            if (updateData.parred)
                PlayerPrefs.SetInt( updateData.stageRun.ToString()+" Parred", PlayerPrefs.GetInt(updateData.stageRun.ToString()+" Parred")+1 );
            if (updateData.gameboy)
                PlayerPrefs.SetInt( updateData.stageRun.ToString()+" Gameboy", PlayerPrefs.GetInt(updateData.stageRun.ToString()+" Gameboy")+1 );
            
            // Deaths accumulate rather than replace, like the full build's merge.
            PlayerPrefs.SetInt( updateData.stageRun.ToString()+" Deaths", PlayerPrefs.GetInt(updateData.stageRun.ToString()+" Deaths")+updateData.numberOfDeaths);
            
            float thisTime = PlayerPrefs.GetFloat( updateData.stageRun.ToString()+" Best Time" );
            // A stored 0 means no time yet, so the first positive time is taken and later ones
            // only when faster, e.g. 0 then 15 then 12 leaves 12.
            if (updateData.bestTime > 0 && (thisTime == 0 || thisTime > updateData.bestTime))
                PlayerPrefs.SetFloat( updateData.stageRun.ToString()+" Best Time", updateData.bestTime );
        }
    }

    /// <summary>
    /// Merges one result into the stored entry: parred and gameboy can only turn on, deaths add up,
    /// and best time keeps the smallest positive value. A time of 0 in the update leaves the stored
    /// time alone, and the new-result flags feed the run-select highlights.
    /// </summary>
    void UpdateRunStatistic(int currentRunIndex, RunStatistic updateData)
    {
        RunStatistic currentData = runStatistics[currentRunIndex];

        bool newTime = false;
        bool newParred = false;
        bool newGameboy = false;

        if (updateData.parred && !currentData.parred)
        {
            newParred = true;
            currentData.parred = true;
            
            // Stage 0 is the tutorial; it never reports achievement progress here or below.
            if (updateData.stageRun.x != 0) HopikoAchievements.instance.RunParred();
        }
        if (updateData.gameboy && !currentData.gameboy)
        {
            newGameboy = true;
            currentData.gameboy = true;

            if (updateData.stageRun.x != 0) HopikoAchievements.instance.PortableCollected();
        }

        currentData.numberOfDeaths += updateData.numberOfDeaths;
        
        if (updateData.stageRun.x != 0) HopikoAchievements.instance.DeathCount(updateData.numberOfDeaths);
        
        // First completion: 0 stored and 14.2 submitted sets 14.2 and flags a new time; a later
        // 12.9 only lowers the time to 12.9 without raising the flag.
        if (currentData.bestTime == 0 && updateData.bestTime > 0)
        {
            newTime = true;
            currentData.bestTime = updateData.bestTime;
        }
        else if (updateData.bestTime > 0)
        {
            currentData.bestTime = Mathf.Min( updateData.bestTime, currentData.bestTime );
        }

        if (currentData.stageRun.y < 11)
        {
            // Core runs can show all three highlights, run 11 never shows the collectable one, and
            // any higher run shows all three again.
            Level.level.SetRunSelectFlashes(currentData.stageRun, newTime, newParred, newGameboy);
        }
        else if (currentData.stageRun.y == 11)
        {
            // Can't get gameboy so don't show the box
            Level.level.SetRunSelectFlashes(currentData.stageRun, newTime, newParred, false);
        }
        else
        {
            Level.level.SetRunSelectFlashes(currentData.stageRun, newTime, newParred, newGameboy);
        }
        
        // The list hands out copies of the struct, so the edited copy must be stored back before
        // the checks below read it.
        runStatistics[currentRunIndex] = currentData;
	    
        CheckForAchievements( runStatistics[currentRunIndex] );
        
        // Only core runs 1 to 10 can unlock further runs; bonus and later runs never call
        // UnlockRuns.
        if (currentData.Complete && currentData.stageRun.y <= 10)
        {
            UnlockRuns( (int)currentData.stageRun.x, (int)currentData.stageRun.y );
        }
        
        if (updateData.stageRun.x != 0)
        {
            // Progress uses a fixed total of 50 core runs: 25 completed reports 50 percent.
            float newPercent = (GetTotalRunsCompleted()/50f)*100;
            HopikoAchievements.instance.GameProgress(newPercent);
        }
        
        // Picked up by Update, which saves on the next frame unless a cheat was used or saving is
        // held back.
        saveGame = true;
    }

	/// <summary>
	/// Awards achievements from the state of one merged entry; earning is requested again on every
	/// call, so the same achievement may be asked for repeatedly. Stage-specific names are built
	/// from the stage number, e.g. stage 3 gives "ACHI_MAX_STAGE_03", and Enum.Parse throws if the
	/// built name is not a member.
	/// </summary>
	void CheckForAchievements(RunStatistic _runStatistic)
    {
        if (_runStatistic.stageRun.x == 0)
        {
            return;
        }
        
		// Sweeping Achievements
		if (_runStatistic.stageRun == Vector2.one && _runStatistic.Complete)
		{
			HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_COMPLETE_RUN );
		}
		if (_runStatistic.parred)
		{
			HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_PARRED_RUN );
		}
		if (_runStatistic.gameboy)
		{
			HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_COLLECT_GAMEBOY );
		}
		// Stage Specific Achievements
        if (_runStatistic.stageRun.y < 11)
        {
			// A stage is maxed only when all its core runs have both collectable and par; the
			// full-game award then needs every stage maxed.
			if (StageMaxed( (int)_runStatistic.stageRun.x ))
			{
				HopikoAchievements.SteamAchievement achiStage = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_MAX_STAGE_0" + _runStatistic.stageRun.x );
				HopikoAchievements.instance.EarnAchievement(achiStage);

				int maxedStages = 0;
				for (int i = 1; i <= DeveloperSettings.numberOfStages; i++)
				{
					if (StageMaxed(i))
					{
						maxedStages++;
					}
				}

				if (maxedStages == DeveloperSettings.numberOfStages)
				{
					HopikoAchievements.instance.EarnAchievement(HopikoAchievements.SteamAchievement.ACHI_MAX_COREGAME);
				}
			}

		}
		else if (_runStatistic.stageRun.y == 11 && _runStatistic.Complete)
		{
			HopikoAchievements.SteamAchievement achiStage = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_COMPLETE_BONUS_0" + _runStatistic.stageRun.x );
			HopikoAchievements.instance.EarnAchievement(achiStage);
		}
		else if (_runStatistic.stageRun.y == 12 && _runStatistic.Complete)
		{
			HopikoAchievements.SteamAchievement achiStage = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_COMPLETE_HARDCORE_0" + _runStatistic.stageRun.x );
			HopikoAchievements.instance.EarnAchievement(achiStage);
			
			if ( _runStatistic.parred && _runStatistic.gameboy )
			{
				achiStage = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_MAX_HARDCORE_0" + _runStatistic.stageRun.x );
				HopikoAchievements.instance.EarnAchievement(achiStage);
			}
		}
		else if (_runStatistic.stageRun.y == 13 && _runStatistic.Complete)
		{
            // Seconds become whole milliseconds for the leaderboard, e.g. 12.3456 becomes 12345.
            int msInt = Mathf.FloorToInt(_runStatistic.bestTime*1000);
            Leaderboards.instance.SubmitNewLeaderboardScore( (int)_runStatistic.stageRun.x, msInt );
		    
			HopikoAchievements.SteamAchievement achiStage = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_COMPLETE_SPEEDRUN_0" + _runStatistic.stageRun.x );
			HopikoAchievements.instance.EarnAchievement(achiStage);
			
			if ( _runStatistic.parred && _runStatistic.gameboy )
			{
				achiStage = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_MAX_SPEEDRUN_0" + _runStatistic.stageRun.x );
				HopikoAchievements.instance.EarnAchievement(achiStage);
			}
		}

		// Death Achievements
		int totalDeaths = TotalDeaths();

		// Thresholds nest, so crossing 5000 also requests the 100 and 1000 awards.
		if (totalDeaths >= 100)
		{
			HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_DEATH_100 );

			if (totalDeaths >= 1000)
			{
				HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_DEATH_1000 );

				if (totalDeaths >= 5000)
				{
					HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_DEATH_5000 );
				}
			}
		}
	}

	/// <summary>
	/// Awards unlock achievements for runs that were newly unlocked: run 1 of stages other than 1
	/// opens a stage, run 11 opens a bonus, and run 12 opens hardcore and speedrun.
	/// </summary>
	void CheckForAchievements(List<Vector2> unlockedRuns)
	{
		for (int i = 0; i < unlockedRuns.Count; i++)
		{
			if (unlockedRuns[i].y == 1)
			{
              if (unlockedRuns[i].x != 1)
              {
                  HopikoAchievements.SteamAchievement achiUnlock = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_UNLOCK_STAGE_0" + unlockedRuns[i].x );
                  HopikoAchievements.instance.EarnAchievement(achiUnlock);
              }
			}
			else if (unlockedRuns[i].y == 11)
			{
				HopikoAchievements.SteamAchievement achiUnlock = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_UNLOCK_BONUS_0" + unlockedRuns[i].x );
				HopikoAchievements.instance.EarnAchievement(achiUnlock);
			}
			else if (unlockedRuns[i].y == 12)
			{
				HopikoAchievements.SteamAchievement achiUnlock = (HopikoAchievements.SteamAchievement)Enum.Parse( typeof(HopikoAchievements.SteamAchievement), "ACHI_UNLOCK_HARDCOREANDSPEEDRUN_0" + unlockedRuns[i].x );
				HopikoAchievements.instance.EarnAchievement(achiUnlock);

				// Once every stage has run 12 unlocked and the end sequence was not viewed before,
				// viewEndSequence asks for it to be shown; ViewedEndSequence clears that request.
				if (!viewedEndSequence)
				{
					bool allStagedCompleted = true;
					for (int w = 0; w < DeveloperSettings.numberOfStages; w++)
					{
						if (!IsRunUnlocked(w+1, 12))
						{
							allStagedCompleted = false;
						}
					}

					if (allStagedCompleted)
					{
						viewEndSequence = true;
						HopikoAchievements.instance.EarnAchievement( HopikoAchievements.SteamAchievement.ACHI_COMPLETE_COREGAME );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Checks only runs up to 10; a stage with no entries returns true because the loop never
	/// reaches a false.
	/// </summary>
	bool StageMaxed( int _stage )
	{
		List<RunStatistic> runStats = GetStageStatistic(_stage);
		
		for (int i = 0; i < runStats.Count; i++)
		{
            if (runStats[i].stageRun.y <= 10)
            {
                if (runStats[i].gameboy)
                {
                    if (runStats[i].parred)
                    {
                        continue;
                    }
                }
                
                return false;
            }
		}

		return true;
	}

    /// <summary>
    /// Same sum as GetTotalDeathCount; used for the death thresholds.
    /// </summary>
    int TotalDeaths()
    {
        int totalDeaths = 0;

        for (int i = 0; i < runStatistics.Count; i++)
        {
            totalDeaths += runStatistics[i].numberOfDeaths;
        }

        return totalDeaths;
    }

    /// <summary>
    /// Works out which runs a completed core run opens, applies them, and passes only newly
    /// unlocked ones to achievements and the menu. For stage 2, completing run 3 or 4 opens runs 5
    /// and 6 because the odd offset rounds 3 up to 4; runs 9 and 10 open runs 1 and 2 of the next
    /// stage if its run 1 is still locked.
    /// </summary>
    void UnlockRuns( int stage, int completeRun )
    {
        List<Vector2> runs2Unlock = new List<Vector2>();
        bool foundStage2Unlock = false;
        
        // Tutorial completion opens stage 1 run 1 once; the already-unlocked check keeps the menu
        // popup from firing again.
        if (stage == 0 && completeRun == 1)
        {
            if (!IsRunUnlocked(1, 1)) // If already unlocked then don't unlock again
            {
                runs2Unlock.Add( new Vector2( 1, 1 ) );
                HopikoMenu.menu.stageToUnlock = 1; // Show popup for stage unlock
                foundStage2Unlock = true;
            }
        }
        else if (stage == 1 && completeRun == 1)
        {
            // Stage 1 run 1 opens only run 2; from run 2 onward stage 1 follows the paired rule
            // below.
            runs2Unlock.Add( new Vector2( 1, 2 ) );
        }
        else if (stage > 0 && completeRun < 9)
        {
            // completeRun % 2 is 1 for odd runs, so odd and even runs of a pair both unlock the
            // same next pair: 1 and 2 open 3 and 4, 7 and 8 open 9 and 10.
            int runOffset = completeRun % 2;
            
            runs2Unlock.Add( new Vector2( stage, completeRun + runOffset + 1 ) );
            runs2Unlock.Add( new Vector2( stage, completeRun + runOffset + 2 ) );
        }
        else if (stage < DeveloperSettings.numberOfStages && !IsRunUnlocked( stage+1, 1 ))
        {
            HopikoMenu.menu.stageToUnlock = stage+1;
            foundStage2Unlock = true;
            
            runs2Unlock.Add( new Vector2( stage+1, 1 ) );
            
            runs2Unlock.Add( new Vector2( stage+1, 2 ) );
        }
        
        // Tallies the stage's core runs in list order and checks once the tenth is counted:
        // exactly 6 collectables opens run 11, and all 10 complete opens runs 12 and 13. A stage
        // with fewer than ten core entries, such as the tutorial, never reaches the check.
        int gbCount = 0;
        int completeCount = 0;
        int runCounter = 0;
        for (int i = 0; i < runStatistics.Count; i++)
        {
            if (runStatistics[i].stageRun.x == stage)
            {
                if (runStatistics[i].stageRun.y < 11)
                {
                    if (runStatistics[i].gameboy)
                    {
                        gbCount++;
                    }
                    if (runStatistics[i].Complete)
                    {
                        completeCount++;
                    }

                    runCounter++;
                    if (runCounter == 10)
                    {
                        if (gbCount == 6)
                        {
                            Debug.Log( "Got enough gameboys - Set 11 to unlocked" );
                            runs2Unlock.Add( new Vector2( stage, 11 ) );
                        }
                        
                        if (completeCount == 10)
                        {
                            Debug.Log( "Complete enough runs - Set 12 & 13 to unlocked" );
                            runs2Unlock.Add( new Vector2( stage, 12 ) );
                            runs2Unlock.Add( new Vector2( stage, 13 ) );
                        }
                        
                        Debug.Log("Gameboys: "+gbCount+"  Completed: "+completeCount);
                        break;
                    }
                }
            }
        }
        
        
        // Only entries in this stage, or in the next stage when a stage unlock was found, are
        // compared; for the tutorial that next stage is stage 1.
        for( int i = 0; i < runStatistics.Count; i++ )
        {
            if (runStatistics[i].stageRun.x != stage)
            {
                if (!foundStage2Unlock)
                    continue;
                if (runStatistics[i].stageRun.x != stage+1)
                    continue;
            }

            // Runs backwards so RemoveAt does not shift entries still to be checked; targets
            // already unlocked are dropped from the list, so later steps see only new unlocks.
            for (int r = runs2Unlock.Count-1; r >= 0; r--)
            {
                if (runs2Unlock[r] == runStatistics[i].stageRun)
                {
                    if (!runStatistics[i].unlocked)
                    {
                        // Same copy, edit and store-back as elsewhere, since the list returns
                        // struct copies.
                        RunStatistic rS = runStatistics[i];
                        rS.unlocked = true;
                        runStatistics[i] = rS;
                    }
                    else
                    {
                        runs2Unlock.RemoveAt(r);
                    }
                }
            }
        }
        
        CheckForAchievements( runs2Unlock );
        
        HopikoMenu.menu.AddRunsToUnlock( runs2Unlock );
    }
    
    /// <summary>
    /// Returns the demo counters for one run as floats: completions, pars, collectables, deaths and
    /// best time, in that order; missing PlayerPrefs keys read as 0.
    /// </summary>
    public float[] GetDemoStatistics( int _stage, int _run )
    {
        float[] data = new float[5];

        string stageRun = new Vector2( _stage, _run ).ToString();

        data[0] = PlayerPrefs.GetInt( stageRun+" Completed" );
        data[1] = PlayerPrefs.GetInt( stageRun+" Parred" );
        data[2] = PlayerPrefs.GetInt( stageRun+" Gameboy" );
        data[3] = PlayerPrefs.GetInt( stageRun+" Deaths" );
        data[4] = PlayerPrefs.GetFloat( stageRun+" Best Time" );
        
        return data;
    }
    
    /// <summary>
    /// Scores the five configured demo runs at 10 for a completion, 5 for par and 5 for the
    /// collectable, so all five fully done gives 100.
    /// </summary>
    public float GetDemoPercentage()
    {
        float percent = 0;
        
        for (int i = 0; i < 5; i++)
        {
            float[] demoStats = GetDemoStatistics( (int)DeveloperSettings.demoRuns[i].x, (int)DeveloperSettings.demoRuns[i].y );

            if (demoStats[0] > 0) percent += 10;
            if (demoStats[1] > 0) percent += 5;
            if (demoStats[2] > 0) percent += 5;
        }
        
        return percent;
    }
	
    /// <summary>
    /// Writes every run, then settings, then the unlock queue and the end-sequence flag, and closes
    /// the writer; any exception is logged and turns into false so Update keeps the save pending.
    /// </summary>
    public bool SaveGame()
    {
        try
        {
            ES2Writer writer = GetWriter();
            
            for( int i = 0; i < runStatistics.Count; i++ )
            {
                WriteRunStatistic( writer, runStatistics[i] );
            }
            
            WriteGameSettings( writer );
            WriteRunsToUnlock( writer );
            
            writer.Write<bool>(viewedEndSequence, "es");
            
            CloseWriter(writer);
        }
        catch (Exception e)
        {
            Debug.Log("Failed to save: " + e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Key names here must match those read in ReadStatistics.
    /// </summary>
    void WriteGameSettings( ES2Writer writer )
    {
        writer.Write<float>(timePlayed, "gs_tp");
        writer.Write<int>(levelsPlayed, "gs_lp");
        writer.Write<int>(musicVolume, "gs_mv");
        writer.Write<int>(sfxVolume, "gs_sv");
        writer.Write<int>(gfxSetting, "gs_g");
        writer.Write<int>(screenFlashSetting, "gs_sf");
        writer.Write<string>(activeStickSetting, "gs_as");
        writer.Write<string>(pcGamepadUITargetPlatform, "gs_ui");
    }
    
    ////////// Get Data from Outside
    
    public float TimePlayedSecs { get { return timePlayed; } }
    public int LevelsPlayed { get { return levelsPlayed; } }
    
    /// <summary>
    /// Setters only change the field; the change is written with the next save triggered elsewhere.
    /// </summary>
    public int MusicVolume { get { return musicVolume; } set { musicVolume = value; } }
    public int SFXVolume { get { return sfxVolume; } set { sfxVolume = value; } }
    
    public int GFXSetting { get { return gfxSetting; } set { gfxSetting = value; } }
    public int ScreenFlashSetting { get { return screenFlashSetting; } set { screenFlashSetting = value; } }
    public string ActiveStickSetting { get { return activeStickSetting; } set { activeStickSetting = value; } }
    public string PCGamepadUITargetPlatform { get { return pcGamepadUITargetPlatform; } set { pcGamepadUITargetPlatform = value; } }
    
    /// <summary>
    /// Called once the end sequence has been shown: it clears the pending request, records it as
    /// viewed and marks the game for saving.
    /// </summary>
    public void ViewedEndSequence()
    {
        viewEndSequence = false;
        viewedEndSequence = true;
        
        saveGame = true;
    }
    
    /// <summary>
    /// Replacing the queue or the stage to unlock marks the game for saving at once.
    /// </summary>
    public List<Vector2> RunsToUnlock { get { return runsToUnlock; } set { runsToUnlock = value; saveGame = true; } }
    public int StageToUnlock { get { return stageToUnlock; } set { stageToUnlock = value; saveGame = true; } }
    
    /// <summary>
    /// Always writes ten slots; unused ones hold (-1,-1), which ReadStatistics skips, and entries
    /// past the tenth are not written.
    /// </summary>
    void WriteRunsToUnlock( ES2Writer writer)
    {
        writer.Write<int>(stageToUnlock, "stu");

        for (int i = 0; i < 10; i++)
        {
            writer.Write<Vector2>(runsToUnlock.Count > i ? runsToUnlock[i] : -Vector2.one, "rtu"+i);
        }
    }

    /// <summary>
    /// Unlocks every entry, tutorial included, and all music tracks; usedCheat stops the Update
    /// autosave afterwards.
    /// </summary>
    public void UnlockAllCheat()
    {
        usedCheat = true;
        
        for (int i = 0; i < runStatistics.Count; i++)
        {
            RunStatistic unlockedRun = runStatistics[i];
            
            unlockedRun.unlocked = true;

            runStatistics[i] = unlockedRun;
        }
        
        AudioManager.audioManager.UnlockAllTracks();
    }
}
