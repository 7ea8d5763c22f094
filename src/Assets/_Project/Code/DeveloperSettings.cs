/*
 * Holds global static settings: build and game constants, cheat and death-testing flags, user
 * tuning values, and a name-to-z table for layering objects. GetLayerZ matches an object's name
 * against that table. ResetCheats and PreBuildCheck read and write the same static fields that the
 * rest of the game shares.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DeveloperSettings {

    //Game Settings
    public enum TargetPlatform { Standalone, Steam, PS4, XBO, DEBUG, Both, Android, PC = Standalone };
    public static string version = "01.05";
    public static float goldenNumber = 0.062f;
    public static float spawnDelay = 750f;
    public static int numberOfStages = 5;
    public static int numberOfRunsPerStage = 13;
    public static bool loadingEnabled = true;
	public static bool savingEnabled = true;
	public static Vector2 unlockedRuns = new Vector2 (0, 1);
    public static bool clearAchievementsOnStart = false;
    public static bool isDemo = true;
    public static Vector2[] demoRuns = new Vector2[] { new Vector2 (0, 1), new Vector2 (1, 4), new Vector2 (1, 10), new Vector2 (2, 1), new Vector2 (2, 8)};
    public static Vector2 autoStartStageRun = new Vector2 (0, 0);
	public static int forceLoadLevel = 0;
	public static bool autoStartMuteMusic = false;
	public static bool autoStartMuteSFX = false;
	public static TargetPlatform targetPlatform = TargetPlatform.Steam;
	public static float subLayerZIncrements = 0.01f;

	//Cheat Codes
	public static bool pukeMode = false;
	public static bool ultimatePukeMode = false;
	public static bool tinyPlayer = false;
	public static bool giantPlayer = false;
	public static bool randomColor = false;
	public static bool moreColor = false;
	public static bool invertedColor = false;
	public static bool greyColor = false;
	public static bool unlockAll = false;
	public static bool replaysEnabled = false;

	//Testing With Random Deaths
	public static bool testingDeaths = false;
	public static int deathsToTest = 500;
	public static int playersLoaded = 0;

	/// <summary>
	/// The keys are looked up by substring rather than by exact name. "player" is also a substring
	/// of "playerGlow", so either key can match such names; both hold 0.1.
	/// </summary>
	private static Dictionary<string, float> layerManager = new Dictionary<string, float> {
		{ "player", 0.1f },
		{ "playerGlow", 0.1f },
		{ "tube", 0.0f },
		{ "blaster", -0.1f },

		{ "endPoint", 0.2f },
		{ "console", 0.2f },
		{ "waypoints", 0.3f },
		{ "bigShape", 1f },
	};

	//User Settings
	public static Vector2 aimingArrowMovementBoundries = new Vector2 (2f, 5f);
	public static float maxUserAimUnits = 100f;
	public static bool explodePlatforms = true;
	public static Vector2 platformShakeStrength = new Vector2 (0.2f, 0.3f); 
	
	

	/// <summary>
	/// Clears only the appearance and size cheats; unlockAll and replaysEnabled keep their values.
	/// </summary>
	public static void ResetCheats () {
		pukeMode = false;
		ultimatePukeMode = false;
		tinyPlayer = false;
		giantPlayer = false;
		randomColor = false;
		moreColor = false;
		invertedColor = false;
		greyColor = false;
	}


	/// <summary>
	/// Returns the value of the first key, in enumeration order, that the name contains (a
	/// case-sensitive check). For example, "endPoint(Clone)" gives 0.2, and a name that matches no
	/// key falls back to the player value, 0.1.
	/// </summary>
	public static float GetLayerZ (string gameObjectName) {
		foreach (KeyValuePair<string, float> entry in layerManager) {
        	if (gameObjectName.Contains (entry.Key)) { return entry.Value; }
		}

		return layerManager["player"];
	}
	
	/// <summary>
	/// Returns true only when each of the eight listed settings has the value shown here. isDemo,
	/// targetPlatform and the cheat flags are not checked.
	/// </summary>
	public static bool PreBuildCheck () {
		if (unlockedRuns == new Vector2 (0f, 1f) &&
			savingEnabled == true &&
			loadingEnabled == true &&
			autoStartStageRun == Vector2.zero &&
			autoStartMuteMusic == false &&
			autoStartMuteSFX == false &&
			explodePlatforms == true &&
			clearAchievementsOnStart == false) { return true; }
		else { return false; }
	}
}
