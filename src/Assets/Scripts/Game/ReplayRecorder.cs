using UnityEngine;
using System.Collections.Generic;

public class ReplayPlayer : MonoBehaviour
{
    int frameNumber;
    int currentLevelNum;

    ReplayRecorder.PlayerLevelRecordingList currentLevelRecordingList;
    ReplayRecorder.PlayerLevelRecording currentPlayerRecording;

    Transform currentPlayer;
    PlayerScript currentPlayerScript;

    ReplayRecorder.LevelRecording currentObjectRecording;

    bool gotCurrentPlayer;

    bool replaysEnabled;

    public GameObject ghostPrefab;

    List<Transform> ghosts = new List<Transform>();
    List<PlayerBody> ghostBodies = new List<PlayerBody>();
    List<ReplayRecorder.PlayerLevelRecording> ghostRecordings = new List<ReplayRecorder.PlayerLevelRecording>();

    List<Transform> currentLevelObjects = new List<Transform>();

    void Start()
    {
        replaysEnabled = DeveloperSettings.replaysEnabled;

        Level.level.playerDiedDelegate += PlayerDied;
        Level.level.levelEndDelegate += LevelComplete;
        Level.level.newLevelActivatedDelegate += LevelStart;
        Level.level.runLoadedDelegate += RunInit;
        Level.level.levelStartDelegate += GetPlayer;
    }

    void PlayerDied()
    {

    }

    void LevelComplete()
    {

    }

    void LevelStart()
    {
        if (Level.level.IsReplayMode)
        {
            Level.level.CurrentCamera.Reset();

            currentLevelNum = Level.level.CurrentLevel;

            frameNumber = 0;

            currentLevelRecordingList = ReplayRecorder.instance.GetPlayerLevelData(currentLevelNum - 1);

            int numPlayerRecordings = currentLevelRecordingList.levelRecordings.Count;

            currentPlayerRecording = currentLevelRecordingList.levelRecordings[numPlayerRecordings - 1];

            currentPlayer = Level.level.CurrentPlayer.transform;
            currentPlayerScript = currentPlayer.gameObject.GetComponent<PlayerScript>();

            gotCurrentPlayer = true;

            if (ghosts.Count > 0)
            {
                for (int i = 0; i < ghosts.Count; i++)
                {
                    Destroy(ghosts[i].gameObject);
                }

                ghosts.Clear();
                ghostBodies.Clear();
                ghostRecordings.Clear();
            }

            for (int i = 0; i < numPlayerRecordings - 1; i++)
            {
                GameObject g = (GameObject)Instantiate(ghostPrefab);
                g.name = "player ghost";
                g.transform.SetParent(Level.level.CurrentLevelObject.transform);

                ghosts.Add(g.transform);
                ghostBodies.Add(g.GetComponent<PlayerBody>());

                ghostRecordings.Add(currentLevelRecordingList.levelRecordings[i]);
            }

            currentLevelObjects = Level.level.LevelObjectIndex[currentLevelNum - 1];

            currentObjectRecording = ReplayRecorder.instance.GetObjectsLevelData(currentLevelNum - 1);
        }
    }

    void RunInit()
    {

    }

    void GetPlayer()
    {

    }

    void Update()
    {
        if (Level.level.IsReplayMode && Level.level.GameplayOnScreen && replaysEnabled)
        {
            if(InputController.ButtonPressedThisFrame && frameNumber > 60)
            {
                if (Level.level.CurrentPlayer != null) Level.level.CurrentPlayer.GetComponent<PlayerScript>().ReplaySkip();

                RunCompleteScreen.runCompleteScreen.Display(new bool[0], false, false);

                if (ghosts.Count > 0)
                {
                    for (int i = 0; i < ghosts.Count; i++)
                    {
                        Destroy(ghosts[i].gameObject);
                    }

                    ghosts.Clear();
                    ghostBodies.Clear();
                    ghostRecordings.Clear();
                }
            }

            if (gotCurrentPlayer)
            {
                if (currentPlayer != null)
                {
                    if (frameNumber < currentPlayerRecording.Playerframes.Count)
                    {
                        List<ReplayRecorder.PlayerFrame> frames = currentPlayerRecording.Playerframes;
                        ReplayRecorder.PlayerFrame currentFrame = frames[frameNumber];

                        currentPlayer.localPosition = currentFrame.pos;
                        currentPlayer.localEulerAngles = currentFrame.rotation;

                        currentPlayerScript.PlayAnimation(currentFrame.animation);
                        if (currentFrame.isJumpFrame)
                        {
                            currentPlayerScript.JumpForReplay();
                        }
                    }

                    for (int i = 0; i < ghosts.Count; i++)
                    {
                        if (frameNumber < ghostRecordings[i].Playerframes.Count)
                        {
                            List<ReplayRecorder.PlayerFrame> frames = ghostRecordings[i].Playerframes;
                            ReplayRecorder.PlayerFrame currentFrame = frames[frameNumber];

                            ghosts[i].localPosition = currentFrame.pos;
                            ghosts[i].localEulerAngles = currentFrame.rotation;

                            ghostBodies[i].PlayAnimation(currentFrame.animation);
                        }
                    }

                    if (frameNumber < currentObjectRecording.positionFrames.Count)
                    {
                        List<ReplayRecorder.PositionFrame> frames = currentObjectRecording.positionFrames;
                        ReplayRecorder.PositionFrame currentFrame = frames[frameNumber];

                        for (int i = 0; i < currentFrame.objectPositions.Count; i++)
                        {
                            ReplayRecorder.ObjectPosition oPos = currentFrame.objectPositions[i];

                            currentLevelObjects[i].localPosition = oPos.pos;
                            currentLevelObjects[i].localEulerAngles = oPos.rotation;
                        }
                    }

                    frameNumber++;
                }
            }
        }
    }

    void OnDestroy()
    {
        Level.level.playerDiedDelegate -= PlayerDied;
        Level.level.levelEndDelegate -= LevelComplete;
        Level.level.newLevelActivatedDelegate -= LevelStart;
        Level.level.runLoadedDelegate -= RunInit;
        Level.level.levelStartDelegate -= GetPlayer;
    }
}
public class ReplayRecorder : MonoBehaviour
{
    public static ReplayRecorder instance;

    RunRecording currentRun;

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
        lr.recordingStartTime = Time.time;
        lr.positionFrames = new List<PositionFrame>();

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

            float recordingDuration = Time.time - currentRun.Levels[activeLevel - 1].recordingStartTime;

            pF.frameTime = recordingDuration;
            pF.objectPositions = objectPositions;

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
        Level.level.playerDiedDelegate -= PlayerDied;
        Level.level.levelEndDelegate -= LevelComplete;
        Level.level.newLevelActivatedDelegate -= LevelStart;
        Level.level.runLoadedDelegate -= RunInit;
        Level.level.levelStartDelegate -= GetPlayer;
    }
}
