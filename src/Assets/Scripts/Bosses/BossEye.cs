using UnityEngine;

public class BossEye : MonoBehaviour
{
	public float testAngle = 0;
	private int stage = 1;

	private tk2dSprite white;
	private tk2dSprite guyLiner;
	private tk2dSprite pupil;
	private tk2dSprite eyeBrow;
	private Transform innerEye;
	private float spriteSize = 2f;

	private DepthMaskContainer container;
	private Transform myTransform;

	private float gn;
	private float eyeHeight;
	private float eyeWidth;
	private float pupilSize;
	private float lookingAngle;
	private bool blinkOn;
	private bool inShock;
	private bool active;
	private bool shakePupil;
	private bool lookAtTarget = true;
	private float shutEye;
	private Transform target;
	private bool vibrateEye;
	private bool manualMove;
	private Timer blinkTimer;

	private Ease eyebrowOffset = new Ease(0);

	private Ease pupilPosX = new Ease(0);
	private Ease pupilPosY = new Ease(0);

	private Ease eyePosX = new Ease(0);
	private Ease eyePosY = new Ease(0);

	private Vector2 pupilOffSet = Vector2.zero;

	private int amountOfParticles = 10;

	private bool canMoveInnerEye = true;
	private bool canCough = true;

	private Ease eyebrowAngle = new Ease(0.0f, true);
	private Ease eyebrowRaise = new Ease(0);

	private float eyeYFix = -0.18f;

	private bool isShowing = true;

	/*#####
	## Core Functions
	######*/

	float CoronaNumber(float num)
	{
		return ((num / spriteSize) * gn);
	}

	float CoronaScaleNumber(float num)
	{
		return num * gn * 16f;
	}

	void Start ()
	{
		stage = Level.level.CurrentLevel;
		if(stage < 1)
		{
			stage = 1;
		}

		gameObject.transform.localScale = new Vector3(2f, 2f, 2);

		gn = DeveloperSettings.goldenNumber;
		
		eyeHeight = CoronaNumber(12);
		eyeWidth = CoronaNumber(30);
		pupilSize = CoronaScaleNumber(7);

		float guyLinerWidth = CoronaScaleNumber(32);
		float guyLinerHeight = CoronaScaleNumber(2);
		
		myTransform = transform;

		innerEye = myTransform.FindChild("InnerEye");
		container = myTransform.FindChild("InnerEye/Container").GetComponent<DepthMaskContainer>();
		white = myTransform.FindChild("InnerEye/white").GetComponent<tk2dSprite>();
		guyLiner = myTransform.FindChild("InnerEye/guyLiner").GetComponent<tk2dSprite>();
		pupil = myTransform.FindChild("InnerEye/pupil").GetComponent<tk2dSprite>();
		eyeBrow = myTransform.FindChild("InnerEye/eyeBrow").GetComponent<tk2dSprite>();

		container.transform.localPosition = new Vector3(0, 0, -0.01f);
		white.transform.localPosition = new Vector3(0, 0, -0.02f);
		guyLiner.transform.localPosition = new Vector3(0, 0, -0.03f);
		pupil.transform.localPosition = new Vector3(0, 0, -0.04f);
		eyeBrow.transform.localPosition = new Vector3(0, 0, -0.05f);


		white.color = ColorSchemes.colorSchemes.GetColor("spikeyEye01", false); 
		guyLiner.color = ColorSchemes.colorSchemes.GetColor("spikeyEye02", false);
		pupil.color = ColorSchemes.colorSchemes.GetColor("spikeyEye02", false);
		eyeBrow.color = ColorSchemes.colorSchemes.GetColor("warp", false);

		Level.level.newLevelActivatedDelegate += GetTarget;

		container.SetDepthMaskContainer(new Vector2(eyeWidth, eyeHeight), new Vector2(eyeWidth * 4, eyeHeight * 4), Vector2.zero);

		white.scale = new Vector3(CoronaScaleNumber(100), CoronaScaleNumber(40), 1);
		pupil.scale = new Vector3(pupilSize, pupilSize, 1);
		guyLiner.scale = new Vector3(guyLinerWidth, guyLinerHeight, 1);
		guyLiner.transform.localPosition = new Vector3(guyLiner.transform.localPosition.x, -0.24f, guyLiner.transform.localPosition.z);


		active = true;

		blinkTimer = TimerManager.CreateTimer(CheckBlink, 1000, 999);
	}
	
	private void makeEyebrow(float angle)
	{
		angle = -angle;

		if(angle > 270 || angle < 90)
		{
			eyebrowAngle.Actual = 10;
		}
		else if(angle < 270 || angle > 90)
		{
			eyebrowAngle.Actual = -10;
		}

		if(angle >= 180)
		{
			eyebrowRaise.Actual = CoronaNumber(3);
		}
		else
		{
			eyebrowRaise.Actual = 0;
		}

		if(inShock)
		{
			eyebrowAngle.Actual = -10;
			eyebrowRaise.Actual = CoronaNumber(20);
			eyebrowRaise.GetEased(0.3f);
		}

		if(shutEye != 0)
		{
			eyebrowAngle.Actual = -10;
			eyebrowRaise.Actual = CoronaNumber(15) * shutEye;
			eyebrowRaise.GetEased(0.3f);
		}

		if(!active)
		{
			eyebrowAngle.Actual = 0;
			eyebrowRaise.Actual = 0;
			eyebrowRaise.GetEased(0.3f);
		}

		eyebrowAngle.GetEased(0.1f);
		eyebrowRaise.GetEased(0.1f);

		Transform t = eyeBrow.transform;
		
		float brWidth = 34;
		float f = eyebrowAngle.Eased;
		
		float realW = brWidth / Mathf.Cos(f * Mathf.PI / 180);
		
		if(blinkOn)
		{
			realW = brWidth;
		}
		
		eyeBrow.scale = new Vector3(CoronaScaleNumber(realW), CoronaScaleNumber(10), 1);
		
		if(blinkOn)
		{
			realW = brWidth;

			float newY = eyeHeight * 0.4f;
			t.localPosition = new Vector3(t.localPosition.x, newY, t.localPosition.z);
			t.eulerAngles = new Vector3(0, 0, 0);
		}
		else
		{
			t.eulerAngles = new Vector3(0, 0, f);
			
			float newY = eyeHeight + eyebrowRaise.Eased;
			t.localPosition = new Vector3(t.localPosition.x, newY, t.localPosition.z);
		}
		
		eyebrowOffset.GetEased(0.1f);
		t.localPosition = new Vector3(eyebrowOffset.Eased, t.localPosition.y + eyeYFix, t.localPosition.z);
	}
	
	private void positionPupil(float angle)
	{
		if (active)
		{
			float d = (eyeHeight * 0.5f);
			
			if(inShock)
			{
				float newAngle = UnityEngine.Random.Range(1f, 360f);
				float mag = CoronaNumber(Random.Range(1f, 2f));

				Vector2 result = Helpers.GetPower(newAngle, mag);
				
				pupilPosX.Actual = result.x;
				pupilPosY.Actual = result.y;
			}
			else
			{
				float adjust = CoronaNumber(10);
				Vector2 r = Helpers.GetPower(-angle, adjust);
				if (r.y > 0)
				{
					r.y = 0;
				}

				float eyeAdjust = CoronaNumber(7) * 0.25f;
				float maxY = -(d) + eyeAdjust;

				if (r.y < maxY)
				{
					r.y = maxY;
				}

				pupilPosX.Actual = r.x;
				pupilPosY.Actual = -(CoronaNumber(3.5f) + r.y);
			}

			pupilPosX.GetEased(0.2f);
			pupilPosY.GetEased(0.2f);

			Transform t = pupil.transform;

			t.localPosition = new Vector3(pupilPosX.Eased + pupilOffSet.x, pupilPosY.Eased + pupilOffSet.y, t.localPosition.z);
		}
	}

	private void ShowEye()
	{
		if (pupil != null && white != null)
		{
			Renderer p = pupil.GetComponent<Renderer>();
			Renderer w = white.GetComponent<Renderer>();

			if (p != null && w != null)
			{
				if (!blinkOn && !isShowing)
				{
					p.enabled = true;
					w.enabled = true;

					isShowing = true;
				}

				if (blinkOn && isShowing)
				{
					p.enabled = false;
					w.enabled = false;

					isShowing = false;
				}
			}
		}
	}

	private void PunchStage1()
	{
		Shock(true);
	}

	private void PunchStage2()
	{

	}

	private void PunchStage3()
	{
		
	}

	private void PunchStage4()
	{
		
	}

	public void Punch(float angle)
	{
		lookAtTarget = false;

		ShutEye(0.5f);
		MoveEye(angle);

		TimerManager.CreateTimer(PunchStage1, 200.0f);
		TimerManager.CreateTimer(PunchStage2, 1000.0f);
		TimerManager.CreateTimer(PunchStage3, 1200.0f);
		TimerManager.CreateTimer(PunchStage4, 2550.0f);
	}

	void StopBlink()
	{
		blinkOn = !blinkOn;
		ShowEye();
	}

	void EyeBlink(int times)
	{
		int[] blinkCounts = { 1, 1, 1, 2, 3 };

		int blinks = blinkCounts[UnityEngine.Random.Range(0, blinkCounts.Length)];
		
		blinkOn = !blinkOn;
		ShowEye();

		TimerManager.CreateTimer(StopBlink, 100, ((blinks * 2) - 1));
	}

	void CheckBlink()
	{
		if (active && !inShock && shutEye == 0 && Helpers.RandomChance(0.5f))
		{
			Blink();
		}
	}

	public void Blink()
	{
		EyeBlink(1);
	}

	public void MoveEye(float moveAngle)
	{
	}

	public void MoveEyeBack()
	{
	}

	public void SetTarget(Transform obj)
	{

	}

	public void Shake()
	{

	}

	public void Cough()
	{

	}

	public void Shock(bool cond)
	{
		inShock = cond;
	}

	public void ResetShock()
	{
		inShock = false;
		shutEye = 0;
	}

	public void ShutEye(float amount)
	{
		shutEye = amount;
		eyebrowOffset.Actual = -5 * gn * (amount * gn);
	}

	private void OnDestroy()
	{
		Level.level.newLevelActivatedDelegate -= GetTarget;

		if (blinkTimer)
		{
			blinkTimer.Cancel();
		}
	}

	void Update ()
	{
		if (target == null)
		{
			GetTarget();
		}

		if (lookAtTarget && target)
		{
			Vector2 inEye = innerEye.position;
			Vector2 t = target.position;
			
			lookingAngle = Helpers.AngleOf(inEye, t);
		}

		makeEyebrow(lookingAngle);
		positionPupil(lookingAngle);

		if (active && !inShock && !manualMove)
		{
			float d = CoronaNumber(30);

			float realAngle = -lookingAngle;

			Vector2 result = Helpers.GetPower(realAngle, d);
			eyePosX.Actual = result.x;
			eyePosY.Actual = -result.y;
		}

		if (canMoveInnerEye)
		{
			eyePosX.GetEased(0.2f);
			eyePosY.GetEased(0.2f);

			innerEye.localPosition = new Vector3(eyePosX.Eased, eyePosY.Eased, innerEye.localPosition.z);
		}

		if(vibrateEye)
		{
			float angle = UnityEngine.Random.Range(1f, 360f);
			float d = CoronaNumber(UnityEngine.Random.Range(0.1f, 10));
			
			Vector2 r = Helpers.GetPower(angle, d);
			innerEye.localPosition = new Vector3(r.x, r.y, innerEye.localPosition.z);
		}
	}

	void GetTarget()
	{
		if (Level.level.CurrentPlayer)
		{
			target = Level.level.CurrentPlayer.transform;
		}
	}
}
