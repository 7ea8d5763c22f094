/*
 * Holds a target value (Actual) and a current value (Eased). Each GetEased call moves Eased toward
 * Actual by the fraction amount × Helpers.CoronaDT. Angle mode uses LerpAngle so values wrap at
 * 360.
 */
using UnityEngine;

public class Ease {
	
	private float actual;
	private float eased;
	private bool isAngle;
    
	public Ease (float num) {
		actual = num;
		eased = num;
		isAngle = false;
	}
	
	public Ease (float num, bool angle) {
		actual = num;
		eased = num;
		isAngle = angle;
	}
    
    public float Actual {
		get { return actual; }
		set { actual = value; }
	}
	
	public float Eased {
		get { return eased; }
		set { eased = value; }
	}
    
	public float GetEased (float amount) {
        float timeDelta = Helpers.CoronaDT;

		if (isAngle) {
			// LerpAngle takes the shorter way round: from 350 toward 10 it moves through 360,
			// covering 20 degrees rather than 340. Both lerps clamp t, so if amount × delta is 1
			// or more, Eased snaps to Actual.
			eased = Mathf.LerpAngle (eased, actual, amount * timeDelta);
			return eased;
		}
		else {
			eased = Mathf.Lerp (eased, actual, amount * timeDelta);
			return eased;
		}
	}


}
