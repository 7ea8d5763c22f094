/*
 * Sets the application's target frame rate to 60 when this object starts, for the rest of the
 * application's life.
 */
using UnityEngine;

public class GameInit : MonoBehaviour
{
    #region CLASSES

    #endregion

    #region PUBLIC AND SERIALIZED VARIABLES



    #endregion

    #region PRIVATE AND PROTECTED VARIABLES



    #endregion

    #region PRIVATE METHODS


    void Start()
    {
        Application.targetFrameRate = 60;
    }


    #endregion

    #region GETTERS AND SETTERS



    #endregion

    #region COROUTINES



    #endregion
}
