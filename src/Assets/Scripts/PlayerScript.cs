/*
 * Runs the player character as a Unity MonoBehaviour. Each frame it reads mouse, stick, shoulder
 * and trigger input, aims an arrow, and launches the body from the platform it is holding. While
 * airborne it casts rays in a fan to find a platform, then snaps onto it through a HingeJoint2D,
 * which restarts the land-and-jump cycle. Update runs PlayerManager (probing and auto-grab) before
 * InputManager (aiming and release), then pins the body to the grabbed object's current pose. Jump
 * state lives in fields such as jumpNumber, jumpMultiplier, grabbedObject and grabbedProperties,
 * and is mirrored into GameVars. A drift timer armed on each jump kills the player unless a
 * landing or a fast approach stops it, and death and level completion chain timed callbacks. Start
 * must run first, because it fetches the components and child transforms that most methods use
 * without null checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerScript : MonoBehaviour
{
	// Joint
	private HingeJoint2D mHingeJoint2D;

	// Components
	private PlayerBody playerBody;
    /// <summary>
    /// Disabled on win and on death so the body stops colliding. Start and every landing also
    /// switch the box collider off, and a tap jump switches it back on after a delay.
    /// </summary>
    private CircleCollider2D circleCollider;
    private BoxCollider2D boxCollider;
	private CameraScript cameraScript;

	// Rigidbody 2D
	private Rigidbody2D rb;

	// Aiming
	private bool aiming = false;
	/// <summary>
	/// Written only through the AimAngle setter, which also rotates the arrow and re-runs
	/// CheckJumpAngle.
	/// </summary>
	private float aimAngle;
	/// <summary>
	/// Written through the AimDistance setter, which clamps it into a tiny range that is later
	/// scaled up to an arrow offset.
	/// </summary>
	private float aimDistance;
	private Transform aimingArrow;
	private Transform aimingArrowSprite;
	private tk2dSprite aimingArrowSpriteTK2D;
	private Renderer aimingArrowRenderer;

	private PlayerTrail playerTrail;
	private GameObject locator;
	/// <summary>
	/// Start multiplies this into playerSize, the grab reach, the probe lengths and
	/// GameVars.jumpBaseSpeed, so it scales every distance and speed together.
	/// </summary>
	private float gn = DeveloperSettings.goldenNumber;
	/// <summary>
	/// Platform hit by the longer forward probe in PlayerManager. While it is set and the body
	/// moves fast, the drift timer is held off.
	/// </summary>
	private PlatformProperties headingPlatform;
	/// <summary>
	/// Platform hit by the shorter forward probe. It flags the goal and triggers the spin-landing
	/// animation once per approach.
	/// </summary>
	private PlatformProperties headingPlatformSpin;
	/// <summary>
	/// Every grab-probe hit that carries PlatformProperties overwrites this, not only a real grab,
	/// so between landings it can name a platform that was seen but not grabbed.
	/// </summary>
	private PlatformProperties grabbingPlatform;
	private Transform myTransform;
	private float bodyY = 0.12f;
	/// <summary>
	/// Grab sets this to "top" or "bottom". JumpAtAngle uses it to pick a forced tap angle, and
	/// Grab compares it with the platform's deathSides.
	/// </summary>
	private string landedSide;

	/// <summary>
	/// Non-null exactly while the player is attached. Update, StartJump, AttemptJump and the grab
	/// probe all branch on it.
	/// </summary>
	[HideInInspector] public GameObject grabbedObject; // Grabbed object
	public PlatformProperties grabbedProperties;
	/// <summary>
	/// Grab skips the whole landing when handed this same object again.
	/// </summary>
	[HideInInspector] public GameObject lastGrabbedObject; // Grabbed object

	/// <summary>
	/// Copied from the platform on landing and cleared on jump. While true, both aiming and jumping
	/// use the body's facing instead of the input angle.
	/// </summary>
	private bool lockJumpAngle = false;
	
	/// <summary>
	/// Scaled by gn in Start before grabReach is derived from it. It also sets how far from the
	/// platform center Grab places the body.
	/// </summary>
	private float playerSize = 8f;

	// PROPERTIES
	private int grabResolution = 15; // grab resolution

	private bool playerActive = true;
	/// <summary>
	/// Step added per jump. ResetJumpMultiplier starts at 1 - 0.25 = 0.75, so successive jumps use
	/// 1.0, 1.25, then 1.5, which is capped to 1.4.
	/// </summary>
	private float increaseJumpMultiplierBy = 0.25f;

	private float jumpMultiplier = 0.75f;
	private int jumpSoundNumber = 1;

	/// <summary>
	/// Stays true through the spawn landing so that landing makes no dust or sound.
	/// </summary>
	private bool firstGrab = true;

	private GameObject body;

	/// <summary>
	/// True from spawn until DisableMarioTime fires spawnDelay + marioKartTime later. A jump inside
	/// that window is forced to the maximum multiplier.
	/// </summary>
	private bool isMarioKartStart = true;
	private float marioKartTime = 450f;
	private bool playerCanGrab = true;
	/// <summary>
	/// Set by Punch. While it is true, Die does nothing.
	/// </summary>
	private bool godMode = false;
	private bool godModeWarp = false;
	/// <summary>
	/// While true, PlayerManager resets the body rotation to lastAngle every airborne frame. Punch
	/// clears it so the iTween rotation is not overwritten.
	/// </summary>
	private bool canForceRotation = true;
	/// <summary>
	/// Start computes it as playerSize + 8 * gn, and the grab probe multiplies it by 2.45 until the
	/// first landing.
	/// </summary>
	private float grabReach; // Length of the arm of the stick used to reach for objects.
	private float maxJumpMultiplier = 1.4f;

	/// <summary>
	/// Lets autoGrab platforms be caught even when canBeGrabbed is false, provided they have no
	/// color and noAutoGrab is off.
	/// </summary>
	private bool canAutoGrab = true;
	/// <summary>
	/// True until StartPlayer or PlayerSpawnPop runs. Until then Die returns early and the grab
	/// probe does not run.
	/// </summary>
	public bool isInInit = true;
	/// <summary>
	/// Grab clears it and Jump sets it again. The AimDistance setter uses it to tell an attached
	/// player from a flying one.
	/// </summary>
	private bool canGrab = true;
	/// <summary>
	/// Allows one squat per landing. StartJump clears it, and AttemptJump or CancelJump re-arm it.
	/// </summary>
	private bool canSquat = true;
	private bool canHitPortal = true;

	/// <summary>
	/// Widens the grab probe 2.45 times until the first landing and suppresses landing dust before
	/// then.
	/// </summary>
	private bool notGrabbedYet = true;

	/// <summary>
	/// Position in the current jump chain. Values above 3 switch to tracer colors, special
	/// animations and extra dust. It is forced to 6 for maximum-power jumps and reset to 1 by
	/// ResetJumpMultiplier.
	/// </summary>
	private int jumpNumber = 1;

	/// <summary>
	/// World position from the previous PlayerManager pass. Grab uses it to estimate the approach
	/// direction, and Jump zeroes it.
	/// </summary>
	private Vector2 playerPos;

	public bool onDrifter = false;

	private bool statusDancing = true;

	/// <summary>
	/// True for a delay of 250 after each landing, then cleared by ResetJustGrabbed.
	/// </summary>
	private bool justGrabbed = false;

	private bool specialJump = false;

	/// <summary>
	/// Holds the timers of the end-of-level sequence so Skip can cancel them all at once.
	/// </summary>
	private List<Timer> timerList = new List<Timer>();

	private Color specialTrailColor = ColorSchemes.colorSchemes.GetColor("tracer");
	private Color normalTrailColor = ColorSchemes.colorSchemes.GetColor("lightDust");

	private Color specialParticleColor = ColorSchemes.colorSchemes.GetColor("tracer");
	private Color normalParticleColor = ColorSchemes.colorSchemes.GetColor("lightDust");
	private Color bgParticleColor = ColorSchemes.colorSchemes.GetColor("lightDust");

	/// <summary>
	/// Body rotation held during flight. Jump stores angle - 90, which equals the angle + 270 it
	/// assigns to eulerAngles, modulo 360.
	/// </summary>
	private float lastAngle;
	private bool hasJumped = false;
	private float totalSpeed;

	private bool headingForSomething = false;

	private bool dontDriftDie = false;
	/// <summary>
	/// Filled by CheckJumpAngle. Jump treats a true value as a bad jump.
	/// </summary>
	private bool hasInvalidJumpAngle = false;
	private bool hasVisibleJumpAngle = false;

	private string jumpAnimation;

	/// <summary>
	/// Jump speed is this × GameVars.jumpBaseSpeed (10 * gn) × jumpMultiplier. For example, 56 ×
	/// jumpBaseSpeed × 1.0 on the first jump of a chain.
	/// </summary>
	private float startJumpSpeed = 56.0f;

	private int lastJump = 0;
	private int jumpCount = 0;
	/// <summary>
	/// Eased offset of the arrow sprite. Setters write Actual, and PlayerManager steps the ease by
	/// 0.1 and reads Eased every frame.
	/// </summary>
	private Ease AimingArrowDistance = new Ease(0);
	private float aimingArrowDistanceAmount = 5;
	/// <summary>
	/// Null whenever no drift countdown is pending. PlayerManager tests for null to decide whether
	/// to start a new one.
	/// </summary>
	private Timer driftTimer;
	/// <summary>
	/// Created at each landing and cancelled by the next jump. The multiplier therefore resets only
	/// if the player stays put longer than its delay.
	/// </summary>
	private Timer jumpMultiplierTimer;
	/// <summary>
	/// Non-null after KillPlayer. JumpAtAngle treats a pending value as a request to restart the
	/// run.
	/// </summary>
	private Timer deathUITimer;

	public bool isDead = false;
	public bool completed = false;
	public bool hitEndPoint = false;

	/// <summary>
	/// Start sets it to 75 * gn. It is the reach of the drift-control probe and the length of the
	/// spin probe's drawn debug line.
	/// </summary>
	private float aimingCheckAmount; // Distance of bar
	/// <summary>
	/// Start sets it to 40 * gn. It is the actual cast distance of the spin probe.
	/// </summary>
	private float aimingFlipAmount; // Distance of bar
	 
	/// <summary>
	/// Side offset of the body relative to the grabbed object: 0 on top, 180 underneath, or the
	/// platform's landingAngle. PlayerManager adds it to the object's rotation every frame.
	/// </summary>
	private float grabAngle = 0f;

	private bool inDoubleTapMode = false;

	private bool canCollideGrab = true;
	/// <summary>
	/// Set on a press without drag or stick tilt. Tap jumps ignore the aimed angle, get doubled
	/// velocity and can pass the blocked-jump check.
	/// </summary>
	private bool isTap = false;

	private bool superJump = false;

	/// <summary>
	/// The first real landing fires the spawn delegate, broadcasts OnLevelStart and emits the spawn
	/// particles.
	/// </summary>
	private bool hadFirstGrab = false;

	private bool headingForGoal;
	private bool headingForLanding;

	public bool blockJump = false;

	/// <summary>
	/// Opened by PunchStage2 and closed by PunchStage4 or by the StartJump that triggers Skip.
	/// </summary>
	private bool canSkip = false;

	private AudioObject reverseSound;
    private AudioObject windUpSound;

	private Transform trailParticles;

	private ParticleSystem trailSystem;
	private ParticleSystem trailSystem2;
	private ParticleSystem trailSystem3;

	public Action onPlayerJump;

	private bool statusGrabbing;
	private bool statusAiming;


	/// <summary>
	/// Jump sets it to 1. The next PlayerManager pass raises it to 2 and the pass after that
	/// returns it to 0, so IsJumpFrame is true for one frame.
	/// </summary>
	private int jumpFrameNumber = 0;
	private bool hasSkipped;

	private bool hasDied;
	/// <summary>
	/// Offset of the player from the grabbed object at landing. Update rotates it by the object's
	/// rotation since then, stored in grabRotation.
	/// </summary>
	private Vector3 grabPos;
	private float grabRotation;
	private bool isReplayPlayer;
	/// <summary>
	/// False until StartPlayer. AttemptJump requires it before a grab can be released.
	/// </summary>
	private bool canJump = false;

	public GameObject pixelSprite;
	public bool blastGate;
	private GameObject lockOnGameObject;
	private Transform lockOnTransform;

	public bool fastDrifter;
	/// <summary>
	/// Stays false until a delay of 750 after the spawn particles, so the arrow cannot appear
	/// during spawning.
	/// </summary>
	private bool canShowArrow;
	public bool onRocket = false;
	private float lockOnAngle;
	/// <summary>
	/// lockOnFrames must exceed this before a lock is declared. A lock is dropped once
	/// lockOffFrames exceeds lockOffFrameCount.
	/// </summary>
	private float lockOnFrameCount = 5;
	private float fullLockOnCount = 15;
	private float lockOffFrameCount = 1;
	private Transform lockOnObject;
	private Vector2 lockOnOffPos;
	private Vector2 lockOnOffset;
	private bool hasLockedOn;
	/// <summary>
	/// Start copies it from HopikoMenu.menu.GameplayUIAllowed. While it is false, CheckForLockOn
	/// returns immediately.
	/// </summary>
	private bool lockOnEnabled = true;
	private float lockOnFrames = 0f;
	private float lockOffFrames = 0f;

	/// <summary>
	/// Origin of the aim vector: the mouse position for mouse or button presses, and zero for the
	/// stick.
	/// </summary>
	private Vector2 startTouch = -Vector2.one;
	private bool joypadStartAiming;
	private bool usingJoypad = false;
	private bool joypadCanJump;
	private bool joypadReachedThreshold;
	private float joypadJumpAngle;
	/// <summary>
	/// The stick arms a jump at a rounded magnitude of 0.9 or more and fires when it falls back
	/// below joypadJumpAt. The gap stops jitter from firing early.
	/// </summary>
	private float joypadThreshold = 0.9f;
	private float joypadJumpAt = 0.88f;

	/// <summary>
	/// Hysteresis flags. A trigger counts as down above 0.9 and as released only below 0.8.
	/// </summary>
	private bool leftTriggerHasBeenDown;
	private bool rightTriggerHasBeenDown;
	private bool controllerPressed = false;
	/// <summary>
	/// Stick magnitude from the previous frame, used to detect the stick falling back toward
	/// center.
	/// </summary>
	private float controllerPower = 0;
	private bool visibleLockOn = true;

	// Mouse
	private Vector2 mouseTracker = Vector2.zero;
	/// <summary>
	/// Timer that blinks the arrow. Jump and AttemptJump cancel it so the arrow does not reappear
	/// after release.
	/// </summary>
	private Timer arrowFlashTimer;

	/// <summary>
	/// Secondary stick value copied out every frame for other code to read.
	/// </summary>
	public Vector2 lookAround = Vector2.zero;

	/// <summary>
	/// Index 0 holds this frame's position and index 1 the previous one. PlayerManager shifts them
	/// at the end of each pass.
	/// </summary>
	private Vector2[] previousPlayerPositions = new Vector2[2];

	/// <summary>
	/// Spawns a tracer-colored sprite at a quarter alpha on the player, randomly rotated and scaled
	/// to 75, and destroys it after 0.1 seconds.
	/// </summary>
	private void JumpPop(Vector2 pos)
	{
		Color tracerColor = ColorSchemes.colorSchemes.GetColor("tracer");
		tracerColor.a = 0.25f;

		GameObject bubble = Instantiate(pixelSprite);
		bubble.transform.position = myTransform.position;
		bubble.GetComponent<tk2dSprite>().color = tracerColor;
		
		Helpers.TransformRotation(bubble.transform, Helpers.RandomAngle());

		Vector3 newScale = new Vector3(50f, 50f, 50f) * 1.5f;
		bubble.transform.localScale = newScale;

		Destroy(bubble, 0.1f);
	}

	private void DeathPop()
	{
		Color tracerColor = ColorSchemes.colorSchemes.GetColor("warp");
		tracerColor.a = 0.35f;

		GameObject bubble = Instantiate(pixelSprite);

		float randomAngle = Helpers.RandomAngle();
		// The int overload of Random.Range excludes the upper bound, so the offset is 0, 1 or 2
		// units in a random direction.
		float randomDistance = UnityEngine.Random.Range(0, 3);

		Vector2 randomPos = Helpers.GetPower(randomAngle, randomDistance);

		bubble.transform.position = myTransform.position + (Vector3)randomPos;
		bubble.GetComponent<tk2dSprite>().color = tracerColor;
		
		Helpers.TransformRotation(bubble.transform, Helpers.RandomAngle());

		Vector3 newScale = new Vector3(100f, 100f, 100f) * 1.5f;
		bubble.transform.localScale = newScale;

		Destroy(bubble, 0.1f);
	}

	private void ShowBloom()
	{
	}



	private void RemoveGrabPoint()
	{

	}

	/// <summary>
	/// Storing false also calls EndGrab, so callers should clear grabbing only through this method.
	/// </summary>
	private void SetGrab(bool cond)
	{
		canGrab = cond;

		if (!cond)
			EndGrab();
	}

	private void SetGrabTrue()
	{
		SetGrab(true);
	}

	/// <summary>
	/// Emits five jumping particles whose alpha ranges from 0.2 to 0.4. Once jumpNumber passes 3
	/// they switch from dust to tracer color.
	/// </summary>
	private void JumpDust(float angle)
	{
		string colName = "lightDust";

		if(jumpNumber > 3)
			colName = "tracer";

		Color col1 = ColorSchemes.colorSchemes.GetColor(colName);
		col1.a = 0.2f;

		Color col2 = ColorSchemes.colorSchemes.GetColor(colName);
		col2.a = 0.4f;

		ParticleManager.particleManager.jumpingParticles.Emit(5, myTransform.position, myTransform.eulerAngles, col1, col2);
		
	}

	/// <summary>
	/// Like JumpDust, but emits six landing particles with alpha from 0.1 to 0.5.
	/// </summary>
	private void Dust()
	{
		string colName = "lightDust";

		if(jumpNumber > 3)
			colName = "tracer";

		Color col1 = ColorSchemes.colorSchemes.GetColor(colName);
		col1.a = 0.1f;

		Color col2 = ColorSchemes.colorSchemes.GetColor(colName);
		col2.a = 0.5f;

		ParticleManager.particleManager.landingParticles.Emit(6, myTransform.position, myTransform.eulerAngles, col1, col2);
		
	}

	private void MakeTracer()
	{

	}

	private void RemoveTimers()
	{

	}

	private void AwesomeText()
	{

	}

	/// <summary>
	/// Does nothing after death. Otherwise it cancels the drift countdown, runs the Punch ending
	/// and turns both colliders off so nothing else can hit the player.
	/// </summary>
	public void LevelWin()
	{
		if(isDead)
			return;
		
		StopDriftTimer();
		Level.level.CurrentCamera.Shake();
		ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);
		Punch();
		cameraScript.DoQuickShake();
		completed = true;
		blastGate = false;
		Level.level.CurrentLevelObject.BroadcastMessage("OnLevelComplete", SendMessageOptions.DontRequireReceiver);
		circleCollider.enabled = false;
		boxCollider.enabled = false;
		
	}

	/// <summary>
	/// Adds one step and caps the result. Each call also republishes the value to
	/// GameVars.jumpMultiplier for other systems.
	/// </summary>
	private void IncreaseJumpMultiplier()
	{
		jumpMultiplier += increaseJumpMultiplierBy;

		if (jumpMultiplier > maxJumpMultiplier)
		{
			jumpMultiplier = maxJumpMultiplier;
		}

		GameVars.jumpMultiplier = jumpMultiplier;
	}

	/// <summary>
	/// Same maximum state as SetMaxJump, but it scales the current velocity by 1.5 instead of 2.
	/// </summary>
	private void SetBlastBarrel()
	{
		jumpMultiplier = maxJumpMultiplier;
		GameVars.jumpMultiplier = jumpMultiplier;
		jumpNumber = 6;

		rb.velocity *= 1.5f;
	}

	public void SetBlastGate()
	{
		SetMaxJump();

		blastGate = true;
	}

	/// <summary>
	/// Jumps to the top of the chain: the capped multiplier and jumpNumber 6, so later jumps stay
	/// special. It doubles the current velocity.
	/// </summary>
	public void SetMaxJump()
	{
		jumpMultiplier = maxJumpMultiplier;
		GameVars.jumpMultiplier = jumpMultiplier;
		jumpNumber = 6;

		rb.velocity *= 2;
	}


	public float GetJumpMultiplier()
	{
		return jumpMultiplier;
	}

	/// <summary>
	/// Emits landing dust twice and plays a random bad-jump clip.
	/// </summary>
	private void BadJump()
	{
		Dust();
		Dust();
		AudioManager.PlayClip("badJump0", 3, false, true);
	}


	public void JumpForReplay()
	{
		// Replays a jump along the body's current local z rotation, as a normal valid jump.
		Jump(myTransform.localEulerAngles.z, false, false);

	}

	/// <summary>
	/// Scheduled after a tap jump. It restores the box collider only if the player has not landed
	/// since, because landing clears grabbedProperties.
	/// </summary>
	private void EnableBoxCollider()
	{
		if(!grabbedProperties)
			boxCollider.enabled = true;
	}

	/// <summary>
	/// Launches the player from the grabbed platform. It detaches the hinge, updates the chain
	/// counters and multiplier, picks sound and animation, sets velocity from the angle, kicks the
	/// platform back, then refreshes trail colors. The hinge-dependent part runs only after the
	/// game has started.
	/// </summary>
	private void Jump(float angle, bool jumpIsTap, bool invalid)
	{
		if(isDead || Level.level.LevelCompleted)
			return;

		Vector2 pos = myTransform.localPosition;

		// An invalid jump shows the stand pose and bad-jump effects before the blocking checks
		// run.
		if(invalid)
		{
			playerBody.PlayAnimation("stand");
			BadJump();
		}

		if (GameVars.hasStarted)
		{
			// Blocked or invalid jumps end here with a sound, except taps, which carry on into the
			// launch code.
			if (blockJump || invalid)
			{
				if (!isTap)
				{
					AudioManager.PlayClip("badJump0", 3, false, true);
					return;
				}
			}
		}

		// A missing hinge skips the launch but still updates the trail colors below.
		if (GameVars.hasStarted && mHingeJoint2D != null)
		{
			playerBody.PlayAnimation("stand");
			jumpCount++;

			Level.level.playerJumpNumber = jumpCount;

			if(Level.level.onPlayerJumpDelegate != null)
				Level.level.onPlayerJumpDelegate();

			if(isTap)
			{
				Color col1 = ColorSchemes.colorSchemes.GetColor("tracer");
				col1.a = 0.5f;

				Color col2 = ColorSchemes.colorSchemes.GetColor("tracer");
				col2.a = 0.6f;

				ParticleManager.particleManager.blasterParticles.Emit(5, myTransform.position, myTransform.eulerAngles, col1, col2);
				AudioManager.PlayClip("playerBlast0" + UnityEngine.Random.Range(1, 3));
			}

			// Hides the arrow and stops its blinking so it cannot reappear mid-flight.
			aimingArrowRenderer.enabled = false;

			if(arrowFlashTimer != null)
				arrowFlashTimer.Cancel();

			jumpFrameNumber = 1;

			// Disabling the joint and clearing its body is what frees the player from the platform
			// before velocity is applied.
			mHingeJoint2D.enabled = false;
			mHingeJoint2D.connectedBody = null;
			AimingArrowDistance.Actual = 0;
			playerPos = Vector2.zero;
			justGrabbed = false;

			if(invalid)
			{
				BadJump();
			}

			if(!isDead && !invalid)
			{
				StartDriftTimer();

				if(jumpMultiplierTimer != null)
					jumpMultiplierTimer.Cancel();

				// Jumps during the start window, taps and jumps off a rocket go out at full power.
				if(isMarioKartStart || isTap || grabbingPlatform.isRocket)
				{
					jumpNumber = 6;
					jumpMultiplier = maxJumpMultiplier;
					GameVars.jumpMultiplier = jumpMultiplier;
				}

				bool isBlastBarrel = GameVars.inBlastBarrel;

				if(!invalid)
				{
					// The sound level is jumpNumber capped at 3, and the variant is random (1 to
					// 3) only at level 3. For example, jumpNumber 2 plays "jump0201" and
					// jumpNumber 5 plays "jump0301" to "jump0303".
					int jumpVal = jumpNumber;

					if(jumpVal > 3)
						jumpVal = 3;

					int jumpSoundNumber = UnityEngine.Random.Range(1, 4);

					if(jumpVal < 3)
					{
						jumpSoundNumber = 1;
					}

					if(GameVars.inBlastBarrel)
						AudioManager.PlayClip("blastBarrel0", 3, false, true);
					else
						AudioManager.PlayClip("jump0" + jumpVal + "0" + jumpSoundNumber, false, true);
				}
				else
				{
					AudioManager.PlayClip("invalidJump0", 4, false, true);
				}
				

				// The overrides below run in order, so onDrifter's 4 replaces a tap's 6 when both
				// apply.
				jumpNumber += 1;

				if(grabbedProperties && grabbedProperties.hasJumpMultiplier == true)
					jumpNumber = 4;

				if(isTap)
				{
					jumpNumber = 6;
					specialJump = true;
					TimerManager.CreateTimer(EnableBoxCollider, 50);
				}

				if(onDrifter)
					jumpNumber = 4;

				// Runs after the jumpNumber overrides. From the reset value 0.75, the first jump
				// of a chain leaves at 1.0.
				IncreaseJumpMultiplier();

				

				if(grabbedProperties)
					specialJump = grabbedProperties.specialJump || isTap;

				if(jumpNumber < 3)
				{
					jumpAnimation = "jump0" + UnityEngine.Random.Range(1, 4).ToString();
				}
				else
				{
					jumpAnimation = "specialJump0" + UnityEngine.Random.Range(1, 3).ToString();

					// Range(1, 4) yields 1 to 3, so floating text appears on roughly a third of
					// special jumps.
					if(UnityEngine.Random.Range(1, 4) == 3)
					{
						FloatingTextPool.floatingText.Emit(myTransform.position + (myTransform.up * 2f), Vector3.zero, ColorSchemes.colorSchemes.GetColor("tracer"), "Jump" + (UnityEngine.Random.Range(1, 5)), 128);
					}

				}

				playerBody.PlayAnimation(jumpAnimation);

				// Releases the platform's back-reference to the player.
				if(grabbingPlatform)
				{
					grabbingPlatform.GrabbedObject = null;
				}



				float jumpSpeed = startJumpSpeed;
				float speed = (jumpSpeed * GameVars.jumpBaseSpeed) * (jumpMultiplier);

				if(onPlayerJump != null)
					onPlayerJump();

				// Fix
				if(grabbedProperties)
				{
					// A per-platform factor. For example, 1.5 on a platform turns a base speed S
					// into 1.5 × S.
					speed *= grabbedProperties.jumpMultiplier;
				}

				if(isTap)
				{
					superJump = true;
				}
				else
				{
					superJump = false;
				}

				Vector2 force = Helpers.GetPower(angle, speed);

				SetVisible(true);

				// Faces the body along the launch. An angle of 90 gives z = 360 ≡ 0, and lastAngle
				// becomes 0, which PlayerManager keeps applying during flight.
				float newAngle = angle + 180;
				myTransform.eulerAngles = new Vector3(0, 0, newAngle + 90);

				lastAngle = angle - 90f;
				hasJumped = true;

				// The base velocity is set before the tap doubling and the blast-barrel boost
				// multiply it.
				rb.velocity = force;

				if(isTap)
				{
					rb.velocity *= 2;
				}

				// test overdrive
				if(isBlastBarrel)
				{
					SetBlastBarrel();
				}

				if(grabbedObject)
				{
					// Pushes the grabbed object the opposite way with speed × 54 as the force,
					// unless the platform sets noKickback.
					if((!grabbedProperties || grabbedProperties.noKickback == false))
					{
						Vector2 ret = Helpers.GetPower(angle + 180f, speed) * 54f;
						grabbedObject.GetComponent<Rigidbody2D>().AddForce(ret);
					}
				}

				rb.freezeRotation = false;

				SetGrabTrue();

				// Special jumps add a pop and a second burst of jump dust on top of the normal
				// dust below.
				if(jumpNumber > 3)
				{
					JumpPop(pos);
					JumpDust(angle);
				}

				if(!grabbedProperties || grabbedProperties.noJumpDust == false)
				{
					JumpDust(angle);
					Dust();
				}

				cameraScript.cameraWeightObject = null;

				SetGrab(true);

				grabbedObject = null;

				lockJumpAngle = false;

				onRocket = false;

				ResetLockOn();
			}

			// Runs even when the launch block was skipped, so after any started jump with a hinge
			// the platform data is gone.
			grabbedProperties = null;
		}

		playerTrail.StartJump(jumpNumber);

		// Chains above 3 tint the first two trail systems with the special color. The third always
		// uses the background color.
		if(jumpNumber > 3)
		{
			trailSystem.startColor = specialParticleColor;
			
			trailSystem2.startColor = specialParticleColor;
			
			trailSystem3.startColor = bgParticleColor;
		}
		else
		{
			trailSystem.startColor = normalParticleColor;
			
			trailSystem2.startColor = normalParticleColor;
			
			trailSystem3.startColor = bgParticleColor;
		}

		EnableTrails(true);
	}

	/// <summary>
	/// Gives the camera a landing nudge. The weight is 5% of the current speed, and the direction
	/// is the body facing + 90. On a rocket it adds a push of 20 opposite the rocket's local
	/// facing.
	/// </summary>
	private void CameraLand()
	{
		float weightModifier = rb.velocity.magnitude * 0.05f;
		float angle = myTransform.eulerAngles.z + 90f;
		bool onRocket = grabbingPlatform.isRocket;

		Vector2 rocketForce = Vector2.zero;

		if(onRocket)
		{
			float rocketAngle = grabbingPlatform.transform.localEulerAngles.z + 180f;
			float rocketAmount = 20f;
			rocketForce = Helpers.GetPower(rocketAngle, rocketAmount);
		}

		Level.level.CurrentCamera.CameraLand(angle, weightModifier, rocketForce);
	}

	private void RequestPos()
	{

	}

	private void RequestJump()
	{

	}

	private void EndGrab()
	{
	}

	private void PlayerPopLeave()
	{
	}

	private void ExplodePlayer()
	{
	}

	private void StopDeathTimer()
	{
	}

	/// <summary>
	/// Squashes the body to zero width and stretches it to 10 in y over 0.35 seconds.
	/// </summary>
	private void DriftDeathAnimation()
	{
		Vector3 deathDest = new Vector3(0f, 10f, 1f);

		iTween.ScaleTo(this.gameObject, iTween.Hash("time", 0.35f, "easeType", "easeOutQuad", "scale", deathDest));
	}

	/// <summary>
	/// Scales up to 3, spins toward 2000 degrees and hops up 6.2. After a 0.1 second delay it falls
	/// 62 over one second.
	/// </summary>
	private void MarioDeath()
	{
		Vector3 myPos = myTransform.localPosition;

		Vector3 deathDest = new Vector3(3f, 3f, 3f);
		Vector3 deathRotation = new Vector3(0, 0, 2000f);

		iTween.ScaleTo(this.gameObject, iTween.Hash("time", 0.35f, "easeType", "easeOutQuad", "scale", deathDest));
		iTween.RotateTo(this.gameObject, iTween.Hash("time", 2, "easeType", "easeOutQuad", "rotation", deathRotation));

		iTween.MoveTo(this.gameObject, iTween.Hash("time", 0.1f, "easeType", "easeInOutQuad", "x", myPos.x, "y", myPos.y + 6.2f));
		iTween.MoveTo(this.gameObject, iTween.Hash("delay", 0.1f, "time", 1, "easeType", "easeInQuad", "x", myPos.x, "y", myPos.y - 62f));
	}

	private void Drift()
	{
		Die(true, false);
	}

	private void Resume()
	{
	}

	/// <summary>
	/// Ignored in replay mode, for the replay player, during init, after completion, after death
	/// and while godMode is set. A drift death keeps its velocity, and other deaths stop the body
	/// dead.
	/// </summary>
	public void Die(bool isDriftDeath = false, bool isLaser = false)
	{
		if(Level.level.IsReplayMode || isReplayPlayer || this.isInInit || Level.level.LevelCompleted)
			return;

		if(!isDead)
		{
			if(!godMode)
			{
				if(DeveloperSettings.testingDeaths)
				{
					DeveloperSettings.deathsToTest -= 1;

					print(DeveloperSettings.deathsToTest);
				}

				cameraScript.DeathCam(myTransform.localPosition);

				// Lets any object in the level react to the death without requiring a receiver.
				Level.level.CurrentLevelObject.BroadcastMessage("OnPlayerDeath", SendMessageOptions.DontRequireReceiver);

				if(grabbedProperties != null)
					grabbedProperties.OnDeath();

				playerTrail.RemoveTrailObjects();
				DeathAnimation(isDriftDeath);
				if(isDriftDeath)
				{
					
				}
				else
				{
					rb.velocity = Vector2.zero;
				}

				AudioManager.PlayClip("death02");

				isDead = true;
				aimingArrowRenderer.enabled = false;
				InputController.PS4LightBar(Color.red);

				// With both colliders off the dead body cannot trigger further contacts.
				circleCollider.enabled = false;
				boxCollider.enabled = false;
			}
			
		}
	}

	private void ResumeAnimations()
	{
		iTween.Resume();
		GameVars.animationsPaused = false;
	}

	private void ShowDeathUI()
	{
		HopikoMenu.menu.CurrentMenuDisplay(false);
		DeathScreen.instance.Display(true);
	}

	/// <summary>
	/// Shared tail of both death kinds: shake, flash, rumble, sound and the matching animation. It
	/// then notifies the UI and level and schedules the death screen.
	/// </summary>
	private void KillPlayer(bool isDriftDeath = false)
	{
		Level.level.CurrentCamera.Shake();
		ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);
		RumbleController.rumble.Rumble(0.25f, 0.5f);

		AudioManager.PlayClip("death01");

		if(isDriftDeath)
		{
			DriftDeathAnimation();
		}
		else
		{
			Level.level.CurrentCamera.OnDeath();

			MarioDeath();
		}

		ParticleManager.particleManager.PlayAll();
		GameplayUI.gameplayUI.PlayerDied();
		Level.level.PlayerDied();

		// Stored so that a jump release during the wait can call CancelDeathUI and restart
		// instead.
		deathUITimer = TimerManager.CreateTimer(ShowDeathUI, 500);
	}

	/// <summary>
	/// Cancels the pending death screen and restarts the run through the level.
	/// </summary>
	private void CancelDeathUI()
	{
		deathUITimer.Cancel();
		Level.level.ResetRun();
	}

	private void PauseAnimations()
	{
		GameVars.animationsPaused = true;
		iTween.Pause();

		ParticleManager.particleManager.PauseAll();
	}

	/// <summary>
	/// A drift death goes straight to KillPlayer. Any other death freezes on the death pose, pauses
	/// tweens and particles, then resumes and kills after a delay of 250. The hinge is disabled on
	/// both paths.
	/// </summary>
	private void DeathAnimation(bool isDriftDeath = false)
	{
		StopDriftTimer();

		if(isDriftDeath)
		{
			KillPlayer(true);
		}
		else
		{
			DeathPop();

			rb.velocity = Vector2.zero;

			Helpers.TransformRotation(myTransform, 0);

			playerBody.PlayAnimation("death");

			PauseAnimations();

			TimerManager.CreateTimer(ResumeAnimations, 250);
			TimerManager.CreateTimer(() => KillPlayer(), 250);

		}
		mHingeJoint2D.enabled = false;
	}

	private void CorrectJumpPoint()
	{

	}

	private void ShowInbetween()
	{
	}

	private void Requestdeath()
	{

	}

	/// <summary>
	/// Safe to call with no timer pending. It always leaves driftTimer null, which PlayerManager
	/// relies on.
	/// </summary>
	private void StopDriftTimer()
	{

		if(driftTimer != null)
			driftTimer.Cancel();

		driftTimer = null;
	}

	/// <summary>
	/// Cancels any pending countdown first, so repeated starts never stack. A new countdown fires
	/// after 950.
	/// </summary>
	private void StartDriftTimer()
	{
		StopDriftTimer();
		driftTimer = TimerManager.CreateTimer(DriftDeath, 950);
	}

	/// <summary>
	/// While the game is not playing it re-arms itself instead of killing. Once the level is
	/// completed it does nothing.
	/// </summary>
	private void DriftDeath()
	{
		if(GameVars.isPlaying)
		{
			if(!completed)
			{
				if(dontDriftDie == false && hasDied == false)
				{
					hasDied = true;
				}

				Drift();
			}
		}
		else
		{
			StartDriftTimer();
		}
	}

	private void RequestSquat()
	{

	}

	private void Squat()
	{

	}

	private void RequestGrab()
	{

	}

	private void LandingSquash()
	{

	}

	/// <summary>
	/// Runs a delay of 750 after a landing unless a jump cancels it. It drops the multiplier back
	/// to 0.75 and the chain to 1.
	/// </summary>
	private void ResetJumpMultiplier()
	{
		jumpMultiplier = 1 - increaseJumpMultiplierBy;
		GameVars.jumpMultiplier = jumpMultiplier;

		jumpNumber = 1;
		jumpSoundNumber = UnityEngine.Random.Range(1, 4);
	}

	/// <summary>
	/// Attaches the player to a platform that a probe found. It computes a landing spot on the
	/// platform's top or bottom in the platform's unrotated frame, then connects the hinge and
	/// fires the landing effects. Objects without PlatformProperties, and the object grabbed last,
	/// are ignored.
	/// </summary>
	private void Grab(GameObject obj, Vector2 point)
	{
		if(completed || isDead)
			return;

		bool grabbedPlatformBefore = (lastGrabbedObject != null && lastGrabbedObject == obj);

		if(!grabbedPlatformBefore)
		{
			grabbedProperties = obj.GetComponent<PlatformProperties>();

			if(grabbedProperties == null)
				return;

			grabbingPlatform = grabbedProperties;

			// Platforms with a weight object make the camera lean toward it with the platform's
			// scale.
			if(grabbedProperties.weightObject != null)
			{
				cameraScript.cameraWeightObject = grabbedProperties.weightObject;
				cameraScript.cameraWeightAmount = grabbedProperties.weightScale;
			}

			playerTrail.EndJump();
			EnableTrails(false);

			CameraLand();

			superJump = false;

			lastGrabbedObject = obj;

			Vector2 lastPos = myTransform.localPosition;

			headingForLanding = false;

			if(Level.level.onPlayerLandDelegate != null)
				Level.level.onPlayerLandDelegate();

			Squat();
			playerBody.PlayAnimation("stand");

			notGrabbedYet = false;

			StopDriftTimer();
			// The chain survives only if the next jump comes before this timer resets it.
			jumpMultiplierTimer = TimerManager.CreateTimer(ResetJumpMultiplier, 750);

			// Freezing rotation keeps the hinge from spinning the body. Jump unfreezes it.
			rb.freezeRotation = true;
			canGrab = false;

			grabbedObject = obj;
			if(grabbingPlatform)
				grabbingPlatform.GrabbedObject = this.gameObject;

			float objAngle = (obj.transform.eulerAngles.z);

			Vector2 objPosition = new Vector2(myTransform.position.x, myTransform.position.y);

			// Rotates the hit point and the player around the platform center by minus its angle,
			// so the box extents below can be treated as axis-aligned.
			Vector2 rotatedPoint = Helpers.RotateAboutPoint(point, -objAngle, obj.transform.position);

			Vector2 rotatedFrom = Helpers.RotateAboutPoint(objPosition, -objAngle, obj.transform.position);

			Vector2 previousFrom = Vector2.zero;

			if(previousPlayerPositions.Length == 2)
			{
				previousFrom = Helpers.RotateAboutPoint(previousPlayerPositions[1], -objAngle, obj.transform.position);
			}

			Vector2 prevFrom;

			// Before the first landing there is no previous position, so prevFrom stays zero and
			// the approach correction below is skipped.
			if(hadFirstGrab)
			{
				prevFrom = Helpers.RotateAboutPoint(playerPos, -objAngle, obj.transform.position);
			}
			else
			{
				prevFrom = Vector2.zero;
			}

			Vector2 newPosition = new Vector2(rotatedPoint.x, rotatedPoint.y);

			float landingAngle = 0;

			BoxCollider2D platformBox = obj.GetComponent<BoxCollider2D>();

			if(platformBox != null)
			{
				// The usable width is 90% of the collider, or the platform's explicit shape when
				// one is set.
				float pWidth = (platformBox.size.x * 0.9f);
				float pHeight = (platformBox.size.y);
				Vector2 fromPos = obj.transform.position;

				if(grabbingPlatform && grabbingPlatform.shape != Vector2.zero)
				{
					pWidth = grabbingPlatform.shape.x;
					pHeight = grabbingPlatform.shape.y;
				}

				float minX = fromPos.x - (pWidth * 0.5f);
				float maxX = fromPos.x + (pWidth * 0.5f);

				float minY = fromPos.y - (pHeight * 0.5f);
				float maxY = fromPos.y + (pHeight * 0.5f);

				// Margin kept from each end so the body does not hang over the edge.
				float edge = playerSize + (2 * gn);

				landedSide = null;

				Vector2 calcHit = rotatedPoint;

				// Steps 50 units back along the approach line, from the previous position away
				// from the current one, to sample where the player came from.
				if (prevFrom != Vector2.zero)
				{
					float pAngle = Helpers.AngleOf(prevFrom, rotatedFrom) + 180;
					float pAmount = 50f;
					Vector2 calcAngle = Helpers.GetPower(pAngle, pAmount);

					prevFrom += calcAngle;

					calcHit = prevFrom;

				}

				bool onTop = calcHit.y < fromPos.y;

				// The array is created with two slots, so this test, which uses the position from
				// two frames back, sets the side.
				if (previousPlayerPositions.Length == 2)
				{
					Vector2 rFrom =  previousFrom;

					onTop = rFrom.y < fromPos.y;
				}

				// The side depends on whether the sampled position lies below the platform center
				// in y, in the unrotated frame. The body is placed pHeight × 0.8 + playerSize from
				// the center on that side.
				if(onTop)
				{
					landedSide = "top";
					landingAngle = 0;
					newPosition.y = fromPos.y - (((pHeight * 0.8f) + playerSize));
				}
				else
				{
					landedSide = "bottom";
					landingAngle = 180;
					newPosition.y = fromPos.y + (((pHeight * 0.8f) + playerSize));
				}

				if(grabbingPlatform)
				{
					grabbingPlatform.landedSide = landedSide;
				}

				// Clamps x into the usable span. For example, with a center of 0, pWidth 100 and
				// edge 20, x stays between -30 and 30.
				if(newPosition.x < minX + edge)
					newPosition.x	= minX + edge;

				if(newPosition.x > maxX - edge)
					newPosition.x	= maxX - edge;

				// A general forced point replaces the computed spot. A side-specific forced point
				// below overrides it in turn, because it is applied later.
				if(grabbingPlatform && grabbingPlatform.forceLandingPoint != Vector2.zero)
				{
					Vector2 forcedPoint = grabbingPlatform.forceLandingPoint;

					Vector2 totalForcedPoint = forcedPoint + fromPos;

					newPosition = totalForcedPoint;
				}

				if(grabbingPlatform)
				{
					if(landedSide == "top" && grabbingPlatform.forcedTopLandingPoint != Vector2.zero)
					{
						Vector2 forcedPoint = grabbingPlatform.forcedTopLandingPoint;

						Vector2 totalForcedPoint = fromPos + forcedPoint;

						newPosition = totalForcedPoint;
					}

					if(landedSide == "bottom" && grabbingPlatform.forcedBottomLandingPoint != Vector2.zero)
					{
						Vector2 forcedPoint = grabbingPlatform.forcedBottomLandingPoint;

						Vector2 totalForcedPoint = fromPos + forcedPoint;

						newPosition = totalForcedPoint;
					}

					if(grabbingPlatform.hasLandingAngle)
					{
						landingAngle = grabbingPlatform.landingAngle;
					}
				}

				
				grabAngle = landingAngle;

				justGrabbed = true;

				TimerManager.CreateTimer(ResetJustGrabbed, 250);

				// Rotates the spot back by the platform angle into placement space and moves the
				// player there.
				Vector2 resultPosition = Helpers.RotateAboutPoint(newPosition, objAngle, obj.transform.localPosition);

				gameObject.transform.localPosition = new Vector3(resultPosition.x, resultPosition.y, gameObject.transform.localPosition.z);


				// The anchor is the offset from the platform, unrotated, so the hinge holds the
				// same spot as the platform turns.
				Vector2 connectedAnchor = resultPosition - new Vector2(obj.transform.position.x, obj.transform.position.y);

				Vector2 connectedAnchorResult = Helpers.RotateAboutPoint(connectedAnchor, -objAngle, new Vector2(0, 0));

				mHingeJoint2D.connectedAnchor = connectedAnchorResult;

				// In replay mode the hinge stays off and the Update repositioning alone holds the
				// player.
				if(!Level.level.IsReplayMode)
					mHingeJoint2D.enabled = true;

				// A landing faster than 10 replaces the velocity with a fixed 75 pointing back
				// against the incoming direction.
				if(rb.velocity.magnitude > 10f)
				{
					float ang = Helpers.AngleOf(rb.velocity) + 180f;
					float pow = 75;

					Vector2 newAngle = Helpers.GetPower(ang, pow);

					rb.velocity = newAngle;
				}

				Rigidbody2D rbBody = obj.GetComponent<Rigidbody2D>();

				mHingeJoint2D.connectedBody = rbBody;

				if(grabbingPlatform && grabbingPlatform.playerInvisible == true)
				{
					SetVisible(false);
				}

				// Before the game starts, the land callback waits for a delay of 750.
				if(GameVars.hasStarted)
					OnLand();
				else
					TimerManager.CreateTimer(OnLand, 750);

				myTransform.eulerAngles = new Vector3(0, 0, grabAngle + obj.transform.eulerAngles.z + 180f);

				// Landing on a side listed in deathSides kills the player at once.
				if(grabbingPlatform && grabbingPlatform.deathSides.Length > 0)
				{
					for(int i = 0; i < grabbingPlatform.deathSides.Length; i++)
					{
						if(grabbingPlatform.deathSides[i] == landedSide)
						{
							Die();
							break;
						}
					}
				}

				GridParticles.instance.Land(myTransform.localPosition, myTransform.eulerAngles.z);

				if(!notGrabbedYet)
				{
					if(!grabbingPlatform || grabbingPlatform.noLandingDust == false)
					{
						if(!firstGrab)
						{
							Dust();
						}
					}
				}

				firstGrab = false;

				boxCollider.enabled = false;

				if (grabbingPlatform.lockJumpAngle)
				{
					lockJumpAngle = true;
				}

				// Captures the offset and rotation that Update uses to keep the player fixed to
				// the platform as it moves.
				grabPos = myTransform.localPosition - obj.transform.localPosition;
				grabRotation = obj.transform.localEulerAngles.z;

				grabbingPlatform.OnEnter();
				blastGate = false;

				if(grabbedProperties.isRocket == true)
				{
					onRocket = true;
				}
			}

			// Only the first successful landing announces the level start and spawn.
			if(!hadFirstGrab)
			{
				if(Level.level.playerSpawnDelegate != null)
					Level.level.playerSpawnDelegate();

				Level.level.CurrentLevelObject.BroadcastMessage("OnLevelStart", SendMessageOptions.DontRequireReceiver);
				SpawnParticles();
			}

			// The landing sound and squash need both the dust and sound flags on the platform, and
			// never play for the spawn landing.
			if(!notGrabbedYet)
			{
				if(!grabbingPlatform || grabbingPlatform.noLandingDust == false)
				{
					if(!grabbingPlatform || grabbingPlatform.noLandingSound == false)
					{
						if(!firstGrab)
						{
							Dust();
							LandingSquash();
							AudioManager.PlayClip("land0", 4, false, true);
						}
					}
				}
			}

			hadFirstGrab = true;

			// If the aim input is still held at touchdown, the squat starts immediately.
			if(aiming && canJump)
			{
				StartJump();
			}
		}
	}

	private void OnLand()
	{
	}

	private void ResetJustGrabbed()
	{
		justGrabbed = false;
	}

	private void AnimatePlayerToNextLevel()
	{
	}

	/// <summary>
	/// Scheduled after DeveloperSettings.spawnDelay. It shows the body, marks the game started,
	/// leaves init and enables jumping.
	/// </summary>
	private void StartPlayer()
	{
		AudioManager.PlayClip("preJump0", 3, false, false);
		ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);
		SetVisible(true);
		GameVars.hasStarted = true;

		isInInit = false;	

		PlayerPop();

		canJump = true;

		if(Level.level.levelInPlayDelegate != null)
			Level.level.levelInPlayDelegate();
	}


	private void ToggleLocator()
	{
		locator.SetActive(!locator.activeSelf);
	}

	/// <summary>
	/// Runs a delay of 100 after spawn. It leaves init early, flashes two dust-colored bubbles and
	/// hides the locator. The locator is then scaled up and toggled by a timer scheduled with 30
	/// and 14.
	/// </summary>
	private void PlayerSpawnPop()
	{
		isInInit = false;
		GameVars.hasStarted = true;

		Color col1 = ColorSchemes.colorSchemes.GetColor("lightDust");
		col1.a = 0.9f;

		GameObject bubble1 = Instantiate(pixelSprite);
		bubble1.transform.position = myTransform.position;
		bubble1.GetComponent<tk2dSprite>().color = col1;
		
		Helpers.TransformRotation(bubble1.transform, Helpers.RandomAngle());

		Vector3 newScale = new Vector3(50f, 50f, 50f);

		bubble1.transform.localScale = newScale;

		Destroy(bubble1, 0.1f);

		GameObject bubble2 = Instantiate(pixelSprite);
		bubble2.transform.position = myTransform.position;
		bubble2.GetComponent<tk2dSprite>().color = col1;

		Helpers.TransformRotation(bubble2.transform, Helpers.RandomAngle());

		Vector3 newScale2 = new Vector3(35f, 35f, 35f);

		iTween.ScaleTo(bubble2, iTween.Hash("delay", 0.2f, "time", 0.01f, "easeType", "easeOutQuad", "scale", newScale2));

		Destroy(bubble2, 0.3f);

		locator.SetActive(false);

		iTween.ScaleTo(locator, iTween.Hash("time", 0.05f, "easeType", "easeInQuad", "scale", Vector3.one * 2f));

		TimerManager.CreateTimer(ToggleLocator, 30, 14);
	}

	/// <summary>
	/// Two tracer bubbles grow from 0.01 to 384 and 256 over 0.15 seconds and are destroyed as the
	/// tween ends.
	/// </summary>
	private void PlayerPop()
	{
		Color tracerColor = ColorSchemes.colorSchemes.GetColor("tracer");
		tracerColor.a = 0.5f;

		GameObject bubble = Instantiate(pixelSprite);
		bubble.transform.position = myTransform.position;
		bubble.GetComponent<tk2dSprite>().color = tracerColor;

		Helpers.TransformRotation(bubble.transform, Helpers.RandomAngle());

		Vector3 newScale = new Vector3(384f, 384f, 384f);
		bubble.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

		iTween.ScaleTo(bubble, iTween.Hash("time", 0.15f, "easeType", "easeOutQuad", "scale", newScale));

		Destroy(bubble, 0.15f);

		GameObject bubble2 = Instantiate(pixelSprite);
		bubble2.transform.position = myTransform.position;
		bubble2.GetComponent<tk2dSprite>().color = tracerColor;

		Helpers.TransformRotation(bubble2.transform, Helpers.RandomAngle());

		Vector3 newScale2 = new Vector3(256f, 256f, 256f);
		bubble2.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

		iTween.ScaleTo(bubble2, iTween.Hash("time", 0.15f, "easeType", "easeOutQuad", "scale", newScale2));

		Destroy(bubble2, 0.15f);
	}

	private void DisableMarioTime()
	{
		isMarioKartStart = false;
	}

	/// <summary>
	/// Resets the camera punch flags, hides the player and schedules the spawn pop, the start and
	/// the end of the full-power start window.
	/// </summary>
	private void OpenAnimation()
	{
		cameraScript.canMoveZ = true;
		cameraScript.isInPunch = false;
		cameraScript.isInPunch2 = false;
		cameraScript.isInEndPunch = false;

		SetVisible(false);

		TimerManager.CreateTimer(StartPlayer, DeveloperSettings.spawnDelay);
		TimerManager.CreateTimer(PlayerSpawnPop, 100);

		TimerManager.CreateTimer(DisableMarioTime, DeveloperSettings.spawnDelay + marioKartTime);
	}

	private void EnableArrow()
	{
		canShowArrow = true;
	}

	/// <summary>
	/// Emits spawn particles and tints the body. It restores the normal color and allows the arrow
	/// after a delay of 750, then triggers the grid spawn effect.
	/// </summary>
	private void SpawnParticles()
	{
		Color col1 = ColorSchemes.colorSchemes.GetColor("tracer");
		col1.a = 0.5f;

		Color col2 = ColorSchemes.colorSchemes.GetColor("tracer");
		col2.a = 0.6f;

		ParticleManager.particleManager.spawnParticles.Emit(10, myTransform.position, myTransform.eulerAngles, col1, col2);
		playerBody.MakeTracerColor();
		TimerManager.CreateTimer(playerBody.NormalColor, 750);

		TimerManager.CreateTimer(EnableArrow, 750);

		GridParticles.instance.Spawn();
	}

	private void MakeLineToPortal()
	{

	}

	private void HitPortal()
	{

	}

	private void SetSequence()
	{

		
	}

	/// <summary>
	/// Last ending stage. Unless skipped, it hides the player and hands control to the level's
	/// completion.
	/// </summary>
	private void PunchStage4()
	{
		if(!hasSkipped)
		{
			SetVisible(false);
			Level.level.CurrentCamera.Shake();
			ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);
			canSkip = false;

			Level.level.StartLevelCompletion();
		}
	}

	private void TrailPunch()
	{
		playerTrail.StartJump(5);
	}

	private void PunchShake()
	{
		ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);
		Level.level.CurrentCamera.Shake();
	}

	private void StartCameraZoomOut()
	{
		if(!hasSkipped)
		{
			cameraScript.isInEndPunch = true;
		}
	}

	private void StartCameraZoomOut2()
	{
		if(!hasSkipped)
		{
			cameraScript.isInEndPunch2 = true;
		}
	}

	/// <summary>
	/// Third ending stage, 150 after Punch. It faces the end point and schedules shakes and a trail
	/// burst. Level 5 spins and finishes at 5050. Other levels fly into the end point and shrink
	/// from 2800, then finish at 3050.
	/// </summary>
	private void PunchStage3()
	{
		// Returns when the Rigidbody2D reference is missing, so a scheduled stage cannot touch a
		// destroyed body.
		if(rb == null)
			return;

		playerTrail.RemoveTrailObjects();
		StopDriftTimer();
		rb.velocity = Vector2.zero;
		
		Vector3 levelPos = Level.level.CurrentEndPoint.transform.localPosition;

		float angle = Helpers.AngleOf(myTransform.localPosition, levelPos) - 90f;
		
		myTransform.eulerAngles = new Vector3(0, 0, angle);

		PunchShake();

		AddTimer(TimerManager.CreateTimer(Level.level.CurrentCamera.ResetShake, 2400));
		AddTimer(TimerManager.CreateTimer(PunchShake, 2800));
		AddTimer(TimerManager.CreateTimer(PunchShake, 400));
		AddTimer(TimerManager.CreateTimer(TrailPunch, 450));

		if(Level.level.CurrentLevel == 5)
		{
			iTween.RotateTo(this.gameObject, iTween.Hash("time", 1, "easeType", "easeOutQuad", "rotation", Vector3.one));

			AddTimer(TimerManager.CreateTimer(PunchStage4, 5050));
			AddTimer(TimerManager.CreateTimer(StartCameraZoomOut2, 2800));

		}
		else
		{
			AddTimer(TimerManager.CreateTimer(JumpAnimation, 2800));
			AddTimer(TimerManager.CreateTimer(StartCameraZoomOut, 2800));
			AddTimer(TimerManager.CreateTimer(PunchStage4, 3050));
			
			iTween.MoveTo(this.gameObject, iTween.Hash("delay", 2.8f, "time", 0.3f, "x", levelPos.x, "y", levelPos.y));
			
			iTween.ScaleTo(this.gameObject, iTween.Hash("delay", 2.8f, "time", 0.4f, "scale", Vector3.zero));

			AddTimer(TimerManager.CreateTimer(Level.level.CurrentCamera.StartZoom, 3000));
		}

		
	}

	/// <summary>
	/// Second ending stage, 100 after Punch. It shakes, opens skipping and schedules stage three 50
	/// later.
	/// </summary>
	private void PunchStage2()
	{
		if(rb == null)
			return;

		
		Level.level.CurrentCamera.Shake();
		ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);

		AddTimer(TimerManager.CreateTimer(PunchStage3, 50));
		canSkip = true;
	}

	/// <summary>
	/// Only timers added here are cancelled by Skip. Timers created directly check hasSkipped
	/// themselves.
	/// </summary>
	private void AddTimer(Timer timer)
	{
		timerList.Add(timer);
	}

	/// <summary>
	/// Starts the level-end sequence. It stops the player, enables godMode, moves in two tweens
	/// beside the end point and schedules the following stages and sounds. Level 5 uses a separate
	/// camera mode and sound path.
	/// </summary>
	private void Punch()
	{
		hitEndPoint = true;
		cameraScript.canMoveZ = false;
		
		if(Level.level.CurrentLevel == 5)
		{
			cameraScript.isInPunch2 = true;
		}
		else
		{
			cameraScript.isInPunch = true;
		}
		
		godMode = true;

		playerTrail.EndJump();

		canForceRotation = false;

		Level.level.CurrentCamera.Shake();
		ScreenFlash.screenFlash.Flash(0.5f, HopEase.Easing.Quadratic.Out);

		StopDriftTimer();
		playerBody.PlayAnimation("punch");

		AddTimer(TimerManager.CreateTimer(PunchStage2, 100));

		rb.velocity = Vector2.zero;

		Level.level.CurrentCamera.SetShake(5f);
		
		Vector3 levelPos = Level.level.CurrentEndPoint.transform.localPosition;

		float angle = myTransform.eulerAngles.z + 90f;

		float power1 = 7.1f;

		// Targets sit 7.1 and 7.1 × 1.75 = 12.425 from the end point along the body's facing + 90.
		Vector2 point = Helpers.GetPower(angle, power1) + (Vector2)levelPos;

		Vector2 point2 = Helpers.GetPower(angle, power1 * 1.75f) + (Vector2)levelPos;


		iTween.MoveTo(this.gameObject, iTween.Hash("time", 0.2f, "x", point.x, "y", point.y, "rotation", angle + 180));
		iTween.MoveTo(this.gameObject, iTween.Hash("delay", 0.2f, "time", 3, "easetype", "easeOutQuad", "x", point2.x, "y", point2.y, "rotation", angle + 180));

		AddTimer(TimerManager.CreateTimer(WindAnimation, 200));

		if(Level.level.CurrentLevel == 5)
		{
			reverseSound = AudioManager.PlayClipAndReturn("reverseBoom");

			AudioManager.PlayClip("bossHit04");
			TimerManager.CreateTimer(BossDie, 1750);
		}
		else
		{
			AudioManager.PlayClip("bossHit0", 3, false, false);
			TimerManager.CreateTimer(BossLeave, 2350);
			TimerManager.CreateTimer(PlayerLeave, 3050);

			windUpSound = AudioManager.PlayClipAndReturn("windUp");
		}
	}

	/// <summary>
	/// These sound callbacks check hasSkipped because they are not in timerList.
	/// </summary>
	private void BossDie()
	{
		if(!hasSkipped)
		{
			reverseSound.Stop();
			AudioManager.PlayClip("killBoss");
		}
	}

	private void BossLeave()
	{
		if(!hasSkipped)
		{
			AudioManager.PlayClip("bossTeleport");
		}
	}

	private void PlayerLeave()
	{
		if(!hasSkipped)
		{
			AudioManager.PlayClip("playerTeleport");
			windUpSound.Stop();
		}
	}

	public void PlayAnimation(string clipName)
	{
		playerBody.PlayAnimation(clipName);
	}

	private void WindAnimation()
	{
		playerBody.PlayAnimation("specialJump01");
	}

	private void JumpAnimation()
	{
		if(reverseSound != null)
			reverseSound.Stop();

		playerBody.PlayAnimation("jump01");
	}

	/// <summary>
	/// Plays the spin animation ahead of a landing, except in replay mode or after death.
	/// </summary>
	private void Landing()
	{
		if(Level.level.IsReplayMode || isDead)
			return;

		playerBody.PlayAnimation("spin");
	}


	/// <summary>
	/// Runs each frame once the game has started. It advances the jump-frame counter and eases the
	/// arrow. In flight it probes ahead to control the drift countdown and spin animation, fans
	/// rays to grab the nearest platform, and records position history.
	/// </summary>
	private void PlayerManager()
	{
		if(!GameVars.hasStarted)
			return;

		// Lets jumpFrameNumber go 1, 2, 0, so IsJumpFrame holds for one pass.
		if(jumpFrameNumber > 1)
			jumpFrameNumber = 0;

		if(jumpFrameNumber > 0)
			jumpFrameNumber += 1;

		AimingArrowDistance.GetEased(0.1f);

		aimingArrowSprite.localPosition = new Vector3(0, AimingArrowDistance.Eased, 0);

		totalSpeed = rb.velocity.magnitude;

		Vector2 pos = myTransform.localPosition;
		float angle = myTransform.eulerAngles.z;

		if (playerCanGrab)
		{
			// Keeps the launch rotation during flight, which PlayerManager's probes below rely on
			// for their direction.
			if(hasJumped && canForceRotation && !Level.level.IsReplayMode)
			{
				myTransform.eulerAngles = new Vector3(0, 0, lastAngle);
			}

			if (grabbedObject == null && !completed)
			{
				// The spin probe starts 2 units ahead along the facing + 90 and reaches
				// aimingFlipAmount.
				Vector2 aimingBarVector = Helpers.GetPower(angle + 90f, aimingCheckAmount);
				Vector2 aimingBarPos = pos + Helpers.GetPower(angle + 90f, 2);
				RaycastHit2D hit2D = Physics2D.Raycast(aimingBarPos, aimingBarVector.normalized, aimingFlipAmount, 9);
				
				if(hit2D.collider != null)
				{
					GameObject obj = hit2D.collider.gameObject;

					if(obj.GetComponent<PlatformProperties>() != headingPlatformSpin)
					{
						headingPlatformSpin = obj.GetComponent<PlatformProperties>();
					}

					if(headingPlatformSpin != null)
					{
						if(headingPlatformSpin.isEndPoint)
						{
							headingForGoal = true;
						}

						if(headingPlatformSpin.canBeGrabbed && !headingPlatformSpin.noSpinLand && !headingForLanding)
						{
							headingForLanding = true;
							Landing();
						}
					}

					Debug.DrawLine(aimingBarPos, aimingBarPos + aimingBarVector, Color.green);
				}
				else
				{
					Debug.DrawLine(aimingBarPos, aimingBarPos + aimingBarVector, Color.blue);
				}

				// The drift probe casts aimingCheckAmount ahead. A platform there at speed above
				// 200 × gn stops the countdown. Any other outcome starts one if none is pending.
				if(totalSpeed > 0)
				{
					Vector2 rotate1 = Helpers.GetPower(angle + 90f, aimingCheckAmount * 2);

					RaycastHit2D hit = Physics2D.Raycast(pos, rotate1.normalized, aimingCheckAmount, 9);

					if(hit.collider != null)
					{
						GameObject obj = hit.collider.gameObject;

						if(obj.GetComponent<PlatformProperties>() != headingPlatform)
						{
							headingPlatform = obj.GetComponent<PlatformProperties>();
						}							

						if(headingPlatform != null)
						{
							if(totalSpeed > 200f * gn)
							{
								headingForSomething = true;

								if(driftTimer != null)
									StopDriftTimer();
							}
							else
							{
								headingForSomething = false;

								if(driftTimer == null)
									StartDriftTimer();
							}

							
						}
						else
						{
							headingForSomething = false;

							if(driftTimer == null)
								StartDriftTimer();
						}
					}
					else
					{
						headingForSomething = false;

						if(driftTimer == null)
							StartDriftTimer();
					}
				}
			}

			float grabObjAngle;

			// Keeps the body at the landing side as the grabbed object rotates.
			if (grabbedObject != null)
			{
				 grabObjAngle = grabbedObject.transform.eulerAngles.z;

				gameObject.transform.eulerAngles = new Vector3(0, 0, grabObjAngle + grabAngle + 180f);
			}

			statusGrabbing = canGrab && grabbedObject == null;
			statusDancing = grabbedObject != null && GameVars.aiming == false;
			statusAiming = grabbedObject != null && GameVars.aiming == true;

			// Auto-grab scans only while flying, able to grab, past init and not in double-tap
			// mode.
			if (grabbedObject == null && statusAiming == false && canGrab && !isInInit && !inDoubleTapMode)
			{
				canCollideGrab = true;

				float closestDistance = 99999;
				Vector2 closestPoint = Vector2.zero;
				GameObject closestFoundObject = null;
				float ownGrabReach = grabReach;

				if(notGrabbedYet)
				{
					// Widened until the first landing so the spawn platform is easier to catch.
					ownGrabReach *= 2.45f;
				}

				for (int i = 0; i < grabResolution; i++)
				{
					// Rotate grab point
					float grabAngle = angle + 90f + (360 / grabResolution) * i;

					// Only the ray pointing along the body's facing + 90 falls within ±10 degrees
					// at this spacing. It is lengthened by 1.5 × Helpers.CoronaDT clamped to 1 to
					// 2, and by another 1.5 for taps.
					float smallestValue = Helpers.SmallestAngleDiff(grabAngle, angle - 90f + 180f);

					float bound = 10f;
					
					float ownRAYLength = ownGrabReach;

					if(smallestValue > -bound && smallestValue < bound)
					{
						ownRAYLength *= 1.5f * Mathf.Clamp(Helpers.CoronaDT, 1f, 2f);

						if(isTap)
							ownRAYLength *= 1.5f;
					}

					Vector2 rotatedPoint = Helpers.GetPower(grabAngle, ownRAYLength);

					RaycastHit2D hit = Physics2D.Raycast(pos, rotatedPoint.normalized, ownRAYLength, 9);

					int grabType = 0;

					if (hit.collider != null)
					{
						grabType = 1;

						GameObject objectFound = hit.collider.gameObject;
						
						// Hits on the player's own tagged objects never count as grab targets.
						if(objectFound.tag == "Player")
						{
							grabType = 3;
						}
						else
						{
							PlatformProperties props = objectFound.GetComponent<PlatformProperties>();

							if (props != null && props != grabbingPlatform)
							{
								grabbingPlatform = props;
							}



							if (grabbingPlatform != null)
							{

								// A hit qualifies when the platform can be grabbed, or when it is
								// an auto-grab platform with no color under canAutoGrab.
								if (grabbingPlatform.canBeGrabbed || (canAutoGrab && grabbingPlatform.autoGrab && grabbingPlatform.color == null && grabbingPlatform.noAutoGrab == false))
								{



								float distance = Vector2.Distance(hit.point, pos);

								// Keeps the nearest qualifying hit across all rays. Exact ties
								// keep the earlier ray.
								if (distance < closestDistance)
								{

									closestDistance = distance;
									closestPoint = hit.point;
									closestFoundObject = objectFound;

									grabType = 2;
								}
								}
							}
						}
					}

					if (grabType == 1)
						Debug.DrawLine(pos, pos + rotatedPoint, Color.red);
					else if (grabType == 2)
						Debug.DrawLine(pos, pos + rotatedPoint, Color.green);
					else if(grabType == 3)
						Debug.DrawLine(pos, pos + rotatedPoint, Color.blue);
					else
						Debug.DrawLine(pos, pos + rotatedPoint, Color.yellow);
				}

				bool hasGrabObject =  closestFoundObject != null && !completed;

				if (hasGrabObject)
				{
					// Under playback only the first grab happens here.
					if (!GameVars.usePlayback || firstGrab)
					{
						Grab(closestFoundObject, closestPoint);
					}
				}
			}
		}

		// Shifts the history: the old index 0 moves to 1 and this frame's position takes index 0.
		playerPos = new Vector2(myTransform.position.x, myTransform.position.y);

		if(previousPlayerPositions.Length == 0)
		{
			previousPlayerPositions[0] = playerPos;
		}
		else
		{
			previousPlayerPositions[1] = previousPlayerPositions[0];
			previousPlayerPositions[0] = playerPos;
		}
		
	}

	/// <summary>
	/// Cancels the drift countdown and removes the trail objects so no callbacks or trail pieces
	/// outlive the player.
	/// </summary>
	private void OnDestroy()
	{
		StopDriftTimer();
		playerTrail.RemoveTrailObjects();
		Destroy(playerTrail);
	}

	public void SetVisible(bool cond)
	{
		playerBody.IsVisible = cond;
	}

	private void SetActive()
	{

	}

	private void IsActive()
	{

	}

	private void GetSequence()
	{

	}

	private void Init()
	{

	}

	private void testTimer()
	{
		Debug.Log("TIMER COMPLETE");
	}

	/// <summary>
	/// One probe result. didHit means a usable target, and props is filled for any
	/// PlatformProperties hit, even an unusable one.
	/// </summary>
	public struct RayHit
	{
		public bool didHit;
		public float distance;
		public bool kills;
		public PlatformProperties props;
		public Vector2 point;
	}

	/// <summary>
	/// angle may already be redirected toward a platform's nextPos, while nonPredictiveAngle is the
	/// ray that actually hit.
	/// </summary>
	private struct SmartAimReturn
	{
		public float angle;
		public bool usedSmartAim;
		public float nonPredictiveAngle;
	}

	/// <summary>
	/// One fan-ray hit. num is the step away from the aimed angle and is used to rank the hits.
	/// </summary>
	private struct hit
	{
		public float angle;
		public int num;
		public float distance;
		public RayHit originalHit;
	}

	/// <summary>
	/// Lets a held aim lock onto a target. It places a marker where a smart-aimed ray hits. After
	/// enough accumulated time the lock turns visible and remembers the target, and it resets on a
	/// target change or after a miss.
	/// </summary>
	private void CheckForLockOn(float angle)
	{
		if(!lockOnEnabled)
			return;

		// Input angles are screen-relative, so the camera's eased rotation is added before
		// casting.
		angle += cameraScript.playerRotation.Eased;

		SmartAimReturn aim = SmartAim(angle);

		float realAngle = angle;

		angle = aim.nonPredictiveAngle;

		bool usedSmartAim = aim.usedSmartAim;

		Vector3 pos = myTransform.position;
		RayHit ray = MakeRay(pos, angle, true);

		if(ray.didHit)
		{
			lockOffFrames = 0f;

			// For platforms that trigger smart aim, the marker snaps to the box corner with the
			// greatest angular offset on the side the fan shifted toward, instead of to the fan
			// ray.
			if(usedSmartAim && ray.props != null && ray.props.triggerSmartAim)
			{
				GameObject lockObj = ray.props.gameObject;

				Transform trans = lockObj.transform;

				BoxCollider2D box = lockObj.GetComponent<BoxCollider2D>();

				if(box != null)
				{
					Vector2 halfSize = box.size * 0.5f;
					Vector2 position = trans.position;
					float z = trans.eulerAngles.z;
						
					Vector2[] corners = new Vector2[4];

					corners[0] = Helpers.RotateAboutPoint(position + new Vector2(-halfSize.x, -halfSize.y), z, position);
					corners[1] = Helpers.RotateAboutPoint(position + new Vector2(+halfSize.x, -halfSize.y), z, position);
					corners[2] = Helpers.RotateAboutPoint(position + new Vector2(+halfSize.x, +halfSize.y), z, position);
					corners[3] = Helpers.RotateAboutPoint(position + new Vector2(-halfSize.x, +halfSize.y), z, position);

					bool leftDirection = Helpers.SmallestAngleDiff(realAngle, angle) < 0f;

					float[] diffs = new float[4];

					for(int i = 0; i < corners.Length; i++)
					{
						diffs[i] = Helpers.SmallestAngleDiff(Helpers.AngleOf(myTransform.position, corners[i]), angle);
					}

					// After sorting, diffs[0] and diffs[3] are the smallest and largest corner
					// offsets from the current angle.
					Array.Sort(diffs);

					float maxCornerAngle = angle + diffs[3];
					float minCornerAngle = angle + diffs[0];

					if(leftDirection)
						angle = minCornerAngle;
					else
						angle = maxCornerAngle;

					ray = MakeRay(pos, angle, true);

					if(ray.didHit == false)
						return;
				}				
			}

			// Pulls the marker 0.75 back toward the player from the hit point.
			Vector2 resultPower = ray.point + Helpers.GetPower(angle, -0.75f);

			lockOnTransform.position = new Vector3(resultPower.x, resultPower.y, pos.z);
			// Counter-rotates the marker so it stays upright regardless of the body's rotation.
			lockOnTransform.eulerAngles = new Vector3(0f, 0f, -myTransform.eulerAngles.z);

			lockOnFrames += Helpers.CoronaDT;

			if(lockOnFrames > lockOnFrameCount && !hasLockedOn)
			{
				hasLockedOn = true;

				if(visibleLockOn)
				{
					lockOnGameObject.SetActive(true);
					AudioManager.PlayClip("lockOn0", 3, false, false);
					FlashLockOn();
				}

				lockOnObject = ray.props.transform;

				lockOnOffset = resultPower - (Vector2)lockOnObject.position;
			}

			// Once locked, a ray landing on a different platform drops the lock.
			if(lockOnFrames > lockOnFrameCount)
			if(lockOnObject != ray.props.transform)
			{
				ResetLockOn();

			}
		}
		else
		{
			lockOffFrames += Helpers.CoronaDT;

			// Parsed as (locked && misses > 1) || not locked. Before a lock exists, a single miss
			// resets at once.
			if(hasLockedOn && lockOffFrames > lockOffFrameCount || !hasLockedOn)
			{
				ResetLockOn();
			}
		}
	}

	private void FlashLockOn()
	{
		lockOnGameObject.transform.localScale = new Vector3(2.2f, 2.2f, 1f);
		iTween.ScaleTo(lockOnGameObject, iTween.Hash("time", 0.1f, "easeType", "easeInQuad", "scale", Vector3.one));
	}

	private void ToggleLockOn()
	{
		lockOnGameObject.SetActive(!lockOnGameObject.activeSelf);
	}

	private void ResetLockOn()
	{
		lockOffFrames = 0f;
		lockOnTransform.localScale = Vector3.one;
		hasLockedOn = false;
		lockOnFrames = 0f;

		lockOnGameObject.SetActive(false);
		lockOnObject = null;
		lockOnOffset = Vector2.zero;
	}

	/// <summary>
	/// Turns raw input into aiming and jumping. The mouse aims by accumulated drag, and the stick
	/// arms past a threshold and fires as it falls back. Buttons and triggers aim along the body's
	/// facing and fire on release. Replay players skip input entirely.
	/// </summary>
	private void InputManager()
	{
		if (isReplayPlayer)
			return;

		// The trigger flags here are the hysteresis states from the previous frame, so a held
		// trigger counts as a pressed button.
		bool xKey = InputController.SouthDown || InputController.LeftShoulderDown || InputController.RightShoulderDown || leftTriggerHasBeenDown || rightTriggerHasBeenDown;

		// After completion any press goes to StartJump, which calls Skip while canSkip is set.
		if (completed)
		{
			if (InputController.MouseDown || xKey)
			{
				StartJump();
				return;
			}
		}
		if (InputController.MouseDown)
		{
			mouseTracker = Vector2.zero;
			startTouch = InputController.MousePosition;
			StartJump();
			aiming = true;
			usingJoypad = false;
			isTap = true;

			FlashArrow();
		}

		if(aiming && !usingJoypad)
		{
			// Sums raw mouse deltas since the press. The aim angle and strength come from that
			// total, not from the screen position.
			mouseTracker += new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
			float angle2 = Helpers.AngleOf(Vector2.zero, mouseTracker);
			float magnitude = Vector3.Distance(Vector2.zero, mouseTracker);

			if(!aimingArrowRenderer.enabled && grabbedProperties != null && canShowArrow)
			{
				aimingArrowRenderer.enabled = true;
			}

			print(magnitude);

			// A drag under 0.1 counts as no drag: the aim follows the facing, and drifter players
			// get full strength.
			if(magnitude < 0.1f)
			{
				angle2 = myTransform.eulerAngles.z + 90;

				if(onDrifter)
				{
					magnitude = 1f;
				}
			}
			else
			{
				CheckForLockOn(angle2);
				isTap = false;
			}

			if(magnitude > 1)
			{
				magnitude = 1;
			}

			SetAimingAngle(angle2, magnitude);
		}

		if(aiming && InputController.MouseUp)
		{
			JumpAtAngle(aimAngle);
		}

		Vector2 input = InputController.ActiveStick;
		lookAround = InputController.SecondaryStick;

		float stickPower = input.magnitude;
		// Positive when the stick moves toward center. Aim updates only when it fell less than 0.1
		// since last frame, so a quick release does not swing the arrow.
		float powerDrop = controllerPower - stickPower;
		
		controllerPower = stickPower;

		// Rounds the magnitude up to tenths. For example, 0.01 becomes 0.1 and 0.87 becomes 0.9,
		// so any tilt counts as active.
		float magn = Mathf.Ceil(input.magnitude * 10f) * 0.1f;

		if(!GameVars.inBlastBarrel)
		{
			if(magn > 0)
			{
				if(!aimingArrowRenderer.enabled && grabbedProperties != null && canShowArrow)
				{
					aimingArrowRenderer.enabled = true;
				}

				if(!joypadStartAiming)
				{
					FlashArrow();

					StartJump();
					aiming = true;
					startTouch = Vector2.zero;
					joypadStartAiming = true;
					usingJoypad = true;
				}

				float angle = Helpers.AngleOf(startTouch, input);
				// With startTouch at zero, a full tilt of 1 gives 1/200 = 0.005, the AimDistance
				// upper bound.
				float magnitude = (Vector2.Distance(startTouch, input) / 200);
				
				if(powerDrop < 0.1f)
				{
					SetAimingAngle(angle, magnitude);

					if(magn >= joypadThreshold)
					{
						joypadJumpAngle = angle;
						joypadReachedThreshold = true;

						CheckForLockOn(angle);
					}
				}

				isTap = false;
			}
			else
			{
				// A stick released before reaching the threshold cancels the aim instead of
				// jumping.
				if(joypadStartAiming && !joypadReachedThreshold)
				{
					Aiming = false;

					CancelJump();
					aimingArrowRenderer.enabled = false;
					lockOnGameObject.SetActive(false);
				}

				joypadStartAiming = false;
			}

			// After arming, dropping below 0.88 fires at the angle saved when the threshold was
			// reached, not the current one.
			if(joypadReachedThreshold && magn < joypadJumpAt)
			{
				joypadCanJump = true;

				isTap = false;
			}

			if(joypadCanJump)
			{
				aimingArrowRenderer.enabled = false;
				lockOnGameObject.SetActive(false);

				SetAimingAngle(joypadJumpAngle, 1f);

				JumpAtAngle(joypadJumpAngle);

				joypadCanJump = false;

				joypadReachedThreshold = false;
				joypadStartAiming = false;

				aiming = false;
			}
		}

		if(!leftTriggerHasBeenDown)
		{
			if(InputController.LeftTrigger > 0.9f)
			{
				leftTriggerHasBeenDown = true;
			}
		}

		bool leftTriggerReleased = false;

		if(leftTriggerHasBeenDown)
		{
			if(InputController.LeftTrigger < 0.8f)
			{
				leftTriggerReleased = true;
				leftTriggerHasBeenDown = false;
			}
		}

		if(!rightTriggerHasBeenDown)
		{
			if(InputController.RightTrigger > 0.9f)
			{
				rightTriggerHasBeenDown = true;
			}
		}

		bool rightTriggerReleased = false;

		if(rightTriggerHasBeenDown)
		{
			if(InputController.RightTrigger < 0.8f)
			{
				rightTriggerReleased = true;
				rightTriggerHasBeenDown = false;
			}
		}

		bool mouseRelease = InputController.SouthUp || InputController.LeftShoulderUp || InputController.RightShoulderUp || leftTriggerReleased || rightTriggerReleased;
		bool mouseDown = InputController.LeftShoulderDown || InputController.RightShoulderDown || xKey;

		// The camera rotation is subtracted here because SetAimingAngle and JumpAtAngle add it
		// back.
		float angleMinus = myTransform.eulerAngles.z - cameraScript.playerRotation.Eased;

		// A button with the stick centered aims straight along the body's facing at full strength.
		if(xKey && magn == 0)
		{
			isTap = true;
			startTouch = InputController.MousePosition;
			StartJump();
			aiming = true;
			SetAimingAngle(angleMinus + 90, 1);
			usingJoypad = true;

			if(!controllerPressed)
			{
				FlashArrow();
			}

			controllerPressed = true;
		}

		// Any shoulder, the button set or a trigger past 0.75 marks fast drifting for other code.
		fastDrifter = InputController.RightShoulder || InputController.LeftShoulder || mouseDown || InputController.LeftTrigger > 0.75f || InputController.RightTrigger > 0.75f;

		if(controllerPressed && magn == 0)
		{
			SetAimingAngle(angleMinus + 90, 1);
		}

		// On release with the stick centered, non-drifters jump along the facing as a tap.
		// Drifters do nothing here.
		if(aiming && mouseRelease && magn == 0)
		{
			controllerPressed = false;

			if(onDrifter)
			{

			}
			else
			{
				isTap = true;

				if(magn == 0)
				{
					JumpAtAngle(angleMinus + 90);
					
				}
				else
				{
					JumpAtAngle(joypadJumpAngle);
				}
			}

			usingJoypad = false;
		}
	}

	public void TestJump()
	{
		Jump(0, true, false);
	}

	/// <summary>
	/// Caches components and child objects that the rest of the class uses unchecked, sizes
	/// distances from gn and begins the spawn animation.
	/// </summary>
	void Start()
	{
		// Set up joint
		mHingeJoint2D = gameObject.GetComponent<HingeJoint2D>();

		// Components
		playerBody = gameObject.GetComponent<PlayerBody>();

		rb = GetComponent<Rigidbody2D>();

		myTransform = transform;

		playerTrail = gameObject.GetComponent<PlayerTrail>();
		circleCollider = gameObject.GetComponent<CircleCollider2D>();
		boxCollider = gameObject.GetComponent<BoxCollider2D>();

		trailParticles = myTransform.FindChild("TrailParticles");

		trailSystem = trailParticles.GetComponent<ParticleSystem>();

		trailSystem2 = trailParticles.FindChild("TrailParticles2").GetComponent<ParticleSystem>();
		
		trailSystem3 = trailParticles.FindChild("TrailParticles3").GetComponent<ParticleSystem>();

		lockOnTransform = myTransform.FindChild("LockOn");
		lockOnGameObject = lockOnTransform.gameObject;

		// Requires lockOnTransform and lockOnGameObject, which the two lines above fetch.
		ResetLockOn();

		locator = gameObject.transform.FindChild("Locator").gameObject;
		locator.SetActive(false);

		cameraScript = Camera.main.GetComponent<CameraScript>();

		body = myTransform.FindChild("Body").gameObject;

		Color c = ColorSchemes.colorSchemes.GetColor("button");
		c.a = 0.7f;

		locator.GetComponent<tk2dSprite>().color = c;

		// Captured once, so a player created in replay mode ignores input and death for its whole
		// life.
		isReplayPlayer = Level.level.IsReplayMode;

		if(DeveloperSettings.giantPlayer)
		{
			body.transform.localScale = Vector3.one * 4;
			body.transform.localPosition = new Vector3(0f, 2.57f, 0f);
		}

		if(DeveloperSettings.tinyPlayer)
		{
			body.transform.localScale = Vector3.one * 0.25f;
			body.transform.localPosition = new Vector3(0f, -0.56f, 0f);
		}

		normalTrailColor.a = 0.5f;
		specialTrailColor.a = 0.5f;

		playerBody.PlayAnimation("stand");

		aimingArrow = gameObject.transform.FindChild("Aiming Arrow");

		aimingArrowSprite = aimingArrow.FindChild("Sprite").transform;
		aimingArrowRenderer = aimingArrowSprite.GetComponent<Renderer>();
		aimingArrowSpriteTK2D = aimingArrowSprite.GetComponent<tk2dSprite>();

		aimingArrowSpriteTK2D.color = ColorSchemes.colorSchemes.GetColor("lightDust");
		aimingArrowSpriteTK2D.scale = new Vector2(2, 2);



		// Must run before grabReach is computed, which reads the scaled size.
		playerSize *= gn;

		grabReach = playerSize + (8f * gn);
		aimingCheckAmount = (75 * gn);
		aimingFlipAmount = (40f * gn);

		// Publishes the reset multiplier (1 - 0.25 = 0.75) before any jump.
		GameVars.jumpMultiplier = 1 - increaseJumpMultiplierBy;

		GameVars.jumpBaseSpeed = 10 * gn;

		GameVars.hasStarted = false;
		OpenAnimation();

		EnableTrails(false);
		
		Level.level.playerJumpNumber = 0;

		// Counts player loads across levels and unloads unused assets on the eleventh, then
		// restarts the count.
		DeveloperSettings.playersLoaded++;

		if(DeveloperSettings.playersLoaded > 10)
		{
			DeveloperSettings.playersLoaded = 0;
			Resources.UnloadUnusedAssets();
		}
		
		if(DeveloperSettings.testingDeaths)
		{
			InputController.inputController.StartTesting();
		}

		boxCollider.enabled = false;

		lockOnEnabled = HopikoMenu.menu.GameplayUIAllowed;
	}

	/// <summary>
	/// EmissionModule is a handle onto its ParticleSystem, so setting enabled on the local copy
	/// switches emission on or off for that system.
	/// </summary>
	void EnableTrails(bool enabled)
	{
		ParticleSystem.EmissionModule emis2 = trailSystem2.emission;
		emis2.enabled = enabled;

		ParticleSystem.EmissionModule emis1 = trailSystem.emission;
		emis1.enabled = enabled;

		ParticleSystem.EmissionModule emis3 = trailSystem3.emission;
		emis3.enabled = enabled;
	}

	/// <summary>
	/// Casts one ray of length 23, or 32 for main rays. didHit is true only for a free grabbable
	/// platform, a free smart-aim trigger or an end point. point and distance come from the raw hit
	/// even when it is unusable.
	/// </summary>
	RayHit MakeRay(Vector2 startPoint, float angle, bool isMain = false, bool cancelIfKills = false)
	{
		float RAYLength = 23;

		if(isMain)
			RAYLength = 32;

		RayHit ret;

		ret = new RayHit();

		ret.kills = false;

		Vector2 rotatedPoint = Helpers.GetPower(angle, RAYLength);

		RaycastHit2D hit = Physics2D.Raycast(startPoint, rotatedPoint.normalized, RAYLength, 9);

		bool fullfills = false;

		if(hit.collider != null)
		{
			GameObject hitProps = hit.collider.gameObject;

			PlatformProperties props = hitProps.GetComponent<PlatformProperties>();

			ret.props = props;

			if(props != null)
			{
				if(props.canBeGrabbed && !props.isGrabbed)
					fullfills = true;

				if(props.triggerSmartAim && !props.isGrabbed)
					fullfills = true;

				if(props.isEndPoint)
					fullfills = true;

			}
		}

		if(fullfills)
			Debug.DrawLine(startPoint, startPoint + rotatedPoint, Color.green);
		else
			Debug.DrawLine(startPoint, startPoint + rotatedPoint, Color.red);

		ret.distance = hit.distance;

		ret.didHit = fullfills;

		ret.point = hit.point;

		return ret;
	}

	/// <summary>
	/// Finds the angle to jump at. A direct hit keeps the angle. Otherwise rays fan out at growing
	/// offsets on both sides and the smallest hitting offset wins. A target's nextPos, when set,
	/// redirects the returned angle while nonPredictiveAngle keeps the ray that hit.
	/// </summary>
	SmartAimReturn SmartAim(float angle, bool cancelIfKills = false)
	{
		SmartAimReturn ret;

		float skip = 0f;

		// Drifter players start the rays 4 units ahead of the body.
		if(onDrifter)
		{
			skip = 4f;
		}

		Vector2 skipPoint = Helpers.GetPower(angle, skip);

		Vector2 startPoint = skipPoint + new Vector2(myTransform.position.x, myTransform.position.y);

		RayHit ray = MakeRay(startPoint, angle, true, cancelIfKills);

		if(ray.didHit || ray.kills)
		{
			ret.nonPredictiveAngle = angle;

			if(ray.props.nextPos != Vector2.zero)
			{
				float newAngle = Helpers.AbsAngle(Helpers.AngleOf(myTransform.localPosition, ray.props.nextPos));

				angle = newAngle;
			}

			ret.usedSmartAim = false;
			ret.angle = angle;

			return ret;
		}

		// Steps run from 1 to tries - 1. That gives ±5, ±10 and ±15 degrees normally, and ±2 to
		// ±18 in steps of 2 on a drifter.
		int tries = 4;
		float byDegrees = 5f;

		if(onDrifter)
		{
			tries = 10;
			byDegrees = 2f;
		}

		List<hit> hits = new List<hit>();

		for(int i = 1; i < tries; i++)
		{
			float rAngle = angle + (byDegrees * i);

			RayHit rHit = MakeRay(startPoint, rAngle);

			if(rHit.didHit)
			{
				hit h = new hit();

				h.angle = rAngle;
				h.num = i;
				h.distance = rHit.distance;
				h.originalHit = rHit;

				hits.Add(h);
			}

			float rAngle2 = angle - (byDegrees * i);

			ray = MakeRay(startPoint, rAngle2);

			if(ray.didHit)
			{
				hit h = new hit();

				h.angle = rAngle2;
				h.num = i;
				h.distance = ray.distance;
				h.originalHit = ray;

				hits.Add(h);
			}
		}

		if(hits.Count > 0)
		{
			// Sorting by step keeps the nearest offset first. When both sides hit at the same
			// step, List.Sort is not stable, so either side may win.
			hits.Sort((a, b) => a.num.CompareTo(b.num));

			hit foundhit = hits[0];

			ret.nonPredictiveAngle = foundhit.angle;

			if(foundhit.originalHit.props.nextPos != Vector2.zero)
			{

				float newAngle = Helpers.AbsAngle(Helpers.AngleOf(myTransform.localPosition, foundhit.originalHit.props.nextPos));

				foundhit.angle = newAngle;
			}


			ret.usedSmartAim = true;
			ret.angle = foundhit.angle;

			return ret;
		}

		// Nothing hit, so the original angle is returned unchanged.
		ret.usedSmartAim = false;
		ret.angle = angle;
		ret.nonPredictiveAngle = angle;

		return ret;
	}

	private void ToggleArrow()
	{
		aimingArrowRenderer.enabled = !aimingArrowRenderer.enabled;
	}

	/// <summary>
	/// Shows the arrow and blinks it on a timer, but only while attached to a platform, after spawn
	/// and while alive.
	/// </summary>
	private void FlashArrow()
	{
		if(!isDead)
		if(grabbedProperties != null && canShowArrow)
		{
			aimingArrowRenderer.enabled = true;
			arrowFlashTimer = TimerManager.CreateTimer(ToggleArrow, 30, 8);
		}
	}

	/// <summary>
	/// Adds the camera rotation, then sets the arrow angle, or the body's facing when the angle is
	/// locked, and the strength.
	/// </summary>
	private void SetAimingAngle(float angle, float power)
	{
		angle += cameraScript.playerRotation.Eased;
		Aiming = true;

		if (!lockJumpAngle)
		{
			AimAngle = angle;
		}
		else
		{
			AimAngle = myTransform.eulerAngles.z + 90;
		}

		AimDistance = power;
	}

	/// <summary>
	/// Turns a release into a jump attempt. Before the start it only hides the aim UI, and with a
	/// pending death screen it restarts the run. A tap on a platform with a forced angle for the
	/// landed side uses that angle. Locked angles and other taps use the facing, and the rest go
	/// through SmartAim.
	/// </summary>
	private void JumpAtAngle(float angle)
	{
		angle += cameraScript.playerRotation.Eased;

		if(!GameVars.hasStarted)
		{
			aimingArrowRenderer.enabled = false;
			lockOnGameObject.SetActive(false);
			return;
		}

		if(deathUITimer != null)
		{
			CancelDeathUI();
			return;
		}

		bool useForcedAngle = false;

		if(isTap && grabbedProperties != null)
		{
			if(landedSide == "top")
			{
				if(grabbedProperties.forceTopAngle.isEnabled == true)
				{
					angle = grabbedProperties.forceTopAngle.angle;
					useForcedAngle = true;
				}
			}
			else
			{
				if(grabbedProperties.forceBottomAngle.isEnabled == true)
				{
					angle = grabbedProperties.forceBottomAngle.angle;
					useForcedAngle = true;
				}				
			}
		}

		if((lockJumpAngle || isTap) && !useForcedAngle)
		{
			AttemptJump(myTransform.eulerAngles.z + 90);
		}
		else
		{
			float smartAngle = SmartAim(angle).angle;



			AttemptJump(smartAngle);
		}

		Aiming = false;
	}

	/// <summary>
	/// Marks an aim invalid when Mathf.DeltaAngle, the signed shortest difference in -180 to 180,
	/// is changed by Helpers.MaxMin against ±120. Both ranges are 120, so visible is the opposite
	/// of invalid unless the platform allows jumping through.
	/// </summary>
	private void CheckJumpAngle(float angle)
	{
		bool invalidJump = false;

		float playerAngle = Helpers.AbsAngle(myTransform.eulerAngles.z + 90);

		float validRange = 120;
		float visibleRange = 120;

		float diff = Mathf.DeltaAngle(angle, playerAngle);
		float result = Helpers.MaxMin(diff, validRange, -validRange);

		if(diff == result)
		{
			invalidJump = false;
		}
		else
		{
			invalidJump = true;
		}

		hasInvalidJumpAngle = invalidJump;

		float result2 = Helpers.MaxMin(diff, visibleRange, -visibleRange);

		if(diff != result2)
		{
			hasVisibleJumpAngle = false;
		}
		else
		{
			hasVisibleJumpAngle = true;
		}

		if(grabbedProperties != null)
		{
			if(grabbedProperties.canJumpThrough)
			{
				hasInvalidJumpAngle = false;
				hasVisibleJumpAngle = true;
			}
		}
	}

	/// <summary>
	/// Cancels every queued ending timer, starts level completion at once, stops the ending sounds
	/// and resets the shake. hasSkipped then silences the callbacks not held in timerList.
	/// </summary>
	private void Skip()
	{
		
		for(int i = 0; i < timerList.Count; i++)
		{
			if(timerList[i] != null)
			{
				timerList[i].Cancel();
				timerList[i] = null;
			}
		}

		Level.level.StartLevelCompletion();

		if(reverseSound != null)
			reverseSound.Stop();

		if(windUpSound != null)
			windUpSound.Stop();

		Level.level.CurrentCamera.ResetShake();

		hasSkipped = true;
	}

	/// <summary>
	/// Marks the ending as skipped and stops its sounds without cancelling timers or starting
	/// completion.
	/// </summary>
	public void ReplaySkip()
	{
		hasSkipped = true;

		if(windUpSound != null)
			windUpSound.Stop();

		if(reverseSound != null)
			reverseSound.Stop();
	}

	/// <summary>
	/// Plays a squat once per landing when the player is attached and alive. The same press
	/// triggers Skip while skipping is open.
	/// </summary>
	public void StartJump()
	{
		if(GameVars.hasStarted && !isDead && !completed && canSquat && grabbedObject != null)
		{
			canSquat = false;
			AudioManager.PlayClip("squat0" + UnityEngine.Random.Range(1, 3));
			playerBody.PlayAnimation("squat");
		}

		if(canSkip)
		{
			canSkip = false;
			Skip();
		}
	}

	/// <summary>
	/// Restores the stand pose and re-arms the squat if the player is still attached.
	/// </summary>
	public void CancelJump()
	{
		if(grabbedObject != null)
		{
			canSquat = true;
			playerBody.PlayAnimation("stand");
		}
	}

	/// <summary>
	/// Nothing runs while paused. PlayerManager needs the Rigidbody2D from Start, and the pinning
	/// comes last so it overrides any movement this frame.
	/// </summary>
	public void Update()
	{
		if(Pause.IsPaused == true)
		{
			return;
		}

		if(rb != null)
			PlayerManager();

		InputManager();
		
		if(grabbedObject != null)
		{
			// Rotates the saved offset by the object's rotation since landing. For example, a
			// platform turned 30 degrees since the grab swings the player 30 degrees around its
			// center.
			Vector2 rotatedPoint = Helpers.RotateAboutPoint(grabbedObject.transform.localPosition + (Vector3)grabPos, grabbedObject.transform.localEulerAngles.z - grabRotation, grabbedObject.transform.localPosition);
			myTransform.localPosition = rotatedPoint;
		}
		
	}

	/// <summary>
	/// Jumps only when attached and allowed, carrying the stored invalid flag. Otherwise it clears
	/// aiming, hides the arrow and lock marker, and stops the blinking.
	/// </summary>
	public void AttemptJump(float angle)
	{
		if(grabbedObject != null && canJump)
		{
			canSquat = true;
			Jump(angle, false, hasInvalidJumpAngle);
		}
		else
		{
			aiming = false;
			CancelJump();
			aimingArrowRenderer.enabled = false;
			lockOnGameObject.SetActive(false);

			if(arrowFlashTimer != null)
				arrowFlashTimer.Cancel();
		}
	}

	public bool Aiming {
		get
		{
			return aiming;
		}
		set
		{
			// Returns before storing when the arrow sprite is missing, so aiming is never set
			// without an arrow.
			if(!aimingArrowSprite) return;
			aiming = value;
		}
	}	

	public float AimAngle {
		get
		{
			return aimAngle;
		}
		set
		{
			// Stores the angle, turns the arrow relative to the body (value - z - 90) and
			// re-validates it. A missing arrow leaves everything unchanged.
			if(!aimingArrow) return;
			aimAngle = value;
			aimingArrow.localEulerAngles = new Vector3(0, 0, value - myTransform.eulerAngles.z - 90);

			CheckJumpAngle(value);
		}
	}	

	public float AimDistance {
		get
		{
			return aimDistance;
		}
		set
		{
			if(!aimingArrowSprite) return;
			
			aimDistance = value;

			// Caps at 0.005. Joypad taps get a fixed 0.00255, mouse aims get at least 0.00225, and
			// drifters always get 0.0075, even above the cap.
			if(aimDistance > 0.005f)
				aimDistance = 0.005f;
			
			if(usingJoypad)
			{
				if(isTap)
					aimDistance = 0.00255f;
			}
			else
			{
				if(aimDistance < 0.00225f)
					aimDistance = 0.00225f;
			}

			if(onDrifter == true)
				aimDistance = 0.0075f;


			// The arrow offset is aimDistance × 200 × 5. For example, 0.005 gives 5 units and
			// 0.00225 gives 2.25.
			AimingArrowDistance.Actual = aimDistance * 200f * aimingArrowDistanceAmount;

			// The arrow is fully opaque only for a visible angle while attached, since canGrab is
			// false while holding a platform. Otherwise it fades to 0.1.
			if(hasVisibleJumpAngle && !canGrab)
			{
				Helpers.SpriteAlpha(aimingArrowSpriteTK2D, 1f);
			}
			else
			{
				Helpers.SpriteAlpha(aimingArrowSpriteTK2D, 0.1f);
			}

		}
	}

	public string Animation
	{
		get
		{
			return playerBody.currentAnimation;
		}
	}

	public string LandedSide
	{
		get
		{
			return landedSide;
		}
	}

	public bool IsJumpFrame
	{
		get
		{
			// True only on the one PlayerManager pass after a jump.
			return jumpFrameNumber == 2;
		}
	}
}
