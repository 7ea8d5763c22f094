/*
 * Attaches one pooled trail to the player for a jump and leaves it behind in the level afterwards.
 * Jump picks the Normal or Special child, snaps onto the player and wipes old trail points, and
 * EndJump hands the trail to the level object.
 */
using UnityEngine;

public class PlayerTrailScript : MonoBehaviour {

    private Transform player;

    private Transform myTransform;

    private GameObject normalTrail;
    private GameObject specialTrail;

    private TrailRenderer[] trs = new TrailRenderer[4];

    // Use this for initialization
    void Start () 
    {
        myTransform = transform;
        trs = GetComponentsInChildren<TrailRenderer>();
        normalTrail = myTransform.FindChild("Normal").gameObject;
        specialTrail = myTransform.FindChild("Special").gameObject;
    }

    private void SetType(bool isSpecial) {
        normalTrail.SetActive(!isSpecial);
        specialTrail.SetActive(isSpecial);
    }

    public void Jump(int jumpNumber) {
        // Jumps after the third get the special look: jump 4 enables Special, while jump 3 still
        // shows Normal.
        SetType(jumpNumber > 3);

        if (player == null) {
            player = Level.level.CurrentPlayer.transform;
        }

        // Passing false keeps the local values, and the three resets below then put the trail
        // exactly at the player's origin.
        myTransform.SetParent(player, false);

        myTransform.localPosition = Vector3.zero;
        myTransform.localEulerAngles = Vector3.zero;
        myTransform.localScale = Vector3.one;

        for (int i = 0; i < trs.Length; i++) {
            // Clearing stops a line being drawn from where this trail was last left.
            trs[i].Clear();
        }
    }

    public void EndJump() {
        // Keeping the world position leaves the finished trail where the jump ended instead of
        // following the player.
        myTransform.SetParent(Level.level.CurrentLevelObject.transform, true);
    }

    // Update is called once per frame
    void Update () 
    {

    }
}
