/*
 * Singleton that loads the colorsRGB text asset in Start. SetColorScheme parses that asset as XML
 * and caches the child elements of the stage's element and of a default stage's element. GetColor
 * finds a child by name, parses its "r,g,b" text and applies any colour cheats. GetAlpha reads a
 * single number from the stage set. Until SetColorScheme has run, both arrays are empty, so
 * lookups log an error and return magenta or 1.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using UnityEngine;
using System.Globalization;
using System.Threading;

public class ColorSchemes : MonoBehaviour {

	public static ColorSchemes colorSchemes;
	private TextAsset colorsFile;
	private XElement[] stageColors = new XElement[0];
	private XElement[] defaultStageColors = new XElement[0];
	private bool hasChangedLanguageSetting;
	
	void Awake () {
		if (!colorSchemes) {
			colorSchemes = this;
		}
		else {
			Destroy(gameObject);
		}
	}

	void Start () {
		colorsFile = (TextAsset)Resources.Load("colorsRGB");
	}

	public void SetColorScheme (string stage, string defaultStage = "") {
		XDocument colorXML = XDocument.Parse(colorsFile.text);
		// The search covers the whole document and takes the first element with this name. The
		// stage must exist in the file, because a null container makes the following Elements()
		// call throw.
		XElement container = colorXML.Descendants().Where(newStage => newStage.Name == stage).FirstOrDefault();
		stageColors = container.Elements().ToArray();

		// An empty defaultStage makes the default set equal to the stage set.
		if (defaultStage == string.Empty) { defaultStage = stage; }

		XElement defaultContainer = colorXML.Descendants().Where(newStage => newStage.Name == defaultStage).FirstOrDefault();
		defaultStageColors = defaultContainer.Elements().ToArray();
	}

	public Color GetColor (string name, bool fromDefaultColorScheme = false) {
		// The randomColor cheat skips the lookup entirely and returns a random opaque colour, even
		// for unknown names.
		if (DeveloperSettings.randomColor) { return new Color (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f); }

		for (int i = 0; i < (fromDefaultColorScheme ? defaultStageColors.Length : stageColors.Length); i++) {
			if ((fromDefaultColorScheme ? defaultStageColors[i].Name : stageColors[i].Name) == name) {
				Color newColor = ConvertStringRGBToColor ((fromDefaultColorScheme ? defaultStageColors[i].Value : stageColors[i].Value), name, fromDefaultColorScheme);
				
				// Cheats apply in order: invert, then swap red and green, then greyscale. For
				// example, (0.2, 0.5, 0.9) inverts to (0.8, 0.5, 0.1), and the swap then gives
				// (0.5, 0.8, 0.1).
				if (DeveloperSettings.invertedColor) { newColor = new Color (1f - newColor.r, 1f - newColor.g, 1f - newColor.b); }
				if (DeveloperSettings.moreColor) { newColor = new Color (newColor.g, newColor.r, newColor.b); }
				if (DeveloperSettings.greyColor) { newColor = new Color (newColor.grayscale, newColor.grayscale, newColor.grayscale); }

				return newColor;
			}
		}
		
		Debug.LogError ("Failed to find element " + name);

		return Color.magenta;
	}

	public float GetAlpha (string name) {
		for (int i = 0; i < stageColors.Length; i++) {
			if (stageColors[i].Name == name) {
				float alpha = 0f;
				// Text that fails to parse leaves alpha at 0.
				float.TryParse (stageColors[i].Value, out alpha);
				return alpha;
			}
		}
		
		Debug.LogError ("Failed to find element " + name);
		
		return 1f;
	}

	Color ConvertStringRGBToColor (string RGB, string name, bool def) {
		// Runs once per instance and sets the thread's culture to en-US, so float.TryParse reads
		// '.' as the decimal separator.
		if (!hasChangedLanguageSetting) {
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			hasChangedLanguageSetting = true;
        }
		
		string[] values = RGB.Split(',');
		
		// This only logs the problem. With fewer than three parts, the indexing below throws;
		// extra parts are ignored. A component that fails to parse becomes 0, so "1,x,0.5" gives
		// (1, 0, 0.5).
		if (values.Length != 3) { Debug.LogError ("Split String Did Not Return 3 Values For RGB: " + name + "  " + RGB + "  " + def); }
		
		float r = 0f;
		float g = 0f;
		float b = 0f;
		
		float.TryParse(values[0], out r);
		float.TryParse(values[1], out g);
		float.TryParse(values[2], out b);
		
		return new Color (r, g, b);
	}
}
