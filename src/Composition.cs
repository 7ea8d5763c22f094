using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// The game's prefabs, built in code (Unity kept them as prefab assets): the templates Level instantiates by name
// (Level.levelDataPrefabs, keyed through Resources/levelDataReplaceIndex) and the prefabs their scripts hold.
// Built inside Engine.Asset, so they are in no scene and get no messages. Sizes are world units (the game's
// pixels times DeveloperSettings.goldenNumber); a sprite is a tk2dSprite on a MeshRenderer, as tk2d draws it.
// PlayerScript and PlayerBody read ColorSchemes.colorSchemes in their field initialisers: build after its Awake.
public static class Composition {

	const int playerLayer = 8;		// a layer outside the player's ray mask (9 = layers 0 and 3) and not Ignore Raycast
	const int ignoreRaycast = 2;
	static readonly Vector2 shortSize = new Vector2 (3f, 1.1f);
	static readonly Vector2 longSize = new Vector2 (6.11f, 1.1f);	// PlatformTimedSpikey.DisableSpikey's size
	static readonly Vector2 xLongSize = new Vector2 (9f, 1.1f);

	public static List<GameObject> LevelPrefabs () {
		return Engine.Asset (() => new List<GameObject> {
			Player (), EndPoint (), LightShafts (), WaypointLine (), WaypointSpinner (),
			Plain<ShortPlatform> ("shortPlatform", shortSize, 4, false, "Layers"),
			Plain<ShortPlatform> ("shortExplodePlatform", shortSize, 4, true, "Layers"),
			Plain<LongPlatform> ("longPlatform", longSize, 4, false, "Layers"),
			Plain<XLongPlatform> ("xLongPlatform", xLongSize, 3, false, null),
			Plain<LightShortPlatform> ("lightShortPlatform", shortSize, 2, false, null),
			Plain<LightShortPlatformSided> ("lightShortPlatformSided", shortSize, 3, false, null),
			Plain<LightLongPlatform> ("lightLongPlatform", longSize, 2, false, null),
			Plain<LightLongPlatformSided> ("lightLongPlatformSided", longSize, 3, false, null),
			Console ("consoleShortPlatform", true), Console ("consoleLongPlatform", false),
			Exploder (), Spinner (), SpinnerShort (), SpikeySpinner (), Rocket (),
			Pusher<ShortPusherPlatform> ("shortPusherPlatform", shortSize), Pusher<LongPusherPlatform> ("longPusherPlatform", longSize),
			Glass<ShortGlassPlatform> ("shortGlassPlatform", shortSize, 1), Glass<ShortGlassPlatformSided> ("shortGlassPlatformSided", shortSize, 2),
			Glass<LongGlassPlatform> ("longGlassPlatform", longSize, 1), Glass<LongGlassPlatformSided> ("longGlassPlatformSided", longSize, 2),
			OnOff (), TimedSpikey (), Blaster (), Clamps (), Bounce (),
			PlainSpikey (), SpikeyLaser (), SpikeyTurret (), Follow (), BlastGate (), BigShape (), Gameboy (),
			DirectionSign ("directionSign1", 0, 1), DirectionSign ("directionSign2", 1, 2),
			Marker<FixedCameraScript> ("fixedCamera1"), Marker<CameraWeight> ("cameraWeight1")
		});
	}

	// a level object that is just its script, nothing drawn
	static GameObject Marker<T> (string name) where T : Component, new () {
		return Node (name, null).AddComponent<T> ().gameObject;
	}

	// ---- the prefabs the gameplay scene's singletons hold ----

	// FloatingTextPool.floatingTextPrefab (its UIText needs an id Language knows until Emit sets one)
	public static GameObject FloatingText () {
		return Engine.Asset (() => {
			GameObject go = Node ("Floating Text", null);
			go.AddComponent<Animator> ();
			GameObject text = Node ("Text", go.transform);
			text.AddComponent<TextMesh> ().fontSize = 128;
			text.AddComponent<UIText> ().id = "Jump1";
			return go;
		});
	}

	// GridParticles.pixel
	public static GameObject GridPixel () {
		return Engine.Asset (() => {
			GameObject go = Node ("Grid Pixel", null);
			Sprite ("Pixel", go.transform);
			go.AddComponent<GridPixel> ();
			return go;
		});
	}

	// AudioManager.defaultAudioSourcePrefab and musicAudioSourcePrefab
	public static GameObject AudioSource () {
		return Engine.Asset (() => {
			GameObject go = Node ("Audio Source", null);
			go.AddComponent<AudioSource> ();
			go.AddComponent<AudioObject> ();
			return go;
		});
	}

	// BackgroundParticleManager.prefab
	public static GameObject BackgroundParticle () {
		return Engine.Asset (() => {
			GameObject go = Node ("Background Particle", null);
			go.AddComponent<MeshRenderer> ();
			go.AddComponent<tk2dTiledSprite> ();
			go.AddComponent<BackgroundParticle> ();
			return go;
		});
	}

	// DataLineManager.prefab
	public static GameObject DataLine () {
		return Engine.Asset (() => {
			GameObject go = Node ("Data Line", null);
			go.AddComponent<MeshRenderer> ();
			go.AddComponent<tk2dSlicedSprite> ();
			return go;
		});
	}

	// ---- building blocks ----

	static GameObject Node (string name, Transform parent) {
		GameObject go = new GameObject (name);
		if (parent != null) { go.transform.SetParent (parent, false); }
		return go;
	}

	static tk2dSprite Sprite (string name, Transform parent) {
		GameObject go = Node (name, parent);
		go.AddComponent<MeshRenderer> ();
		return go.AddComponent<tk2dSprite> ();
	}

	static tk2dSpriteAnimator Animated (string name, Transform parent) {
		return Sprite (name, parent).gameObject.AddComponent<tk2dSpriteAnimator> ();
	}

	static Transform Layers (Transform parent, int count) {
		for (int i = 1; i <= count; i++) { Sprite ("Layer0" + i, parent); }
		return parent;
	}

	static ParticleSystem Particles (string name, Transform parent) {
		return Node (name, parent).AddComponent<ParticleSystem> ();
	}

	// the explosion particles with the two sub-emitters PlatformExplode, PlatformRocket and Spikey colour
	static void ExplodeParticles (Transform parent) {
		Transform p = Particles ("Platform Explode Particles", parent).transform;
		Particles ("SubEmitter 1", p);
		Particles ("SubEmitter 2", p);
	}

	static Rigidbody2D Body (GameObject go) {
		Rigidbody2D rb = go.AddComponent<Rigidbody2D> ();
		rb.gravityScale = 0f;
		return rb;
	}

	static BoxCollider2D Box (GameObject go, Vector2 size, bool trigger) {
		BoxCollider2D box = go.AddComponent<BoxCollider2D> ();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	static CircleCollider2D Circle (GameObject go, float radius, bool trigger) {
		CircleCollider2D circle = go.AddComponent<CircleCollider2D> ();
		circle.radius = radius;
		circle.isTrigger = trigger;
		return circle;
	}

	// A platform: its skin class, a body the player's joint holds and kicks back, and its box. Unity serialises
	// empty arrays where the scripts read Length.
	static T Platform<T> (string name, Vector2 size) where T : PlatformProperties, new () {
		GameObject go = Node (name, null);
		T props = go.AddComponent<T> ();
		props.linkedTo = new int[0];
		props.deathSides = new string[0];
		Rigidbody2D rb = Body (go);
		rb.mass = 25f;
		rb.drag = 2f;
		Box (go, size, false);
		return props;
	}

	static PlatformExplode.PlatformExplodeCounterSprites Counter (Transform parent) {
		tk2dClippedSprite sprite = Node ("Counter", parent).AddComponent<tk2dClippedSprite> ();
		sprite.gameObject.AddComponent<MeshRenderer> ();
		PlatformExplode.PlatformExplodeCounterSprites counter = new PlatformExplode.PlatformExplodeCounterSprites ();
		counter.sprite = sprite;
		counter.resizeType = PlatformExplode.PlatformExplodeCounterSprites.ResizeType.ClipWidth;
		return counter;
	}

	static PlatformExplode Explodes (GameObject go) {
		PlatformExplode explode = go.AddComponent<PlatformExplode> ();
		explode.explodeCounterSprites.Add (Counter (go.transform));
		ExplodeParticles (go.transform);
		return explode;
	}

	// ---- platforms ----

	// short and long platforms keep their 4 layers under "Layers"; those that explode do so 2 s after the landing
	static GameObject Plain<T> (string name, Vector2 size, int layers, bool explodes, string layersName) where T : PlatformProperties, new () {
		T props = Platform<T> (name, size);
		Layers (layersName == null ? props.transform : Node (layersName, props.transform).transform, layers);
		if (explodes) { Explodes (props.gameObject); }
		return props.gameObject;
	}

	static GameObject Console (string name, bool isShort) {
		ConsolePlatform props = Platform<ConsolePlatform> (name, isShort ? shortSize : longSize);
		props.isShort = isShort;
		props.lightControllerPrefab = LightController ();
		Layers (Node ("Main Layers", props.transform).transform, 4);
		Explodes (props.gameObject);
		Transform terminal = Node ("Terminal_1", Node ("Drop Sprites", props.transform).transform).transform;
		Sprite ("Base", terminal).SetSprite ("consoleLayer01");
		Sprite ("Screen", terminal).SetSprite ("consoleLayer02");
		Sprite ("Text", terminal).SetSprite ("consoleText");
		props.gameObject.AddComponent<PlatformSpritesDrop> ();
		return props.gameObject;
	}

	// ConsolePlatform.lightControllerPrefab
	static GameObject LightController () {
		GameObject go = Node ("Platform Light Controller", null);
		go.AddComponent<PlatformLightController> ();
		for (int i = 1; i <= 2; i++) {
			GameObject light = Node ("PlatformLight" + i, go.transform);
			light.AddComponent<PlatformLights> ();
			Sprite ("Light", light.transform);
			Sprite ("Glow", light.transform);
		}
		return go;
	}

	// a bomb: once landed on it counts down whether or not the player stays
	static GameObject Exploder () {
		ExploderPlatform props = Platform<ExploderPlatform> ("exploderPlatform", shortSize);
		Layers (props.transform, 3);
		Animated ("Layer04", props.transform);
		PlatformExplode explode = Explodes (props.gameObject);
		explode.explodeWhilstVacent = true;
		explode.explodeTime = 1.5f;
		return props.gameObject;
	}

	static GameObject Spinner () {
		SpinnerPlatform props = Platform<SpinnerPlatform> ("spinnerPlatform", shortSize);
		Layers (props.transform, 4);
		props.gameObject.AddComponent<PlatformSpin> ();
		Explodes (props.gameObject);
		return props.gameObject;
	}

	static GameObject SpinnerShort () {
		SpinnerShortPlatform props = Platform<SpinnerShortPlatform> ("spinnerShortPlatform", shortSize);
		Layers (props.transform, 3);
		props.gameObject.AddComponent<PlatformSpin> ();
		return props.gameObject;
	}

	// sides and the deadly face, flipped on every jump (bottom first, as PlatformFlipOnJump's dir -1 gives)
	static GameObject SpikeySpinner () {
		SpikeySpinnerPlatform props = Platform<SpikeySpinnerPlatform> ("spikeySpinnerPlatform", shortSize);
		props.deathSides = new string[] { "left", "right", "bottom" };
		Layers (props.transform, 4);
		props.gameObject.AddComponent<PlatformFlipOnJump> ();
		return props.gameObject;
	}

	static GameObject Rocket () {
		RocketPlatform props = Platform<RocketPlatform> ("rocketPlatform", shortSize);
		props.isRocket = true;
		ExplodeParticles (Layers (Node ("Layers", props.transform).transform, 4));
		Particles ("Rocket Particle System", props.transform);
		Particles ("Rocket Particle System2", props.transform);
		props.gameObject.AddComponent<PlatformRocket> ();
		return props.gameObject;
	}

	static GameObject Pusher<T> (string name, Vector2 size) where T : PlatformProperties, new () {
		T props = Platform<T> (name, size);
		Layers (props.transform, 3);
		props.gameObject.AddComponent<PlatformPusher> ().trailPrefab = Node ("Pusher Trail", null).AddComponent<ParticleSystem> ().gameObject;
		return props.gameObject;
	}

	// glass lets the player through until landed on (PlatformGlass.ResetToStartPoint sets the trigger back)
	static GameObject Glass<T> (string name, Vector2 size, int layers) where T : PlatformProperties, new () {
		T props = Platform<T> (name, size);
		props.GetComponent<BoxCollider2D> ().isTrigger = true;
		Layers (props.transform, layers);
		props.gameObject.AddComponent<PlatformGlass> ();
		return props.gameObject;
	}

	// a ghost (Ignore Raycast, trigger, not grabbable) until the player has passed through it
	static GameObject OnOff () {
		OnOffPlatform props = Platform<OnOffPlatform> ("onOffPlatform", longSize);
		props.canBeGrabbed = false;
		props.gameObject.layer = ignoreRaycast;
		props.GetComponent<BoxCollider2D> ().isTrigger = true;
		Layers (props.transform, 3);
		props.gameObject.AddComponent<PlatformOnOff> ();
		return props.gameObject;
	}

	// the first layer holds the spikes, shown only while spikey
	static GameObject TimedSpikey () {
		TimedSpikeyPlatform props = Platform<TimedSpikeyPlatform> ("timedSpikeyPlatform", longSize);
		Layers (props.transform, 3);
		props.transform.FindChild ("Layer01").GetComponent<MeshRenderer> ().enabled = false;
		props.gameObject.AddComponent<PlatformTimedSpikey> ().explodeCounterSprites.Add (Counter (props.transform));
		return props.gameObject;
	}

	// the blast barrel hides the player inside
	static GameObject Blaster () {
		PlatformProperties props = Platform<PlatformProperties> ("blaster1", new Vector2 (1.8f, 1.8f));
		props.playerInvisible = true;
		Layers (Node ("Body", props.transform).transform, 2);
		Particles ("Blaster Particle Effect", props.transform);
		props.gameObject.AddComponent<PlatformBlaster> ();
		return props.gameObject;
	}

	// a minecart: on waypoints it waits for the landing (the flag is serialised, PlatformClamps sets it too late)
	static GameObject Clamps () {
		ShortPlatform props = Platform<ShortPlatform> ("clampPlatform", shortSize);
		props.hasClamps = true;
		props.waypointsPlayOnLand = true;
		Layers (Node ("Main Layers", props.transform).transform, 4);
		Animated ("Clamp Left", props.transform).library.Add (new tk2dSpriteAnimationClip { name = "clampClose", frameCount = 6 });
		Animated ("Clamp Right", props.transform).library.Add (new tk2dSpriteAnimationClip { name = "clampClose", frameCount = 6 });
		props.gameObject.AddComponent<PlatformClamps> ();
		return props.gameObject;
	}

	static GameObject Bounce () {
		LongPlatform props = Platform<LongPlatform> ("bouncePlatform", longSize);
		Layers (Node ("Layers", props.transform).transform, 4);
		props.gameObject.AddComponent<PlatformBounce> ();
		return props.gameObject;
	}

	// ---- hazards ----

	// Spikey colours 6 layers and plays the first animator; its collider is solid so that a rocket hits it
	// (PlatformRocket.OnCollisionEnter2D), while the player's trigger circle still meets it
	static GameObject Spikey (string name) {
		GameObject go = Node (name, null);
		go.AddComponent<Spikey> ();
		Transform body = Node ("Body", go.transform).transform;
		Animated ("Layer01", body);
		for (int i = 2; i <= 6; i++) { Sprite ("Layer0" + i, body); }
		ExplodeParticles (go.transform);
		return go;
	}

	static GameObject PlainSpikey () {
		GameObject go = Spikey ("spikey");
		Circle (go, 1f, false);
		return go;
	}

	// the beam leaves 0.75 along the laser's up: its box (off during the cast) stays inside that
	static GameObject SpikeyLaser () {
		GameObject go = Spikey ("spikeyLaser");
		Box (go, new Vector2 (1.2f, 1.2f), false);
		go.AddComponent<LineRenderer> ();
		go.AddComponent<SpikeyLaser> ();
		Particles ("Laser Particle Effect", go.transform);
		Particles ("Laser Particle Effect End", go.transform);
		Transform collide = Node ("Collide Sprites", go.transform).transform;
		Sprite ("Collide Sprite 1", collide);
		Sprite ("Collide Sprite 2", collide);
		return go;
	}

	static GameObject SpikeyTurret () {
		GameObject go = Spikey ("spikeyTurret");
		Circle (go, 1f, false);
		go.AddComponent<SpikeyTurret> ().ammoPrefab = Ammo ();
		Transform body = go.transform.FindChild ("Body");
		Particles ("Turret Particles", body);
		Transform eye = Node ("Eye", body).transform;
		eye.gameObject.AddComponent<SpikeyEyeScript> ();
		Transform eyeBody = Node ("Body", eye).transform;
		Sprite ("EyeWhite", eyeBody);
		Sprite ("Pupil", eyeBody);
		return go;
	}

	// SpikeyTurret.ammoPrefab
	static GameObject Ammo () {
		GameObject go = Node ("Ammo", null);
		go.tag = "Ammo";
		go.layer = ignoreRaycast;
		go.AddComponent<Ammo> ();
		Body (go);
		Circle (go, 0.3f, true);
		Sprite ("Sprite", go.transform);
		return go;
	}

	// layers: circle, three body layers, then the eye back and its pupil
	static GameObject Follow () {
		GameObject go = Node ("follow1", null);
		go.tag = "Follow";
		Body (go);
		Circle (go, 0.8f, true);
		Layers (go.transform, 4);
		Sprite ("Pupil", Sprite ("eyeBack", go.transform).transform);
		Particles ("Particle System", go.transform);
		ExplodeParticles (go.transform);
		go.AddComponent<Follow> ();
		return go;
	}

	static GameObject BlastGate () {
		GameObject go = Node ("blastGate", null);
		go.layer = ignoreRaycast;
		Box (go, new Vector2 (1.5f, 4f), true);
		Layers (go.transform, 2);
		Particles ("Blaster Particle Effect", go.transform);
		go.AddComponent<BlastGate> ();
		return go;
	}

	// A background island (Level scales it by 215, so its parts are in 1/215ths): mesh layers, a blinking light
	// and a laser between two points whose collider kills.
	static GameObject BigShape () {
		GameObject go = Node ("bigShape1", null);
		go.tag = "bigShape";
		for (int i = 1; i <= 4; i++) { Node ("Layer0" + i, go.transform).AddComponent<MeshRenderer> (); }
		Sprite ("Glow", go.transform);
		GameObject light = Node ("Light", go.transform);
		light.transform.localPosition = new Vector3 (0.01f, 0.01f, 0f);
		light.AddComponent<BigShapeLight> ();
		Sprite ("Light Layer03", light.transform);
		Sprite ("Glow", light.transform);
		GameObject laser = Node ("Laser", go.transform);
		for (int i = 1; i <= 2; i++) {
			GameObject point = Node ("Point" + i, laser.transform);
			point.transform.localPosition = new Vector3 (i == 1 ? -0.02f : 0.02f, -0.03f, 0f);
			point.AddComponent<LineRenderer> ();
			point.AddComponent<SpriteRenderer> ();
		}
		laser.AddComponent<BigShapeLaser> ();
		GameObject beam = Node ("Laser Collider", laser.transform);
		beam.layer = ignoreRaycast;
		beam.transform.localPosition = new Vector3 (0f, -0.03f, 0f);
		Box (beam, new Vector2 (0.04f, 0.002f), true);
		beam.AddComponent<BigShapeLaserCollider> ();
		return go;
	}

	static GameObject Gameboy () {
		GameObject go = Node ("gameboy", null);
		go.layer = ignoreRaycast;
		Circle (go, 1f, true);
		Layers (go.transform, 2);
		for (int i = 1; i <= 2; i++) { Particles ("Note Particle System " + i, go.transform); }
		for (int i = 1; i <= 4; i++) { Particles ("Collected Particle System " + i, go.transform); }
		go.AddComponent<Gameboy> ();
		return go;
	}

	// a tutorial hint shown from jump showAt to jump hideAt, only on its own level of the tutorial
	static GameObject DirectionSign (string name, int showAt, int hideAt) {
		GameObject go = Node (name, null);
		Animated ("animation", go.transform);
		DirectionSignScript sign = go.AddComponent<DirectionSignScript> ();
		sign.showAt = showAt;
		sign.hideAt = hideAt;
		go.AddComponent<TutorialHint> ();
		return go;
	}

	// ---- the level's furniture ----

	static GameObject LightShafts () {
		return Node ("LightShafts", null);
	}

	static GameObject WaypointLine () {
		GameObject go = Node ("WaypointLine", null);
		go.AddComponent<LineRenderer> ();
		return go;
	}

	static GameObject WaypointSpinner () {
		GameObject go = Node ("waypointSpinner", null);
		Layers (go.transform, 2);
		return go;
	}

	// The boss at the level's end: a trigger the player flies into, marked as the end point for aiming.
	static GameObject EndPoint () {
		GameObject go = Node ("endPoint1", null);
		PlatformProperties props = go.AddComponent<PlatformProperties> ();
		props.canBeGrabbed = false;
		props.isEndPoint = true;
		props.linkedTo = new int[0];
		props.deathSides = new string[0];
		Circle (go, 1.5f, true);

		GameObject nanobyte = Node ("Nanobyte", go.transform);
		nanobyte.AddComponent<NanobyteAnimation> ();
		GameObject body = Node ("Body", nanobyte.transform);
		body.AddComponent<BossBody> ();
		GameObject inner = Node ("BodyInner", body.transform);
		inner.AddComponent<BodyShake> ();
		Sprite ("insideLayer", inner.transform);
		Sprite ("middleLayer", inner.transform);
		Sprite ("outerLayer", inner.transform);
		GameObject eye = Node ("Eye", nanobyte.transform);
		eye.AddComponent<BossEye> ();
		Transform innerEye = Node ("InnerEye", eye.transform).transform;
		GameObject container = Node ("Container", innerEye);
		container.AddComponent<DepthMaskContainer> ();
		foreach (string side in new string[] { "top", "right", "bottom", "left" }) { Node (side, container.transform); }
		foreach (string part in new string[] { "white", "guyLiner", "pupil", "eyeBrow" }) { Sprite (part, innerEye); }

		GameObject particles = Node ("BossParticles", go.transform);
		particles.AddComponent<BossParticles> ();
		Particles ("Boss Particle System", particles.transform);
		GameObject floaters = Node ("Floaters", go.transform);
		floaters.AddComponent<FloaterManager> ();
		for (int i = 1; i <= 3; i++) { Floater ("Floater" + i, floaters.transform); }

		EndPoint endPoint = go.AddComponent<EndPoint> ();
		endPoint.animation = nanobyte;
		go.AddComponent<EndPointScript> ();
		return go;
	}

	// a captive Hopiko: shock and 7 animated player layers in its body, and a shield
	static void Floater (string name, Transform parent) {
		GameObject go = Node (name, parent);
		Transform body = Node ("Body", go.transform).transform;
		Sprite ("Shock", body);
		for (int i = 1; i <= 7; i++) { Animated ("Layer" + i, body); }
		Sprite ("Shield", go.transform);
		go.AddComponent<Floater> ();
	}

	// ---- the player ----

	// Tagged Player, with a trigger circle that meets hazards and triggers, a box for tap jumps, a hinge that
	// holds it to the platform it grabbed (off until the first grab), and no gravity: it flies straight.
	static GameObject Player () {
		GameObject go = Node ("player1", null);
		go.tag = "Player";
		go.layer = playerLayer;
		Body (go);
		Circle (go, 0.5f, true);
		Box (go, Vector2.one, false);
		go.AddComponent<HingeJoint2D> ().enabled = false;

		Transform body = Node ("Body", go.transform).transform;
		for (int i = 1; i <= 7; i++) { Animated ("Layer0" + i, body); }
		Sprite ("playerGlow", go.transform);
		ParticleSystem trail = Particles ("TrailParticles", go.transform);
		Particles ("TrailParticles2", trail.transform);
		Particles ("TrailParticles3", trail.transform);
		Sprite ("LockOn", go.transform);
		Sprite ("Locator", go.transform);
		Sprite ("Sprite", Node ("Aiming Arrow", go.transform).transform);

		GameObject tail = PlayerTrailTail ();
		PlayerTrail playerTrail = go.AddComponent<PlayerTrail> ();
		playerTrail.tail = tail;
		playerTrail.normalMaterial = tail.transform.FindChild ("Normal").GetComponent<TrailRenderer> ().material;
		playerTrail.specialMaterial = tail.transform.FindChild ("Special").GetComponent<TrailRenderer> ().material;
		playerTrail.drifterMaterial = new Material (playerTrail.specialMaterial);
		PlayerFollowTrail follow = go.AddComponent<PlayerFollowTrail> ();
		follow.tail = FollowTrailTail ();
		follow.normalMaterial = playerTrail.normalMaterial;
		follow.specialMaterial = playerTrail.specialMaterial;

		go.AddComponent<PlayerBody> ();
		go.AddComponent<PlayerScript> ().pixelSprite = Sprite ("Pixel", null).gameObject;
		return go;
	}

	// ReplayPlayer.ghostPrefab: an earlier attempt shown in a replay, the player's body in the ghost colour
	public static GameObject PlayerGhost () {
		return Engine.Asset (() => {
			GameObject go = Node ("player ghost", null);
			Transform body = Node ("Body", go.transform).transform;
			for (int i = 1; i <= 7; i++) { Animated ("Layer0" + i, body); }
			Sprite ("playerGlow", go.transform);
			go.AddComponent<PlayerBody> ().isGhost = true;
			return go;
		});
	}

	// PlayerTrail.tail: one jump's trail, normal or special
	static GameObject PlayerTrailTail () {
		GameObject go = Node ("Player Trail", null);
		Node ("Normal", go.transform).AddComponent<TrailRenderer> ();
		Node ("Special", go.transform).AddComponent<TrailRenderer> ();
		go.AddComponent<PlayerTrailScript> ();
		return go;
	}

	// PlayerFollowTrail.tail: five trails of random widths
	static GameObject FollowTrailTail () {
		GameObject go = Node ("Player Follow Trail", null);
		for (int i = 1; i <= 5; i++) { Node ("Trail" + i, go.transform).AddComponent<TrailRenderer> (); }
		go.AddComponent<FollowTrailRandomiser> ();
		return go;
	}

	public const string firstScene = "splash";

	// The scene table: each scene the code loads by name, built as Unity would load it.
	public static void AddScenes () {
		SceneManager.Add ("splash", SplashScene);
		SceneManager.Add ("controllerSplash", ControllerSplashScene);
		SceneManager.Add ("introScene", IntroScene);
		SceneManager.Add ("loading", LoadingScene);
		SceneManager.Add ("gameplay", GameplayScene);
	}

	// ---- the scenes before gameplay: splash -> controllerSplash -> introScene -> loading (+ gameplay) ----

	// The camera a scene draws with; only the one tagged MainCamera is Camera.main (the gameplay code's camera).
	static GameObject SceneCamera (bool main) {
		GameObject go = Node ("Main Camera", null);
		if (main) { go.tag = "MainCamera"; }
		go.AddComponent<Camera> ();
		return go;
	}

	// a sound the code plays: AudioSource counts it down by its length
	static AudioClip Clip (string name, float length) {
		AudioClip clip = new AudioClip ();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	// the black sprite the splashes fade in from and out to
	static tk2dSprite Fade (Transform parent) {
		tk2dSprite fade = Sprite ("Fade", parent);
		fade.color = Color.black;
		return fade;
	}

	// The first scene: the logo animation plays its sound on an event frame; the objects that set the frame rate
	// and the loader that outlives the loads (SonyMain removes itself on Steam).
	static void SplashScene () {
		SceneCamera (true);
		GameObject go = Node ("Splash", null);
		go.AddComponent<AudioSource> ().clip = Clip ("logoSound", 1.5f);
		Splash splash = go.AddComponent<Splash> ();
		splash.nextScene = "controllerSplash";
		splash.fade = Fade (go.transform);
		splash.anim = Animated ("Logo", go.transform);
		splash.anim.library.Add (new tk2dSpriteAnimationClip { name = "logo", frameCount = 30, eventFrames = new int[] { 15 } });
		splash.anim.playAutomatically = true;
		Node ("GameInit", null).AddComponent<GameInit> ();
		Node ("SonyMain", null).AddComponent<SonyMain> ();
		Node ("GameplaySceneLoader", null).AddComponent<GameplaySceneLoader> ();
	}

	static void ControllerSplashScene () {
		SceneCamera (true);
		GameObject go = Node ("Controller Splash", null);
		ControllerSplash splash = go.AddComponent<ControllerSplash> ();
		splash.nextScene = "introScene";
		splash.fade = Fade (go.transform);
	}

	// The cut-scene: the controller with its sounds, a camera with the glitch effects and its (still) animator, the
	// crying Hopikos (introSpine, with tears), the gameplay stage it cuts to (platforms, spikeys that spawn later,
	// Nanobyte and Hopiko), the black/flash sprite, the texts and the fade the skip ends in.
	static void IntroScene () {
		GameObject cam = SceneCamera (true);
		cam.transform.position = new Vector3 (0f, 0f, -9.46f);
		cam.AddComponent<VideoGlitches.VideoGlitchOldTV> ();
		cam.AddComponent<VideoGlitches.VideoGlitchRGBDisplay> ();
		cam.AddComponent<Animator> ();

		GameObject go = Node ("Intro Scene Controller", null);
		go.AddComponent<AudioSource> ();
		IntroSceneControllerScript intro = go.AddComponent<IntroSceneControllerScript> ();
		intro.cam = cam;
		intro.electricSounds = new AudioClip[] { Clip ("electric01", 0.5f), Clip ("electric02", 0.5f) };
		intro.yelp = Clip ("yelp", 1f);
		intro.yelp2 = Clip ("yelp2", 1f);
		intro.introPlayerWarp = Clip ("introPlayerWarp", 1f);
		intro.squatSound = Clip ("squat", 0.5f);

		intro.gradient = Node ("Gradient", null).AddComponent<MeshFilter> ();
		intro.gradient2 = Node ("Gradient2", null).AddComponent<MeshFilter> ();
		intro.blackout = Sprite ("Blackout", null).gameObject;
		intro.blackout.GetComponent<tk2dSprite> ().color = Color.black;

		intro.introSpine = Node ("Intro Spine", null);
		intro.introSpine.AddComponent<Spine.Unity.SkeletonAnimation> ();
		intro.tears = new GameObject[] { Sprite ("Tear1", intro.introSpine.transform).gameObject, Sprite ("Tear2", intro.introSpine.transform).gameObject };

		GameObject stage = Node ("Gameplay Scene", null);
		intro.gameplayScene = stage;
		Node ("platform01", stage.transform).AddComponent<Spine.Unity.SkeletonAnimation> ();
		Transform platforms = Node ("Platforms", stage.transform).transform;
		Transform spikeys = Node ("Spikeys", stage.transform).transform;
		for (int i = 2; i <= 4; i++) { Node ("platform0" + i, platforms).AddComponent<Spine.Unity.SkeletonAnimation> (); }
		for (int i = 1; i <= 3; i++) {
			GameObject spikey = Node ("spikey0" + i, spikeys);
			spikey.AddComponent<Spine.Unity.SkeletonAnimation> ();
			spikey.SetActive (false);
		}
		intro.nanobyte = Node ("Nanobyte", stage.transform);
		intro.nanobyte.AddComponent<Spine.Unity.SkeletonAnimation> ();
		intro.hopiko = Node ("Hopiko", stage.transform);
		intro.hopiko.AddComponent<Spine.Unity.SkeletonAnimation> ();

		intro.textParent = Node ("Text", null);
		for (int i = 1; i <= 5; i++) { Node ("Intro" + i, intro.textParent.transform).AddComponent<TextMesh> (); }
		intro.skipText = Node ("Skip Text", null);
		intro.skipText.AddComponent<TextMesh> ().text = "PRESS AGAIN TO SKIP";
		intro.skipText.SetActive (false);
		intro.uiFade = Node ("UI Fade", Node ("Canvas", null).transform).AddComponent<UnityEngine.UI.Image> ();
		intro.uiFade.color = new Color (0f, 0f, 0f, 0f);
	}

	// GameplaySceneLoader shows it while gameplay loads; nothing looks into it. Its camera is not the main one, as
	// the scene stays loaded under gameplay.
	static void LoadingScene () {
		SceneCamera (false).name = "Loading Camera";
	}

	// ---- the gameplay scene: every singleton and screen the gameplay code reaches ----

	// A UI node at a path under parent (the nodes on the way are made too), with the component the code reads.
	static T Ui<T> (Transform parent, string path) where T : Component, new () {
		foreach (string part in path.Split ('/')) {
			Transform next = null;
			foreach (Transform child in parent) { if (child.name == part) { next = child; } }
			parent = next ?? Node (part, parent).transform;
		}
		return parent.GetComponent<T> () ?? parent.gameObject.AddComponent<T> ();
	}

	// A text the code sets through Language: it needs an id the language file holds until the code sets its own.
	static UIText Words (Transform parent, string path, string id) {
		Ui<UnityEngine.UI.Text> (parent, path);
		UIText text = Ui<UIText> (parent, path);
		text.id = id;
		return text;
	}

	// A menu item as the scenes laid them out: an image and a button, with a collider that takes the mouse (90 x 90
	// canvas pixels, on the UI layer); what entering it does is wired by the caller.
	static SelectableMenuItem Item (string name, Transform parent, Vector3 position) {
		GameObject go = Node (name, parent);
		go.layer = 5;
		go.AddComponent<UnityEngine.UI.Image> ();
		go.AddComponent<UnityEngine.UI.Button> ();
		go.AddComponent<RectTransform> ().sizeDelta = new Vector2 (90f, 90f);
		BoxCollider2D box = go.AddComponent<BoxCollider2D> ();
		box.size = new Vector2 (90f, 90f);
		box.isTrigger = true;
		go.transform.localPosition = position;
		Ui<UnityEngine.UI.Text> (go.transform, "LABEL").text = name;
		SelectableMenuItem item = go.AddComponent<SelectableMenuItem> ();
		item.childImages = new UnityEngine.UI.Image[0];
		item.onEntered = new UnityEngine.Events.UnityEvent ();
		item.onSelected = new UnityEngine.Events.UnityEvent ();
		return item;
	}

	// Level's prefab list: built at Start, once ColorSchemes and Level have loaded their files and the first run's scheme
	// is set, since PlayerScript's and PlayerBody's field initialisers read colours from it.
	class LevelPrefabList : MonoBehaviour {
		void Start () {
			Level.level.ChangeColorScheme (1, 1);
			GetComponent<Level> ().levelDataPrefabs = LevelPrefabs ();
			GetComponent<ReplayPlayer> ().ghostPrefab = PlayerGhost ();
		}
	}

	// A screen the scene kept active for its scripts' Start (RunCompleteScreen finds its Animators in it, which
	// GetComponentInChildren does only in active objects), hidden from the first frame on until the code shows it.
	class HiddenAfterStart : MonoBehaviour {
		void Update () { Destroy (this); gameObject.SetActive (false); }
	}

	// Clip names the code plays (AudioManager appends 1..n to a name for its numbered variants).
	static readonly string[] clipNames = {
		"jump0101", "jump0102", "jump0103", "jump0201", "jump0202", "jump0203", "jump0301", "jump0302", "jump0303",
		"badJump01", "badJump02", "badJump03", "invalidJump01", "invalidJump02", "invalidJump03", "invalidJump04",
		"preJump01", "preJump02", "preJump03", "land01", "land02", "land03", "land04", "squat01", "squat02", "playerBlast01", "playerBlast02",
		"death01", "death02", "bossHit01", "bossHit02", "bossHit03", "bossHit04", "bossHurt01", "bossHurt02", "bossHurt03",
		"nanobytePunch01", "nanobytePunch02", "nanobytePunch03", "reverseBoom", "killBoss", "bossTeleport", "playerTeleport", "windUp",
		"explode01", "explode02", "explode03", "explode04", "glass01", "glass02", "glass03", "glass04",
		"glassSmash01", "glassSmash02", "glassSmash03", "glassSmash04", "glassSmash05", "glassSmash06",
		"spinner01", "spinner02", "spinner03", "rocket01", "rocket02", "barrel01", "barrel02", "barrel03",
		"blastBarrel01", "blastBarrel02", "blastBarrel03", "blastGate01", "blastGate02", "blastGate03", "onOff",
		"console01", "console02", "console03", "countDown01", "countDown02", "activateFollower01", "activateFollower02",
		"follower01", "follower02", "turret0", "lockOn01", "lockOn02", "lockOn03", "transition01", "transition02", "transition03",
		"runParred01", "runParred02", "runParred03", "gameBoySwitchOn", "complete0", "unlock01" };

	static AudioManager.Track Track (string name, Vector2 unlockedAt) {
		AudioManager.Track track = new AudioManager.Track ();
		track.trackClip_Main = Clip (name, 120f);
		track.trackClip_Menu = Clip (name + " (Menu)", 120f);
		track.trackClip_World = Clip (name + " (World)", 120f);
		track.trackUnlockedAt = unlockedAt;
		return track;
	}

	static void GameplayScene () {
		GameObject cam = SceneCamera (true);
		cam.transform.position = new Vector3 (0f, 0f, -10f);
		cam.AddComponent<CameraScript> ();

		Node ("ColorSchemes", null).AddComponent<ColorSchemes> ();
		Node ("Language", null).AddComponent<Language> ();
		Node ("Statistics", null).AddComponent<Statistics> ();
		Node ("InputController", null).AddComponent<InputController> ();
		Node ("Leaderboards", null).AddComponent<Leaderboards> ();
		Node ("SteamManager", null).AddComponent<SteamManager> ();
		Node ("HopikoAchievements", null).AddComponent<HopikoAchievements> ();
		Node ("RumbleController", null).AddComponent<RumbleController> ();
		GameObject level = Node ("Level", null);
		level.AddComponent<Level> ();
		level.AddComponent<LevelPrefabList> ();
		level.AddComponent<ReplayRecorder> ();
		level.AddComponent<ReplayPlayer> ();
		Node ("ParallaxManager", null).AddComponent<ParallaxManager> ();

		ParticleManager particles = Node ("ParticleManager", null).AddComponent<ParticleManager> ();
		particles.jumpingParticles = Burst ("Jumping Particles", particles.transform);
		particles.landingParticles = Burst ("Landing Particles", particles.transform);
		particles.blasterParticles = Burst ("Blaster Particles", particles.transform);
		particles.spawnParticles = Burst ("Spawn Particles", particles.transform);

		Node ("BkgBlurAndGradient", null).AddComponent<BkgBlurAndGradient> ();
		BigShapeColorController bigShapes = Node ("BigShapeColorController", null).AddComponent<BigShapeColorController> ();
		bigShapes.bkgMat = Node ("Background", bigShapes.transform).AddComponent<MeshRenderer> ().material;
		for (int i = 0; i < 5; i++) {
			bigShapes.normalMats[i] = new Material (bigShapes.bkgMat);
			bigShapes.transitionMats[i] = new Material (bigShapes.bkgMat);
		}
		Node ("BackgroundParticleManager", null).AddComponent<BackgroundParticleManager> ().prefab = BackgroundParticle ();
		Node ("DataLineManager", null).AddComponent<DataLineManager> ().prefab = DataLine ();
		Node ("GridParticles", null).AddComponent<GridParticles> ().pixel = GridPixel ();
		Node ("FloatingTextPool", null).AddComponent<FloatingTextPool> ().floatingTextPrefab = FloatingText ();
		Sprite ("ScreenFlash", null).gameObject.AddComponent<ScreenFlash> ();

		AudioManager audio = Node ("AudioManager", null).AddComponent<AudioManager> ();
		audio.defaultAudioSourcePrefab = AudioSource ();
		audio.musicAudioSourcePrefab = AudioSource ();
		audio.audioClipsList = new List<AudioClip> ();
		foreach (string name in clipNames) { audio.audioClipsList.Add (Clip (name, 1f)); }
		audio.trackList.Add (Track ("Hopiko Theme", Vector2.zero));
		audio.trackList.Add (Track ("Stage One", new Vector2 (1, 0)));
		audio.trackList.Add (Track ("Stage Two", new Vector2 (2, 0)));
		audio.trackList.Add (Track ("Stage Three", new Vector2 (3, 1)));	// locked until a stage 3 run is complete
		audio.creditsTrack = Clip ("Credits", 120f);

		GameObject canvas = Node ("Canvas", null);
		canvas.AddComponent<Canvas> ().worldCamera = cam.GetComponent<Camera> ();
		GameplayUI gameplayUI = Node ("Gameplay", canvas.transform).AddComponent<GameplayUI> ();
		gameplayUI.transitionText = Ui<UnityEngine.UI.Text> (gameplayUI.transform, "TRANSITION TEXT");
		gameplayUI.transitionText.gameObject.AddComponent<Animator> ();
		gameplayUI.progressIconCompleteImage = new Sprite { name = "progressIconComplete" };
		gameplayUI.progressIconParredImage = new Sprite { name = "progressIconParred" };
		gameplayUI.progressIconDeathImage = new Sprite { name = "progressIconDeath" };

		RunCompleteScreen summary = Node ("RunCompleteScreen", canvas.transform).AddComponent<RunCompleteScreen> ();
		Words (summary.transform, "Screen/DISPLAY TEXT", "RunCompleteMainCheer1");
		Ui<Animator> (summary.transform, "Screen");
		for (int i = 1; i <= 3; i++) {
			Words (summary.transform, "Screen/CHEER TEXT " + i, "Cheer1").gameObject.AddComponent<Animator> ();
			Ui<Animator> (summary.transform, "Screen/JUMPING HOPIKO " + i + "/Hopiko");
		}
		Words (summary.transform, "Screen/CONSOLE CLEAR TEXT", "ConsoleClear");
		summary.continueText = Ui<UnityEngine.UI.Text> (summary.transform, "Screen/CONTINUE TEXT").gameObject;
		Transform summaryButtons = summary.continueText.transform;
		Item ("PLAY BUTTON", summaryButtons, new Vector3 (200f, -400f, 0f)).onEntered.AddListener (summary.ProgressToNextRun);
		Item ("BACK BUTTON", summaryButtons, new Vector3 (-200f, -400f, 0f)).onEntered.AddListener (summary.ExitToMenu);
		Item ("CENTRAL BACK BUTTON", summaryButtons, new Vector3 (0f, -400f, 0f)).onEntered.AddListener (summary.ExitToMenu);
		foreach (SelectableMenuItem item in summaryButtons.GetComponentsInChildren<SelectableMenuItem> ()) { item.independantlySelectable = true; }	// the summary drives them, not HopikoMenu
		Ui<UnityEngine.UI.Text> (summary.continueText.transform, "PLAY BUTTON/LABEL").text = "PLAY";
		Ui<UnityEngine.UI.Text> (summary.continueText.transform, "BACK BUTTON/LABEL").text = "BACK";
		Ui<UnityEngine.UI.Text> (summary.continueText.transform, "CENTRAL BACK BUTTON/LABEL").text = "BACK";
		summary.parredMarkerSprite = new Sprite { name = "summaryMarkerParred" };
		summary.completeMarkerSprite = new Sprite { name = "summaryMarkerComplete" };
		summary.parredFinalRankSprite = new Sprite { name = "finalRankParred" };
		summary.completeFinalRankSprite = new Sprite { name = "finalRankComplete" };
		summary.pcGameboySprite = new Sprite { name = "iconGameboyLarge" };
		summary.transform.Find ("Screen").gameObject.AddComponent<HiddenAfterStart> ();

		DeathScreen death = Node ("DeathScreen", canvas.transform).AddComponent<DeathScreen> ();
		Words (death.transform, "RESTART TEXT", "Restart");

		Pause pause = Node ("Pause", canvas.transform).AddComponent<Pause> ();
		Transform pauseMenu = Node ("Menu", pause.transform).transform;
		pause.resumeMenuItem = Item ("RESUME", pauseMenu, new Vector3 (0f, 100f, 0f));
		pause.resumeMenuItem.onEntered.AddListener (pause.UnpauseGame);
		Item ("RESTART", pauseMenu, Vector3.zero).onEntered.AddListener (pause.RestartRunFromPause);
		pause.quitGameMenuItem = Item ("QUIT", pauseMenu, new Vector3 (0f, -100f, 0f));
		pause.quitGameMenuItem.onEntered.AddListener (pause.QuitFromPause);
		foreach (SelectableMenuItem item in pauseMenu.GetComponentsInChildren<SelectableMenuItem> ()) { item.independantlySelectable = true; }	// Pause drives them, not HopikoMenu
		pauseMenu.gameObject.SetActive (false);

		Menu (canvas.transform, gameplayUI.transform);
	}

	static ParticleBurst Burst (string name, Transform parent) {
		return Particles (name, parent).gameObject.AddComponent<ParticleBurst> ();
	}

	// A row of the settings screen: the item with its blocks; entering it toggles the setting.
	static void Setting (Transform centre, string name, int blocks, UnityEngine.Events.UnityAction toggle) {
		SelectableMenuItem item = Item (name, Ui<RectTransform> (centre, "SETTINGS").transform, new Vector3 (0f, 300f - centre.GetComponentsInChildren<SelectableMenuItem> ().Length * 100f, 0f));
		item.onEntered.AddListener (toggle);
		for (int i = 1; i <= blocks; i++) { Ui<UnityEngine.UI.Image> (item.transform, "BLOCK " + i); }
	}

	// HopikoMenu and its screens, each a child named after its MenuScreens value.
	static void Menu (Transform canvas, Transform gameplayUI) {
		GameObject go = Node ("HopikoMenu", canvas);
		gameplayUI.SetParent (go.transform, false);	// the HUD is the menu's Gameplay screen
		Node ("Transition", go.transform).AddComponent<Animator> ();
		Node ("Full Screen Tint", go.transform);
		Node ("Replay UI", go.transform);

		Transform stages = Node ("StageSelect", go.transform).transform;
		Transform demo = Node ("DemoSelect", go.transform).transform;
		Ui<UnityEngine.UI.Text> (demo, "DEMO PERCENTAGE TEXT");

		Transform settingsScreen = Node ("Settings", go.transform).transform;
		SettingsScreen settings = settingsScreen.gameObject.AddComponent<SettingsScreen> ();
		Transform rows = Node ("Centre", settingsScreen).transform;
		Ui<UnityEngine.UI.Image> (rows, "SETTINGS/TINT");
		Setting (rows, "RESOLUTION BUTTON", 0, settings.ToggleResolution);
		Ui<UnityEngine.UI.Text> (rows, "SETTINGS/RESOLUTION BUTTON/TEXT");
		Setting (rows, "WINDOWED BUTTON", 1, settings.ToggleWindowed);
		Setting (rows, "MUSIC BUTTON", 3, settings.ToggleMusicSetting);
		Setting (rows, "SOUND EFFECTS BUTTON", 3, settings.ToggleSFXSetting);
		Setting (rows, "GAMEPLAY UI BUTTON", 1, settings.ToggleGFXSetting);
		Setting (rows, "SCREEN FLASHES BUTTON", 1, settings.ToggleScreenFlashSetting);
		Setting (rows, "ACTIVE STICK BUTTON", 0, settings.ToggleActiveStickSetting);
		Words (settingsScreen, "Centre/SETTINGS/ACTIVE STICK BUTTON/TEXT", "RightStick");
		Setting (rows, "UI PLATFORM BUTTON", 0, settings.TogglePCGamepadButtons);
		Ui<UnityEngine.UI.Image> (rows, "SETTINGS/UI PLATFORM BUTTON/BUTTON GROUP IMAGE");
		settings.uiButtonsXBO = new Sprite { name = "uiButtonsXBO" };
		settings.uiButtonsPS4 = new Sprite { name = "uiButtonsPS4" };
		Ui<UnityEngine.UI.Text> (settingsScreen, "Bottom-Left/SETTINGS/VERSION");

		Transform statistics = Node ("Statistics", go.transform).transform;
		statistics.gameObject.AddComponent<StatisticsScreen> ();
		string[] stats = { "TOTAL TIME", "DEATH COUNT", "TOTAL LEVELS PLAYED", "RUNS COMPLETED", "RUNS ACED", "PORTABLES COLLECTED",
			"BONUS RUNS COMPLETED", "BONUS RUNS ACED", "SPEEDRUNS COMPLETED", "HARDCORE RUNS COMPLETED", "TRACKS UNLOCKED" };
		foreach (string stat in stats) {
			Ui<UnityEngine.UI.Text> (statistics, "Centre/STATISTICS/" + stat + "/LABEL").text = stat;
			Ui<UnityEngine.UI.Text> (statistics, "Centre/STATISTICS/" + stat + "/STAT TEXT");
		}

		Transform runs = Node ("RunSelect", go.transform).transform;
		RunSelectScreen runSelect = runs.gameObject.AddComponent<RunSelectScreen> ();
		runSelect.stageText = Words (runs, "STAGE TEXT", "Stage");
		runSelect.runText = Words (runs, "RUN TEXT", "Run");
		Transform buttons = Ui<RectTransform> (runs, "Bottom-Left/RUNSELECT/BUTTONS").transform;
		SelectableMenuItem nextTrack = Item ("NEXT TRACK BUTTON", buttons, new Vector3 (-400f, -300f, 0f));
		nextTrack.onEntered.AddListener (() => AudioManager.audioManager.PlayNextTrack (true));
		nextTrack.onEntered.AddListener (runSelect.DisplayCurrentTrackName);
		Ui<UnityEngine.UI.Text> (buttons, "NEXT TRACK BUTTON/NEXT TRACK TEXT");
		SelectableMenuItem playlist = Item ("TOGGLE AUDIO SETTING BUTTON", buttons, new Vector3 (-400f, -400f, 0f));
		playlist.onEntered.AddListener (() => AudioManager.audioManager.ToggleAudioSetting ());
		playlist.onEntered.AddListener (runSelect.ToggledPlaylistSetting);
		Words (runs, "Bottom-Left/RUNSELECT/BUTTONS/TOGGLE AUDIO SETTING BUTTON/TOGGLE TEXT", "Shuffle");
		Transform marker = Ui<Animator> (runs, "HOPIKO MARKER").transform;
		marker.gameObject.AddComponent<RectTransform> ();
		for (int i = 1; i <= 7; i++) { Ui<UnityEngine.UI.Image> (marker, "HOPIKO LAYER " + i); }
		foreach (System.Reflection.FieldInfo field in typeof (RunSelectScreen).GetFields ()) {
			if (field.FieldType == typeof (UnityEngine.UI.Image) || field.FieldType == typeof (UnityEngine.UI.Text) || field.FieldType == typeof (RectTransform)) {
				field.SetValue (runSelect, Node (field.Name, runs).AddComponent (field.FieldType));
			}
		}
		runSelect.gameboyIcon.transform.SetParent (runSelect.gameboyDetails.transform, false);
		for (int i = 0; i < DeveloperSettings.numberOfRunsPerStage; i++) {
			RunSelectScreen.RunItem run = new RunSelectScreen.RunItem ();
			run.item = Item ("RUN " + (i + 1), runs, new Vector3 ((i % 5) * 100f, -(i / 5) * 100f, 0f));
			run.item.transform.Find ("LABEL").gameObject.SetActive (false);
			run.completeImage = Ui<UnityEngine.UI.Image> (run.item.transform, "COMPLETE");
			run.parredImage = Ui<UnityEngine.UI.Image> (run.item.transform, "PARRED");
			run.gameboyImage = Ui<UnityEngine.UI.Image> (run.item.transform, "GAMEBOY");
			run.lockImage = Ui<UnityEngine.UI.Image> (run.item.transform, "LOCK/IMAGE");
			run.lockImage.transform.parent.gameObject.AddComponent<Animator> ();
			run.number = Ui<UnityEngine.UI.Text> (run.item.transform, "NUMBER");
			run.number.text = (i + 1).ToString ();
			runSelect.runItems.Add (run);
		}

		HopikoMenu menu = go.AddComponent<HopikoMenu> ();
		menu.runSelect = runSelect;
		menu.stageItems = new SelectableMenuItem[DeveloperSettings.numberOfStages + 1];
		for (int i = 0; i < menu.stageItems.Length; i++) { menu.stageItems[i] = Item ("STAGE " + i, stages, new Vector3 (i * 100f, 0f, 0f)); }
		menu.demoItems = new SelectableMenuItem[DeveloperSettings.demoRuns.Length];
		for (int i = 0; i < menu.demoItems.Length; i++) {
			Vector2 run = DeveloperSettings.demoRuns[i];
			menu.demoItems[i] = Item (run.x == 0 ? "TUTORIAL" : "STAGE " + run.x + " RUN " + run.y, demo, new Vector3 (0f, -i * 100f, 0f));
		}
		// HopikoMenu opens the screen an item is named after: both home screens lead to settings and statistics
		foreach (Transform home in new[] { stages, demo }) {
			Item ("Settings", home, new Vector3 (300f, -400f, 0f));
			Item ("Statistics", home, new Vector3 (400f, -400f, 0f));
		}
	}
}
