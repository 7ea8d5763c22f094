/*
 * Aims an eye made of a white and a pupil sprite, shifting the body and pupil toward the current
 * player or, with no player, toward the level's end point. Angles are taken relative to the
 * grandparent's rotation, and the pupil is flattened and resized so it looks squashed as it moves
 * up or down.
 */
using UnityEngine;

public class SpikeyEyeScript : MonoBehaviour 
{
	Transform myTransform;
	Transform body;
	Transform eyeWhiteTransform, eyePupilTransform;
	tk2dSprite eyeWhiteSprite, eyePupilSprite;
	bool gotPlayer;
	Transform player;
	Color whiteColor, pupilColor;

	/// <summary>
	/// Eased angle and body offset; their Actual values are set each frame and Eased is read after
	/// GetEased.
	/// </summary>
	Ease	lookAngle 		 	= new Ease(0f, true);
	float	pupilMoveAmount 	= 0.2f;
	float	maxPupilY			= 0.03f;
	float	minPupilScale		= 3.5f;
	float	maxPupilScaleAdd	= 0.5f;
	float	bodyMoveAmount		= 0.25f;
	Ease	bodyMoveEase		= new Ease(0);
	float	eyeScale			= 1.25f;


	void Awake()
	{
		whiteColor = ColorSchemes.colorSchemes.GetColor("spikeyEye01");
		pupilColor = ColorSchemes.colorSchemes.GetColor("spikeyEye02");

		myTransform = transform;

		body = myTransform.FindChild("Body");
		eyeWhiteTransform = body.FindChild("EyeWhite");
		eyePupilTransform = body.FindChild("Pupil");

		eyeWhiteSprite = eyeWhiteTransform.GetComponent<tk2dSprite>();
		eyePupilSprite = eyePupilTransform.GetComponent<tk2dSprite>();

		eyeWhiteSprite.color = whiteColor;
		eyePupilSprite.color = pupilColor;

		// Sets the whole eye to 1.25 times its size.
		myTransform.localScale = new Vector3(eyeScale, eyeScale, 1);
	}

	public void Transitioning(float lerp)
	{
		eyeWhiteSprite.color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, whiteColor, lerp);
		eyePupilSprite.color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, pupilColor, lerp);
	}
	
	void Update () 
	{
		// Drops the cached player when the level has none or a different one, then picks up the
		// current one below.
		if(gotPlayer && Level.level.CurrentPlayer == null)
		{
			gotPlayer = false;
		}
		if(gotPlayer && Level.level.CurrentPlayer != player)
		{
			gotPlayer = false;
		}

		if(!gotPlayer && Level.level.CurrentPlayer)
		{
			player = Level.level.CurrentPlayer.transform;
			gotPlayer = true;
		}


		if(gotPlayer)
		{
			// Subtracting the grandparent's z rotation makes the angle local to that rotated
			// frame.
			lookAngle.Actual = Helpers.AngleOf(player.position, myTransform.position) - myTransform.parent.parent.eulerAngles.z + 180;
			bodyMoveEase.Actual = bodyMoveAmount;
		}
		else if(Level.level.CurrentEndPoint != null)
		{
			lookAngle.Actual = Helpers.AngleOf(Level.level.CurrentEndPoint.transform.position, myTransform.position) - myTransform.parent.parent.eulerAngles.z + 180;
			bodyMoveEase.Actual = bodyMoveAmount;
		}

		bodyMoveEase.GetEased(0.1f);
		lookAngle.GetEased(0.1f);

		Vector2 bodyPos = Helpers.GetPower(lookAngle.Eased, bodyMoveEase.Eased);
		body.localPosition = new Vector3(bodyPos.x, bodyPos.y, 0);

		// The pupil's x comes from a 0.2 radius but its y is replaced by the y from a 0.03 radius,
		// so it travels on a flat ellipse.
		Vector2 pupilPos = Helpers.GetPower(lookAngle.Eased, pupilMoveAmount);
		Vector2 pupilCap = Helpers.GetPower(lookAngle.Eased, maxPupilY);
		pupilPos.y = pupilCap.y;

		eyePupilTransform.localPosition = new Vector3(pupilPos.x, pupilPos.y, 0);

		// p runs from 0 when the capped y is 0 up to 1 at full vertical offset.
		float p = Mathf.Abs(pupilCap.y) / maxPupilY;

		// Height goes from 4.0 at p = 0 down to 3.5 at p = 1; p = 0.5 gives 3.75, while width
		// stays 7.5.
		float scale = minPupilScale + maxPupilScaleAdd - maxPupilScaleAdd * p;

		eyePupilSprite.scale = new Vector3(7.5f, scale, 1);
	}
}
