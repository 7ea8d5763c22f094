/*
 * Static global flags and values shared across gameplay code with no owning object. isPlaying
 * starts true, the other flags start false and the floats start at zero.
 */
using UnityEngine;

public static class GameVars
{
    #region CLASSES

    #endregion

    #region PUBLIC AND SERIALIZED VARIABLES

    public static float jumpMultiplier;
    public static float jumpBaseSpeed;

    public static bool hasStarted;
    public static bool aiming;
    public static bool isPlaying = true;
    public static bool usePlayback;
    public static bool animationsPaused;
    public static bool inBlastBarrel;

    #endregion

    #region PRIVATE AND PROTECTED VARIABLES



    #endregion

    #region PRIVATE METHODS



    #endregion

    #region GETTERS AND SETTERS



    #endregion

    #region COROUTINES



    #endregion
}
