/*
 * Shows a collectible gameboy pickup that emits music-note particles until the player touches it,
 * then hides its sprites, bursts particles, raises Level.level.GotGameboy and adds time on the
 * gameplay UI. Awake caches the child sprites and particle systems, decides from Level whether the
 * gameboy already counts as collected before this run, and colors everything from the active color
 * scheme. Update releases one note about every second while emitNotes is set, and Collected,
 * ResetToStartPoint and Awake keep that flag and the emission modules in step. A player-died
 * callback from Level reverses the speedrun time bonus, and Transitioning fades every color in
 * from the background gradient.
 */
using UnityEngine;

public class Gameboy : MonoBehaviour
{
    #region Public and Serialized Variables

    /// <summary>
    /// Gates the timed note emission in Update; it is always switched together with the emission
    /// modules of the note systems, so the two stay consistent.
    /// </summary>
    private bool emitNotes = true;


    #endregion


    #region Private and Protected Variables

    private Transform myTransform;
    private ParticleSystem[] noteParticleSystems = new ParticleSystem[2];
    private ParticleSystem[] collectedParticleSystems = new ParticleSystem[3];
    private ParticleSystem flash;
    private tk2dSprite[] gameboyLayers = new tk2dSprite[2];
    private Color[] gameboyColors;
    private Color lightDust;
    /// <summary>
    /// When true, the gameboy starts in light dust with no notes, and ResetToStartPoint will not
    /// start the notes again.
    /// </summary>
    private bool collectedPriorToRunStart;
    /// <summary>
    /// Guards Collected so that the reward is given once per run; ResetToStartPoint clears it and
    /// AddTimeBackOn reads it.
    /// </summary>
    private bool collectedThisRun;

    /// <summary>
    /// Seconds left until Update emits the next note; it is reset to 1 after each emission.
    /// </summary>
    private float countdownToEmit;

    #endregion


    #region Private Methods

    void Awake()
    {
        myTransform = transform;

        // Replaces the two-slot array with however many child sprites exist; later code indexes
        // slots 0 and 1, so the object needs at least two child sprites.
        gameboyLayers = GetComponentsInChildren<tk2dSprite>();

        noteParticleSystems[0] = myTransform.FindChild("Note Particle System 1").GetComponent<ParticleSystem>();
        noteParticleSystems[1] = myTransform.FindChild("Note Particle System 2").GetComponent<ParticleSystem>();
        collectedParticleSystems[0] = myTransform.FindChild("Collected Particle System 1").GetComponent<ParticleSystem>();
        collectedParticleSystems[1] = myTransform.FindChild("Collected Particle System 2").GetComponent<ParticleSystem>();
        collectedParticleSystems[2] = myTransform.FindChild("Collected Particle System 3").GetComponent<ParticleSystem>();
        flash = myTransform.FindChild("Collected Particle System 4").GetComponent<ParticleSystem>();
        // Must run before SetGameboyColors, because the second layer's color depends on this flag.
        collectedPriorToRunStart = Level.level.AlternateMode ? false : Level.level.GameboyThisRunCollected;
        SetGameboyColors();

        countdownToEmit = 1;

        emitNotes = !collectedPriorToRunStart;
        for (int i = 0; i < noteParticleSystems.Length; i++)
        {
            var noteEmission = noteParticleSystems[i].emission;
            noteEmission.enabled = !collectedPriorToRunStart;
        }

        // Paired with the removal in OnDestroy so that Level keeps no callback to a destroyed
        // object.
        Level.level.playerDiedDelegate += AddTimeBackOn;
    }

    void OnDestroy()
    {
        Level.level.playerDiedDelegate -= AddTimeBackOn;
    }

    void SetGameboyColors()
    {
        lightDust = ColorSchemes.colorSchemes.GetColor("lightDust", false);

        gameboyColors = new Color[2];
        gameboyColors[0] = ColorSchemes.colorSchemes.GetColor("bgLayer01", false);

        // A gameboy collected before the run is drawn in the same light dust as its particles
        // instead of its own scheme color.
        if (collectedPriorToRunStart)
            gameboyColors[1] = lightDust;
        else
            gameboyColors[1] = ColorSchemes.colorSchemes.GetColor("gameBoy02", false);

        gameboyLayers[0].color = gameboyColors[0];
        gameboyLayers[1].color = gameboyColors[1];

        // Opposite z nudges put the two layers twice subLayerZIncrements apart, so they never
        // share a depth.
        gameboyLayers[0].transform.localPosition += Vector3.forward * DeveloperSettings.subLayerZIncrements;
        gameboyLayers[1].transform.localPosition += Vector3.back * DeveloperSettings.subLayerZIncrements;
        
        // Any other target platform keeps the sprites that are already assigned.
        if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Both || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam)
        {
            gameboyLayers[0].SetSprite("iconGameboyLargeLayer01");
            gameboyLayers[1].SetSprite("iconGameboyLargeLayer02");
        }
        else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.PS4)
        {
            gameboyLayers[0].SetSprite("iconGameboyLargeLayer01_PS4");
            gameboyLayers[1].SetSprite("iconGameboyLargeLayer02_PS4");
        }
        else if (DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.XBO)
        {
            gameboyLayers[0].SetSprite("iconGameboyLargeLayer01_Xbox");
            gameboyLayers[1].SetSprite("iconGameboyLargeLayer02_Xbox");
        }

        for (int i = 0; i < noteParticleSystems.Length; i++)
        {
            noteParticleSystems[i].startColor = lightDust;
        }
        for (int i = 0; i < collectedParticleSystems.Length; i++)
        {
            collectedParticleSystems[i].startColor = lightDust;
        }
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            Collected();
        }


    }


    void ResetToStartPoint()
    {
        collectedThisRun = false;

        gameboyLayers[0].GetComponent<Renderer>().enabled = true;
        gameboyLayers[1].GetComponent<Renderer>().enabled = true;

        Level.level.GotGameboy = false;

        if (!collectedPriorToRunStart)
        {
            emitNotes = true;
            for (int i = 0; i < noteParticleSystems.Length; i++)
            {
                var noteEmission = noteParticleSystems[i].emission;
                noteEmission.enabled = true;
            }
        }
    }


    /// <summary>
    /// In speedrun mode a death after a pickup passes -5 to AddTime, the opposite of the 5 that
    /// Collected passes in that mode.
    /// </summary>
    void AddTimeBackOn()
    {
        if (Level.level.SpeedrunMode && collectedThisRun)
        {
            Debug.Log("ADD TIME");
            GameplayUI.gameplayUI.AddTime(-5);
        }

    }


    /// <summary>
    /// lerp 0 gives the background gradient's end color and 1 gives the scheme colors, so the
    /// caller can fade the gameboy in or out. Layer i takes gameboyColors[i].
    /// </summary>
    public void Transitioning(float lerp)
    {
        for (int i = 0; i < gameboyLayers.Length; i++)
        {
            gameboyLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, gameboyColors[i], lerp);
        }

        for (int i = 0; i < noteParticleSystems.Length; i++)
        {
            noteParticleSystems[i].startColor = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, lightDust, lerp);
        }
        for (int i = 0; i < collectedParticleSystems.Length; i++)
        {
            collectedParticleSystems[i].startColor = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, lightDust, lerp);
        }
    }


    void Collected()
    {
        // Repeated trigger contacts in the same run do nothing past this check.
        if (!collectedThisRun)
        {
            collectedThisRun = true;

            emitNotes = false;
            for (int i = 0; i < noteParticleSystems.Length; i++)
            {
                var noteEmission = noteParticleSystems[i].emission;
                noteEmission.enabled = false;
            }

            for (int i = 0; i < collectedParticleSystems.Length; i++)
            {
                // Three systems with 3 particles each give a burst of 9, plus a single particle
                // from the flash.
                collectedParticleSystems[i].Emit(3);
            }

            flash.Emit(1);

            Level.level.GotGameboy = true;

            gameboyLayers[0].GetComponent<Renderer>().enabled = false;
            gameboyLayers[1].GetComponent<Renderer>().enabled = false;

            // Normal play adds 2 and shows the plain popup, while speedrun adds 5 and shows its
            // own popup.
            if (!Level.level.SpeedrunMode)
            {
                FloatingTextPool.floatingText.Emit(myTransform.position + myTransform.up * 2, Vector3.zero, ColorSchemes.colorSchemes.GetColor("tracer", false), "GameboyPopup", 224);
                GameplayUI.gameplayUI.AddTime(2);
            }
            else
            {
                FloatingTextPool.floatingText.Emit(myTransform.position + myTransform.up * 2, Vector3.zero, ColorSchemes.colorSchemes.GetColor("tracer", false), "GameboyPopupSpeedrun", 224);
                GameplayUI.gameplayUI.AddTime(5);
            }

            AudioManager.PlayClip("gameBoySwitchOn");
        }
    }


    void Update()
    {
        if (emitNotes)
        {
            // Counts down from 1 by frame time. When it reaches 0 or below, one note is emitted
            // and the count restarts, so there is about one note per second.
            if (countdownToEmit > 0)
                countdownToEmit -= Time.deltaTime;

            if (countdownToEmit <= 0)
            {
                EmitRandomSystem();
                countdownToEmit = 1;
            }
        }
    }


    void EmitRandomSystem()
    {
        // The integer overload of Random.Range excludes its upper bound, so this picks index 0 or
        // 1.
        noteParticleSystems[Random.Range(0, noteParticleSystems.Length)].Emit(1);
    }


    #endregion


    #region Getters and Setters

    public bool CollectedThisRun
    {
        get
        {
            return collectedThisRun;
        }
    }

    #endregion

}
