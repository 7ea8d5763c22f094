/*
 * Plays back a recorded level in replay mode. LevelStart fetches the level's player recordings and
 * object recording from ReplayRecorder. The newest player recording drives the live player, and
 * each earlier recording drives a ghost instantiated from ghostPrefab. Update then applies one
 * recorded frame to the player, the ghosts and the level objects, until a button press skips to
 * the run complete screen. The handlers are added in Start and removed in OnDestroy, so both
 * depend on Level.level existing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayPlayer : MonoBehaviour
{
    /// <summary>
    /// The frame index shared by every recording of the current level. LevelStart sets it back to
    /// 0.
    /// </summary>
    int frameNumber;
    int currentLevelNum;

    ReplayRecorder.PlayerLevelRecordingList currentLevelRecordingList;
    ReplayRecorder.PlayerLevelRecording currentPlayerRecording;

    Transform currentPlayer;
    PlayerScript currentPlayerScript;

    ReplayRecorder.LevelRecording currentObjectRecording;

    bool gotCurrentPlayer;

    /// <summary>
    /// Read once in Start, so a later change to DeveloperSettings has no effect on this object.
    /// </summary>
    bool replaysEnabled;

    public GameObject ghostPrefab;

    /// <summary>
    /// These three lists are parallel: entry i of each belongs to the same ghost, so they are
    /// always cleared together.
    /// </summary>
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

            // The last recording replays on the live player and the earlier ones become ghosts.
            // With 3 recordings, index 2 drives the player and indices 0 and 1 each get a ghost.
            // With exactly one recording, no ghost is made.
            currentPlayerRecording = currentLevelRecordingList.levelRecordings[numPlayerRecordings - 1];

            currentPlayer = Level.level.CurrentPlayer.transform;
            currentPlayerScript = currentPlayer.gameObject.GetComponent<PlayerScript>();

            gotCurrentPlayer = true;

            // The ghosts of the previous level are destroyed before new ones are made, so ghosts
            // never pile up across levels.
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
                GameObject g = Instantiate(ghostPrefab);
                g.name = "player ghost";
                // The ghost is parented to the level object so that the recorded localPosition
                // values land in that level's space.
                g.transform.SetParent(Level.level.CurrentLevelObject.transform);

                ghosts.Add(g.transform);
                ghostBodies.Add(g.GetComponent<PlayerBody>());

                ghostRecordings.Add(currentLevelRecordingList.levelRecordings[i]);
            }

            // Recorded object positions are applied by index, so this list must keep the order the
            // recording used.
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
            // A skip is accepted only after more than 60 replay frames. It hands the player to
            // ReplaySkip, opens the summary with no per-level results, and removes the ghosts.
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
                    // Once frameNumber passes a recording's length, that body stops being updated
                    // and holds its last recorded pose.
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

                        // The i-th recorded position moves the i-th entry of currentLevelObjects.
                        for (int i = 0; i < currentFrame.objectPositions.Count; i++)
                        {
                            ReplayRecorder.ObjectPosition oPos = currentFrame.objectPositions[i];

                            currentLevelObjects[i].localPosition = oPos.pos;
                            currentLevelObjects[i].localEulerAngles = oPos.rotation;
                        }
                    }

                    // Playback advances one recorded frame per Update, so its speed follows the
                    // game's frame rate rather than elapsed time.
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
