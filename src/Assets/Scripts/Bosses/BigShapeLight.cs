using UnityEngine;

public class BigShapeLight : MonoBehaviour
{
	private int lightType;

	private bool lightOn;
	private GameObject lightObj;
	private GameObject lightGlow;

	private float switchTimer;
	private Vector2 switchTimerExtremes;

	/*######
	## Core Functions
	######*/

	void Start()
	{
		LightSetup();
	}

	private void LightSetup()
	{
		int chance = Random.Range(0, 100);

		if(chance <= 10)
		{
			lightType = 0;
		}
		else if(chance <= 55)
		{
			lightType = 1;
		}
		else
		{
			lightType = 2;
		}

		lightObj = transform.FindChild("Light Layer03").gameObject;
		lightGlow = transform.FindChild("Glow").gameObject;

		lightOn = Random.Range(0 , 2) == 0 ? false : true;
		lightObj.SetActive(lightOn);
		lightGlow.SetActive(lightOn);

		if (lightType == 0)
		{
			return;
		}
		else if (lightType == 1)
		{
			switchTimerExtremes = new Vector2(0.05f, 0.2f);
		}
		else
		{
			switchTimerExtremes = Vector2.one * Random.Range(1f,2f);
		}

		RefreshSwitchTimer();
	}

	private void RefreshSwitchTimer()
	{
		switchTimer = Random.Range(switchTimerExtremes.x, switchTimerExtremes.y);
	}

	void Update()
	{
		if (lightType == 0)
		{
			return;
		}

		switchTimer -= Time.deltaTime;

		if (switchTimer <= 0)
		{
			lightOn = !lightOn;
			lightObj.SetActive(lightOn);
			lightGlow.SetActive(lightOn);

			RefreshSwitchTimer();
		}
	}
}
