/*
 * Two seconds after starting, unloads the gameplay scene, then two seconds later loads it again,
 * which in the default single mode also replaces this scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FailureScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(WaitAndMoveScene());
    }

    IEnumerator WaitAndMoveScene()
    {
        yield return new WaitForSeconds(2);
        SceneManager.UnloadScene("gameplay");
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene("gameplay");
    }
}
