/*
 * Keeps one persistent instance across scene loads, and removes its object on the Android and
 * Steam targets and for any duplicate.
 */
using UnityEngine;

public class SonyMain : MonoBehaviour 
{
	static SonyMain instance;

	void Start () 
	{
		if(DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Android || DeveloperSettings.targetPlatform == DeveloperSettings.TargetPlatform.Steam )
		{
			Destroy(gameObject);
		}

		if(instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
