/*
 * Keeps one persistent loader that switches to the loading scene, adds the gameplay scene
 * additively, and then makes gameplay the active scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class GameplaySceneLoader : MonoBehaviour
{
    #region CLASSES

    #endregion

    #region PUBLIC AND SERIALIZED VARIABLES

    public static GameplaySceneLoader instance;

    #endregion

    #region PRIVATE AND PROTECTED VARIABLES



    #endregion

    #region PRIVATE METHODS

    void Awake() {  // set up static instance
        instance = this;

        // The object survives the switch to the loading scene, so the coroutine started on it
        // keeps running.
        DontDestroyOnLoad(gameObject);
    }

    #endregion

    #region GETTERS AND SETTERS



    #endregion

    #region COROUTINES

    public void LoadGameplay()
    {
        StartCoroutine(LoadingGameplay());
    }

    IEnumerator LoadingGameplay() {
        // WaitForSeconds uses scaled time, so a paused time scale of 0 would stall the wait below.
        Time.timeScale = 1;
        
        SceneManager.LoadScene("loading");
        
        // LoadScene finishes on a later frame, so the coroutine waits until the loading scene is
        // actually active.
        while (SceneManager.GetActiveScene().name != "loading")
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        AsyncOperation async = SceneManager.LoadSceneAsync("gameplay", LoadSceneMode.Additive);
        while (!async.isDone)
        {
            yield return null;
        }

        // Objects created after this call go into the gameplay scene instead of the loading scene.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i).name == "gameplay")
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneAt(i));
                break;
            }
        }
    }
    #endregion
}
