using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives each child trail a small random offset and a random end width when it starts.
/// </summary>
public class FollowTrailRandomiser : MonoBehaviour
{
    Transform myTransform;  // this transform

    List<Transform> trails = new List<Transform>(); // all the trails

    // amount of trails
    int amountOfTrails = 5;

    // maximum distance to move by, based on level width
    float maxMoveBy = 0.2f;

    // range the trail end width is picked from
    Vector2 endSizeRange = new Vector2(0.1f, 0.5f);

    // setup changes
    void Start() {

        // set up trasform and add trails to transform list
        myTransform = transform;
        for (int i = 1; i <= amountOfTrails; i++) {
            // Children are named Trail1 to Trail5. A missing child leaves null, and the loop below
            // then throws.
            trails.Add(myTransform.FindChild("Trail" + i));
        }

        // give each trail new move speed and direction
        for (int i = 0; i < trails.Count; i++) {
            float localAngle = Helpers.RandomAngle();
            // Offset radius is 0 to 0.2 in a random direction.
            float localDistanceToMove = Random.value * maxMoveBy;
            Vector2 orbit = Helpers.GetPower(localAngle, localDistanceToMove);

            // set position
            trails[i].localPosition = new Vector3(orbit.x, orbit.y, 0);

            // set an end width within the range
            TrailRenderer localTrail = trails[i].GetComponent<TrailRenderer>();
            localTrail.endWidth = Random.Range(endSizeRange.x, endSizeRange.y);
        }
    }

    void Update() {
        
    }
}
