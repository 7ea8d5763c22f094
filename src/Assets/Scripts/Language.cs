/*
 * Keeps one active Language object that picks a language from the system setting and looks up
 * translated strings by id in an XML resource. Get and SetNewLanguage are static and go through
 * the stored instance, so Awake must run before either is called. After a switch, listeners on
 * onLanguageChanged are told.
 */
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class Language : MonoBehaviour {
	public enum Languages
	{
		en, es, de, fr, ru
	};


    public static Language language;

	private Languages currentLanguage;

	private TextAsset languageFile;

    public System.Action onLanguageChanged;

	/// <summary>
	/// Font size scale, set only by DetectSystemLanguage: 0.75 for Spanish, German and French, 0.5
	/// for Russian, otherwise 1. SetNewLanguage leaves it unchanged.
	/// </summary>
	private float fontMultiplier = 1f;
	
	public bool IsEnglish {
		get {
			return currentLanguage == Languages.en;
		}
	}
	
	public float FontMultiplier {
		get {
			return fontMultiplier;
		}
	}

	void Awake () {
		if (language == null)
        {		    
            language = this;
        }
        else
        {		    
            Destroy(this.gameObject);
        }

		languageFile = (TextAsset)Resources.Load("languageClean5Languages");
		currentLanguage = DetectSystemLanguage();
    }

	private Languages DetectSystemLanguage () {

		SystemLanguage sysLang = Application.systemLanguage;

		switch (sysLang) {
		case SystemLanguage.English:
			return Languages.en;
		case SystemLanguage.Spanish:
			fontMultiplier = 0.75f;
			return Languages.es;
		case SystemLanguage.German:
			fontMultiplier = 0.75f;
			return Languages.de;
		case SystemLanguage.French:
			fontMultiplier = 0.75f;
			return Languages.fr;
		case SystemLanguage.Russian:
			fontMultiplier = 0.5f;
			return Languages.ru;
		case SystemLanguage.Unknown:
			return Languages.en;
		default:
			return Languages.en;
		}
	}

	public static void SetNewLanguage (Languages newLang) {
		language.currentLanguage = newLang;
		if (language.onLanguageChanged != null) {
			language.onLanguageChanged();
		}
	}

	public static string Get (string id) {
		if (string.IsNullOrEmpty(id)) {
			return string.Empty;
		}
		// The file is parsed on each call. The first element anywhere named id is used, then its
		// child named by the language code, for example <Play><es> for Get("Play") in Spanish. A
		// missing element returns id itself.
		XDocument xmlDoc = XDocument.Parse(language.languageFile.text);
		var sentence = xmlDoc.Descendants().Where(word => word.Name == id).FirstOrDefault();
		
		string langKey = language.currentLanguage.ToString();
		
		if (sentence == null || sentence.Element(langKey) == null) {
			return id;
		}

		// A language entry with children holds variants per platform, and the one named after the
		// active UI platform is returned.
		if (sentence.Element(langKey).HasElements) {
			return sentence.Element(language.currentLanguage.ToString()).Element(InputController.ActiveUITargetPlatform.ToString()).Value;
		} else {
			return sentence.Element(language.currentLanguage.ToString()).Value;
		}
	}


}
