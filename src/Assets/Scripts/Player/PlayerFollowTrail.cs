using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes a pool of five trail objects under the current level object. StartJump records the
/// take-off position and time, and EndJump records the landing. When the jump number is above 3,
/// the next pooled trail is tweened from start to end. RemoveTrailObjects destroys the pool and
/// turns off further jump handling.
/// </summary>
public class PlayerFollowTrail : MonoBehaviour {

	public GameObject tail;
	public Material normalMaterial;
	public Material specialMaterial;
	Vector3 startJump;
	Vector3 endJump;
	int currentJumpNumber;
	Transform player;
	float jumpStartTime;
	float jumpTime;

	List<Transform> trails = new List<Transform>();

	int poolSize = 5;

	int activePool = -1;

	bool active = true;

	void Start() {
		for (int i = 0; i < poolSize; i++) {
			GameObject go = Instantiate(tail);
			go.name = "Player Follow Trail " + i;
			go.transform.SetParent(Level.level.CurrentLevelObject.transform);

			trails.Add(go.transform);
		}

		player = transform;
	}

	public void StartJump(int jumpNumber) {
		if (!active) {return;}

		startJump = player.localPosition;
		currentJumpNumber = jumpNumber;
		jumpStartTime = Time.time;
	}

	public void EndJump() {
		if (!active) {return;}

		endJump = player.localPosition;
		// A 1-second jump gives a 0.65-second trail move, which starts after a 0.05-second delay.
		jumpTime = (Time.time-jumpStartTime) * .65f;
		AnimateJump(startJump,endJump);
	}

	void AnimateJump(Vector3 startPoint, Vector3 endPoint) {
		if (currentJumpNumber > 3) {
			// Round-robin: after index 4 it wraps to 0, reusing the oldest trail.
			activePool += 1;
			if (activePool >= poolSize) {
				activePool = 0;
			}

			trails[activePool].localPosition = startPoint;

			iTween.MoveTo(trails[activePool].gameObject, iTween.Hash("islocal",true, "delay", 0.05f, "time", jumpTime, "easeType", "easeInQuad", "position", endPoint));
		}
	}

	public void RemoveTrailObjects()
	{
		for(int i = 0; i < trails.Count; i++)
		{
			if(trails[i] != null && trails[i].gameObject != null)
			{
				Destroy(trails[i].gameObject);
			}
		}
		trails.Clear();
		// Turning active off stops StartJump and EndJump, so AnimateJump never indexes the now
		// empty list.
		active = false;
	}
}
