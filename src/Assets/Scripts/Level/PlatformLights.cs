/*
 * Runs one platform light made of a "Light" sprite and a "Glow" sprite, both found as children at
 * Start and tinted from the color scheme. Age is meant to be called once per frame; it advances a
 * timer and flips the light on or off each time the timer reaches changeAt. Transitioning blends
 * the on color from the background gradient's end color toward the scheme color.
 */
using UnityEngine;

public class PlatformLights : MonoBehaviour {

	Transform myTransform;
	Transform lightTransform; 
	tk2dSprite lightSprite;

	Transform glowTransform;
	tk2dSprite glowSprite;

	bool lightIsOn = true;
	float myAge;
	float changeAt = 30; 
	bool canAge = true;
	bool blinker = false;

	bool canBeUsed = true;

	Color OnColor;
	Color activeOnColor;
	Color OffColor;
	Color glowColor;

	void Start() {
		myTransform = transform;
		lightTransform = myTransform.FindChild("Light");
		lightSprite = lightTransform.GetComponent<tk2dSprite>();

		glowTransform = myTransform.FindChild("Glow");
		glowSprite = glowTransform.GetComponent<tk2dSprite>();

		glowSprite.SetSprite("lightGradient01");
		glowSprite.scale = new Vector3(1,1,1);

		OnColor = ColorSchemes.colorSchemes.GetColor("platformLayer04");
		OnColor.a = 0.5f;

		OffColor = new Color(0,0,0,0);

		glowColor = OnColor;
		glowColor.a = 0.3f;
		glowSprite.color = glowColor;

		activeOnColor = OnColor;
		EnableLight(true);		
	}

	 public void Transitioning(float lerp) 
	 {
		// At lerp 0 this is the gradient end color, and at 1 it is OnColor; the new color is only
		// applied while the light is on, so an off light stays transparent.
		activeOnColor = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, OnColor, lerp);
		if (lightIsOn && lightSprite != null) {
			EnableLight(true);
		}
   	 }


	public void SetAge(float num) {
		myAge = num;
	}

	public void SetChangeAt(float num) {
		changeAt = num;
	}

	public void MakeBlinker() {
		blinker = true;
		canAge = false;
	}

	public void NoAge() {
		canAge = false;
	}

	public void Age() {
		if (!canBeUsed) {return;}

		if (canAge) {
			myAge += Helpers.CoronaDT;
		} else if (blinker) {
			// A blinker draws a random age in [1, changeAt*1.1]; with changeAt 30 that is 1–33, so
			// roughly 3/32 (about 9%) of calls toggle the light.
			myAge = UnityEngine.Random.Range(1, changeAt*1.10f);
		}

		if ( myAge >= changeAt ) {
			ToggleLight();
			// Resetting to zero makes a light that ages count a full changeAt again before its
			// next toggle.
			myAge = 0;
		}
	}

	public void ToggleLight() {
		EnableLight(!lightIsOn);
	}

	public void EnableLight(bool isOn) {
		Color col = isOn ? activeOnColor : OffColor;
		lightSprite.color = col;
		// The glow takes the same color as the light, replacing the 0.3-alpha glow color set in
		// Start.
		glowSprite.color = col;

		lightIsOn = isOn;
	}

	public void MakeBigSize() {
		lightSprite.scale = new Vector3(8,4,1);
	}

	public void MakeSmallSize() {
		lightSprite.scale = new Vector3(4,4,1);
	}

	public void MakeActive(bool cond) {
		// Passing false also makes Age return immediately, so the light stays dark.
		canBeUsed = cond;
		EnableLight(cond);
	}

}
