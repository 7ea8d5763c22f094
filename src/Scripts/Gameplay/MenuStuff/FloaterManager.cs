using UnityEngine;

/// <summary>
/// Spins three floaters around this object at even angular spacing, each at its own drifting
/// distance.
/// </summary>
public class FloaterManager : MonoBehaviour
{
    #region CLASSES

    #endregion

    #region PUBLIC AND SERIALIZED VARIABLES

    bool canSpin = true; // whether they rotate at all

    #endregion

    #region PRIVATE AND PROTECTED VARIABLES

    float gn = DeveloperSettings.goldenNumber;  // golden number

    Transform myTransform;  // transform to bound script to
    int amountOfHopikos = 3;    // amount of larger hopikos

    // distance settings
    float minDis = 40;  // minimum distance a position can be set
    float maxDis = 100;  // maximum distance a position can be set

    Ease rotSpeed = new Ease(3);    // speed the gang rotate at
    float rot;  // number to rotate gang by

    /// <summary>
    /// Arrays are fixed at 3 entries, so amountOfHopikos must not exceed 3.
    /// </summary>
    float[] hopikoPositions = new float[3]; // positions of larger hopikos based on no. of hopikos

    float gapBetween;   // starting gap between hopikos

    Transform[] floaters = new Transform[3];    // transforms of floaters
    Ease[] distances = new Ease[3]; // distances from centre of object

    #endregion

    #region PRIVATE METHODS

    void Start() {  // set up initial values
        // transforms
        myTransform = transform;

        // work out gap
        gapBetween = 360 / amountOfHopikos;

        // set gang positions based on amount of hopikos
        for(int i = 0; i < amountOfHopikos; i++) {
            hopikoPositions[i] = gapBetween * i;
        }

        for (int i = 0; i < amountOfHopikos; i++) {
            floaters[i] = myTransform.FindChild("Floater" + (i + 1));
            // Start distance is 40 to 100 and is multiplied by gn when used.
            distances[i] = new Ease(Random.Range(minDis, maxDis));
        }    
    }

    void Update() { // rotate the gang and move each floater
        // sets speed ease
        rotSpeed.GetEased(0.1f);

        // rotate the gang
        if (canSpin) {
            // increment rotation
            rot += rotSpeed.Eased;

            // check for position changes and orbit movement
            for (int i = 0; i < amountOfHopikos; i++) {
                // where each Hopiko is in relation to angle of gang
                float offset = hopikoPositions[i] + rot; 

                // position on the circle based on angle and distance
                Vector2 circlePosition = Helpers.GetPower(offset, distances[i].Eased * gn);
                
                // slowly move to transitioning distance from center
                distances[i].GetEased(0.02f);

                // set its position
                floaters[i].localPosition = new Vector3(circlePosition.x, circlePosition.y, 0);
            }
        }
    }

    #endregion

    #region GETTERS AND SETTERS



    #endregion

    #region COROUTINES



    #endregion
}
