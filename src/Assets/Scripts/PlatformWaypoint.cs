/*
 * Moves a platform back and forth along a list of waypoints and draws that route. Init builds a
 * line through the points with a spinner marker on each, and creates a waypointObject that
 * PlatformProperties follows each frame; the platform itself is never tweened here.
 * AnimateToWaypoint tweens that object toward the current target, and WaypointComplete picks the
 * next index, reversing at either end. Platforms flagged waypointsPlayOnLand wait for
 * OnPlatformEnter to trigger MinecartStart, and StopAndReset snaps the object back and restarts
 * the route after a timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformWaypoint : MonoBehaviour
{
  private PlatformProperties platformProperties;
  private float gn = DeveloperSettings.goldenNumber;
  private Transform myTransform;
  private Transform player;
  private Vector3[] waypoints;
  private float waypointSpeed;
  private int waypointCount;
  /// <summary>
  /// Index of the waypoint being travelled to; it starts at 1 because the object begins at point 0.
  /// </summary>
  private int goToWaypoint = 1;
  private int direction = 1;
  private Color color1;
  private Color color2;
  private GameObject waypointObject;
  private GameObject line;
  private List<tk2dSprite> waypointSpriteList1 = new List<tk2dSprite>();
  private List<tk2dSprite> waypointSpriteList2 = new List<tk2dSprite>();
  private float layerZ = DeveloperSettings.GetLayerZ("waypoints");
  private float lastDT = 1;


  public void Init(Transform waypointSpritesParent, int speed, Vector3[] points, Transform parent)
  {
    GameObject prefab = Level.level.FindLevelDataPrefab("WaypointLine");
    line = Instantiate(prefab);
    line.name = "line";
    line.transform.SetParent(waypointSpritesParent, false);
    line.transform.localPosition = new Vector3(0, 0, layerZ);

    LineRenderer lineRendererScript = line.GetComponent<LineRenderer>();
    lineRendererScript.SetVertexCount(points.Length);

    for(int i = 0; i < points.Length; i++)
    {
      lineRendererScript.SetPosition(i, new Vector3(points[i].x, points[i].y, line.transform.position.z));
    
      // MakeSpinner uses color1 and color2, which Awake sets, so Init must run after Awake.
      GameObject waypointSpinnerObject = MakeSpinner();
      waypointSpinnerObject.transform.SetParent(waypointSpritesParent, false);
      waypointSpinnerObject.transform.localPosition = new Vector3(points[i].x, points[i].y, layerZ);
    }

    lineRendererScript.material.color = ColorSchemes.colorSchemes.GetColor("platformLayer01");
    lineRendererScript.SetWidth(gn, gn);
    // This is the highest valid index, not the count: three points give 2.
    waypointCount     = points.Length - 1;
    waypoints         = points;
    waypointSpeed     = speed;
    platformProperties = gameObject.GetComponent<PlatformProperties>();

    GameObject waypointObj = new GameObject();
    waypointObj.name = "waypointObject";
    waypointObj.transform.SetParent(parent, false);
    // Point 0's z is used as a position z here, while the z of later points is treated as an angle
    // below.
    waypointObj.transform.localPosition = new Vector3(points[0][0], points[0][1], points[0][2]);
    waypointObj.transform.eulerAngles = transform.eulerAngles;

    for(int i = 1; i < points.Length; i++)
    {
      // This also rewrites the caller's array, because waypoints refers to the same array; a
      // stored 30 becomes a target rotation of 150.
      points[i].z = (180 - points[i].z);
    }

    if(platformProperties != null)
    {
      platformProperties.waypointObject = waypointObj;
      waypointObject = waypointObj; 
    }
    else
    {
      // Without PlatformProperties nothing follows the object, so it is discarded and
      // waypointObject stays null.
      Destroy(waypointObj);
    }

    if(platformProperties)
    {
      if(platformProperties.waypointsPlayOnLand)
      {
        platformProperties.OnPlatformEnter += MinecartStart;
        // Keeps MovementManager and AnimateToWaypoint idle until the platform is landed on.
        platformProperties.hasStarted = false;
      }

      platformProperties.hasWaypoints = true;
    }
  }
  

  public void Transitioning(float lerp)
  {

  }


  public void EnableWaypoints()
  {
    line.GetComponent<LineRenderer>().enabled = true;
  }


  public void DisableWaypoints()
  {
    line.GetComponent<LineRenderer>().enabled = false;
  }


  GameObject MakeSpinner()
  {
    GameObject prefab = Level.level.FindLevelDataPrefab("waypointSpinner");
    GameObject obj = Instantiate(prefab);
    tk2dSprite[] sprites = obj.GetComponentsInChildren<tk2dSprite>();
    sprites[0].color = color1;
    sprites[1].color = color2;
    waypointSpriteList1.Add(sprites[0]);
    waypointSpriteList2.Add(sprites[1]);

    return obj;
  }


  public void StopAndReset()
  {
    iTween.Stop(waypointObject);
    // Stops any tween first, then snaps the followed object onto the platform's own local position
    // and angle.
    waypointObject.transform.localPosition = gameObject.transform.localPosition;
    waypointObject.transform.localEulerAngles = gameObject.transform.localEulerAngles;
    TimerManager.CreateTimer(ResetWaypoints, 10f);
    if(platformProperties.waypointsPlayOnLand)
    {
      platformProperties.hasStarted = false;
    }
  }


  void ResetWaypoints()
  {
    goToWaypoint = 1;
    direction = 1;
    AnimateToWaypoint();
  }


  public void ResetToStartPoint()
  {
    StopAndReset();
  }


  void WaypointComplete()
  {
    // Ping-pong order: with waypointCount 2, the targets run 1, 2, 1, 0, 1 and so on.
    if(goToWaypoint == waypointCount)
    {
      direction = -1;
    }
    if(goToWaypoint == 0)
    {
      direction = 1;
    }
    goToWaypoint = (goToWaypoint + direction);

    AnimateToWaypoint();
  }


  private void AnimateToWaypoint()
  {
    if(!platformProperties.hasStarted || Level.level.IsReplayMode)
    {
      return;
    }

    Vector3 point = waypoints[goToWaypoint];
    Vector3 localPosition = platformProperties.waypointObject.transform.localPosition;
    float dist = (Vector2.Distance(new Vector2(point.x, point.y), new Vector2(localPosition.x, localPosition.y)));
    dist /= DeveloperSettings.goldenNumber;
    Vector3 rot = new Vector3(0, 0, point.z);
    float playerSpeed = 15f;
    // A gap of 200 units after dividing by goldenNumber, at waypointSpeed 3, gives 15*200/3/1000 =
    // 1 second.
    float time = ((playerSpeed * dist) / waypointSpeed) / 1000;

    // A time of zero means the object already sits on the point. No tween starts, so
    // WaypointComplete is not called and the route stops there.
    if(time > 0)
    {
      // Only the move tween reports completion, and both tweens share time and easing so they
      // finish together.
      iTween.MoveTo(waypointObject, iTween.Hash("islocal", true, "time", time, "easeType", "easeInOutQuad", "position", point, "oncompletetarget", gameObject, "oncomplete", "WaypointComplete"));
      iTween.RotateTo(waypointObject, iTween.Hash("islocal", true, "time", time, "easeType", "easeInOutQuad", "rotation", rot));
    }
  }


  void Awake()
  {
    myTransform = gameObject.transform;

    if(platformProperties && !platformProperties.waypointsPlayOnLand)
    {
      AnimateToWaypoint();
    }

    color1 = ColorSchemes.colorSchemes.GetColor("platformLayer01");
    color2 = ColorSchemes.colorSchemes.GetColor("platformLayer04");
  }


  void MinecartStart()
  {
    if(platformProperties && !platformProperties.hasStarted)
    {
      platformProperties.hasStarted = true;
      AnimateToWaypoint();
    }
  }


  private Vector2 CalculateJumpPos()
  {
    Vector2 platformPos = myTransform.localPosition;

    if(platformProperties != null)
    {
      float angle = Helpers.AngleOf(platformProperties.lastPos, platformPos);
      float platformVelocity = (Vector2.Distance(platformProperties.lastPos, platformPos) / 16.6666f) / lastDT;
      float playerDist = Vector2.Distance(player.localPosition, platformPos);
      // Uses the same estimate as PlatformProperties.CalculateJumpPos, but with 10 in place of 15,
      // so jumpForce is 750 when gn and the multiplier are both 1.
      float jumpForce = 75f * gn * ((10 * gn)) * GameVars.jumpMultiplier;
      float velocityMod = (playerDist / jumpForce) * 1000;
      return (platformPos + (Helpers.GetPower(angle, platformVelocity * velocityMod) * gn));
    }

    return platformPos;
  }


  void Update()
  {
    if(platformProperties != null && platformProperties.canBeGrabbed)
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
        platformProperties.nextPos = jumpPos;
      }

      // Unlike the copy in PlatformProperties, this is refreshed every frame the platform can be
      // grabbed.
      lastDT = Helpers.CoronaDT;
    }
  }
}
