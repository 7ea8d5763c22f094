/*
 * Builds and plays a five-level run from JSON level data, and tracks progress for normal, hardcore
 * and speedrun play. InstantiateRun loads each level through LoadLevel, which instantiates named
 * prefabs under one parent object per level, and stores a LevelObjects record per level in
 * currentRunLevelObjects. Only the active level has its colliders and endpoint enabled.
 * CompleteLevel steps through levels 1 to 5; at the end of a run it either loads the next run
 * (hardcore, speedrun) or hands off to CompleteRun, which submits statistics. Exit, continue and
 * the hardcore and speedrun resets each call DestroyRun, clear parallax layers and zero
 * parallaxPos before rebuilding.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton run controller; other scripts reach it through the static level field and subscribe to
/// the Action delegates below to react to run and level events.
/// </summary>
public class Level : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to reach Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static Level level;

    //Public Delegates
    public System.Action runLoadedDelegate;
    /// <summary>
    /// Start subscribes ActivateCorrectWaypointParent and then Transitioning, so on each invocation
    /// the waypoint parent switches before the colour transition runs.
    /// </summary>
    public System.Action newLevelActivatedDelegate;
    public System.Action levelInPlayDelegate;
    public System.Action playerDiedDelegate;
    public System.Action levelCompleteDelegate;
    public System.Action levelStartDelegate;
    public System.Action levelEndDelegate;
    public System.Action playerSpawnDelegate;
    public System.Action runEndedDelegate;
    public System.Action onPlayerJumpDelegate;
    public System.Action onPlayerLandDelegate;
    public System.Action onAppSuspended;
    public System.Action onAppResumed;

    /// <summary>
    /// Prefab pool searched by exact GameObject name in FindLevelDataPrefab; level data keys must
    /// resolve to one of these names.
    /// </summary>
    public List<GameObject> levelDataPrefabs = new List<GameObject>();

    //Private Variables

    private float gn = DeveloperSettings.goldenNumber;

    /// <summary>
    /// The three text assets are loaded in Start and parsed again on every LoadLevel and
    /// ChangeColorScheme call.
    /// </summary>
    private TextAsset levelDataFile;
    private TextAsset levelDataKeyFile;
    private TextAsset stagesDataFile;

    /// <summary>
    /// Stage 0 is the tutorial stage: LoadLevel then takes level indices from tutorialLevels and
    /// InstantiateRunCoroutine skips the background level.
    /// </summary>
    private int currentStage = 1;
    private int currentRun = 1;
    /// <summary>
    /// One-based index of the active level within the run (1 to 5); most lookups use currentLevel -
    /// 1 into currentRunLevelObjects.
    /// </summary>
    private int currentLevel = 1;
    /// <summary>
    /// One flag per level of a normal run, set by ParredCurrentLevel and cleared on each new run or
    /// reset; CompleteRun counts the run as parred only if all five are true.
    /// </summary>
    private bool[] parredLevels = new bool[5];
    bool gotGameboy = false;

    private bool hardcoreMode = false;
    /// <summary>
    /// Starts true and only ever moves to false during a hardcore session, once a level with a
    /// Gameboy is finished without collecting it.
    /// </summary>
    private bool hardcoreGameboy = true;
    private int currentHardcoreLevel = 1;
    /// <summary>
    /// Single flag for the whole hardcore session; NotParredLevel clears it and SetupHardcoreMode
    /// or ResetHardcoreMode restore it.
    /// </summary>
    private bool hardcoreParred = true;

    private bool speedrunMode = false;
    private int currentSpeedrunLevel = 1;
    /// <summary>
    /// Speedrun arrays hold one entry per speedrun level, indexed by currentSpeedrunLevel - 1, so a
    /// session spans at most 50 levels.
    /// </summary>
    private bool[] speedrunParred = new bool[50];
    private bool speedrunGameboy = true;
    private bool[] speedrunGameboys = new bool[50];

    /// <summary>
    /// Checkpoint copies of the speedrun state, taken when a speedrun moves to its next run and
    /// restored by ResetSpeedrunMode, so a reset only rewinds the current run.
    /// </summary>
    private int currentSpeedrunLevelCP = 1;
    private bool[] speedrunParredCP = new bool[50];
    private bool speedrunGameboyCP = true;
    private bool[] speedrunGameboysCP = new bool[50];

    /// <summary>
    /// Filled by LoadLevel in load order, so index currentLevel - 1 matches the level only because
    /// InstantiateRunCoroutine clears the list before loading.
    /// </summary>
    private List<GameObject> waypointParentList = new List<GameObject>();

    private List<LevelObjects> currentRunLevelObjects = new List<LevelObjects>();
    /// <summary>
    /// A struct, so its levelObject is null until the first non-tutorial run creates a background
    /// copy.
    /// </summary>
    private LevelObjects inGameBkgLevel;

    /// <summary>
    /// Every instantiated level object of the run, used by the normal reset path to send
    /// ResetToStartPoint without reloading.
    /// </summary>
    private List<GameObject> gameObjectsInRun = new List<GameObject>();

    private List<Vector2> endPointPositions = new List<Vector2>();

    private CameraScript cameraScript = null;

    /// <summary>
    /// One transform list per level (index 0 to 4); LoadLevel only adds to it when it has already
    /// been created by InstantiateRunCoroutine.
    /// </summary>
    public List<List<Transform>> LevelObjectIndex;

    /// <summary>
    /// Entries are used directly as indices into levelData, unlike stage data, whose values have
    /// one subtracted.
    /// </summary>
    private int[] tutorialLevels = {467, 470, 468, 469, 471};

    /// <summary>
    /// Replay Variables
    /// </summary>
    private bool isReplayMode = false;

    /// <summary>
    /// Cleared to zero by LevelComplete.
    /// </summary>
    public int playerJumpNumber = 0;

    private List<GameObject> lightShafts = new List<GameObject>();

    /// <summary>
    /// Guards LevelComplete so it runs once per level; CreateCurrentLevelPlayer clears it for the
    /// next level.
    /// </summary>
    private bool levelCompleted = false;

    /// <summary>
    /// Stored by SetRunSelectFlashes and only read back through the matching properties.
    /// </summary>
    private Vector2 lastStageRunCompletedFlash = Vector2.zero;
    private bool lastStageRunCompleteCompletedFlash = false;
    private bool lastStageRunCompleteParredFlash = false;
    private bool lastStageRunCompleteGameboyFlash = false;

    /// <summary>
    /// Side output of LoadLevel, read by InstantiateRunCoroutine right after each call to fill that
    /// level's parredTime.
    /// </summary>
    private float recentLoadedLevelParredTime = 0;

    /// <summary>
    /// Counts deaths until submitted by CompleteRun, ExitToMenu or ContinueToNextRunCoroutine, each
    /// of which resets it to zero.
    /// </summary>
    private int deathsInCurrentRun = 0;

    private Vector2 transitionMatLerpBetweenValues;
    private bool lerpActive = false;

	// Use this for initialization
	void Awake () 
    {
        //Standard Singleton Code
        if (level == null)
        {
            // The first instance wins; a duplicate removes its whole GameObject, not just this
            // component.
            level = this;
        }
        else
        {
            Destroy(gameObject);
        }
	}
	
	void Start()
    {
        // All three resources must exist before any run is loaded, because LoadLevel reads their
        // text without checks.
        levelDataFile = Resources.Load<TextAsset>("levelData");
        levelDataKeyFile = Resources.Load<TextAsset>("levelDataReplaceIndex");
        stagesDataFile = Resources.Load<TextAsset>("worldRunData");

        // Removed again in OnDestroy so the delegate does not keep calling into a destroyed
        // component.
        newLevelActivatedDelegate += ActivateCorrectWaypointParent;
        newLevelActivatedDelegate += Transitioning;

        QualitySettings.antiAliasing = 2;
    }

    /// <summary>
    /// Hides every level's waypoint parent and shows only the active level's one, so only the
    /// current level's PlatformWaypoint paths are active.
    /// </summary>
    private void ActivateCorrectWaypointParent()
    {
        for (int a = 0; a < waypointParentList.Count; a++)
        {
            waypointParentList[a].SetActive(false);
        }

        waypointParentList[currentLevel-1].SetActive(true);
    }

    /// <summary>
    /// Public entry point; the run is built across several frames by the coroutine, so callers must
    /// not expect the level objects to exist on return.
    /// </summary>
    public void InstantiateRun(int _stage, int _run)
    {
        StartCoroutine(InstantiateRunCoroutine(_stage, _run));
    }

    /// <summary>
    /// Loads all five levels up front, then builds a decorative background copy, resets colour and
    /// par state, waits a second and spawns the player in level 1. CurrentCamera must be assigned
    /// beforehand, because the loop writes into cameraScript.fixedCameras.
    /// </summary>
    private IEnumerator InstantiateRunCoroutine(int _stage, int _run)
    {
        currentStage = _stage;
        currentRun = _run;
        currentLevel = 1;

        // Created before any LoadLevel call so LoadLevel registers object transforms per level
        // index.
        LevelObjectIndex = new List<List<Transform>>();

        waypointParentList.Clear();

        for (int a = 1; a <= 5; a++)
        {
            LevelObjectIndex.Add(new List<Transform>());

            // Clears the fixed camera position for this level; LoadLevel overwrites it only if the
            // level contains a fixedCamera object.
            cameraScript.fixedCameras[a-1] = Vector2.zero;

            LevelObjects newLevelObjects = new LevelObjects();
            // Colour scheme is applied only while loading level 1, since all five levels share the
            // run's colours.
            newLevelObjects.levelObject = LoadLevel(currentStage, currentRun, a, (a == 1));
            // tempPlayerPos is written by LoadLevel when it meets the player1 entry, so this must
            // follow the LoadLevel call directly.
            newLevelObjects.playerStartingPos = tempPlayerPos;
            // Requires each level to contain a child named endPoint1; LoadLevel names objects by
            // their key name, so the endpoint key must resolve to that name.
            newLevelObjects.levelEndpoint = newLevelObjects.levelObject.transform.FindChild("endPoint1").gameObject;
            newLevelObjects.levelColliders = newLevelObjects.levelObject.GetComponentsInChildren<Collider2D>();

            if (newLevelObjects.levelObject.GetComponentInChildren<Gameboy>())
            {
                newLevelObjects.levelGameboy = newLevelObjects.levelObject.GetComponentInChildren<Gameboy>();
            }
            
            // Par time captured from LoadLevel's side output for the level just loaded.
            newLevelObjects.parredTime = recentLoadedLevelParredTime;
            newLevelObjects.levelBigShapes = new List<GameObject>();

            // Big shapes are gathered by tag from direct children only, which is where LoadLevel
            // parents every object.
            foreach (Transform child in newLevelObjects.levelObject.transform)
            {
                if (child.CompareTag("bigShape"))
                {
                    newLevelObjects.levelBigShapes.Add(child.gameObject);
                }
            }

            currentRunLevelObjects.Add(newLevelObjects);

            // Each level gets its own light shaft child; only level 1's starts active.
            var lightShaftPrefab = FindLevelDataPrefab("LightShafts");
			var lightShaft = Instantiate(lightShaftPrefab);
            lightShafts.Add(lightShaft);
            Transform lightShaftTransform = lightShaft.transform;
            lightShaftTransform.parent = newLevelObjects.levelObject.transform;
            lightShaftTransform.localPosition = Vector3.zero;

            if (a > 1)
            {
                lightShaft.SetActive(false);
            }

            // Levels 2 to 5 are loaded but inert: their endpoint is reset and hidden and every
            // collider disabled until CompleteLevel activates them.
            if (a != 1)
            {
                newLevelObjects.levelEndpoint.SendMessage("ResetToStartPoint", SendMessageOptions.DontRequireReceiver);
                newLevelObjects.levelEndpoint.SetActive(false);

                for (int b = 0; b < newLevelObjects.levelColliders.Length; b++)
                {
                    newLevelObjects.levelColliders[b].enabled = false;
                }
            }
        }

        // Removes the previous run's background copy; on the first run the struct field is still
        // null and this is skipped.
        if (inGameBkgLevel.levelObject != null)
        {
            Destroy(inGameBkgLevel.levelObject);
        }

        // Waits a frame so the destroyed background object is gone before a new one is created.
        yield return null;

        if (_stage != 0)
        {
            inGameBkgLevel = new LevelObjects();
            // Integer Random.Range excludes the maximum, so the background copies level 2 or level
            // 3 (index 1 or 2).
            LevelObjects levelToLoad = currentRunLevelObjects[UnityEngine.Random.Range(1, 3)];

            inGameBkgLevel.levelObject = Instantiate(levelToLoad.levelObject);
            inGameBkgLevel.levelObject.name += " (Background Level)";
            // The copy loses its endpoint, colliders and Gameboy so it cannot be reached,
            // completed or collected from.
            Destroy(inGameBkgLevel.levelObject.transform.FindChild("endPoint1").gameObject);

            inGameBkgLevel.levelColliders = inGameBkgLevel.levelObject.GetComponentsInChildren<Collider2D>();

            for (int a = 0; a < inGameBkgLevel.levelColliders.Length; a++)
            {
                inGameBkgLevel.levelColliders[a].enabled = false;
            }


            if (inGameBkgLevel.levelObject.GetComponentInChildren<Gameboy>())
            {
                Destroy(inGameBkgLevel.levelObject.GetComponentInChildren<Gameboy>().gameObject);
            }

            inGameBkgLevel.levelBigShapes = new List<GameObject>();

            foreach (Transform child in inGameBkgLevel.levelObject.transform)
            {
                if (child.CompareTag("bigShape"))
                {
                    inGameBkgLevel.levelBigShapes.Add(child.gameObject);
                }
            }

            // Placed at z 24, behind the five levels, which LoadLevel places at z 4, 8, 12, 16 and
            // 20.
            inGameBkgLevel.levelObject.transform.position = new Vector3(0, 0, 24);

            ResetColorsInRun();

            // Forces the copy into the transition state 0 used for inactive levels, after
            // ResetColorsInRun has set the real levels.
            inGameBkgLevel.levelObject.BroadcastMessage("Transitioning", 0, SendMessageOptions.DontRequireReceiver);

            for (int a = 0; a < inGameBkgLevel.levelBigShapes.Count; a++)
            {
                var bigShapeLights = inGameBkgLevel.levelBigShapes[a].GetComponentsInChildren<BigShapeLight>();

                for (int b = 0; b < bigShapeLights.Length; b++)
                {
                    // Big shape lights are removed from the background copy before it gets
                    // material set 3.
                    Destroy(bigShapeLights[b].gameObject);
                }

                BigShapeColorController.bigShapeColorController.SetMaterialsOnBigShape(inGameBkgLevel.levelBigShapes[a].gameObject, 3);
            }
        }
        else
        {
            ResetColorsInRun();
        }

        // Par flags and Gameboy flag are per run, so they are cleared here after every load.
        for (int a = 0; a < parredLevels.Length; a++)
        {
            parredLevels[a] = false;
        }

        gotGameboy = false;

        if (runLoadedDelegate != null)
        {
            runLoadedDelegate();
        }

        CurrentCamera.Reset();

        // One second pause before the player appears; listeners of runLoadedDelegate run before
        // this wait.
        yield return new WaitForSeconds(1);

        ParallaxManager.parallaxManager.ChangeLevelScales(1, true);

        CreateCurrentLevelPlayer();

        if (newLevelActivatedDelegate != null)
        {
            // Runs ActivateCorrectWaypointParent and Transitioning for level 1, plus any other
            // subscribers.
            newLevelActivatedDelegate();
        }

        HopikoMenu.menu.PlayTransition("Full Screen Transition Right B");

        // Drops every tracked iTween so no tween from the previous run keeps running into the new
        // one.
        iTween.tweens.Clear();
    }

    /// <summary>
    /// Builds a non-playable preview of a run's first two levels under a new parent and returns it
    /// to the caller, who owns and must destroy it. It also overwrites currentStage, currentRun and
    /// currentLevel.
    /// </summary>
    public GameObject InstantiateRunAsBackground(int _stage, int _run)
    {
        currentStage = _stage;
        currentRun = _run;
        currentLevel = 1;

        GameObject runParent = new GameObject("Run " + _stage + ", " + _run);

        for (int a = 1; a <= 2; a++)
        {
            // isBG makes LoadLevel turn box colliders into triggers, so the player cannot land on
            // preview platforms.
            GameObject currentLevelObj = LoadLevel(currentStage, currentRun, a, (a == 1), true);
            currentLevelObj.transform.parent = runParent.transform;
            foreach (Transform child in currentLevelObj.transform)
            {
                if (child.CompareTag("bigShape"))
                {
                    // First level gets material set 1 and the second set 3, matching the active
                    // and background look of a live run.
                    BigShapeColorController.bigShapeColorController.SetMaterialsOnBigShape(child.gameObject, a == 1 ? 1 : 3);
                }

                // Children whose name contains hand are removed from the preview.
                if (child.name.Contains("hand"))
                {
                    Destroy(child.gameObject);
                }
            }
        }



        var lightShaftPrefab = FindLevelDataPrefab("LightShafts");
        var lightShaft = Instantiate(lightShaftPrefab);
        lightShafts.Add(lightShaft);
        Transform lightShaftTransform = lightShaft.transform;
        lightShaftTransform.parent = runParent.transform;
        lightShaftTransform.localPosition = Vector3.zero;
        

        // parallaxPos persists across calls, so each preview takes the next two parallax slots;
        // callers reset it to 0 after ClearLayers. Example: two previews in a row take slots 0, 1
        // and then 2, 3.
        for (int a = 0; a < 2; a++)
        {
            ParallaxManager.parallaxManager.SetListPosI(parallaxPos, a);
            parallaxPos ++;
        }

        ParallaxManager.parallaxManager.ChangeLevelScales(1, true);

        return runParent;
    }

    int parallaxPos = 0;

    /// <summary>
    /// Parses the JSON, creates an empty parent at z = 4 * level, registers it as a parallax layer
    /// and waypoint owner, then instantiates one prefab per data entry. A second pass links
    /// platforms to camera weights. Returns the parent; the par time and player start position are
    /// returned through fields.
    /// </summary>
    GameObject LoadLevel(int _stage, int _run, int _level, bool loadColorScheme, bool isBG = false)
    {
        JSONNode allData = JSON.Parse(levelDataFile.text);
        JSONNode keyData = JSON.Parse(levelDataKeyFile.text);
        JSONNode stagesData = JSON.Parse(stagesDataFile.text);

        if (loadColorScheme)
        {
            // Stage is clamped to index 0..4 for the colour lookup, so stage 0 (tutorial) reads
            // stage 1's entry for the given run.
            var tempColors = (string)stagesData[Mathf.Clamp(_stage - 1, 0, 4)][_run - 1]["color"];

            // Hardcore reads its colours from run entry 10 of the stage instead of the current
            // run.
            int hardcoreRunIndex = 10;

            if (hardcoreMode)
            {
                tempColors = (string)stagesData[Mathf.Clamp(_stage - 1, 0, 4)][hardcoreRunIndex]["color"];
            }

            // Scheme name is built from the clamped stage, e.g. stage 3 gives stage03 and stage 0
            // gives stage01.
            ColorSchemes.colorSchemes.SetColorScheme(tempColors, "stage0" + Mathf.Clamp(_stage, 1, 5));
            InputController.PS4LightBar(ColorSchemes.colorSchemes.GetColor("tracer"));
            BkgBlurAndGradient.instance.GetColors();
            BigShapeColorController.bigShapeColorController.SetNewBigShapeColors();
        }

        int levelToLoad = -1;
        if (_stage > 0)
        {
            // Reads the level's id from the stage's run list and subtracts one to get a levelData
            // index; a non-zero DeveloperSettings.forceLoadLevel replaces the position in that
            // list for every level. Example: data list [12, 40, ...] and _level 2 loads levelData
            // index 39.
            levelToLoad = stagesData[_stage - 1][_run - 1]["data"][((DeveloperSettings.forceLoadLevel == 0) ? _level - 1 : DeveloperSettings.forceLoadLevel - 1)].AsInt - 1;
        }
        else
        {
            levelToLoad = tutorialLevels[_level - 1];
        }
        
        GameObject level = new GameObject();
        level.name = "Level " + levelToLoad;
        // Level 1 sits at z 4, level 5 at z 20, giving each level its own depth for parallax.
        level.transform.position += Vector3.forward * (4.0f * _level);

        recentLoadedLevelParredTime = allData[levelToLoad]["t"].AsFloat;

		ParallaxManager.layerObject tempLayerObj = new ParallaxManager.layerObject();
        tempLayerObj.layer = level;
        tempLayerObj.i = _level - 1;
        // Layer index i is zero-based, matching the level position in the run.
        ParallaxManager.parallaxManager.layers.Add(tempLayerObj);

        ParallaxManager.parallaxManager.layerTransforms.Add(tempLayerObj.layer.transform);

        GameObject waypointParent = new GameObject();
        waypointParent.name = "Waypoint Parent";
        waypointParent.transform.SetParent(level.transform, false);
        // Starts inactive; ActivateCorrectWaypointParent enables it when this level becomes
        // current.
        waypointParent.SetActive(false);

        waypointParentList.Add(waypointParent);

        var data = allData[levelToLoad]["d"];
        Vector2 positionOffset = Vector2.zero;

        Vector2 nextEndPointPos = Vector2.zero;

        List<GameObject> levelDataObjects = new List<GameObject>();

        // Each entry has a key k mapped through the key file to a prefab name, position p,
        // velocity v, rotation r, path speed av, optional links l and waypoints wp.
        for (int a = data.Count, b = 0; b < a; b++)
        {
            var objectName = (string)keyData[(string)data[b]["k"]];

            // The player start only records a position; the player itself is spawned later by
            // CreateCurrentLevelPlayer. Y is negated because level data y grows downward.
            if (objectName == "player1")
            {

                var posX = data[b]["p"][0].AsFloat * gn;
                var posY = data[b]["p"][1].AsFloat * -1f * gn;

                tempPlayerPos = new Vector3(posX, posY, (DeveloperSettings.GetLayerZ(objectName)));

            }
            else if (objectName == "dragAnywhere" || objectName == "tapAnywhere")
            {
                // These two keys create nothing.
                continue;
            }
            else
            {
                // A name with no prefab still yields a GameObject, because FindLevelDataPrefab
                // returns a fresh empty object after logging an error.
                var nextObject = Instantiate(FindLevelDataPrefab(objectName));
                nextObject.name = objectName;

                if (nextObject == null)
                {
                    Debug.LogWarning("No Prefab Found For: " + (string)keyData[(string)data[b]["k"]]);
                    continue;
                }
                else
                {
                    if (_stage == 0)
                    {
                        // Tutorial objects receive their level number, for receivers that react to
                        // it.
                        nextObject.SendMessage("SetActiveLevelNumber", _level, SendMessageOptions.DontRequireReceiver);
                    }

                    Transform nextObjectTransform = nextObject.transform;

                    nextObjectTransform.parent = level.transform;

                    if (data[b]["l"] != null)
                    {
                        // Link values are stored raw here and resolved in the second pass, once
                        // every object of the level exists.
                        var linkedData = data[b]["l"].AsArray;
                        int[] linkedTo = new int[linkedData.Count];

                        for (int c = 0; c < linkedData.Count; c++)
                        {
                            linkedTo[c] = linkedData[c].AsInt;
                        }

                        nextObject.GetComponent<PlatformProperties>().linkedTo = linkedTo;
                    }

                    // Only instantiated objects are listed, so the player and skipped keys do not
                    // take a slot; link indices are resolved against this list.
                    levelDataObjects.Add(nextObject);

                    // Endpoints, big shapes and fixed cameras are kept out of the per-level object
                    // index.
                    if (objectName != "player1" && !objectName.Contains("endPoint") && !objectName.Contains("bigShape") && !objectName.Contains("fixedCamera"))
                    {
                        if (LevelObjectIndex != null && LevelObjectIndex.Count > 0)
                        {
                            LevelObjectIndex[_level - 1].Add(nextObjectTransform);
                        }
                    }

                    // Data coordinates are scaled by gn with y flipped; positionOffset stays zero
                    // in this method.
                    var posX = data[b]["p"][0].AsFloat * gn + positionOffset.x;
                    var posY = data[b]["p"][1].AsFloat * -1f * gn + positionOffset.y;
                    var posZ = (DeveloperSettings.GetLayerZ(objectName));

                    Vector2 startVelocity = Vector2.zero;

                    startVelocity.x = data[b]["v"][0].AsFloat;
                    startVelocity.y = -data[b]["v"][1].AsFloat;

                    if (nextObject.GetComponent<PlatformProperties>())
                    {
                        // Velocity is scaled by gn like positions; any non-zero start velocity
                        // turns bouncing off for that platform.
                        nextObject.GetComponent<PlatformProperties>().startVelocity = startVelocity * gn;

                        if (startVelocity != Vector2.zero)
                        {
                            nextObject.GetComponent<PlatformProperties>().canBounce = false;
                        }
                    }

                    if (isBG)
                    {
                        var bc = nextObject.GetComponent<BoxCollider2D>();

                        if (bc != null)
                        {
                            bc.isTrigger = true;
                        }
                    }

                    var pathSpeed = -data[b]["av"].AsFloat;
                    // Editor rotation is mirrored as 180 minus r. Example: r 30 gives 150 degrees
                    // about z.
                    var rot = 180.0f - data[b]["r"].AsFloat;

                    Vector3 myRot = Vector3.zero;

                    if (objectName.Contains("endPoint"))
                    {
                        nextEndPointPos = new Vector2(posX, posY);
                    }

                    if (!objectName.Contains("endPoint") && !objectName.Contains("bigShape"))
                    {
                        // Objects whose name contains follow always start at 180 degrees and
                        // ignore the data rotation.
                        if (objectName.Contains("follow"))
                        {
                            myRot.z = 180.0f;
                        }
                        else
                        {
                            myRot.z = rot;
                        }

                        // Ordinary objects get their position, rotation and path speed through
                        // LevelObjectInitialiser instead of being placed directly.
                        LevelObjectInitialiser objectData = nextObject.AddComponent<LevelObjectInitialiser>();
                        objectData.SetData(new Vector3(posX, posY, (DeveloperSettings.GetLayerZ(objectName))), myRot, pathSpeed);
                    }
                    else if (objectName.Contains("bigShape"))
                    {
                        nextObjectTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rot));
                        nextObjectTransform.localPosition = new Vector3(posX, posY, (DeveloperSettings.GetLayerZ(objectName)));
                        // Big shapes use a fixed scale of 215 by 215 by 40 regardless of data.
                        nextObjectTransform.localScale = new Vector3(215.0f, 215.0f, 40.0f);

                    }
                    else 
                    {
                        nextObjectTransform.localPosition = new Vector3 (posX, posY, (DeveloperSettings.GetLayerZ(objectName)));  
                    }

                    if (objectName.Contains("fixedCamera"))
                    {
                        FixedCameraScript cameraSettings = nextObject.GetComponent<FixedCameraScript>();

                        if (cameraSettings)
                        {
                            float nextScale = cameraSettings.scaleAmount;

                            Vector2 nextPosition = new Vector2(posX, posY);

                            // The fixed camera for this level is stored at its level index,
                            // overwriting the zero set by InstantiateRunCoroutine; a second
                            // fixedCamera in the same level overwrites the first.
                            cameraScript.fixedScales[_level - 1] = nextScale;
                            cameraScript.fixedCameras[_level - 1] = nextPosition;
                        }

                    }

                    var myMoveTimeScale = data[b]["ws"].AsInt;
                    var length = data[b]["wp"].Count;
                    // Slot 0 is the start position with rotation in z; data waypoints fill the
                    // rest. Example: two wp entries give a three-point array.
                    Vector3[] waypoints = new Vector3[length + 1];
                    waypoints[0] = new Vector3(posX, posY, rot);

                    Vector2 offSetp = Vector2.zero;

                    for (int c = 0; c < length; c++)
                    {
                        // Waypoint x and y are scaled and y flipped like positions; the third
                        // value is used as read.
                        Vector3 myVector = new Vector3(data[b]["wp"][c][0].AsFloat * gn + offSetp.x, -data[b]["wp"][c][1].AsFloat * gn + offSetp.y, data[b]["wp"][c][2].AsFloat);

                        waypoints[c + 1] = myVector;
                    }

                    // True whenever the entry has at least one waypoint; the path is parented
                    // under this level's waypoint parent.
                    if (waypoints.Length > 1)
                    {
                        PlatformWaypoint PW = nextObject.AddComponent<PlatformWaypoint>();
                        PW.Init(waypointParent.transform, myMoveTimeScale, waypoints, level.transform);
                    }


                    gameObjectsInRun.Add(nextObject);
                }
            }
        }

        // Second pass: for each platform with links, any linked object carrying a CameraWeight
        // becomes its weight object; with several, the last one found wins.
        for (int a = 0; a < levelDataObjects.Count; a++)
        {
            GameObject levelObject = levelDataObjects[a];

            if (levelObject != null)
            {
                PlatformProperties props = levelObject.GetComponent<PlatformProperties>();

                if (props != null)
                {
                    if (props.linkedTo.Length > 0)
                    {
                        int[] findLink = props.linkedTo;

                        for (int b = 0; b < findLink.Length; b++)
                        {
                            // Link values are offset by two from list positions. Example: link 5
                            // refers to levelDataObjects[3].
                            int indexToFind = findLink[b] - 2;

                            if (indexToFind < levelDataObjects.Count)
                            {
                                GameObject linkObject = levelDataObjects[indexToFind];

                                if (linkObject != null)
                                {
                                    CameraWeight myCameraWeight = linkObject.GetComponent<CameraWeight>();

                                    if (myCameraWeight != null)
                                    {
                                        props.weightObject = linkObject;
                                        props.weightScale = myCameraWeight.amount;
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        levelDataObjects.Clear();

        return level;
    }

    /// <summary>
    /// Linear search returning the first prefab whose name matches exactly. On a miss it logs an
    /// error and returns a newly created empty GameObject, which stays in the scene.
    /// </summary>
    public GameObject FindLevelDataPrefab(string name)
    {
        foreach (GameObject prefab in levelDataPrefabs)
        {
            if (prefab.name == name)
            {
                
                return prefab;
            }
        }

        Debug.LogError("Cannot Find Prefab: " + name + ". Need to create prefab or remove from level data before release");

        return new GameObject();
    }

    private Vector3 tempPlayerPos;

    /// <summary>
    /// Spawns the player under the active level at its stored start position, resets every object
    /// in that level and reopens LevelComplete by clearing levelCompleted.
    /// </summary>
    private void CreateCurrentLevelPlayer()
    {
        var playerPrefab = FindLevelDataPrefab("player1");

        var nextPlayer = Instantiate(playerPrefab);

        Transform playerTransform = nextPlayer.transform;

        // worldPositionStays false so the next line's start position is local to the level parent.
        playerTransform.SetParent(currentRunLevelObjects[currentLevel - 1].levelObject.transform, false);

        playerTransform.localPosition = currentRunLevelObjects[currentLevel - 1].playerStartingPos;
        // LevelObjects is a struct, so the list element is copied, changed and written back;
        // assigning through the indexer directly would not compile.
        LevelObjects editLevel = currentRunLevelObjects[currentLevel - 1];
        editLevel.levelPlayer = nextPlayer;
        currentRunLevelObjects[currentLevel - 1] = editLevel;

        currentRunLevelObjects[currentLevel - 1].levelObject.BroadcastMessage("ResetToStartPoint", SendMessageOptions.DontRequireReceiver);
        currentRunLevelObjects[currentLevel - 1].levelObject.BroadcastMessage("StopAndReset", SendMessageOptions.DontRequireReceiver);

        levelCompleted = false;

        if (levelStartDelegate != null)
        {
            levelStartDelegate();
        }


    }

    /// <summary>
    /// Sets hardcore state only; the run itself is loaded separately with InstantiateRun.
    /// </summary>
    public void SetupHardcoreMode()
    {
        hardcoreMode = true;
        hardcoreParred = true;
        hardcoreGameboy = true;

        currentHardcoreLevel = 1;
    }

    /// <summary>
    /// Clears both live and checkpoint speedrun arrays so a new session starts with no parred
    /// levels or Gameboys.
    /// </summary>
    public void SetupSpeedrunMode()
    {
        speedrunMode = true;

        currentSpeedrunLevel = 1;
        currentSpeedrunLevelCP = 1;

        speedrunGameboy = true;
        speedrunGameboyCP = true;

        for (int a = 0; a < speedrunParred.Length; a++)
        {
            speedrunParred[a] = false;
            speedrunParredCP[a] = false;
            speedrunGameboys[a] = false;
            speedrunGameboysCP[a] = false;
        }
    }

    private void DestroyCurrentLevelPlayer()
    {
        Destroy(currentRunLevelObjects[currentLevel - 1].levelPlayer);
    }

    /// <summary>
    /// Hides every light shaft, then shows the one at index.
    /// </summary>
    public void EnableLightShafts(int index)
    {
        ResetLightShafts(index);
        lightShafts[index].SetActive(true);
    }

    public void ResetLightShafts(int index)
    {
        for (int a = 0; a < lightShafts.Count; a++)
        {
            lightShafts[a].SetActive(false);
        }
    }

    public int CurrentLevel
    {
        get { return currentLevel; }
    }

    public int CurrentRun
    {
        get { return currentRun; }
    }

    public int CurrentStage
    {
        get { return currentStage; }
    }

    /// <summary>
    /// Runs once per level: marks completion, zeroes the jump count, updates UI, fires
    /// levelCompleteDelegate and sends LevelWin to the player. SendMessage without options requires
    /// a receiver on the player object.
    /// </summary>
    public void LevelComplete()
    {
        if (levelCompleted)
        {
            return;
        }

        levelCompleted = true;
        playerJumpNumber = 0;
        GameplayUI.gameplayUI.LevelComplete();

        if (levelCompleteDelegate != null)
        {
            levelCompleteDelegate();
        }

        CurrentPlayer.SendMessage("LevelWin");

    }

    public void StartLevelCompletion()
    {
        StartCoroutine(CompleteLevel());
    }
    
    /// <summary>
    /// Levels 1 to 4 advance within the loaded run. After level 5, hardcore and speedrun load the
    /// next run unless the alternate-mode counter reached 50; otherwise the run ends through
    /// CompleteRun.
    /// </summary>
    private IEnumerator CompleteLevel()
    {
        yield return null;

        HopikoMenu.menu.PlayTransition("Full Screen Transition Left A");

        yield return null;

        if (currentLevel < 5)
        {
            // The transition shows the overall counter in hardcore and speedrun and the in-run
            // level number otherwise.
            GameplayUI.gameplayUI.PlayTransistionAnimation((AlternateMode) ? CurrentAlternateModeLevel + 1 : currentLevel + 1);

            // Random.Range with ints excludes 4, so one of transition01 to transition03 plays.
            AudioManager.PlayClip("transition0" + UnityEngine.Random.Range(1, 4));

            yield return new WaitForSeconds(HopikoMenu.menu.TransitionCurrentClipLength() + 0.5f);

            if (levelEndDelegate != null)
            {
                levelEndDelegate();
            }

            // Tears down the finished level: removes the player, hides the endpoint and disables
            // its colliders.
            DestroyCurrentLevelPlayer();
            CurrentCamera.ResetShake();

            currentRunLevelObjects[currentLevel - 1].levelEndpoint.SendMessage("ResetToStartPoint", SendMessageOptions.DontRequireReceiver);
            currentRunLevelObjects[currentLevel - 1].levelEndpoint.SetActive(false);

            for (int a = 0; a < currentRunLevelObjects[currentLevel - 1].levelColliders.Length; a++)
            {
                currentRunLevelObjects[currentLevel - 1].levelColliders[a].enabled = false;
            }

            // Stops tweens on every collider object of all five levels so none keeps moving into
            // the next level.
            for (int a = 0; a < 5; a++)
            {
                for (int b = 0; b < currentRunLevelObjects[a].levelColliders.Length; b++)
                {
                    GameObject myObj = currentRunLevelObjects[a].levelColliders[b].gameObject;

                    iTween.Stop(myObj, true);
                }
            }
            
            if (hardcoreMode)
            {
                if (currentRunLevelObjects[currentLevel - 1].levelGameboy != null)
                {
                    // Once the session has missed a Gameboy the flag stays false; it is only read
                    // again while still true.
                    if (hardcoreGameboy)
                    {
                        hardcoreGameboy = currentRunLevelObjects[currentLevel - 1].levelGameboy.CollectedThisRun;

                        if (!hardcoreGameboy)
                        {
                            GameplayUI.gameplayUI.GameboyIconEnabled(false);
                        }
                    }
                }

                currentHardcoreLevel ++;
            }
            else if (speedrunMode)
            {
                if (currentRunLevelObjects[currentLevel - 1].levelGameboy != null)
                {
                    if (speedrunGameboy)
                    {
                        speedrunGameboy = currentRunLevelObjects[currentLevel - 1].levelGameboy.CollectedThisRun;

                        if (!speedrunGameboy)
                        {
                            GameplayUI.gameplayUI.GameboyIconEnabled(false);
                        }
                    }
                }

                currentSpeedrunLevel ++;
            }

            // The increment must precede the lines below, which all index the newly active level.
            currentLevel++;

            for (int a = 0; a < currentRunLevelObjects[currentLevel - 1].levelColliders.Length; a++)
            {
                currentRunLevelObjects[currentLevel - 1].levelColliders[a].enabled = true;
            }
            
            ParallaxManager.parallaxManager.ChangeLevelScales(currentLevel, false);
            // Sets colour transition state before the new player is spawned and before
            // newLevelActivatedDelegate runs Transitioning.
            BeginTransitionToNewLevel();
            CreateCurrentLevelPlayer();

            currentRunLevelObjects[currentLevel - 1].levelEndpoint.SetActive(true);
            currentRunLevelObjects[currentLevel - 1].levelEndpoint.GetComponent<EndPoint>().ResetToStartPoint();

            if (newLevelActivatedDelegate != null)
            {
                newLevelActivatedDelegate();
            }

            CurrentCamera.MoveToNewPlayer();

            yield return null;

            HopikoMenu.menu.PlayTransition("Full Screen Transition Right B");
        }
        else
        {
            // Run end in an alternate mode loads the following run of the same stage and keeps the
            // session counters.
            if (AlternateMode && CurrentAlternateModeLevel != 50)
            {
                if (hardcoreMode)
                {
                    AudioManager.PlayClip("transition0" + UnityEngine.Random.Range(1, 4));

                    yield return new WaitForSeconds(HopikoMenu.menu.TransitionCurrentClipLength());

                    if (levelEndDelegate != null)
                    {
                        levelEndDelegate();
                    }

                    if (currentRunLevelObjects[currentLevel - 1].levelGameboy != null)
                    {
                        if (hardcoreGameboy)
                        {
                            hardcoreGameboy = currentRunLevelObjects[currentLevel - 1].levelGameboy.CollectedThisRun;

                            if (!hardcoreGameboy)
                            {
                                GameplayUI.gameplayUI.GameboyIconEnabled(false);
                            }
                        }
                    }

                    DestroyRun();
                    ParallaxManager.parallaxManager.ClearLayers();
                    parallaxPos = 0;

                    currentRun++;
                    currentLevel = 1;
                    currentHardcoreLevel ++;

                    // InstantiateRun starts a coroutine that runs only until its first yield here;
                    // the rest finishes over later frames.
                    InstantiateRun(currentStage, currentRun);

                    yield return null;

                    GameplayUI.gameplayUI.PlayTransistionAnimation(currentHardcoreLevel);
                }
                else if (speedrunMode)
                {
                    AudioManager.PlayClip("transition0" + UnityEngine.Random.Range(1, 4));

                    yield return new WaitForSeconds(HopikoMenu.menu.TransitionCurrentClipLength());

                    if (levelEndDelegate != null)
                    {
                        levelEndDelegate();
                    }

                    if (currentRunLevelObjects[currentLevel - 1].levelGameboy != null)
                    {
                        if (speedrunGameboy)
                        {
                            speedrunGameboy = currentRunLevelObjects[currentLevel - 1].levelGameboy.CollectedThisRun;

                            if (!speedrunGameboy)
                            {
                                GameplayUI.gameplayUI.GameboyIconEnabled(false);
                            }
                        }
                    }

                    DestroyRun();
                    ParallaxManager.parallaxManager.ClearLayers();
                    parallaxPos = 0;

                    currentRun++;
                    currentLevel = 1;
                    currentSpeedrunLevel ++;

                    // Checkpoint taken at the run boundary, after counters advance, so
                    // ResetSpeedrunMode rewinds to the start of this new run.
                    for (int a = 0; a < speedrunParred.Length; a++)
                    {
                        speedrunParredCP[a] = speedrunParred[a];
                        speedrunGameboysCP[a] = speedrunGameboys[a];
                    }

                    speedrunGameboyCP = speedrunGameboy;
                    currentSpeedrunLevelCP = currentSpeedrunLevel;

                    InstantiateRun(currentStage, currentRun);

                    yield return null;

                    GameplayUI.gameplayUI.PlayTransistionAnimation(currentSpeedrunLevel);
                }
            }
            else
            {
                // Also reached when an alternate mode finishes its 50th level; the Gameboy result
                // is folded in before the run is scored.
                if (AlternateMode)
                {
                    if (currentRunLevelObjects[currentLevel - 1].levelGameboy != null)
                    {
                        if (hardcoreMode && hardcoreGameboy)
                        {
                            hardcoreGameboy = currentRunLevelObjects[currentLevel - 1].levelGameboy.CollectedThisRun;

                            if (!hardcoreGameboy)
                            {
                                GameplayUI.gameplayUI.GameboyIconEnabled(false);
                            }
                        }
                        else if (speedrunMode && speedrunGameboy)
                        {
                            speedrunGameboy = currentRunLevelObjects[currentLevel - 1].levelGameboy.CollectedThisRun;

                            if (!speedrunGameboy)
                            {
                                GameplayUI.gameplayUI.GameboyIconEnabled(false);
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(HopikoMenu.menu.TransitionCurrentClipLength());

                // CompleteRun runs before levelEndDelegate.
                CompleteRun();

                if (levelEndDelegate != null)
                {
                    levelEndDelegate();
                }
            }
        }
    }

    /// <summary>
    /// Hides the menu transition, scores the run unless replaying and shows the run complete
    /// screen. In replay mode the screen gets an empty par array and false flags.
    /// </summary>
    private void CompleteRun()
    {
        HopikoMenu.menu.PlayTransition("Deactivate");

        bool[] tempPar = new bool[0];

        bool tempParred = false;

        bool tempGameBoy = false;

        if (!IsReplayMode)
        {
            int tempCurrentRun = 1;

            if (hardcoreMode)
            {
                // Hardcore is scored as one par flag for the whole session; speedrun uses all 50
                // flags; normal runs use the five level flags.
                tempPar = new bool[] { hardcoreParred };
                tempGameBoy = hardcoreGameboy;
                // Alternate modes store their statistics under run slots 12 (hardcore) and 13
                // (speedrun) of the stage instead of the played run.
                tempCurrentRun = 12;
            }
            else if (speedrunMode)
            {
                tempPar = speedrunParred;
                tempGameBoy = speedrunGameboy;
                tempCurrentRun = 13;
            }
            else
            {
                tempPar = parredLevels;
                tempGameBoy = gotGameboy;
                tempCurrentRun = currentRun;
            }

            Statistics.RunStatistic tempRunStats = new Statistics.RunStatistic();
            tempRunStats.stageRun = new Vector2(currentStage, tempCurrentRun);
            tempRunStats.bestTime = GameplayUI.gameplayUI.CurrentRunTime;
            tempRunStats.gameboy = tempGameBoy;
            tempRunStats.numberOfDeaths = deathsInCurrentRun;
            tempRunStats.replayData = String.Empty;

            deathsInCurrentRun = 0;

            tempParred = true;

            // Parred only if every flag is true. Example: {true, true, false, true, true} gives
            // false.
            for (int a = 0; a < tempPar.Length; a++)
            {
                if (!tempPar[a])
                {
                    tempParred = false;
                }
            }

            tempRunStats.parred = tempParred;

            Statistics.instance.SubmitNewRunStatistics(tempRunStats);
        }

        RunCompleteScreen.runCompleteScreen.Display(tempPar, tempGameBoy, tempParred);
    }

    public void SetRunSelectFlashes(Vector2 lvl, bool complete, bool par, bool gameboy)
    {
        lastStageRunCompletedFlash = lvl;
        lastStageRunCompleteCompletedFlash = complete;
        lastStageRunCompleteParredFlash = par;
        lastStageRunCompleteGameboyFlash = gameboy;
    }

    public Vector2 LastStageRunCompletedFlash
    {
        get { return lastStageRunCompletedFlash; }
    }

    public bool LastStageRunCompleteCompletedFlash
    {
        get { return lastStageRunCompleteCompletedFlash; }
    }

    public bool LastStageRunCompleteParredFlash
    {
        get { return lastStageRunCompleteParredFlash; }
    }

    public bool LastStageRunCompleteGameboyFlash
    {
        get { return lastStageRunCompleteGameboyFlash; }
    }

    /// <summary>
    /// Write-only. Normal mode stores the value and mirrors it on the icon. In alternate modes
    /// false is ignored; true shows the icon only if no Gameboy has been missed yet this session,
    /// and speedrun also records it for the current speedrun level.
    /// </summary>
    public bool GotGameboy
    {
        set
        {
            if (!AlternateMode)
            {
                gotGameboy = value;
                GameplayUI.gameplayUI.GameboyIconEnabled(value);
            }
            else
            {
                if (value)
                {
                    if (hardcoreMode)
                    {
                        if (hardcoreGameboy)
                        {
                            GameplayUI.gameplayUI.GameboyIconEnabled(true);
                        }
                    }
                    else if (speedrunMode)
                    {
                        speedrunGameboys[currentSpeedrunLevel-1] = true;

                        if (speedrunGameboy)
                        {
                            GameplayUI.gameplayUI.GameboyIconEnabled(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the saved statistic for the current stage and run, not the live gotGameboy flag.
    /// </summary>
    public bool GameboyThisRunCollected
    {
        get
        {
            return Statistics.instance.GetRunStatistic(currentStage, currentRun).gameboy;
        }
    }

    /// <summary>
    /// Listeners run before the death count increments.
    /// </summary>
    public void PlayerDied()
    {
        if (playerDiedDelegate != null)
        {
            playerDiedDelegate();
        }

        deathsInCurrentRun++;
    }

    public void ResetRun()
    {
        StartCoroutine(ResetRunCoroutine());
    }

    /// <summary>
    /// Hardcore restarts the whole session from run 1 and speedrun rewinds to its checkpoint, both
    /// by rebuilding the run. A normal run is reset in place: objects return to their start points,
    /// colliders switch back to level 1 only and the player respawns after half a second.
    /// </summary>
    private IEnumerator ResetRunCoroutine()
    {
        HopikoMenu.menu.PlayTransition("Fill Screen");

        AudioManager.PlayClip("transition0" + UnityEngine.Random.Range(1, 4));

        bool cont = true;

        if (hardcoreMode)
        {
            cont = false;
            StartCoroutine(ResetHardcoreMode());
        }
        else if (speedrunMode)
        {
            cont = false;
            StartCoroutine(ResetSpeedrunMode());
        }

        if (cont)
        {
            CurrentCamera.Reset();
            ParallaxManager.parallaxManager.ResetToStart();

            for (int a = 0; a < gameObjectsInRun.Count; a++)
            {
                gameObjectsInRun[a].SendMessage("ResetToStartPoint", SendMessageOptions.DontRequireReceiver);
            }

            for (int a = 0; a < parredLevels.Length; a++)
            {
                parredLevels[a] = false;
            }

            GameplayUI.gameplayUI.InitialiseUI();

            DestroyCurrentLevelPlayer();

            currentRunLevelObjects[currentLevel - 1].levelEndpoint.SendMessage("ResetToStartPoint", SendMessageOptions.DontRequireReceiver);
            currentRunLevelObjects[currentLevel - 1].levelEndpoint.SetActive(false);

            // All five levels lose their colliders first, then only level 1 gets them back once
            // currentLevel is reset.
            for (int a = 0; a < 5; a++)
            {
                for (int b = 0; b < currentRunLevelObjects[a].levelColliders.Length; b++)
                {
                    currentRunLevelObjects[a].levelColliders[b].enabled = false;
                }
            }

            currentLevel = 1;

            for (int b = 0; b < currentRunLevelObjects[currentLevel - 1].levelColliders.Length; b++)
            {
                currentRunLevelObjects[currentLevel - 1].levelColliders[b].enabled = true;
            }

            GameplayUI.gameplayUI.PlayTransistionAnimation(1);

            yield return new WaitForSeconds(0.5f);

            CreateCurrentLevelPlayer();     

            currentRunLevelObjects[currentLevel - 1].levelEndpoint.SetActive(true);

            InputController.PS4LightBar(ColorSchemes.colorSchemes.GetColor("tracer"));

            // Restores level 1 as the active colour state and the others as inactive, as after a
            // fresh load.
            ResetColorsInRun();

            if (newLevelActivatedDelegate != null)
            {
                newLevelActivatedDelegate();
            }
            
            HopikoMenu.menu.PlayTransition("Full Screen Transition Right B");

            yield return null;

            // Replay sessions return to the replay UI instead of the normal in-game menu.
            if (IsReplayMode)
            {
                HopikoMenu.menu.DisplayReplayUI(true);
            }
            else
            {
                HopikoMenu.menu.CurrentMenuDisplay(true);
            }
        }
    }

    /// <summary>
    /// Waits one frame, rebuilds from run 1 of the same stage and clears every hardcore counter and
    /// flag.
    /// </summary>
    IEnumerator ResetHardcoreMode()
    {
        yield return null;

        DestroyRun();
        ParallaxManager.parallaxManager.ClearLayers();
        parallaxPos = 0;

        currentRun = 1;
        currentLevel = 1;
        currentHardcoreLevel = 1;
        hardcoreParred = true;
        hardcoreGameboy = true;

        yield return null;

        InstantiateRun(currentStage, currentRun);

        yield return null;

        HopikoMenu.menu.CurrentMenuDisplay(true);
        GameplayUI.gameplayUI.PlayTransistionAnimation(1);
    }

    /// <summary>
    /// Restores the checkpoint taken when the current run started, then reloads that run, since
    /// currentRun is left unchanged.
    /// </summary>
    IEnumerator ResetSpeedrunMode()
    {
        yield return null;

        DestroyRun();
        ParallaxManager.parallaxManager.ClearLayers();
        parallaxPos = 0;

        currentLevel = 1;

        currentSpeedrunLevel = currentSpeedrunLevelCP;

        for (int a = 0; a < speedrunParred.Length; a++)
        {
            speedrunParred[a] = speedrunParredCP[a];
            speedrunGameboys[a] = speedrunGameboysCP[a];
        }

        speedrunGameboy = speedrunGameboyCP;

        bool tempParredToDate = true;

        // Checks only levels before the checkpoint. Example: checkpoint level 11 with flags 0 to 9
        // all true shows the parred icon; at level 1 both icons stay hidden.
        for (int a = 0; a < currentSpeedrunLevel - 1; a++)
        {
            if (!speedrunParred[a])
            {
                tempParredToDate = false;
                break;
            }
        }

        GameplayUI.gameplayUI.DisplayHardcoreParredIcon(tempParredToDate && (currentSpeedrunLevel > 1));
        GameplayUI.gameplayUI.GameboyIconEnabled(speedrunGameboy && (currentSpeedrunLevel > 1));

        GameplayUI.gameplayUI.ResetSpeedrunProgress(speedrunParred);

        yield return null;

        InstantiateRun(currentStage, currentRun);

        yield return null;

        HopikoMenu.menu.CurrentMenuDisplay(true);
        GameplayUI.gameplayUI.PlayTransistionAnimation(CheckpointedSpeedrunLevel);
    }

    /// <summary>
    /// Stops music, tears down the run, submits deaths if any, leaves hardcore or speedrun and
    /// returns to a menu chosen by demo mode, tutorial state and stageToUnlock.
    /// </summary>
    public void ExitToMenu(bool fromSummary = false)
    {
        AudioManager.audioManager.StopMusic();

        IsReplayMode = false;

        HopikoMenu.menu.runSelect.returnedFromSummaryScreen = fromSummary;

        DestroyRun();
        ParallaxManager.parallaxManager.ClearLayers();
        parallaxPos = 0;

        // Deaths are submitted as a statistic with only stageRun and numberOfDeaths set, under the
        // same slots 12 and 13 used for alternate modes.
        if (deathsInCurrentRun > 0)
        {
            Statistics.RunStatistic updateRunStatistics = new Statistics.RunStatistic();

            if (hardcoreMode)
            {
                updateRunStatistics.stageRun = new Vector2(currentStage, 12);
            }
            else if (speedrunMode)
            {
                updateRunStatistics.stageRun = new Vector2(currentStage, 13);
            }
            else
            {
                updateRunStatistics.stageRun = new Vector2(currentStage, currentRun);
            }

            updateRunStatistics.numberOfDeaths = deathsInCurrentRun;
            deathsInCurrentRun = 0;

            Statistics.instance.SubmitNewRunStatistics(updateRunStatistics);
        }

        if (hardcoreMode)
        {
            hardcoreMode = false;
        }
        else if (speedrunMode)
        {
            speedrunMode = false;
        }

        // Read before the menu setup below; InstantiateRunAsBackground overwrites currentStage and
        // currentRun, which TutorialMode is computed from.
        bool tempTutorial = TutorialMode;

        RunCompleteScreen.runCompleteScreen.ResetViewedPopups();
        
        HopikoMenu.menu.BackgroundLevelSetup();

        if (DeveloperSettings.isDemo)
        {
            AudioManager.audioManager.PlayNextTrack(true);
            HopikoMenu.menu.TransitionToMenu("DemoSelect");
        }
        else
        {
            // Run select is shown only when no stage is waiting to unlock and the run was not the
            // tutorial.
            HopikoMenu.menu.TransitionToMenu((HopikoMenu.menu.stageToUnlock == 0 && !tempTutorial) ? "RunSelect" : "StageSelect");
        }
    }

    public void ContinueToNextRun()
    {
        StartCoroutine(ContinueToNextRunCoroutine());
    }

    /// <summary>
    /// Tears down the run, submits pending deaths under the finished run, then loads the next run
    /// of the same stage.
    /// </summary>
    private IEnumerator ContinueToNextRunCoroutine()
    {
        DestroyRun();
        ParallaxManager.parallaxManager.ClearLayers();
        parallaxPos = 0;

        if (deathsInCurrentRun > 0)
        {
            Statistics.RunStatistic updateRunStatistics = new Statistics.RunStatistic();
            updateRunStatistics.stageRun = new Vector2(currentStage, currentRun);
            updateRunStatistics.numberOfDeaths = deathsInCurrentRun;
            deathsInCurrentRun = 0;

            Statistics.instance.SubmitNewRunStatistics(updateRunStatistics);
        }

        currentRun++;
        currentLevel = 1;
        currentHardcoreLevel ++;

        // Recorded so run select knows which run was loaded last.
        HopikoMenu.menu.runSelect.lastRunLoaded = new Vector2(currentStage, currentRun);

        InstantiateRun(currentStage, currentRun);

        yield return null;

        GameplayUI.gameplayUI.PlayTransistionAnimation(1);
        
        HopikoMenu.menu.CurrentMenuDisplay(true);
    }

    /// <summary>
    /// Listeners of runEndedDelegate run before any level object is destroyed. Destroying each
    /// level parent also removes its player and light shaft children, so the lists below are only
    /// cleared.
    /// </summary>
    private void DestroyRun()
    {
        level.CurrentCamera.Reset();

        if (runEndedDelegate != null)
        {
            runEndedDelegate();
        }

        for (int a = 0; a < currentRunLevelObjects.Count; a++ )
        {
            Destroy(currentRunLevelObjects[a].levelObject);
        }
        currentRunLevelObjects.Clear();

        if (inGameBkgLevel.levelObject)
        {
            Destroy(inGameBkgLevel.levelObject);
        }

        ClearGameObjectsInRun();
        ClearLightShafts();
    }

    public void ClearLightShafts()
    {
        lightShafts.Clear();
    }

    public void ClearGameObjectsInRun()
    {
        gameObjectsInRun.Clear();
    }

    public CameraScript CurrentCamera
    {
        get { return cameraScript; }
        set { cameraScript = value; }
    }

    /// <summary>
    /// Requires a loaded run; unlike CurrentPlayer it has no empty check.
    /// </summary>
    public GameObject CurrentLevelObject
    {
        get { return currentRunLevelObjects[currentLevel - 1].levelObject; }
    }

    /// <summary>
    /// Returns null when no run is loaded instead of indexing an empty list.
    /// </summary>
    public GameObject CurrentPlayer
    {
        get
        {
            if (currentRunLevelObjects.Count > 0)
            {
                return currentRunLevelObjects[currentLevel - 1].levelPlayer;
            }
            else
            {
                return null;
            }
        }
    }

    public GameObject CurrentEndPoint
    {
        get 
        { 
            if (currentRunLevelObjects.Count > 0)
            {
                return currentRunLevelObjects[currentLevel - 1].levelEndpoint;
            }
            else
            {
                return null;
            }
           
        }
    }

    public List<GameObject> LevelBigShapes(int index)
    {
        return currentRunLevelObjects[index].levelBigShapes;
    }

    public float CurrentParredTime
    {
        get { return currentRunLevelObjects[currentLevel - 1].parredTime; }
    }

    /// <summary>
    /// True while either hardcore or speedrun is active; most branches above treat both alike.
    /// </summary>
    public bool AlternateMode
    {
        get { return (hardcoreMode || speedrunMode); }
    }

    /// <summary>
    /// Session-wide level counter for the active alternate mode, or 0 in normal play.
    /// </summary>
    public int CurrentAlternateModeLevel
    {
        get
        {
            if (hardcoreMode)
            {
                return currentHardcoreLevel;
            }
            else if (speedrunMode)
            {
                return currentSpeedrunLevel;
            }

            return 0;
        }
    }

    public bool HardcoreMode
    {
        get { return hardcoreMode; }
    }

    public bool LevelCompleted
    {
        get { return levelCompleted; }
    }

    public int CurrentHardcoreLevel
    {
        get { return currentHardcoreLevel; }
    }

    public bool SpeedrunMode
    {
        get { return speedrunMode; }
    }

    public int CurrentSpeedrunLevel
    {
        get { return currentSpeedrunLevel; }
    }

    public int CheckpointedSpeedrunLevel
    {
        get { return currentSpeedrunLevelCP; }
    }

    /// <summary>
    /// Only stage 0, run 1 counts as the tutorial.
    /// </summary>
    public bool TutorialMode
    {
        get { return (currentStage == 0 && currentRun == 1); }
    }

    /// <summary>
    /// Gives the newly active level's big shapes material set 2 and puts every later level into
    /// transition state 0. Example: at level 3 the lerp pair is (8, 10), following the four-unit
    /// level spacing.
    /// </summary>
    private void BeginTransitionToNewLevel()
    {
        List<GameObject> bigShapeNew = level.LevelBigShapes(level.CurrentLevel - 1);

        for (int a = 0; a < bigShapeNew.Count; a++)
        {
            BigShapeColorController.bigShapeColorController.SetMaterialsOnBigShape(bigShapeNew[a], 2);
        }
        
        BigShapeColorController.bigShapeColorController.Transitioning(0.0f);

        for (int a = currentLevel; a < currentRunLevelObjects.Count; a++)
        {
            currentRunLevelObjects[a].levelObject.BroadcastMessage("Transitioning", 0, SendMessageOptions.DontRequireReceiver);
        }

        transitionMatLerpBetweenValues = new Vector2((level.CurrentLevel - 1) * 4, (level.CurrentLevel - 1) * 4 + 2);
        lerpActive = true;
    }

    /// <summary>
    /// Called through newLevelActivatedDelegate: sets the active level to state 1 and the next
    /// level, if any, to state 0, then ends the transition at once.
    /// </summary>
    public void Transitioning()
    {
        currentRunLevelObjects[currentLevel - 1].levelObject.BroadcastMessage("Transitioning", 1, SendMessageOptions.DontRequireReceiver);
        BigShapeColorController.bigShapeColorController.Transitioning(1.0f);
        // Level 5 has no next level, so currentLevel is used as an index only below 5.
        if (currentLevel < 5)
        {
            currentRunLevelObjects[currentLevel].levelObject.BroadcastMessage("Transitioning", 0, SendMessageOptions.DontRequireReceiver);
            BigShapeColorController.bigShapeColorController.Transitioning(0.0f);
        }

        TransitionEnded();
    }

    /// <summary>
    /// Switches the active level's big shapes to material set 1 and refreshes parallax backgrounds.
    /// </summary>
    public void TransitionEnded()
    {
        lerpActive = false;

        List<GameObject> bigShapeNew = level.LevelBigShapes(level.CurrentLevel - 1);

        for (int a = 0; a < bigShapeNew.Count; a++)
        {
            BigShapeColorController.bigShapeColorController.SetMaterialsOnBigShape(bigShapeNew[a], 1);
        }

        ParallaxManager.parallaxManager.UpdateBackgrounds();
    }

    /// <summary>
    /// Level 1 is put in the active state and levels 2 to 5 in the inactive state; the lerp pair
    /// (0, 2) is the level 1 value of the formula in BeginTransitionToNewLevel.
    /// </summary>
    private void ResetColorsInRun()
    {
        currentRunLevelObjects[0].levelObject.BroadcastMessage("Transitioning", 1, SendMessageOptions.DontRequireReceiver);
        
        for (int a = 1; a < currentRunLevelObjects.Count; a++)
        {
            currentRunLevelObjects[a].levelObject.BroadcastMessage("Transitioning", 0, SendMessageOptions.DontRequireReceiver);
        }
        
        BigShapeColorController.bigShapeColorController.ResetRun();

        transitionMatLerpBetweenValues = new Vector2(0, 2);
        lerpActive = false;
    }
   
    /// <summary>
    /// Loads the loading scene additively unless a scene with that name is already among several
    /// loaded scenes.
    /// </summary>
    public void LoadLoadingScreen()
    {
        if (SceneManager.sceneCount > 1)
        {
            for (int a = 0; a < SceneManager.sceneCount; a++)
            {
                if (SceneManager.GetSceneAt(a).name == "loading")
                {
                    return;
                }
            }
        }

        SceneManager.LoadSceneAsync("loading", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Unloads the loading scene only if it is present alongside another scene, then frees
    /// unreferenced assets.
    /// </summary>
    public void UnloadLoadingScreen()
    {
        if (SceneManager.sceneCount > 1)
        {
            for (int a = 0; a < SceneManager.sceneCount; a++)
            {
                if (SceneManager.GetSceneAt(a).name == "loading")
                {
                    SceneManager.UnloadScene("loading");
                    Resources.UnloadUnusedAssets();
                    return;
                }
            }
        }
    }

    public void AppSuspended()
    {
        if (onAppSuspended != null)
        {
            onAppSuspended();
        }
    }

    public void AppResumed()
    {
        if (onAppResumed != null)
        {
            onAppResumed();
        }
    }

    void OnDestroy()
    {
        newLevelActivatedDelegate -= ActivateCorrectWaypointParent;
        newLevelActivatedDelegate -= Transitioning;
    }

    /// <summary>
    /// Normal play marks the current level and speedrun the current speedrun level; hardcore is not
    /// tracked here but only through NotParredLevel.
    /// </summary>
    public void ParredCurrentLevel()
    {
        if (!AlternateMode)
        {
            parredLevels[currentLevel - 1] = true;
        }
        else if (speedrunMode)
        {
            speedrunParred[currentSpeedrunLevel - 1] = true;
        }
    }

    public void NotParredLevel()
    {
        if (hardcoreMode)
        {
            hardcoreParred = false;
        }
    }

    /// <summary>
    /// True only while a run is loaded and neither the death screen nor the run complete screen is
    /// showing.
    /// </summary>
    public bool GameplayOnScreen
    {
        get
        {
            return (currentRunLevelObjects.Count > 0 && !DeathScreen.instance.Displaying && !RunCompleteScreen.runCompleteScreen.Displaying);
        }
    }
    
    /// <summary>
    /// Unlike LoadLevel it does not clamp, so _stage must be 1 to 5 and _run a valid run index for
    /// that stage.
    /// </summary>
    public void ChangeColorScheme(int _stage, int _run)
    {
        JSONNode stagesData = JSON.Parse(stagesDataFile.text);

        ColorSchemes.colorSchemes.SetColorScheme((string)stagesData[_stage - 1][_run - 1]["color"], "stage0"+_stage);
    }

    public Vector2 CameraStartPoint
    {
        get { return currentRunLevelObjects[currentLevel - 1].playerStartingPos; }
    }

    public bool IsReplayMode
    {
        get { return isReplayMode; }
        set { isReplayMode = value; }
    }

    /// <summary>
    /// Per-level bundle stored in currentRunLevelObjects. As a struct it is copied on read from the
    /// list, so changes must be written back.
    /// </summary>
    [System.Serializable]
    public struct LevelObjects
    {
        public GameObject levelObject;
        public GameObject levelPlayer;
        public Vector3 playerStartingPos;
        public GameObject levelEndpoint;
        public Collider2D[] levelColliders;
        public List<GameObject> levelBigShapes;
        public Gameboy levelGameboy;
        public float parredTime;
    }
}
