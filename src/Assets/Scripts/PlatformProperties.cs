/*
 * Holds per-platform gameplay flags and moves the platform each frame. Update extrapolates a jump
 * target for launched platforms into nextPos and, outside replay mode, snaps the platform to its
 * waypoint object plus any bounce offset and spinner angle. Each frame it fires OnPlatformOccupied
 * or OnPlatformVacent from isGrabbed, and it applies a one-frame offset from
 * AddAdditionalMovement. The GrabbedObject setter keeps isGrabbed in step and raises
 * OnPlatformExit on release.
 */
using UnityEngine;
using System;

public class PlatformProperties : MonoBehaviour
{
  public bool canBeGrabbed = true;

  /// <summary>
  /// Start turns off both instances, so a forced angle only applies once something enables it after
  /// Start.
  /// </summary>
  public struct ForceAngle
  {
    public bool isEnabled;
    public float angle;
  }

  public bool             triggerSmartAim;
  private Transform       myTransform;
  public float            jumpMultiplier = 1f;
  public bool             hasWaypoints;
  public bool             isEndPoint;
  public bool             noSpinLand;
  public bool             autoGrab;
  public bool             noAutoGrab;
  public bool             autoJump;
  public bool             noLandingDust;
  public bool             noJumpDust;
  public bool             noLandingSound;
  public bool             isGrabbed;
  public bool             hasJumpMultiplier;
  public bool             noKickback;
  public bool             specialJump;
  public bool             killsPlayer;
  public bool             lockJumpAngle;
  public bool             playerInvisible;
  public bool             waypointsPlayOnLand;
  public bool             hasStarted = true;
  public bool             canJumpThrough;
  public bool             canBounce = true;
  public ForceAngle       forceTopAngle = new ForceAngle();
  public ForceAngle       forceBottomAngle = new ForceAngle();
  public Vector2          shape;
  public Vector2          forceLandingPoint;
  public int[]            linkedTo;
  public string[]         deathSides;
  public Vector2          forcedTopLandingPoint;
  public Vector2          forcedBottomLandingPoint;
  public bool             blocksLaser = true;
  public float            landingAngle;
  public bool             hasLandingAngle;
  private GameObject      grabbedObject;
  public string           color;
  public string           landedSide;
  public GameObject       waypointObject;
  public Vector2          startVelocity;
  public bool             isRocket;
  public GameObject       spinnerRotation;
  public GameObject       bounceObject;
  [HideInInspector]
  public bool             jiggling;
  public Action           OnPlatformEnter;
  public Action           OnPlatformOccupied;
  public Action           OnPlatformVacent;
  public Action           OnPlatformExit;
  public GameObject       weightObject;
  public float            weightScale;
  public Vector2          lastPos;
  public Vector2          nextPos;
  private float           gn = DeveloperSettings.goldenNumber;
  private Vector3         additionalMovement;
  private Transform       player;
  private Rigidbody2D       rb;
  /// <summary>
  /// This frame-time scale normalises the measured platform speed. It starts at 1 and is refreshed
  /// only on frames where an additional offset is applied.
  /// </summary>
  private float lastDT = 1f;


  void Start()
  {
    myTransform = transform;
    forceTopAngle.isEnabled = false;
    forceBottomAngle.isEnabled = false;

    rb = gameObject.GetComponent<Rigidbody2D>();
  }


  public void OnLevelStart()
  {
    if(rb != null)
    {
      rb.interpolation = RigidbodyInterpolation2D.Interpolate;
      rb.velocity = startVelocity * 1.08f;
    }
  }


  public void OnPlayerDeath()
  {
    if(rb != null)
    {
      rb.angularVelocity = 0;
      rb.velocity = Vector2.zero;
    }
  }


  private void MovementManager()
  {
    if(waypointObject != null && hasStarted)
    {
      Transform t = waypointObject.transform;
      // Keeps the platform's own z while copying the waypoint object's x and y.
      Vector3 objectPos = new Vector3(t.position.x, t.position.y, myTransform.position.z);
      float z = waypointObject.transform.eulerAngles.z;

      if(bounceObject != null)
      {
        objectPos.x += bounceObject.transform.position.x;
        objectPos.y += bounceObject.transform.position.y;
      }

      if(spinnerRotation != null)
      {
        z += spinnerRotation.transform.eulerAngles.z;
      }

      myTransform.position = objectPos;
      Helpers.TransformRotation(myTransform, z);
    }
  }


  private Vector2 CalculateJumpPos()
  {
    Vector2 platformPos = myTransform.localPosition;
    // Heading and speed come from the movement since the previous Update, because lastPos was
    // recorded before that frame's movement step.
    float angle = Helpers.AngleOf(lastPos, platformPos);
    float platformVelocity = (Vector2.Distance(lastPos, platformPos) / 16.6666f) / lastDT;
    float playerDist = Vector2.Distance(player.localPosition, platformPos);
    float jumpForce = 75f * gn * ((15 * gn)) * GameVars.jumpMultiplier;
    // With gn and the jump multiplier both 1, jumpForce is 1125, so a player 225 units away gives
    // a velocityMod of 200; farther players get a longer lead.
    float velocityMod = (playerDist / jumpForce) * 1000;
    return (platformPos + (Helpers.GetPower(angle, platformVelocity * velocityMod) * gn));
  }


  private void Update()
  {
    // Only platforms launched with a start velocity get the lead estimate, and the player is
    // looked up lazily until the level has one.
    if(canBeGrabbed && startVelocity != Vector2.zero)
    {
      if(player == null)
      {
        if(Level.level.CurrentPlayer != null)
        {
          player = Level.level.CurrentPlayer.transform;
        }
      }
      else
      {
        Vector2 jumpPos = CalculateJumpPos();
        nextPos = jumpPos;
      }
    }

    // This is recorded before MovementManager moves the platform, so the next CalculateJumpPos
    // sees the start-of-frame position.
    lastPos = myTransform.localPosition;

    if(!Level.level.IsReplayMode)
    {
      MovementManager();
    }

    if(isGrabbed && OnPlatformOccupied != null)
    {
        OnPlatformOccupied();
    }
    else
    if(!isGrabbed && OnPlatformVacent != null)
    {
        OnPlatformVacent();
    }

    Vector3 offset = Vector3.zero;

    // The offset is consumed once, so movement from AddAdditionalMovement lasts a single frame.
    if(additionalMovement != Vector3.zero)
    {
      offset += additionalMovement;
      additionalMovement = Vector3.zero;
    }

    if(offset == Vector3.zero)
    {
      return;
    }

    myTransform.position += offset;
    lastDT = Helpers.CoronaDT;
  }


  public void OnEnter()
  {
    // Fires only if GrabbedObject is already set, so callers must assign it before calling
    // OnEnter.
    if(isGrabbed && OnPlatformEnter != null)
    {
      OnPlatformEnter();
    }
  }


  public void AddAdditionalMovement(Vector3 movement)
  {
    // Overwrites rather than adds: after two calls before the next Update, only the second
    // movement applies.
    additionalMovement = movement;
  }


  public void OnDeath()
  {
    if(OnPlatformExit != null)
    {
      OnPlatformExit();
    }
  }


  public GameObject GrabbedObject
  {
    get
    {
      return grabbedObject;
    }

    set
    {
      grabbedObject = value;
      // Any non-null object marks the platform grabbed. Assigning null fires OnPlatformExit every
      // time, even if the platform was already empty.
      isGrabbed = (grabbedObject == null) ? false : true;

      if(!isGrabbed && OnPlatformExit != null)
      {
        OnPlatformExit();
      }
    }
  }
}
