using UnityEngine;

// The prompt shown after the player dies (PlayerScript shows it; a jump restarts the run). Its parts are the
// children of this object; it hides again when a player spawns or the run ends.
public class DeathScreen : MonoBehaviour
{
	public static DeathScreen instance;

	private bool displaying = false;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		Display(false);

		Level.level.levelStartDelegate += Hide;
		Level.level.runEndedDelegate += Hide;
	}

	void OnDestroy()
	{
		if(Level.level != null)
		{
			Level.level.levelStartDelegate -= Hide;
			Level.level.runEndedDelegate -= Hide;
		}
	}

	void Hide()
	{
		Display(false);
	}

	public void Display(bool show)
	{
		displaying = show;

		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(show);
		}
	}

	public bool Displaying
	{
		get { return displaying; }
	}
}
