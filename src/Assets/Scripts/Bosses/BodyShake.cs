using UnityEngine;

public class BodyShake : MonoBehaviour
{
	public float shakeAmount = 0.1f;
	
	private Transform myTransform;

	/*##########################################################
	## Core Functions
	##########################################################*/
	
	void Start ()
	{
		myTransform = gameObject.transform;
	}

	void Update ()
	{
		if (Pause.IsPaused)
		{
			return;
		}

		if(!GameVars.animationsPaused)
		{
			float angle = Helpers.RandomAngle();
			Vector2 pos = Helpers.GetPower(angle, shakeAmount);

			myTransform.localPosition = new Vector3(pos.x,pos.y,myTransform.localPosition.z);
		}
	}
}
