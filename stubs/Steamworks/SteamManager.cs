// Stand-in for Steamworks.NET's SteamManager component (global namespace): starts the local Steam stand-in client
// (which always starts), keeps itself across scene loads, runs SteamAPI.RunCallbacks every frame and shuts the
// client down when destroyed. Asking for Initialized creates one when the scene has none.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager instance;

	bool initialized;

	public static bool Initialized {
		get {
			if (instance == null) {
				instance = new GameObject ("SteamManager").AddComponent<SteamManager> ();
				instance.Init ();
			}
			return instance.initialized;
		}
	}

	void Init () {
		if (initialized) { return; }
		// Skips Steamworks.NET's restart-app and DLL checks before SteamAPI.Init.
		initialized = SteamAPI.Init ();
		DontDestroyOnLoad (gameObject);
	}

	void Awake () {
		if (instance != null && instance != this) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		Init ();
	}

	void Update () {
		if (initialized) { SteamAPI.RunCallbacks (); }
	}

	void OnDestroy () {
		if (!ReferenceEquals (instance, this)) { return; }
		instance = null;
		if (initialized) { SteamAPI.Shutdown (); }
	}
}
