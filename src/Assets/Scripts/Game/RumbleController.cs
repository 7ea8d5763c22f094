/*
 * Keeps the first instance as the shared rumble singleton; any later copy destroys its whole
 * GameObject during Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class RumbleController : MonoBehaviour {

    public static RumbleController rumble;

    Dictionary<int, float> rumbles = new Dictionary<int, float>();

    void Awake()
    {
        if (rumble == null)
        {
            rumble = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Rumble(float power, float duration) {
    }

    void StopRumble() {
    }
}
