using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ES2Internal;

/// <summary>
/// Handles the gameplay UI.
/// </summary>
public class GameplayUI : MonoBehaviour
{
	/// <summary>
	/// Single shared instance. Awake keeps the first one and destroys the GameObject of any later
	/// copy.
	/// </summary>
	public static GameplayUI gameplayUI;

	// Clock
	private Text clockText;
	private float currentRunTimer;
	private bool clockTicking;

	// Level parred counter
	private RectTransform parredCounter;
	private Image parredCounterBk;
	private Image parredIndictorIcon;
	private float currentLevelTimer;
	private float currentLevelParredTime;

	// UI parents
	private GameObject runProgressParent;

	// Progress markers
	public Sprite progressIconCompleteImage;
	public Sprite progressIconParredImage;
	public Sprite progressIconDeathImage;
	public Sprite pcGameboySprite;
	public Sprite ps4GameboySprite;
	public Sprite xboxGameboySprite;
	private Image [] progressIcons = new Image[5];
	private Image [] progressIconBkgs = new Image[5];
	private Image [] progressIconBoxes = new Image[5];
	private Image [] progressArrows = new Image[5];
	private Image gameboyMarker;
	private Image endLevelParMarkerBkg;
	private Image endLevelParMarker;
	private bool parredLastLevel;

	// Hardcore progress
	private GameObject hardcoreParent;
	private Text hardcoreCountText;
	private Animator hardcoreCountTextAnimator;
	private Image hardcoreParredMarker;
	private Image hardcoreGameboyMarker;

	// Level transition
	public Text transitionText;
	private Animator transitionAnimator;

	// Speedrun progress
	private GameObject speedrunProgress;
	private Image [] speedrunProgressIconBkgs = new Image[50];
	private Image [] speedrunProgressIconBoxes = new Image[50];
	private Image [] speedrunProgressIconArrows = new Image[50];
	private Image [] speedrunProgressChecklines = new Image[50];

	private void Awake()
	{
		// Instancing
		if (gameplayUI == null)
		{
			gameplayUI = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}


	void Start ()
	{
		// Handlers on the same delegate run in the order they were added. On a new level the count
		// is updated first, then the arrow flashes, then the previous icon is revealed.
		Level.level.runLoadedDelegate += InitialiseUI;
		Level.level.levelInPlayDelegate += StartClock;
		Level.level.runEndedDelegate += StopClock;
		Level.level.newLevelActivatedDelegate += DisplayCorrectHardcoreCount;
		Level.level.newLevelActivatedDelegate += ProgressArrowFlash;
		Level.level.newLevelActivatedDelegate += DisplayPreviousLevelProgressIcon;
		Level.level.levelCompleteDelegate += DisplayLastLevelProgressIcon;

		clockText = transform.FindChild("Top-Right/GAMEPLAY/LEVEL TIME/RUN TIME TEXT").GetComponent<Text>();

		parredCounter = transform.FindChild("Top-Right/GAMEPLAY/LEVEL TIME/PARRED COUNTER BK/PARRED COUNTER FRT").GetComponent<RectTransform>();
		parredCounterBk = transform.FindChild("Top-Right/GAMEPLAY/LEVEL TIME/PARRED COUNTER BK").GetComponent<Image>();
		parredIndictorIcon = transform.FindChild("Top-Right/GAMEPLAY/LEVEL TIME/PARRED INDICATOR ICON").GetComponent<Image>();

		runProgressParent = transform.FindChild("Top-Left/GAMEPLAY/RUN PROGRESS").gameObject;
		string pre = "Top-Left/GAMEPLAY/RUN PROGRESS";

		// The scene objects are numbered 1 to 5, but the arrays are indexed from 0.
		for (int i = 1; i < 6; i++)
		{
			progressIconBkgs[i-1] = transform.FindChild(pre + "/PROGRESS BOX " + i + "/PROGRESS MARKER " + i +" BKG").GetComponent<Image>();
			progressIcons[i-1] = transform.FindChild(pre + "/PROGRESS BOX " + i + "/PROGRESS MARKER " + i).GetComponent<Image>();
			progressIconBoxes[i-1] = transform.FindChild(pre + "/PROGRESS BOX " + i + "/PROGRESS BOX " + i).GetComponent<Image>();
			progressArrows[i-1] = transform.FindChild(pre + "/PROGRESS BOX " + i + "/PROGRESS ARROWS").GetComponent<Image>();
		}

		gameboyMarker = transform.FindChild(pre + "/GAMEBOY MARKER").GetComponent<Image>();

		endLevelParMarkerBkg = transform.FindChild("Top-Left/GAMEPLAY/END LEVEL PAR MARKER BKG").GetComponent<Image>();
		endLevelParMarker = endLevelParMarkerBkg.transform.Find("END LEVEL PAR MARKER").GetComponent<Image>();

		hardcoreParent = transform.FindChild("Top-Left/GAMEPLAY/HARDCORE PROGRESS").gameObject;
		hardcoreCountText = hardcoreParent.transform.FindChild("HARDCORE COUNT").GetComponent<Text>();
		hardcoreCountTextAnimator = hardcoreCountText.GetComponent<Animator>();
		hardcoreParredMarker = hardcoreParent.transform.FindChild("HARDCORE PARRED MARKER").GetComponent<Image>();
		hardcoreGameboyMarker = hardcoreParent.transform.FindChild("HARDCORE GAMEBOY MARKER").GetComponent<Image>();

		// Set progress icon sprites depending on platform
		if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4)
		{
			gameboyMarker.sprite = ps4GameboySprite;
			hardcoreGameboyMarker.sprite = ps4GameboySprite;
		}
		else if(DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO)
		{
			gameboyMarker.sprite = xboxGameboySprite;
			hardcoreGameboyMarker.sprite = xboxGameboySprite;
		}
		else
		{
			gameboyMarker.sprite = pcGameboySprite;
			hardcoreGameboyMarker.sprite = pcGameboySprite;
		}

		speedrunProgress = transform.FindChild("Top-Left/GAMEPLAY/SPEEDRUN PROGRESS").gameObject;
		
		// Boxes are numbered 1 to 50 to match the 50 alternate mode levels.
		for (int i = 1; i < 51; i++)
		{
			speedrunProgressIconBoxes[i-1] = speedrunProgress.transform.FindChild("PROGRESS BOX " + i + "/PROGRESS BOX").GetComponent<Image>();
			speedrunProgressIconBkgs[i-1] = speedrunProgress.transform.FindChild("PROGRESS BOX " + i + "/PROGRESS MARKER BKG").GetComponent<Image>();
			speedrunProgressIconArrows[i-1] = speedrunProgress.transform.FindChild("PROGRESS BOX " + i + "/PROGRESS ARROWS").GetComponent<Image>();

			// Checklines exist only on boxes 1, 6, 11 ... 46, at indices 0, 5 ... 45. All other
			// slots stay null, so every use must check for null first.
			if(i < 50 && i % 5 == 1)
			{
				speedrunProgressChecklines[i-1] = speedrunProgress.transform.FindChild("PROGRESS BOX " + i + "/PROGRESS CHECKLINE").GetComponent<Image>(); 
			}
		}

		transitionAnimator = transitionText.GetComponent<Animator>();
	}

	private void OnDestroy()
	{
		Level.level.runLoadedDelegate -= InitialiseUI;
		Level.level.levelInPlayDelegate -= StartClock;
		Level.level.runEndedDelegate -= StopClock;
		Level.level.newLevelActivatedDelegate -= DisplayCorrectHardcoreCount;
		Level.level.newLevelActivatedDelegate -= ProgressArrowFlash;
		Level.level.newLevelActivatedDelegate -= DisplayPreviousLevelProgressIcon;
		Level.level.levelCompleteDelegate -= DisplayLastLevelProgressIcon;
	}

	/// <summary>
	/// Initialises the UI for a new run, either a standard run or 
	/// an alternate mode.
	/// </summary>
	public void InitialiseUI()
	{
		Color lightDust = ColorSchemes.colorSchemes.GetColor("lightDust");
		Color lightDustAlphad = new Color(lightDust.r,
		                                  lightDust.g,
		                                  lightDust.b, 0.2f);
		Color mapParBg = ColorSchemes.colorSchemes.GetColor("mapParBg");
		Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
		Color gameUiAlphad = new Color(gameUi.r, gameUi.g, gameUi.b, 0.2f);


		// Initialise non-mode-specific UI
		endLevelParMarkerBkg.GetComponent<Image>().color = mapParBg;
		endLevelParMarker.color = gameUi;
		endLevelParMarkerBkg.gameObject.SetActive(false);

		currentLevelTimer = 0f;
		// This is read again in StartClock, because the par time belongs to the level that goes
		// into play.
		currentLevelParredTime = Level.level.CurrentParredTime;

		parredCounter.GetComponent<Image>().color = gameUi;
		parredCounterBk.GetComponent<Image>().color = gameUiAlphad;
		parredIndictorIcon.color = gameUiAlphad;
		ManageParredCounter();

		clockText.color = gameUi;

		// Initialise mode-specific UI
		if (Level.level.AlternateMode)
		{
			// If this isn't the first level of the alternate mode
			// the set up is handled by other methods when needed
			if (Level.level.CurrentAlternateModeLevel > 1)
				return;

			runProgressParent.SetActive(false);

			hardcoreParent.SetActive(true);
			hardcoreCountText.text = "1|50";
			hardcoreCountText.color = gameUi;
			hardcoreParredMarker.color = gameUiAlphad;
			hardcoreGameboyMarker.color = gameUiAlphad;

			speedrunProgress.SetActive(true);
			for(int i = 0; i < speedrunProgressIconBoxes.Length; i++)
			{
				// Only the first box starts at full colour and only its arrow is shown. The rest
				// stay faint until they are reached.
				speedrunProgressIconBoxes[i].color = (i==0 ? gameUi : gameUiAlphad);
				speedrunProgressIconBkgs[i].enabled = false;
				speedrunProgressIconBkgs[i].color = gameUi;
				speedrunProgressIconArrows[i].color = gameUi;
				speedrunProgressIconArrows[i].enabled = (i==0);


				// Unity's bool conversion skips the null slots left for boxes without a checkline.
				if(speedrunProgressChecklines[i])
				{
					// The first checkline is full colour. The others are faint in speedrun mode
					// and fully transparent in every other alternate mode.
					speedrunProgressChecklines[i].color = (i==0 ? gameUi : (Level.level.SpeedrunMode ? gameUiAlphad : Color.clear));
				}
			}

			clockText.fontSize = (Level.level.SpeedrunMode) ? 120 : 80;
		}
		else
		{
			hardcoreParent.SetActive(false);

			speedrunProgress.SetActive(false);

			runProgressParent.SetActive(true);
			for(int i = 0; i < progressIcons.Length; i++)
			{
				// Reset icons
				progressIcons[i].sprite = null;
				progressIcons[i].color = gameUi;
				progressIcons[i].enabled = false;
				progressIconBkgs[i].enabled = false;
				progressIconBoxes[i].enabled = true;
				progressIconBoxes[i].color = gameUi;
				progressIconBkgs[i].color = mapParBg;

				progressArrows[i].color = Color.clear;
			}

			// On run 11 the gameboy marker is fully transparent rather than faint.
			// GameboyIconEnabled keeps the same rule when the gameboy is not collected.
			gameboyMarker.color = Level.level.CurrentRun == 11 ? Color.clear : gameUiAlphad;
			clockText.fontSize = 80;
		}


		// Reset clock
		currentRunTimer = 0f;
		clockText.text = GetFormattedClock(currentRunTimer);
	}
		

	/// <summary>
	/// Start and stop the timer
	/// </summary>
	private void StartClock()
	{
		currentLevelTimer = 0f;

		currentLevelParredTime = Level.level.CurrentParredTime;
		// The counter is refreshed before ticking starts, so it shows full width at the start of
		// the level.
		ManageParredCounter();
		clockTicking = true;
	}

	private void StopClock()
	{
		clockTicking = false;
	}

	/// <summary>
	/// The current level is complete, so update all the UI for the next
	/// one.
	/// </summary>
	public void LevelComplete()
	{
		StopClock();

		// Check to see if the player parred the level
		if (currentLevelTimer <= currentLevelParredTime)
		{
			Level.level.ParredCurrentLevel();
			StartCoroutine(Flashing());

			// Set the icon
			if (!Level.level.AlternateMode)
			{
				// CurrentLevel counts from 1 and must be between 1 and 5 here. The icon is only
				// given its sprite now and is revealed when the next level activates.
				progressIcons[Level.level.CurrentLevel - 1].sprite = progressIconParredImage;
			}
			else
			{
				// A par lights the hardcore marker only on the first alternate level. Later pars
				// leave it as it is.
				if (Level.level.CurrentAlternateModeLevel == 1)
				{
					hardcoreParredMarker.color = ColorSchemes.colorSchemes.GetColor("gameUi");
				}
			}
		}
		else
		{
			Level.level.NotParredLevel ();

			if (!Level.level.AlternateMode)
			{
				progressIcons[Level.level.CurrentLevel - 1].sprite = progressIconCompleteImage;
			}
			else
			{
				Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
				hardcoreParredMarker.color = new Color(gameUi.r, gameUi.g, gameUi.b, 0.2f);
			}
		}

		// The level timer is reset so the next level's par check starts from zero.
		currentLevelTimer = 0f;
	}
	
	/// <summary>
	/// The player has died, so update that specific level's icon so the player knows which level
	/// they died on.
	/// 
	/// Also stop the level timer on the UI, so that when it reaches the next playable level, it's correct.
	/// </summary>
	public void PlayerDied()
	{
		StopClock();

		// A death under one second earns the achievement, except on stage 0.
		if (currentLevelTimer < 1f && Level.level.CurrentStage != 0)
		{
			HopikoAchievements.instance.EarnAchievement(HopikoAchievements.SteamAchievement.ACHI_DEATH_UNDERASECOND);
		}

		if (!Level.level.AlternateMode)
		{
			// Set the icon
			progressIcons[Level.level.CurrentLevel - 1].sprite = progressIconDeathImage;
			progressIcons[Level.level.CurrentLevel - 1].enabled = true;
		}
	}

	void Update ()
	{
		if (!clockTicking)
			return;

		float dt = Time.deltaTime;
		currentRunTimer += dt;
		currentLevelTimer += dt;

		// The clamp shows 00:00:00 while the run timer is still negative after AddTime.
		clockText.text = GetFormattedClock(Mathf.Max(0f, currentRunTimer));

        ManageParredCounter();
	}

	/// <summary>
	/// Display the marker depending on whether the player has
	/// collected the gameboy.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void GameboyIconEnabled(bool enable)
	{
		if (Level.level.AlternateMode)
		{
			Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
			hardcoreGameboyMarker.color = (enable) ? new Color(gameUi.r, gameUi.g, gameUi.b, 1f) : 	new Color(gameUi.r, gameUi.g, gameUi.b, 0.2f);
		}
		else
		{
			Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
			gameboyMarker.color = (enable) ? new Color(gameUi.r, gameUi.g, gameUi.b, 1f) : (Level.level.CurrentRun == 11) ? new Color(gameUi.r, gameUi.g, gameUi.b, 0f) : new Color(gameUi.r, gameUi.g, gameUi.b, 0.2f);
		}
	}

	/// <summary>
	/// Intended for adding extra time, for example
	/// to compensate when the player restarts a level
	/// by using WARP.
	/// </summary>
	/// <param name="extraTime">Extra time.</param>
	public void AddTime(float extraTime)
	{
		currentLevelTimer -= extraTime;
		// Both timers are reduced by extraTime, so a positive value gives the player time back.
		// The run timer can go below zero, and that deficit is used up before the clock moves on.
		currentRunTimer -= extraTime;

		clockText.text = GetFormattedClock(Mathf.Max(0f, currentRunTimer));

        ManageParredCounter();
	}

	public string GetFormattedClock(float timeToFormat)
	{
		// Convert the timer to a readable format
		int intTime = Mathf.FloorToInt(timeToFormat);
		// This is the fraction in hundredths, not milliseconds. For 125.678 the parts are 2 min, 5
		// s and 67, giving "02:05:67". Minutes never wrap into hours, so 3600 gives "60:00:00".
		float miliSec = (timeToFormat - intTime);
		miliSec = Mathf.FloorToInt(miliSec * 100f);
		int secs = intTime % 60;
		int mins = (intTime - secs) / 60;

		// Format for display
		string formattedClock = 
			(mins < 10f ? "0": string.Empty) + mins.ToString() + ":" + 
				(secs < 10 ? "0": string.Empty) + secs.ToString () + ":" +
				(miliSec < 10 ? "0": string.Empty) + miliSec.ToString ();

		return formattedClock;
	}

    public string GetFormattedClockHMS(float timeToFormat)
    {
        // Convert the timer to a readable format
        int intTime = Mathf.FloorToInt(timeToFormat);
        int secs = intTime % 60;
        // Minutes wrap at 60 and the rest carries into hours. For 3725 this gives 1 h 2 min 5 s,
        // shown as "01:02:05".
        int mins = ((intTime - secs) / 60) % 60;
        int hours = ((((intTime - secs) / 60) - mins) / 60);

        // Format for display
        string formattedClock =
            (hours < 10f ? "0" : string.Empty) + hours.ToString() + ":" +
                (mins < 10 ? "0" : string.Empty) + mins.ToString() + ":" +
                (secs < 10 ? "0" : string.Empty) + secs.ToString();

        return formattedClock;
    }

	/// <summary>
	/// The current runtime in seconds.
	/// </summary>
	public float CurrentRunTime
	{
		get
		{
			// This is the unclamped value, so it can be below zero after AddTime.
			return currentRunTimer;
		}
	}

	/// <summary>
	/// The current runtime in the clocked format.
	/// </summary>
	public string CurrentRunTimeFormatted
	{
		get
		{
			return GetFormattedClock(currentRunTimer);
		}
	}

    /// <summary>
    /// Manages displaying the parred counter depending on 
    /// how close the player is to the parred time for the level.
    /// </summary>
    private void ManageParredCounter()
    {
        // Shrink the counter only down to zero
        parredCounter.localScale = new Vector3(Mathf.Max(1f - Mathf.Max(0f, currentLevelTimer) / currentLevelParredTime, 0f), 1f, 1f);
    }

    /// <summary>
    /// Flash the parred indicator on and off, to reward the player for parring the level.
    /// </summary>
    private IEnumerator Flashing()
    {
		endLevelParMarkerBkg.gameObject.SetActive(true);

		int tocker = 0;
		// The colours toggle every 0.05 s for one second, about 20 flips. Afterwards the indicator
		// returns to its faint 0.2 alpha and the end marker is hidden.
		float endTime = Time.time + 1f;

		Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
		Color gameUiAlphad = new Color(gameUi.r, gameUi.g, gameUi.b, 0.1f);

		Color mapParBg = ColorSchemes.colorSchemes.GetColor("mapParBg");
		Color mapParBgAlphad = new Color(mapParBg.r, mapParBg.g, mapParBg.b, 0.1f);

		while (Time.time < endTime)
		{
			// Flash the parred indicator icon
			parredIndictorIcon.color = (tocker == 0) ? gameUi : gameUiAlphad;

			// Make the end of run marker change alpha too as it sits behind
			endLevelParMarker.color = (tocker == 0) ? gameUi : gameUiAlphad;
			endLevelParMarkerBkg.color = (tocker == 0) ? mapParBg : mapParBgAlphad;


            tocker = (tocker == 0 ? 1 : 0);
			yield return new WaitForSeconds(0.05f);
		}

		parredIndictorIcon.color = new Color(gameUi.r, gameUi.g, gameUi.b, 0.2f);
		endLevelParMarkerBkg.gameObject.SetActive(false);
    }

	/// <summary>
	/// Play the animation where the level count in the top left of the UI slides out
	/// to the left of the while a new count comes in from the right. It loops back
	/// round to center.
	/// </summary>
	public void PlayTransistionAnimation(int level)
	{
		// Alternate modes count out of 50 and standard runs out of 5.
		transitionText.text = level + ((Level.level.AlternateMode) ? "|50" : "|5");
		transitionAnimator.Play("Level Count Text Transition");
	}

	/// <summary>
	/// Enables/Disables the transition text. Used as an Event by 
	/// Animation.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void TransitionTextEnable(bool enable)
	{
		transitionText.color = enable ? Color.white : Color.clear;
	}
	
	/// <summary>
	/// Flash the arrow in the top left of the run progress which indicates which level
	/// the player is currently on.
	/// </summary>
	private void ProgressArrowFlash()
	{
		if (!Level.level.AlternateMode)
		{
			StartCoroutine(ProgressArrowFlashing());
		}
	}
	private IEnumerator ProgressArrowFlashing()
	{
		int tocker = 0;
		// The current level's arrow blinks for 1.5 s and is then cleared.
		float endTime = Time.time + 1.5f;

		Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
		Color gameUiAlphad = new Color(gameUi.r, gameUi.g, gameUi.b, 0.1f);
		
		while (Time.time < endTime)
		{
			progressArrows[Level.level.CurrentLevel - 1].color = (tocker == 0) ? gameUi : gameUiAlphad;
			
			tocker = (tocker == 0 ? 1 : 0);
			yield return new WaitForSeconds(0.05f);
		}
		
		progressArrows[Level.level.CurrentLevel - 1].color = Color.clear;
	}

	/// <summary>
	/// Displays the progress icon for the last completed level
	/// </summary>
	private void DisplayPreviousLevelProgressIcon()
	{
		if (Level.level.AlternateMode)
		{
			if (Level.level.CurrentAlternateModeLevel > 1)
			{
				// The previous level icon.  At this stage, level gameplay
				// and the speedrun timer have not changed ie. run on from the
				// previous level. Need to update the other speedrun UI items too.
				speedrunProgressIconBkgs[Level.level.CurrentAlternateModeLevel - 2].enabled = true;
				speedrunProgressIconArrows[Level.level.CurrentAlternateModeLevel - 2].enabled = false;
				speedrunProgressIconArrows[Level.level.CurrentAlternateModeLevel - 1].enabled = true;

				if(Level.level.SpeedrunMode)
				{
					if(speedrunProgressChecklines[Level.level.CurrentAlternateModeLevel - 1])
					{
						// Checkline markers to indicate different difficulty sections
						Color gameUi = speedrunProgressChecklines[Level.level.CurrentAlternateModeLevel - 1].color;
						speedrunProgressChecklines[Level.level.CurrentAlternateModeLevel - 1].color = new Color(gameUi.r, gameUi.g, gameUi.b, 1f);
						// Only the newest checkline stays at full alpha. For level 11, index 10 is
						// raised to 1 and index 5 drops to min(its old 0.2, 1) = 0.2. A checkline
						// exists here only at level 6, 11, ... 46, so the index five back is never
						// below 0.
						speedrunProgressChecklines[Level.level.CurrentAlternateModeLevel - 6].color = new Color(gameUi.r, gameUi.g, gameUi.b, Mathf.Min (gameUi.a, speedrunProgressChecklines[Level.level.CurrentAlternateModeLevel - 6].color.a));
					}
				}
			}

			// This bound keeps the index inside the 50 boxes.
			if (Level.level.CurrentAlternateModeLevel <= 50)
			{
				Helpers.ImageAlpha(speedrunProgressIconBoxes[Level.level.CurrentAlternateModeLevel - 1], 1f);
			}
		}
		else
		{
            if (Level.level.CurrentLevel > 1)
            {
                // The parred background is shown only when LevelComplete gave the icon the parred
                // sprite.
                if (progressIcons[Level.level.CurrentLevel - 2].sprite == progressIconParredImage)
                {
                    progressIconBkgs[Level.level.CurrentLevel - 2].enabled = true;
                }
                progressIcons[Level.level.CurrentLevel - 2].enabled = true;
            }
		}
	}

	/// <summary>
	/// Displays the last progress icon on the last level played.
	/// </summary>
	private void DisplayLastLevelProgressIcon()
	{
		if (Level.level.AlternateMode)
		{
			// Only the final level is revealed here, because no later level activation follows to
			// show it.
			if (Level.level.CurrentAlternateModeLevel == 50)
			{
				speedrunProgressIconBkgs[Level.level.CurrentAlternateModeLevel - 1].enabled = true;
			}
		}
		else
		{
			if (Level.level.CurrentLevel == 5)
			{
				if (progressIcons[Level.level.CurrentLevel - 1].sprite == progressIconParredImage)
				{
					progressIconBkgs[Level.level.CurrentLevel - 1].enabled = true;
				}
				progressIcons[Level.level.CurrentLevel - 1].enabled = true;
			}
		}
	}

	/// <summary>
	/// Displays the correct level in the counter in the 
	/// top left of the UI in hardcore mode.
	/// </summary>
	private void DisplayCorrectHardcoreCount()
	{
		hardcoreCountText.text = CurrentLevelDisplay;
	}

	/// <summary>
	/// Returns the string of the level and total number of levels
	/// in the current mode.
	/// </summary>
	/// <value>The current level display.</value>
	public string CurrentLevelDisplay
	{
		get
		{
			if (Level.level.HardcoreMode)
			{
				return Level.level.CurrentHardcoreLevel + "|50";
			}
			else if (Level.level.SpeedrunMode)
			{
				return Level.level.CurrentSpeedrunLevel + "|50";
			}
			else
			{
				return Level.level.CurrentLevel + "|5";
			}
		}
	}

	/// <summary>
	/// Displays the parred icon on the marker depending
	/// on enable value
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void DisplayHardcoreParredIcon(bool enable)
	{
		// The default Color is all zero, so the marker is fully hidden here rather than faint.
		hardcoreParredMarker.color = (enable) ?
			ColorSchemes.colorSchemes.GetColor("gameUi") : new Color();
	}

	/// <summary>
	/// Resets the speedrun progress UI to resumed position
	/// and parred values.
	/// </summary>
	public void ResetSpeedrunProgress(bool[] parred)
	{
		// At level 1, InitialiseUI has already set this state.
		if (Level.level.CurrentAlternateModeLevel == 1)
			return;

		Color gameUi = ColorSchemes.colorSchemes.GetColor("gameUi");
		Color gameUiAlphad = new Color(gameUi.r, gameUi.g, gameUi.b, 0.2f);
		
		for (int i = 0; i < speedrunProgressIconBoxes.Length; i++)
		{
			// For level 4, boxes 0 to 3 are full, the arrow is on box 3, and backgrounds are shown
			// on boxes 0 to 2.
			speedrunProgressIconBoxes[i].color = (i < Level.level.CurrentAlternateModeLevel) ? gameUi : gameUiAlphad;
			speedrunProgressIconArrows[i].enabled = (i == Level.level.CurrentAlternateModeLevel - 1);
			speedrunProgressIconBkgs[i].enabled = (i < Level.level.CurrentAlternateModeLevel - 1);
		}
	}
}
