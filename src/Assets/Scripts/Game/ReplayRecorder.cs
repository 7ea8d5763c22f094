/*
 * Records each level of a run for replays: every frame it stores the local pose of each listed
 * level object, plus the player's pose, animation and jump flag. Level events drive it in order. A
 * run load allocates per-level lists of attempts, and activating level 1 starts a new run. Each
 * level activation adds a level recording and starts recording, and each player spawn opens a
 * fresh attempt. Death or level end stops recording and files that attempt under its level. Every
 * handler returns early in replay mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayRecorder : MonoBehaviour
{
    public static ReplayRecorder instance;

    RunRecording currentRun;

    /// <summary>
    /// A 1-based level number, so one is subtracted from it to index playerRecordings and
    /// currentRun.Levels.
    /// </summary>
    int activeLevel;

    bool recordingActive = false;

    List<Transform> currentLevelObjects;

    List<PlayerLevelRecordingList> playerRecordings;
    PlayerLevelRecording currentPlayerRecording;

    Transform player;
    PlayerScript playerScript;

    bool replaysEnabled;

    public PlayerLevelRecordingList GetPlayerLevelData(int levelNum)
    {
        return playerRecordings[levelNum];
    }

    public LevelRecording GetObjectsLevelData(int levelNum)
    {
        return currentRun.Levels[levelNum];
    }

    /// <summary>
    /// One player sample; frameTime is seconds since the level's recording began, the same value as
    /// the matching PositionFrame.
    /// </summary>
    public struct PlayerFrame
    {
        public float frameTime;

        public string animation;

        public Vector3 pos;
        public Vector3 rotation;

        public bool isJumpFrame;
    };

    public struct PlayerLevelRecording
    {
        public List<PlayerFrame> Playerframes;
    }

    public struct ObjectPosition
    {
        public Vector3 pos;
        public Vector3 rotation;
    }

    /// <summary>
    /// Entry i of objectPositions comes from entry i of the level's object list, so it lines up
    /// across the frames of one level.
    /// </summary>
    public struct PositionFrame
    {
        public float frameTime;
        public List<ObjectPosition> objectPositions;
    };

    public struct LevelRecording
    {
        public int levelNumber;

        public float recordingStartTime;

        public List<PositionFrame> positionFrames;
    }

    public struct PlayerLevelRecordingList
    {
        public List<PlayerLevelRecording> levelRecordings;
    }

    public struct RunRecording
    {
        public int WorldNumber;
        public int RunNumber;
        public List<LevelRecording> Levels;
    }

    void Start ()
    {
        if (instance != this)
        {
            instance = this;
        }

        Level.level.playerDiedDelegate += PlayerDied;
        Level.level.levelEndDelegate += LevelComplete;
        Level.level.newLevelActivatedDelegate += LevelStart;
        Level.level.runLoadedDelegate += RunInit;
        Level.level.levelStartDelegate += GetPlayer;

        replaysEnabled = DeveloperSettings.replaysEnabled;
    }

    void PlayerDied()
    {
        if (Level.level.IsReplayMode)
        {
            return;
        }

        recordingActive = false;
        AddPlayerRecording();
    }

    void LevelComplete()
    {
        if (Level.level.IsReplayMode)
        {
            return;
        }

        recordingActive = false;
        AddPlayerRecording();

        if (Level.level.CurrentLevel == 5)
        {
            RunComplete();
        }
    }

    void RunInit()
    {
        if (Level.level.IsReplayMode)
        {
            return;
        }

        playerRecordings = new List<PlayerLevelRecordingList>();

        // Five levels per run normally, fifty in alternate mode; each slot collects every filed
        // attempt at that level.
        int levels = 5;

        if (Level.level.AlternateMode)
        {
            levels = 50;
        }

        for (int i = 0; i < levels; i++)
        {
             PlayerLevelRecordingList pR = new PlayerLevelRecordingList();
            pR.levelRecordings = new List<PlayerLevelRecording>();
            playerRecordings.Add(pR);
        }
    }

    void AddPlayerRecording()
    {
        // The struct is copied into the list, but its Playerframes list is shared by reference, so
        // GetPlayer creates a new list for each attempt.
        playerRecordings[activeLevel - 1].levelRecordings.Add(currentPlayerRecording);
    }

    void RestartRun()
    {
        if (Level.level.IsReplayMode)
        {
            return;
        }

        currentRun = new RunRecording();

        currentRun.WorldNumber = Level.level.CurrentStage;
        currentRun.RunNumber = Level.level.CurrentRun;
        currentRun.Levels = new List<LevelRecording>();
    }

    void LevelStart()
    {
        if (Level.level.IsReplayMode)
        {
            return;
        }

        activeLevel = Level.level.CurrentLevel;

        if (Level.level.CurrentLevel == 1)
        {
            RestartRun();
        }

        currentLevelObjects = Level.level.LevelObjectIndex[activeLevel - 1];

        LevelRecording lr = new LevelRecording();
        lr.levelNumber = activeLevel;
        // Frame times for this level count from this moment.
        lr.recordingStartTime = Time.time;
        lr.positionFrames = new List<PositionFrame>();

        // This relies on levels starting at 1 and following in order after RestartRun, so that
        // index activeLevel - 1 holds this level's recording.
        currentRun.Levels.Add(lr);

        recordingActive = true;
    }

    void RunComplete()
    {
        recordingActive = false;
     }

    void GetPlayer()
    {
        if (Level.level.IsReplayMode)
        {
            return;
        }

        player = Level.level.CurrentPlayer.transform;
        playerScript = Level.level.CurrentPlayer.GetComponent<PlayerScript>();

        // A new list for each spawn keeps a retry's frames out of the attempt already filed.
        currentPlayerRecording = new PlayerLevelRecording();
        currentPlayerRecording.Playerframes = new List<PlayerFrame>();
    }
    void Update()
    {
        if (recordingActive && player != null)
        {
            PositionFrame pF = new PositionFrame();

            List<ObjectPosition> objectPositions = new List<ObjectPosition>();

            for (int i = 0; i < currentLevelObjects.Count; i++)
            {
                Transform oT = currentLevelObjects[i];

                ObjectPosition oP = new ObjectPosition();
                oP.pos = oT.localPosition;
                oP.rotation = oT.localEulerAngles;

                objectPositions.Add(oP);
            }

            // For example, if recording started at 12.0 s and Time.time is 15.5 s, both samples
            // get frameTime 3.5.
            float recordingDuration = Time.time - currentRun.Levels[activeLevel - 1].recordingStartTime;

            pF.frameTime = recordingDuration;
            pF.objectPositions = objectPositions;

            // Adding through the indexed struct works because positionFrames is a list reference;
            // assigning a field of Levels[i] directly would not compile.
            currentRun.Levels[activeLevel - 1].positionFrames.Add(pF);

            PlayerFrame pFr = new PlayerFrame();

            pFr.frameTime = recordingDuration;
            pFr.pos = player.localPosition;
            pFr.rotation = player.localEulerAngles;
            pFr.animation = playerScript.Animation;
            pFr.isJumpFrame = playerScript.IsJumpFrame;

            currentPlayerRecording.Playerframes.Add(pFr);
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so Level's delegates stop calling into a destroyed recorder.
        Level.level.playerDiedDelegate -= PlayerDied;
        Level.level.levelEndDelegate -= LevelComplete;
        Level.level.newLevelActivatedDelegate -= LevelStart;
        Level.level.runLoadedDelegate -= RunInit;
        Level.level.levelStartDelegate -= GetPlayer;
    }
}
