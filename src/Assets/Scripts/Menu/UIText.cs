/*
 * Sets a Text or TextMesh label to a prefix, the localized string for id from Language.Get, and a
 * suffix. It redraws the label when the input method or the language changes. Every public setter
 * stores its parts and then calls the private SetUIText to redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIText : MonoBehaviour 
{
    string prefix;
    public string id = "IDS FOUND IN LANGUAGES.XML";
    string suffix;

    void Start()
    {
        // In the scene named introScene the label does not subscribe, and OnDestroy checks the
        // same name before unsubscribing.
        if (SceneManager.GetActiveScene().name != "introScene")
        {
            InputController.inputMethodChanged += SetUIText;
            Language.language.onLanguageChanged += SetUIText;
        }

        // Font size is scaled once from its authored value; for example, 30 with a multiplier of
        // 1.2 becomes 36.
        SetFontSize();
        SetUIText();
    }

    void OnDestroy()
    {
        if (SceneManager.GetActiveScene().name != "introScene")
        {
            InputController.inputMethodChanged -= SetUIText;
            Language.language.onLanguageChanged -= SetUIText;
        }
    }

    public void ChangeSuffix(string _suffix)
    {
        suffix = _suffix;

        SetUIText();
    }

    public void ChangePrefix(string _prefix)
    {
        prefix = _prefix;

        SetUIText();
    }

    public void SetUIText(string _id, string _suffix = "")
    {
        id = _id;
        suffix = _suffix;

        SetUIText();
    }

    public void SetUIText(string _prefix, string _id, string _suffix)
    {
        id = _id;
        suffix = _suffix;
        prefix = _prefix;

        SetUIText();
    }

    void SetUIText()
    {
        // A Text component takes priority, and otherwise a TextMesh is used. prefix and suffix
        // start null, which string concatenation treats as empty.
        if (GetComponent<Text>())
            GetComponent<Text>().text = prefix + Language.Get(id) + suffix;
        else
            GetComponent<TextMesh>().text = prefix + Language.Get(id) + suffix;
    }

    void SetFontSize()
    {
        if (GetComponent<Text>())
            GetComponent<Text>().fontSize = Mathf.RoundToInt(GetComponent<Text>().fontSize * Language.language.FontMultiplier);
        else
            GetComponent<TextMesh>().fontSize = Mathf.RoundToInt(GetComponent<TextMesh>().fontSize * Language.language.FontMultiplier);
    }
}
