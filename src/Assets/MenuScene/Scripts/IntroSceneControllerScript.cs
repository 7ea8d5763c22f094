/*
 * Plays a timed intro cutscene and then hands off to gameplay. Start caches components, hides
 * everything except the intro skeleton and the blackout, and schedules TimerManager callbacks.
 * Each stage method swaps Spine animations and schedules the next stage, until Stage8 fades to
 * black and loads gameplay. One blackout sprite is shared by the black fades, the red light fades
 * and the white and red flashes, and every tween reports back through an iTween onupdate method
 * named by string. Update lets a second key press skip straight to the same exit coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.UI;
using VideoGlitches;

public class IntroSceneControllerScript : MonoBehaviour {
	public GameObject cam;
	private Transform cameraTransform;
	private Animator camAnimator;

	public GameObject blackout;
	private tk2dSprite blackoutSprite;
	private Color currentBlackoutColor;

	public GameObject gameplayScene;

	public GameObject introSpine;
	private Spine.AnimationState guysState;

	private Transform spikeys;
	private Transform platforms;
	private List<Transform> spikeysList = new List<Transform>();
	private List<Transform> platformsList = new List<Transform>();

	public GameObject nanobyte;
	private Spine.AnimationState nanobyteState;

	private Transform platform1;
	private Spine.AnimationState platform1State;

	public GameObject hopiko;
	private Spine.AnimationState hopikoState;

	public bool skipGuys = false;

	/// <summary>
	/// Suffix added to Spine animation names, so with "NES" the tracks played are "introNES" and
	/// "cryingNES"; Start also uses it to pick the light color.
	/// </summary>
	private string consoleType;

	private Color lightColor;
	/// <summary>
	/// Set to lightColor with alpha 0, so the red fades change only transparency and keep the hue.
	/// </summary>
	private Color lightOffColor;
	public Color bgColor = new Color(10.0f / 255.0f, 10.0f / 255.0f, 10.0f / 255.0f, 255.0f / 255.0f);


	public GameObject textParent;
	private TextMesh text1;
	private TextMesh text2;
	private TextMesh text3;
	private TextMesh text4;
	private TextMesh text5;

	public AudioClip[] electricSounds;
	public AudioClip yelp;
	public AudioClip yelp2;
	public AudioClip introPlayerWarp;
	public AudioClip squatSound;

	private AudioSource source;

	/// <summary>
	/// Target of OnTextColorUpdated, replaced by each FadeText call; a newer fade redirects the
	/// updates of any text tween still running, so only one text fade should be in flight at a
	/// time.
	/// </summary>
	private TextMesh currentText;

	/// <summary>
	/// Set in Stage2 and cleared in Stage5; RandomFlash checks it only before rescheduling, so a
	/// flash already queued when it clears still fires once.
	/// </summary>
	private bool randomFlashEnabled = false;

	void Start() {
		consoleType = "NES";

		gradient.mesh.colors = GetBackgroundColor(1f);
		gradient2.mesh.colors = GetBackgroundColor(0.8f);

		// consoleType was just fixed to "NES", so the else branch picks the light color here.
		if (consoleType == "PS" || consoleType == "Xbox") {
			lightColor = new Color(189.0f / 255.0f, 1.0f, 84.0f / 255.0f, 255.0f / 255.0f);
		} else {
			lightColor = new Color(209.0f / 255.0f, 33.0f / 255.0f, 20.0f / 255.0f, 255.0f / 255.0f);
		}
		lightOffColor = lightColor;
		lightOffColor.a = 0f;

		// Both effects live on the camera and are driven only through OnVHSUpdated and
		// OnRGBUpdated.
		vhs = cam.GetComponent<VideoGlitchOldTV>();
		rgb = cam.GetComponent<VideoGlitchRGBDisplay>();

		cameraTransform = cam.transform;
		camAnimator = cam.GetComponent<Animator>();
		// The camera animation is frozen until InitScene sets speed back to 1, so the camera holds
		// still while the intro skeleton plays.
		camAnimator.speed = 0;

		introSpine.SetActive(true);
		gameplayScene.SetActive(false);
		blackout.SetActive(true);
		nanobyte.SetActive(false);
		hopiko.SetActive(false);

		source = GetComponent<AudioSource>();

		// These names must match the scene's children exactly, or the loops over spikeys and
		// platforms below hit a null transform.
		spikeys = gameplayScene.transform.FindChild("Spikeys");
		platforms = gameplayScene.transform.FindChild("Platforms");

		text1 = textParent.transform.FindChild("Intro1").GetComponent<TextMesh>();
		text2 = textParent.transform.FindChild("Intro2").GetComponent<TextMesh>();
		text3 = textParent.transform.FindChild("Intro3").GetComponent<TextMesh>();
		text4 = textParent.transform.FindChild("Intro4").GetComponent<TextMesh>();
		text5 = textParent.transform.FindChild("Intro5").GetComponent<TextMesh>();

		// A time of 0 makes FadeText set alpha 0 at once, so every caption starts invisible.
		FadeText(text1, false, 0);
		FadeText(text2, false, 0);
		FadeText(text3, false, 0);
		FadeText(text4, false, 0);
		FadeText(text5, false, 0);

		// Children are copied into lists once so the stage methods can loop over them without
		// walking the hierarchy again.
		foreach (Transform trans in spikeys) {
			spikeysList.Add(trans);
		}

		foreach (Transform trans in platforms) {
			platformsList.Add(trans);
		}

		QualitySettings.antiAliasing = 8;

		blackoutSprite = blackout.GetComponent<tk2dSprite>();
		guysState = introSpine.GetComponent<SkeletonAnimation>().state;

		nanobyteState = nanobyte.GetComponent<SkeletonAnimation>().state;
		platform1 = gameplayScene.transform.FindChild("platform01");
		platform1State = platform1.GetComponent<SkeletonAnimation>().state;

	    hopikoState = hopiko.GetComponent<SkeletonAnimation>().state;


		// The blackout fades out and the looping intro animation starts almost at once.
		TimerManager.CreateTimer(StartIntro, 10f);

		// With skipGuys set, the intro skeleton is hidden at once and the gameplay scene starts
		// after 1000 instead of 4500, with no red or VHS transition.
		if (skipGuys == false) {
			TimerManager.CreateTimer(FadeInRed, 3500f);
			TimerManager.CreateTimer(FadeInVHS, 4000f);
			TimerManager.CreateTimer(HideIntro, 4500f);
			TimerManager.CreateTimer(FadeOutRed, 4500f);
			// A lambda is needed because FadeOutVHS has an optional parameter, so its method group
			// does not convert to a parameterless callback.
			TimerManager.CreateTimer(() => FadeOutVHS(), 4500f);
			TimerManager.CreateTimer(FadeInRGB, 4500f);
			TimerManager.CreateTimer(InitScene, 4500f);
		} else {
			HideIntro();
			TimerManager.CreateTimer(InitScene, 1000f);
		}

		// Tears start hidden and only Cry shows them, in the closing scene.
		NoCry();
	}

	/// <summary>
	/// Builds four vertex colors for a gradient mesh: entries 0 and 2 get gray 31/255 and entries 1
	/// and 3 get gray 10/255, both at the given alpha, so gradient2 at 0.8 is a slightly
	/// see-through copy of gradient. The mesh needs four vertices to match this array.
	/// </summary>
	Color[] GetBackgroundColor(float alpha) {
		Color bgTopColor = new Color(31.0f / 255.0f, 31.0f / 255.0f, 31.0f / 255.0f, 1f * alpha);
		Color bgBottomColor = new Color(10.0f / 255.0f, 10.0f / 255.0f, 10.0f / 255.0f, 1f * alpha);

		Color[] colors = new Color[4];
		colors[0] = bgTopColor;
		colors[1] = bgBottomColor;
		colors[2] = bgTopColor;
		colors[3] = bgBottomColor;

		return colors;
	}

	private void OnTextColorUpdated(Color returnedColor) {
		currentText.color = returnedColor;
	}

	/// <summary>
	/// Tweens only the alpha of txt. outColor is the start and inColor the end, so isIn true runs
	/// from 0 to 1 and false from 1 to 0, whatever the current alpha is. A time of 0 skips the
	/// tween and sets the end color at once.
	/// </summary>
	private void FadeText(TextMesh txt, bool isIn, float time) {
		currentText = txt;
		Color currentColor = txt.color;
		Color outColor = currentColor;
		Color inColor = currentColor;

		if (isIn == true) {
			outColor.a = 0f;
			inColor.a = 1f;
		} else {
			outColor.a = 1f;
			inColor.a = 0f;
		}

		if (time == 0) {
			currentText.color = inColor;
		} else {
			Hashtable ht = new Hashtable();
			ht.Add("from", outColor);
			ht.Add("to", inColor);
			ht.Add("time", time);
			ht.Add("onupdate", "OnTextColorUpdated");
			// iTween calls the method named by "onupdate" on this gameObject each frame with the
			// interpolated Color.
			iTween.ValueTo(gameObject, ht);
		}
	}

	void ShowIntro() {
		introSpine.SetActive(true);
	}

	/// <summary>
	/// Clearing the tracks and restoring the setup pose before deactivating means that when Stage7
	/// reactivates the skeleton, the crying animation starts from the rest pose, not from the last
	/// intro frame.
	/// </summary>
	void HideIntro() {
		guysState.ClearTracks();
		introSpine.GetComponent<SkeletonAnimation>().skeleton.SetToSetupPose();
		
		
		introSpine.SetActive(false);
	}

	void StartIntro() {
		FadeOutBlack();
		// Queues the intro on track 1 behind anything already there and loops it until HideIntro
		// clears the track.
		guysState.AddAnimation(1, "intro" + consoleType, true , 0f);
	}

	void InitScene() {
		print("INIT SCENE");
		gameplayScene.SetActive(true);
		Stage1();
		camAnimator.speed = 1;
	}

	private void ShowListAnimation(List<Transform> objects, bool show) {
		for(int i = 0; i < objects.Count; i++) {
			objects[i].gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Queues animationName behind whatever each object is already playing, where SetListAnimation
	/// replaces it at once. Every object in the list must carry a SkeletonAnimation.
	/// </summary>
	private void AddListAnimation(List<Transform> objects, string animationName, bool shouldLoop) {
		for(int i = 0; i < objects.Count; i++) {
			Spine.AnimationState state = objects[i].gameObject.GetComponent<SkeletonAnimation>().state;
			state.AddAnimation(1, animationName, shouldLoop, 0);
		}
	}

	private void SetListAnimation(List<Transform> objects, string animationName, bool shouldLoop) {
		for(int i = 0; i < objects.Count; i++) {
			Spine.AnimationState state = objects[i].gameObject.GetComponent<SkeletonAnimation>().state;
			state.SetAnimation(1, animationName, shouldLoop);
		}
	}

	private void ShowText1() {
		FadeText(text1, true, 1f);
	}

	private void HideText1() {
		FadeText(text1, false, 1f);
	}

	private void ShowText2() {
		FadeText(text2, true, 1f);
	}

	private void HideText2() {
		FadeText(text2, false, 1f);
	}

	private void ShowText3() {
		FadeText(text3, true, 1f);
	}

	private void HideText3() {
		FadeText(text3, false, 1f);
	}

	/// <summary>
	/// Flips alpha between 0 and 1; any value other than exactly 1 becomes 1.
	/// </summary>
	private void ToggleText4() {
		Color textColor = text4.color;
		if (textColor.a == 1) {
			textColor.a = 0;
		} else {
			textColor.a = 1;
		}

		text4.color = textColor;
	}

	private void ShowText4() {
		// Repeats ToggleText4 through TimerManager so text4 blinks; nothing in this class stops
		// it.
		TimerManager.CreateTimer(ToggleText4, 30, 30);
	}

	private void ShowText5() {
		FadeText(text5, true, 1f);
	}

	private void HideText5() {
		FadeText(text5, false, 1f);
	}

	/// <summary>
	/// Schedules the next stage and every caption relative to this call. Adding up the stage chain,
	/// Stage3 follows at 19000 + 9000 = 28000, the same mark as ShowText4, and Stage6 at 28000 +
	/// 2700 + 500 + 9000 = 40200, between ShowText5 at 38000 and HideText5 at 41000.
	/// </summary>
	private void Stage1() {
		print("STAGE1");
		SetListAnimation(platformsList, "stage01", true);
		platform1State.SetAnimation(1, "stage01", true);


		TimerManager.CreateTimer(Stage2, 19000f);
		// Stage2b runs 2000 after Stage2, so the nanobyte appears after stage two's first flash.
		TimerManager.CreateTimer(Stage2b, 21000f);

		TimerManager.CreateTimer(ShowText1, 5500f);
		TimerManager.CreateTimer(HideText1, 8500f);

		TimerManager.CreateTimer(ShowText2, 9600f);
		TimerManager.CreateTimer(HideText2, 12000f);

		TimerManager.CreateTimer(ShowText3, 15000f);
		TimerManager.CreateTimer(HideText3, 18500f);

		TimerManager.CreateTimer(ShowText4, 28000f);

		TimerManager.CreateTimer(ShowText5, 38000f);
		TimerManager.CreateTimer(HideText5, 41000f);
	}

	private void Stage2() {
		print("STAGE2");
		// ClearTrack drops anything stage01 left queued on platform1 before the one-shot stage02
		// plays.
		platform1State.ClearTrack(1);
		platform1State.SetAnimation(1, "stage02", false);
		SetListAnimation(platformsList, "stage02", true);

		WhiteFlash();

		randomFlashEnabled = true;
		// Starts the self-rescheduling flash loop that keeps running until Stage5 clears the flag.
		StartRandomFlashes();

		TimerManager.CreateTimer(Stage3, 9000f);
	}

	private void Stage2b() {
		nanobyte.SetActive(true);
		nanobyteState.SetAnimation(1, "animation", false);
	}

	private void Stage3() {
		print("STAGE3");
		platform1State.SetAnimation(1, "stage03", false);
		SetListAnimation(platformsList, "stage03", true);

		source.PlayOneShot(yelp, 0.7f);
		source.PlayOneShot(yelp2, 0.7f);

		TimerManager.CreateTimer(Stage4, 2700f);
	}

	private void Stage4() {
		print("STAGE4");
		platform1State.SetAnimation(1, "stage04", false);
		SetListAnimation(platformsList, "stage04", true);
		TimerManager.CreateTimer(Stage5, 500f);
		// Stage5 follows 500 later and SpawnSpikeys 2200 later, so the spikeys spawn 1700 into
		// stage five.
		TimerManager.CreateTimer(SpawnSpikeys, 2200f);

		SetListAnimation(platformsList, "stage04", false);
		WhiteFlash();
	}

	private void Stage5() {
		RedFlash();
		print("STAGE5");

		SetListAnimation(platformsList, "stage05", true);

		platform1State.SetAnimation(1, "stage05", true);

		TimerManager.CreateTimer(Stage6, 9000f);

		// Stops RandomFlash from rescheduling; the warp sound fires 9000 - 8450 = 550 before
		// Stage6 shows the player skeleton.
		randomFlashEnabled = false;
		TimerManager.CreateTimer(PlayerWarpSound, 8450f);
	}

	private void Stage6() {
		hopiko.SetActive(true);
	    hopikoState.SetAnimation(1, "animation", false);

		// VHS noise starts at 4000, the red light and the RGB fade-out at 5000, and Stage7 cuts to
		// the closing scene at 6000.
		TimerManager.CreateTimer(FadeInRed, 5000f);
		TimerManager.CreateTimer(FadeInVHS, 4000f);
		TimerManager.CreateTimer(FadeOutRGB, 5000f);

		TimerManager.CreateTimer(Stage7, 6000f);

	}

	private void Stage7() {
		gameplayScene.SetActive(false);
		camAnimator.speed = 0;
		// With the animator disabled it cannot move the camera again, so the fixed position set
		// next frames the intro skeleton.
		camAnimator.enabled = false;
		cameraTransform.position = new Vector3(0, 0, -9.46f);
		introSpine.SetActive(true);
		guysState.AddAnimation(1, "crying"+consoleType, false, 0f);

		FadeOutRed();
		// Passing true shortens the VHS fade-out from 5 to 1.
		FadeOutVHS(true);

		// Shock at 1900 and Cry at 2800 both fall inside the 4000 before Stage8 starts the exit.
		TimerManager.CreateTimer(Stage8, 4000f);
		TimerManager.CreateTimer(Shock, 1900f);
		TimerManager.CreateTimer(Cry, 2800f);
	}

	private void PlayerWarpSound() {
		source.PlayOneShot(introPlayerWarp, 0.7f);
	}

	private void Shock() {
		source.PlayOneShot(squatSound, 0.7f);
	}

	private void Cry() {
		for (int i = 0; i < tears.Length; i++) {
			tears[i].SetActive(true);
		}
	}

	private void NoCry() {
		for (int i = 0; i < tears.Length; i++) {
			tears[i].SetActive(false);
		}
	}

	private void Stage8() {
		// FadeInBlack and the coroutine run side by side; the coroutine's own uiFade ramp decides
		// when loading starts.
		FadeInBlack();
		StartCoroutine(ContinueToNextScene());
	}

	private void SpawnSpikeys() {
		WhiteFlash();
		ShowListAnimation(spikeysList, true);
		// Each spikey plays spawn once and then the queued looping idle.
		SetListAnimation(spikeysList, "spawn", false);
		AddListAnimation(spikeysList, "idle", true);
	}

	/// <summary>
	/// Shared callback for all blackout tweens, so a black fade and a red fade started close
	/// together both write to the same sprite.
	/// </summary>
	private void OnColorUpdated(Color returnedColor) {
		blackoutSprite.color = returnedColor;
	}

	private void FadeInBlack() {
		Color current = new Color(0f, 0f, 0f, 0f);
		Color desired = new Color(0f, 0f, 0f, 1f);

		Hashtable ht = new Hashtable();
		ht.Add("from", current);
		ht.Add("to", desired);
		ht.Add("time", 1);
		ht.Add("onupdate", "OnColorUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	private void FadeOutBlack() {
		Color current = new Color(0f, 0f, 0f, 1f);
		Color desired = new Color(0f, 0f, 0f, 0f);

		Hashtable ht = new Hashtable();
		ht.Add("from", current);
		ht.Add("to", desired);
		ht.Add("time", 1);
		ht.Add("onupdate", "OnColorUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	/// <summary>
	/// Tints the screen with lightColor over 0.5 on the same sprite the black fades use.
	/// </summary>
	private void FadeInRed() {
		Color current = lightOffColor;
		Color desired = lightColor;

		Hashtable ht = new Hashtable();
		ht.Add("from", current);
		ht.Add("to", desired);
		ht.Add("time", 0.5f);
		ht.Add("onupdate", "OnColorUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	private void FadeOutRed() {
		Color current = lightColor;
		Color desired = lightOffColor;

		Hashtable ht = new Hashtable();
		ht.Add("from", current);
		ht.Add("to", desired);
		ht.Add("time", 1);
		ht.Add("onupdate", "OnColorUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	private void OnVHSUpdated(float val) {
		vhs.amount = val;
	}

	/// <summary>
	/// Ramps the old-TV effect from 0 to 0.4; FadeOutVHS always starts from 0.4, so the two peaks
	/// must stay equal.
	/// </summary>
	private void FadeInVHS() {
		Hashtable ht = new Hashtable();
		ht.Add("from", 0);
		ht.Add("to", 0.4f);
		ht.Add("time", 0.5f);
		ht.Add("onupdate", "OnVHSUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	private void FadeOutVHS(bool fast = false) {
		Hashtable ht = new Hashtable();
		ht.Add("from", 0.4f);
		ht.Add("to", 0);

		if (fast == true) {
			ht.Add("time", 1);
		} else {
			ht.Add("time", 5);
		}

		ht.Add("onupdate", "OnVHSUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	private void OnRGBUpdated(float val) {
		rgb.amount = val;
	}
	
	/// <summary>
	/// Same pattern as the VHS pair, peaking at 0.23, which FadeOutRGB starts from.
	/// </summary>
	private void FadeInRGB() {
		Hashtable ht = new Hashtable();
		ht.Add("from", 0);
		ht.Add("to", 0.23f);
		ht.Add("time", 0.5f);
		ht.Add("onupdate", "OnRGBUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	private void FadeOutRGB() {
		Hashtable ht = new Hashtable();
		ht.Add("from", 0.23f);
		ht.Add("to", 0);
		ht.Add("time", 1);
		ht.Add("onupdate", "OnRGBUpdated");
		iTween.ValueTo(gameObject, ht);
	}

	/// <summary>
	/// Resets the blackout to transparent black, whatever a flash or fade left there.
	/// </summary>
	private void HideFlash2() {
		blackoutSprite.color = new Color(0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// Delays the reset by 30 so each flash stays visible briefly.
	/// </summary>
	private void HideFlash() {
		TimerManager.CreateTimer(HideFlash2, 30f);
	}

	private void WhiteFlash() {
		// Random.Range with ints excludes the upper bound, so any clip can be picked; volume falls
		// between 0.5 and 1. electricSounds must not be empty, or this index throws.
		source.PlayOneShot(electricSounds[Random.Range(0, electricSounds.Length)], 0.5f + (Random.value * 0.5f));
		blackoutSprite.color = new Color(1f, 1f, 1f, 0.35f);
		HideFlash();
	}

	private void RedFlash() {
		source.PlayOneShot(electricSounds[Random.Range(0, electricSounds.Length)], 0.5f + (Random.value * 0.5f));
		blackoutSprite.color = new Color(1f, 0f, 0f, 0.35f);
		HideFlash();
	}

	private void RandomFlash() {
		// Random.Range(0, 3) yields 0, 1 or 2 and only 2 passes, so one flash in three is white
		// and two are red.
		if (Random.Range(0, 3) > 1) {
			WhiteFlash();
		} else {
			RedFlash();
		}

		if (randomFlashEnabled == true) {
			StartRandomFlashes();
		}
	}

	private void StartRandomFlashes() {
		// The delay is drawn from 200 to 1499, since the int overload excludes the upper bound.
		TimerManager.CreateTimer(RandomFlash, Random.Range(200, 1500));
	}
	
	
	/// <summary>
	/// Set once by ContinueToNextScene; it blocks input in Update and any later run of that
	/// coroutine.
	/// </summary>
	private bool exitingScene;
	/// <summary>
	/// Seconds left on the skip prompt; while above 0, a key press skips the intro.
	/// </summary>
	private float skipShowingTimer;
	public GameObject skipText;
	private VideoGlitchOldTV vhs;
	private VideoGlitchRGBDisplay rgb;
	
	public Image uiFade;
	
	/// <summary>
	/// The first key press shows skipText for 3 seconds, and another press within that window
	/// starts the exit. The countdown runs before the key check, so a press on the frame the timer
	/// reaches 0 shows the prompt again instead of skipping.
	/// </summary>
	void Update() {
		if (exitingScene) {
			return;
		}
		if (skipShowingTimer > 0) {
			skipShowingTimer -= Time.deltaTime;
			if (skipShowingTimer <= 0) {
				skipText.SetActive(false);
			}
		}
		if (Input.anyKeyDown) {
			if (skipShowingTimer > 0) {
				StartCoroutine(ContinueToNextScene());
			} else {
				skipText.SetActive(true);
				skipShowingTimer = 3;
			}
		}
	}
	
	/// <summary>
	/// Raises uiFade's alpha by 2 per second, about half a second from clear to opaque, and lowers
	/// the global AudioListener volume in step. It then stops this object's AudioSource, waits 0.1
	/// s, restores full volume and loads gameplay. The exitingScene guard makes any second call,
	/// from Stage8 or from a skip, do nothing.
	/// </summary>
	IEnumerator ContinueToNextScene () {
		if (!exitingScene) {
			exitingScene = true;
			skipText.SetActive(false);
			while (uiFade.color.a < 1) {
				uiFade.color = new Color (0, 0, 0, Mathf.Min(uiFade.color.a + Time.deltaTime * 2, 1));
				AudioListener.volume = 1 - uiFade.color.a;
				yield return 0;
			}
			GetComponent<AudioSource>().Stop();
			yield return new WaitForSeconds(0.1f);
			AudioListener.volume = 1;
			GameplaySceneLoader.instance.LoadGameplay();
		}
		
		
	}

	public MeshFilter gradient;
	public MeshFilter gradient2;

	public GameObject[] tears;
}
