/*
 * Animates one pooled background streak. An emit call picks the sprite size, colour, depth, length
 * and heading. It then places the sprite at a screen edge, or behind a parent particle, and Update
 * slides it along that heading. While the particle is active, FlashSprite toggles its alpha on a
 * repeating timer. Coroutines started by Emit pause, resume and finally clear the active flag,
 * which lets the manager reuse the particle. Originals may ask the manager for one trailing clone,
 * which copies their settings and starts moving after a short delay.
 */
using System.Collections;
using UnityEngine;


public class BackgroundParticle : MonoBehaviour
{
    /// <summary>
    /// Cleared by the last coroutine. While false, the particle neither moves nor flashes, and the
    /// manager may hand it out again.
    /// </summary>
    private bool active;
    private Transform myTransform;
    private tk2dTiledSprite tiledSprite;
    private bool moving = true;

    // input values
    private bool emittedAsClone;
    private string parentName;
    private int cloneGeneration;
    private int directionAngle;
    private float currentDirection;
    /// <summary>
    /// Index into every parallel table below (sprite, speed, alpha, scale, depth range,
    /// dimensions), so each table needs four entries.
    /// </summary>
    private int randIndex;
    private float flashTime;
    private Vector3 spawnPosition;
    private Color spawnColor;
    private float stopAfter;
    private float stopDuration;
    private int length;
    private Vector3 movement;

    // outside values
    private string[] spriteNames = { "glitchParticleSmall01", "glitchParticleMedium01", "glitchParticleMedium01", "glitchParticleLarge01" };
    private float[] speeds = { 15.0f, 75.0f, 150.0f, 300.0f };
    private float[] alphas = { 0.19f, 0.19f, 0.14f, 0.14f };
    private float[] scales = { 1.0f, 1.0f, 1.5f, 2.0f };
    private Vector2[] depths = {   new Vector2(3, 5),
                                        new Vector2(2, 2),
                                        new Vector2(2, 2),
                                        new Vector2(-0.5f, -0.5f)  };
    private Vector2[] dimensions = { new Vector2(30.0f, 30.0f),
                                            new Vector2(100.0f, 100.0f),
                                            new Vector2(100.0f, 100.0f),
                                            new Vector2(540.0f, 540.0f) };
    private Color startColorA;
    private Color startColorB;

    void Awake()
    {
        myTransform = transform;
        tiledSprite = GetComponent<tk2dTiledSprite>();
    }

    void Start()
    {
        Level.level.runLoadedDelegate += GetColors;   
    }

    private void OnDestroy()
    {
        Level.level.runLoadedDelegate -= GetColors;
    }

    void GetColors()
    {
        startColorA = ColorSchemes.colorSchemes.GetColor("lightShafts", false);
        startColorB = ColorSchemes.colorSchemes.GetColor("tracer", false);
    }

    void Update()
    {
        if (!active || !moving) { return; }
        myTransform.position += movement * Time.deltaTime;
    }

    void FlashSprite()
    {
        if (!active) { return; }
        Color c = tiledSprite.color;
        // Toggles between fully transparent and the size's base alpha, then reschedules itself;
        // the chain ends once active is false.
        c.a = c.a == 0 ? alphas[randIndex] : 0;
        tiledSprite.color = c;
        TimerManager.CreateTimer(FlashSprite, flashTime);
    }

    public void EmitAsOriginal()
    {
        emittedAsClone = false;
        parentName = string.Empty;
        cloneGeneration = 0;
        // Random.Range(0, 101) yields 0 to 100, so about 90 of 101 emissions use ±90 and travel
        // horizontally; the rest use ±180, and both of those point the motion down.
        bool pointsTo = Random.Range(0, 101) > 10;
        int _signOfAngle = Random.Range(0, 2) == 0 ? -1 : 1;
        directionAngle = pointsTo ? 90 * _signOfAngle : 180 * _signOfAngle;
        Vector3 camPos = Camera.main.transform.position;
        float camSize = Camera.main.orthographicSize;
        float screenRatio = (float)Camera.main.pixelWidth / Camera.main.pixelHeight;
        randIndex = Random.Range(0,4);
        float randx = Random.Range(-1.0f, 1.0f);
        float randy = Random.Range(-1.0f, 1.0f);
        float randz = Random.Range(depths[randIndex].x, depths[randIndex].y);
        // In the horizontal case, x sits on the left or right edge at a random height; with angle
        // 90 the heading is left, so a particle from the right edge crosses the screen. Otherwise
        // x is random across the width and y sits on the top or bottom edge.
        spawnPosition = new Vector3(
                        pointsTo ? camPos.x + camSize * screenRatio * _signOfAngle : camPos.x + (camSize * screenRatio * randx),
                        pointsTo ? camPos.y + camSize * randy : camPos.y + camSize * _signOfAngle,
                        randz);
        spawnColor = (Random.value < 0.25f) ? ColorSchemes.colorSchemes.GetColor("tracer", false) : ColorSchemes.colorSchemes.GetColor("lightShafts", false);
        flashTime = Random.Range(0.05f, 0.25f);
        stopAfter = Random.Range(0, 2) == 0 ? 0 : Random.Range(1.0f, 2.0f);
        stopDuration = stopAfter == 0 ? 0.0f : Random.Range(0.25f, 0.5f);
        // Only horizontal particles that are not the largest size clone, and then in all but about
        // 1 of 101 cases. Clones fix length at 6; other particles take 4 to 16.
        bool clone = pointsTo && randIndex != 3 && Random.Range(0, 101) < 100;
        length = clone ? 6 : Random.Range(4, 17);
        // Emit runs first so this particle is already active, and GetAvailableParticle cannot hand
        // it back as its own clone.
        Emit();
        if (clone)
        {
            BackgroundParticleManager.instance.CloneParticle(directionAngle, spawnPosition, randIndex, spawnColor,
                flashTime, stopAfter, stopDuration, 1, name);
        }
    }

    public void EmitAsClone(int _directionAngle, Vector3 _position, int _randIndex, Color _color, float _flashTime,
                            float _stopAfter, float _stopDur, int gen, string _parentName)
    {
        emittedAsClone = true;
        parentName = _parentName;
        directionAngle = _directionAngle;
        spawnPosition = _position;
        randIndex = _randIndex;
        spawnColor = _color;
        flashTime = _flashTime;
        stopAfter = _stopAfter;
        stopDuration = _stopDur;
        cloneGeneration = gen;
        // EmitAsClone never requests further clones, so each original has at most one follower, at
        // generation 1.
        length = 6;
        Emit();
    }

    public void Emit()
    {
        tiledSprite.SetSprite(spriteNames[randIndex]);
        // Height is the base tile height times length; e.g. a medium particle with length 6 is 100
        // by 600 before scaling.
        tiledSprite.dimensions = new Vector2(dimensions[randIndex].x, dimensions[randIndex].y * length);
        tiledSprite.scale = new Vector3(scales[randIndex], scales[randIndex], 1);
        tiledSprite.color = new Color(spawnColor.r, spawnColor.g, spawnColor.b, alphas[randIndex]);
        TimerManager.CreateTimer(FlashSprite, flashTime);

        // rotate
        myTransform.localRotation = Quaternion.Euler(0, 0, directionAngle);
        movement = (Quaternion.Euler(0, 0, directionAngle) * Vector3.up) * speeds[randIndex];
        moving = true;

        myTransform.position = new Vector3(spawnPosition.x, spawnPosition.y, Level.level.CurrentLevel * 4 + spawnPosition.z);

        active = true;
        // Generation 0 moves at once; a generation-1 clone waits 0.15 s, and this delay also
        // shifts every later step.
        float delay = cloneGeneration * 0.15f;
        if (delay == 0)
        {
            moving = true;
        }
        else
        {
            moving = false;
            StartCoroutine(EmmissionEnabled(delay, true, true));
        }
        // Schedules stop, resume and release relative to the delay. E.g. delay 0.15, stopAfter 1.5
        // and stopDuration 0.3 pause at 1.65 s, resume at 1.95 s and deactivate at 7.95 s. Without
        // a stop, the particle is released 6 s after it starts.
        if (stopAfter > 0)
        {
            StartCoroutine(EmmissionEnabled(delay + stopAfter, true, false));
            StartCoroutine(EmmissionEnabled(delay + stopAfter + stopDuration, true, true));
            StartCoroutine(EmmissionEnabled((delay + stopAfter) + stopDuration + 6, false, false));
        }
        else
        {
            StartCoroutine(EmmissionEnabled(delay + 6, false, false));
        }
    }


    IEnumerator EmmissionEnabled(float time, bool enable, bool move)
    {
        yield return new WaitForSeconds(time);
        active = enable;
        moving = move;
    }

    public bool Active
    {
        get { return active; }
    }
}
