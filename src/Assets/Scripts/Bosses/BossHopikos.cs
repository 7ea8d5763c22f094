using UnityEngine;

public class BossHopikos : MonoBehaviour
{
	private float gn;
	private Transform myTransform;

	private int amountOfHopikos = 3;

	private bool canSpin;

	private Ease rotSpeed = new Ease(3f);
	private GameObject[] bodies;
	private float minDis;
	private float maxDis;
	private float gapBetween;
	private float rot;
	private Ease[] bodyDistances;
	private float[] hopikoPositions;
	private Timer randomTimer;

	/*#####
	## Core Functions
	######*/

	void Start()
	{
		bodies = new GameObject[amountOfHopikos];
		bodyDistances = new Ease[amountOfHopikos];
		hopikoPositions = new float[amountOfHopikos];

		gn = DeveloperSettings.goldenNumber;

		myTransform = transform;

		minDis = 40;
		maxDis = 100;
		gapBetween = 360 / amountOfHopikos;

		for (int i = 0; i <= amountOfHopikos - 1; i++)
		{
			hopikoPositions[i] = gapBetween * i;
			float random = UnityEngine.Random.Range(minDis, maxDis);
			
			bodyDistances[i] = new Ease(random);
			bodies[i] = myTransform.FindChild("playerClone" + (i + 1)).gameObject;
		}

		randomTimer = TimerManager.CreateTimer(setBodyDistance, 200.0f, 9999);
		StartSpin();
		Resume();
	}
	
	private void setBodyDistance()
	{
		int index = UnityEngine.Random.Range (0, amountOfHopikos);
		float distance = UnityEngine.Random.Range(minDis, maxDis);

		bodyDistances [index].Actual = distance;
	}

	private void FreeHopikos()
	{

	}

	private void StopSpin()
	{
		canSpin = false;
		rotSpeed.Actual = 0f;
	}

	private void StartSpin()
	{
		rotSpeed.Eased = 0f;
	}

	private void LeaveSpin()
	{
		canSpin = true;
		rotSpeed.Actual = 20;
	}

	private void Shock()
	{

	}

	private void Freedom()
	{

	}

	private void BringIn()
	{

	}

	private void Punch()
	{

	}

	private void Pause()
	{
		canSpin = false;
	}

	private void Resume()
	{
		canSpin = true;
	}

	private void playerManager()
	{
		rotSpeed.GetEased(0.1f);

		if (canSpin)
		{
			rot = rot + rotSpeed.Eased;

			for(int i = 0; i < amountOfHopikos; i ++)
			{
				float pos = hopikoPositions[i] + rot;
				bodyDistances[i].GetEased(0.02f);

				Vector2 r = Helpers.GetPower(pos, bodyDistances[i].Eased * gn);

				bodies[i].transform.localPosition = new Vector3(r.x, r.y, 0);
			}
		}
	}

	void Update()
	{
		playerManager();
	}


}
