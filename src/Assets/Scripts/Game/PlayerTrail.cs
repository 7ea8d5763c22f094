/*
 * Keeps a ring of ten pooled jump trails for the player and also passes each jump's start and end
 * to the attached PlayerFollowTrail. Start builds the pool and tints the three trail materials
 * from the color scheme. StartJump moves to the next trail in the ring before EndJump detaches it.
 * RemoveTrailObjects tears everything down and turns later jump calls into no-ops.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerTrail : MonoBehaviour {

    public GameObject tail;

    public Material normalMaterial;
    public Material specialMaterial;
    public Material drifterMaterial;

    private PlayerFollowTrail follow;

    private List<PlayerTrailScript> trails = new List<PlayerTrailScript>();

    private int poolSize = 10;

    /// <summary>
    /// Index of the trail used by the latest jump. It stays -1 until the first StartJump, which is
    /// why EndJump checks it before indexing.
    /// </summary>
    private int activePool = -1;

    private bool active = true;

    // Use this for initialization
    void Start () 
    {
        follow = gameObject.GetComponent<PlayerFollowTrail>();

        for (int i = 0; i < poolSize; i++) {
            GameObject trailObj = Instantiate (tail);
            trailObj.name = "Player Trail " + i;

            trails.Add(trailObj.GetComponent<PlayerTrailScript>());
        }

        normalMaterial.SetColor("_TintColor", ColorSchemes.colorSchemes.GetColor("lightDust"));
        specialMaterial.SetColor("_TintColor", ColorSchemes.colorSchemes.GetColor("tracer"));

        Color drifterCol = ColorSchemes.colorSchemes.GetColor("tracer");
        drifterCol.a = 0.5f;
        drifterMaterial.SetColor("_TintColor", drifterCol);
    }

    public void StartJump(int jumpNumber) {
        if (!active) {
            return;
        }

        // Round-robin: from -1 the first jump uses slot 0 and the tenth uses slot 9, then the
        // eleventh wraps back to 0 and reuses the oldest trail.
        activePool++;

        if (activePool >= poolSize) {
            activePool = 0;
        }

        trails[activePool].Jump(jumpNumber);
        follow.StartJump(jumpNumber);
    }

    public void EndJump() {
        if (!active) {
            return;
        }

        if (activePool > -1) {
            trails[activePool].EndJump();
        }
        follow.EndJump();
    }

    public void RemoveTrailObjects() {
        follow.RemoveTrailObjects();
        for (int i = 0; i < trails.Count; i++) {
            if (trails[i] != null && trails[i].gameObject != null) {
                Destroy(trails[i].gameObject);
            }
        }
        trails.Clear();
        // Once the pool is cleared, this flag keeps StartJump and EndJump from indexing the empty
        // list.
        active = false;
    }
}
