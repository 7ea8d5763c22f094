using UnityEngine;

public class BossBody : MonoBehaviour
{
	private int stage = 5;
	private float gn;
	private Transform myTransform;
	private Transform bodyInner;

	private tk2dSprite insideLayer;
	private tk2dSprite middleLayer;
	private tk2dSprite outerLayer;

	private bool canRotate;
	private bool canVibrate;

	private Timer speedTimer;

	private tk2dSprite[] bodyParts; 

	private Ease rotationSpeed = new Ease(0);
	private float rotationEase = 0.01f;
	private Ease rotationMultiplier = new Ease(1);

	private bool canCough = true;

	private float[] rotAmounts = { 0.75f, 0.5f, 0.25f };
	private float[] sclAmounts = { 1f, 1f, 1.25f };

	/*#####
	## Core Functions
	######*/
	void Start ()
	{
		stage = Level.level.CurrentLevel;

		gn = DeveloperSettings.goldenNumber;
		myTransform = transform;

		bodyInner = myTransform.FindChild("BodyInner");

		insideLayer = bodyInner.FindChild("insideLayer").GetComponent<tk2dSprite>();
		middleLayer = bodyInner.FindChild("middleLayer").GetComponent<tk2dSprite>();
		outerLayer = bodyInner.FindChild("outerLayer").GetComponent<tk2dSprite>();

		insideLayer.SetSprite("nanoByteLayer01Level0" + stage);
		middleLayer.SetSprite("nanoByteLayer02Level0" + stage);
		outerLayer.SetSprite("nanoByteLayer03Level0" + stage);
		bodyParts = new tk2dSprite[3] {insideLayer, middleLayer, outerLayer};
		insideLayer.color = ColorSchemes.colorSchemes.GetColor("warp", false);
		middleLayer.color = ColorSchemes.colorSchemes.GetColor("warp", false);
		outerLayer.color = ColorSchemes.colorSchemes.GetColor("warp", false);

		Helpers.SpriteAlpha(insideLayer, 0.25f);
		Helpers.SpriteAlpha(middleLayer, 0.75f);
		Helpers.SpriteAlpha(outerLayer, 0.75f);

		Helpers.SpriteRotation(insideLayer, 45);
		Helpers.SpriteRotation(middleLayer, 45);
		Helpers.SpriteRotation(outerLayer, 45);

		Helpers.SpriteScale(outerLayer, 1.25f);

		speedTimer = TimerManager.CreateTimer(SetRandomRotationSpeed, 500, 999);

		InstantActivate();
	}

	private void StartAnimation()
	{
		rotationSpeed.Actual = 10.0f;
		canRotate = true;
	}

	private void InstantActivate()
	{
		Helpers.SpriteScale(outerLayer, 1.25f);
		Helpers.SpriteScale(middleLayer, 1f);

		StartAnimation();
	}

	private void Compress()
	{
	
	}

	private void PreExplode()
	{
		canVibrate = true;
		canRotate = false;
	}

	private void Explode()
	{
		
	}
	
	private void Shake()
	{
		
	}
	
	private void Punch()
	{

	}

	private void SpinFaster()
	{
		
	}
	
	private void Cough()
	{

	}
	
	private void BodyExplode()
	{
		
	}

	private void Pause()
	{
		canRotate = false;
		canVibrate = false;
	}

	private void Resume()
	{
		canRotate = true;
		canVibrate = true;
	}

	private void SetRandomRotationSpeed()
	{
		if (Helpers.RandomChance(0.5f))
		{
			rotationMultiplier.Actual = 2f;
		}
		else
		{
			rotationMultiplier.Actual = 1f;
		}
	}

	private void Activate()
	{

	}

	private void OnDestroy()
	{
		if (speedTimer)
		{
			speedTimer.Cancel();
		}
	}

	/*#####
	## Update
	######*/
	void Update ()
	{
		rotationSpeed.GetEased(rotationEase);
		rotationMultiplier.GetEased(0.05f);

		if (canRotate)
		{
			for (int i = 0; i <= bodyParts.Length - 1; i++)
			{
				tk2dSprite body = bodyParts[i];

				float a = Helpers.AbsAngle(Helpers.GetSpriteRotation(body));

				float rotAmount = rotAmounts[i];
				float newRot = a + (rotAmount * rotationSpeed.Eased * rotationMultiplier.Eased * Helpers.CoronaDT);

				Helpers.SpriteRotation(body, newRot);
			}
		}

		if (canVibrate)
		{
			float angle = Helpers.RandomAngle();
			float magnitude = (Random.Range(0, 3)) * gn;

			Vector2 pos = Helpers.GetPower(angle, magnitude);
			bodyInner.transform.position = new Vector3(pos.x, pos.y, 0);

			float ang = UnityEngine.Random.Range(-2, 2);

			Helpers.TransformRotation(bodyInner, ang);
		}
	}
}
