using UnityEngine;

public class PlatformLightController : MonoBehaviour {
	Transform myTransform;
	Transform light1;
	Transform light2;
	
	PlatformLights light1Script;
	PlatformLights light2Script;
	
	float light1Age;
	float light2Age;

	float light1ChangeAt = 30;
	float light2ChangeAt = 30;
	int lightKind = 1;

	bool canAge = true;

	// Use this for initialization
	void Start () {
		// 3 = no blinking
		// 5 = no aging on light 1
		lightKind = UnityEngine.Random.Range(1,8);

		// Kind 3 stops both lights aging, so its big light stays on.
		if (lightKind == 3) {
			canAge = false;
		}

		myTransform = transform;
		light1 = myTransform.FindChild("PlatformLight1");
		light2 = myTransform.FindChild("PlatformLight2");

		light1Script = light1.GetComponent<PlatformLights>();
		light2Script = light2.GetComponent<PlatformLights>();

		// shut off the light at the start
		light1Script.EnableLight(false);

		if (lightKind == 2 || lightKind == 3) {
			light1Script.MakeBigSize();
			light2Script.MakeActive(false);
		} 

		// make light 1 big and light on
		if (lightKind == 3) {
			light1Script.EnableLight(true);
		}

		// make to large lights
		if (lightKind == 4 || lightKind == 5 || lightKind == 6) {
			light1Script.MakeBigSize();
			light2Script.MakeBigSize();

			// combine them a bit
			light2.localPosition = new Vector3(0.4f,0,0);
		}

		// light1 is big and active, light2 is a blinker
		if (lightKind == 5) {
			// MakeActive(true) turns light1 on, and NoAge keeps it from toggling off.
			light1Script.MakeActive(true);
			light1Script.NoAge();
			light2Script.MakeBlinker();
		}

		if (lightKind == 6) {
			light1Script.MakeBlinker();
			light2Script.MakeBlinker();
		}

		// make none of them happen
		if (lightKind >= 7) {
			// Off and marked unused, so Age never toggles them back on.
			light1Script.MakeActive(false);
			light2Script.MakeActive(false);
		}


	}
	
	// Update is called once per frame
	void Update () {
		if (!canAge) {return;}

		light1Script.Age();
		light2Script.Age();
	}

}
