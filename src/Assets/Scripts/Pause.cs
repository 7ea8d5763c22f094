/*
 * Runs the in-game pause menu. One instance registers itself in Awake and toggles pausing when the
 * options input is pressed during gameplay. It also pauses the game when the level reports that
 * the app was suspended. While paused the time scale is zero, so Update measures its own real-time
 * delta, which GamePaused uses to throttle stick navigation and confirm presses.
 */
using UnityEngine;

public class Pause : MonoBehaviour
{
	public static Pause pause;
	
	void Awake()
	{
		// The first instance becomes the static one that IsPaused reads, and any later copy
		// destroys its whole GameObject.
		if( pause == null )
		{
			pause = this;
		}
		else
		{
			Destroy( gameObject );
		}
	}
	
	
	bool isPaused = false;
	public static bool IsPaused
	{
		// This requires an instance to have run Awake first, because pause is null until then.
		get{ return pause.isPaused; }
	}

	GameObject menu;
	
	// Use this for initialization
	void Start()
	{
		menu = transform.FindChild( "Menu" ).gameObject;
		Level.level.onAppSuspended += OnAppSuspended;
	}

	void OnDestroy()
	{
		Level.level.onAppSuspended -= OnAppSuspended;
	}


	public SelectableMenuItem currentSelected;

	SelectableMenuItem CurrentSelected 
	{
		get
		{
			return currentSelected;
		}
		set
		{
			// Returning early on the same item avoids deselecting and then reselecting it.
			if( currentSelected == value )
			{
				return;
			}

			if( currentSelected != null )
			{
				currentSelected.Deselect();
			}

			currentSelected = value;

			if( currentSelected != null )
			{
				currentSelected.Select();
			}	
		}
	}

	public SelectableMenuItem resumeMenuItem;
	public SelectableMenuItem quitGameMenuItem;
	
	void Update()
	{
		if( HopikoMenu.menu.RestartAppPopupPresent() )
		{
			return;
		}
		
		if( InputController.Options )
		{
			if( Level.level.IsReplayMode )
			{
				return;
			}
			
			if( Level.level.GameplayOnScreen )
			{
				if( isPaused == false )
				{
					PauseGame();
				}
				else
				{
					UnpauseGame();
				}
			}
		}

		// Time.deltaTime is zero while timeScale is 0, so the delta is taken from
		// realtimeSinceStartup instead.
		if( isPaused )
		{
			float currentTime = Time.realtimeSinceStartup;
			delta = currentTime - realTimeLastFrame;
			realTimeLastFrame = currentTime;
		
			GamePaused();
		}
	}
	
	
	float realTimeLastFrame;
	float delta;
	
	float inputDelay = 0.2f;

	void GamePaused()
	{

		// The delay counts down 0.2 seconds of real time. At 60 frames per second, about 12 frames
		// pass before stick or confirm input is read again.
		if( inputDelay > 0f )
		{
			inputDelay -= delta;
			return;
		}

		float input = InputController.AnyStick.y;
		
		if( input != 0f )
		{
			ResetInputDelay();

			if( CurrentSelected != null )
			{
				if( input < 0f )
				{
					if( CurrentSelected.UiButton.FindSelectableOnDown() != null )
					{
						CurrentSelected = CurrentSelected.UiButton.FindSelectableOnDown().GetComponent<SelectableMenuItem>();
					}
					else
					{
						// Moving past the last item clears the selection, and the next stick push
						// or confirm press reselects resumeMenuItem.
						CurrentSelected = null;
					}	
				}
				else
				{
					if( CurrentSelected.UiButton.FindSelectableOnUp() != null )
					{
						CurrentSelected = CurrentSelected.UiButton.FindSelectableOnUp().GetComponent<SelectableMenuItem>();
					}
					else
					{
						CurrentSelected = null;
					}
				}
			}
			else
			{
				CurrentSelected = resumeMenuItem;
			}


		}


		if( InputController.SouthDown )
		{
			ResetInputDelay();

			if( CurrentSelected != null )
			{
				CurrentSelected.EnterItem();
			}
			else
			{
				CurrentSelected = resumeMenuItem;

			}
		}



	}

	void ResetInputDelay()
	{
		inputDelay = 0.2f;
	}
	
	
	public void PauseGame()
	{
		PlayerScript player = Level.level.CurrentPlayer.GetComponent<PlayerScript>();
		
		// Pausing is refused once the player is dead or has completed the run.
		if( player.isDead || player.completed )
		{
			return;
		}

		Time.timeScale = 0f;
		HopikoMenu.menu.CurrentMenuDisplay( false );
		GameplayUI.gameplayUI.TransitionTextEnable( false );
		
		isPaused = true;
		
		// Seeding the timestamp here keeps the first paused delta from spanning all the unpaused
		// time.
		realTimeLastFrame = Time.realtimeSinceStartup;
		
		menu.SetActive( true );
		HopikoMenu.menu.FullScreenTint = true;
		
		CurrentSelected = resumeMenuItem;
	}
	
	
	public void UnpauseGame()
	{
		Time.timeScale = 1f;
		HopikoMenu.menu.CurrentMenuDisplay( true );
		GameplayUI.gameplayUI.TransitionTextEnable( true );

		isPaused = false;
		
		menu.SetActive( false );
		HopikoMenu.menu.FullScreenTint = false;
	}

	public void QuitFromPause()
	{		
		UnpauseGame();
		// UnpauseGame shows the current menu again, so it is hidden once more before exiting.
		HopikoMenu.menu.CurrentMenuDisplay( false );
		Level.level.ExitToMenu( false );
	}

	public void RestartRunFromPause()
	{
		UnpauseGame();
		Level.level.ResetRun();
	}

	
	void OnAppSuspended()
	{		
		// Returning early when already paused keeps a suspension from toggling the game back into
		// play.
		if( IsPaused )
		{
			return;
		}

		if( Level.level.GameplayOnScreen == false )
		{
			return;
		}

		PauseGame();
	}
	
}
