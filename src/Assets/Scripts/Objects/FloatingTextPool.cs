/*
 * Keeps one scene-wide pool of ten floating-text objects and reuses them in turn. Emit places the
 * next object, sets its localized text, color and scaled font size, and replays its animation, so
 * the oldest text is overwritten even if it is still showing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class FloatingTextPool : MonoBehaviour
{
    #region Classes

    #endregion


    #region Public and Serialized Variables

    public static FloatingTextPool floatingText;  // used for statically referencing to the one in scene

    public GameObject floatingTextPrefab;


    #endregion


    #region Private and Protected Variables

    private List<GameObject> floatingTextPool = new List<GameObject>();
    private int cycleIndex;




    #endregion


    #region Private Methods

    void Awake()
    {
        if (floatingText == null) // if there's no objectPooler instance
            floatingText = this; // that's this instance
        else // if there is one already
            Destroy(gameObject); // Destroy
    }


    void Start()
    {
        // Ten objects are made with clear text. Emit needs this to have run, because an empty list
        // has no entry at cycleIndex.
        for (int i = 0; i < 10; i++)
        {
            GameObject temp = Instantiate(floatingTextPrefab, transform.position, Quaternion.identity);

            temp.transform.parent = transform;
            temp.GetComponentInChildren<TextMesh>().color = Color.clear;

            floatingTextPool.Add(temp);

        }
    }


    public void Emit(Vector3 position, Vector3 rotation, Color _color, string wordsID, int fontSize = 128)
    {
        floatingTextPool[cycleIndex].transform.position = position;
        floatingTextPool[cycleIndex].transform.rotation = Quaternion.Euler(rotation);
        floatingTextPool[cycleIndex].GetComponentInChildren<UIText>().SetUIText(wordsID, string.Empty);
        floatingTextPool[cycleIndex].GetComponentInChildren<TextMesh>().color = _color;
        // The font size is scaled by the language multiplier; for example, 224 with a multiplier
        // of 1.5 rounds to 336.
        floatingTextPool[cycleIndex].GetComponentInChildren<TextMesh>().fontSize = Mathf.RoundToInt(fontSize * Language.language.FontMultiplier);
        floatingTextPool[cycleIndex].GetComponent<Animator>().Play("FloatingText");

        // Wraps the index; with ten objects, index 9 is followed by 0.
        if (cycleIndex != floatingTextPool.Count - 1)
            cycleIndex += 1;
        else
            cycleIndex = 0;

    }


    #endregion


    #region Getters and Setters

    #endregion

}
