using UnityEngine;
using System.Collections.Generic;

// A hint object of the tutorial run: Level tells each tutorial object its level number (SetActiveLevelNumber),
// and the hint shows its parts only while that level is the one being played.
public class TutorialHint : MonoBehaviour
{
	private int levelNumber;
	private bool subscribed;
	private List<GameObject> hiddenParts = new List<GameObject>();

	public void SetActiveLevelNumber(int level)
	{
		levelNumber = level;

		if(!subscribed)
		{
			// ahead of Level's own listeners: the parts come back before the object's scripts set them for the level
			Level.level.newLevelActivatedDelegate = ShowIfActiveLevel + Level.level.newLevelActivatedDelegate;
			subscribed = true;
		}

		ShowIfActiveLevel();
	}

	private void ShowIfActiveLevel()
	{
		if(Level.level.CurrentLevel == levelNumber)
		{
			// only the parts hidden here come back: others keep what their own scripts chose
			for(int i = 0; i < hiddenParts.Count; i++)
			{
				if(hiddenParts[i] != null)
				{
					hiddenParts[i].SetActive(true);
				}
			}

			hiddenParts.Clear();
		}
		else
		{
			foreach(Transform child in transform)
			{
				if(child.gameObject.activeSelf)
				{
					child.gameObject.SetActive(false);
					hiddenParts.Add(child.gameObject);
				}
			}
		}
	}

	private void OnDestroy()
	{
		if(subscribed && Level.level != null)
		{
			Level.level.newLevelActivatedDelegate -= ShowIfActiveLevel;
		}
	}
}
