/*
 * Keeps a growing pool of BackgroundParticle objects under one singleton. It fills the pool with
 * 20 once the game finishes loading, and on each unpaused frame emits a new original with a 2%
 * chance. Particles call back into CloneParticle to place their followers.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundParticleManager : MonoBehaviour
{
    public static BackgroundParticleManager instance;

    public GameObject prefab;
    private List<BackgroundParticle> particles = new List<BackgroundParticle>();

    private bool active = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }

        Statistics.instance.OnGameLoaded += OnGameLoaded;
    }

    private void OnDestroy()
    {
        Statistics.instance.OnGameLoaded -= OnGameLoaded;
    }

    void OnGameLoaded()
    {
        if (particles.Count == 0)
        {
            InstantiateParticles(20);
        }
    }

    void InstantiateParticles(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject newParticle = Instantiate(prefab);
            newParticle.transform.parent = this.transform;
            newParticle.name = "Background Particle System " + (particles.Count + 1);
            newParticle.transform.localPosition = Vector3.zero;
            particles.Add(newParticle.GetComponent<BackgroundParticle>());
        }
    }

    void Update ()
    {
        if (!active || Pause.IsPaused) { return; }

        if (Random.value < 0.02f)
        {
            GetAvailableParticle().EmitAsOriginal();
        }
    }

    /// <summary>
    /// Returns the first inactive particle; if all are busy, the pool grows by one and the new
    /// particle is returned instead of failing.
    /// </summary>
    BackgroundParticle GetAvailableParticle()
    {
        for (int i = 0; i < particles.Count; i++)
        {
            if (!particles[i].Active)
            {
                return particles[i];
            }
        }

        InstantiateParticles(1);
        return particles[particles.Count - 1];
    }

    public void CloneParticle(int directionAngle, Vector3 position, int randIndex, Color color, float flashTime,
                            float stopAfter, float stopDur, int generation, string parentName)
    {
        // Starts the clone behind the parent: Vector3.down rotated by the heading points opposite
        // to the motion, spaced 5 + 2 * size. E.g. heading 90 and size 2 put it 9 units to the
        // right of a left-moving parent.
        Vector3 cloneStart = position + (Quaternion.Euler(0, 0, directionAngle) * Vector3.down) * (5 + (randIndex * 2));
        GetAvailableParticle().EmitAsClone(directionAngle, cloneStart, randIndex, color, flashTime,
                            stopAfter, stopDur, generation, parentName);
    }

    /// <summary>
    /// Write-only switch; false stops new emissions but lets running particles finish.
    /// </summary>
    public bool Active { set { active = value; } }
}
