/*
 * Submits speedrun times to Steam leaderboards and reads the player's rank from them, and does
 * nothing on other platforms. Both public methods start an asynchronous leaderboard lookup, and
 * OnLeaderboardFind then uploads or downloads depending on timeToSubmit. The CallResult handlers
 * fire only because Update pumps SteamAPI.RunCallbacks each frame.
 */
using UnityEngine;
using Steamworks;

public class Leaderboards : MonoBehaviour {

	public static Leaderboards instance;

	/// <summary>
	/// Nonzero means the next lookup uploads this time, and 0 means it downloads the rank instead,
	/// so a time of 0 cannot be submitted. It is cleared only after a successful upload.
	/// </summary>
	private int timeToSubmit;

	void Start () {
		if (instance == null)
        {		    
            instance = this;
        }
        else
        {		    
            Destroy(this.gameObject);
        }

		
		

		if (DeveloperSettings.targetPlatform != DeveloperSettings.TargetPlatform.Steam) {
			return;
		}

		if (!SteamManager.Initialized) {
			return;
		}
	}

	void OnDestroy () {
	}

	void Update () {
		if (DeveloperSettings.targetPlatform != DeveloperSettings.TargetPlatform.Steam) {
			return;
		}
		if (!SteamManager.Initialized) {
			return;
		}
		SteamAPI.RunCallbacks();
	}

	public void SubmitNewLeaderboardScore (int leaderboardStage, int timeInMilliseconds) {
		if (DeveloperSettings.targetPlatform != DeveloperSettings.TargetPlatform.Steam) {
			return;
		}
		leaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFind);
		// The name is built by concatenation, so stage 3 gives "LB_SPEEDRUN_03". timeToSubmit can
		// be set after the request because the result only arrives on a later RunCallbacks call.
		leaderboardFindResult.Set(SteamUserStats.FindLeaderboard("LB_SPEEDRUN_0" + leaderboardStage));
		timeToSubmit = timeInMilliseconds;
	}

	public void DownloadLeaderboardRank (int leaderboardStage) {
		if (DeveloperSettings.targetPlatform != DeveloperSettings.TargetPlatform.Steam) {
			return;
		}
		leaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFind);
		leaderboardFindResult.Set(SteamUserStats.FindLeaderboard("LB_SPEEDRUN_0" + leaderboardStage));
	}

	private CallResult<LeaderboardFindResult_t> leaderboardFindResult;

	private SteamLeaderboard_t currentSteamLeaderboard;

	private CallResult<LeaderboardScoreUploaded_t> scoreUploadedResult;

	private CallResult<LeaderboardScoresDownloaded_t> scoresDownloadedResult;

	private void OnLeaderboardFind(LeaderboardFindResult_t pCallback, bool bIOFailure) {
		if (bIOFailure) {
			Debug.LogError("FAILED TO FIND LEADERBOARD");
			return;
		}

		currentSteamLeaderboard = pCallback.m_hSteamLeaderboard;

		if (timeToSubmit != 0) {
			scoreUploadedResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnScoreUploaded);
			// KeepBest leaves the player's earlier score in place if it ranks better.
			scoreUploadedResult.Set(SteamUserStats.UploadLeaderboardScore(currentSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, timeToSubmit, null, 0));
		} else {
			scoresDownloadedResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnScoresDownloaded);
        	// GlobalAroundUser with a range of 0 to 0 requests only the player's own entry.
        	scoresDownloadedResult.Set(SteamUserStats.DownloadLeaderboardEntries(currentSteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0));
		}
	}

	private void OnScoreUploaded (LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
		if (bIOFailure) {
			Debug.LogError("FAILED TO SUBMIT SCORE TO LEADERBOARD");
			return;
		}
		timeToSubmit = 0;

		
	}

	private void OnScoresDownloaded (LeaderboardScoresDownloaded_t pCallback, bool bIOFailure) {
        if (bIOFailure) {
			Debug.LogError("FAILED TO DOWNLOAD SCORES FROM LEADERBOARD");
			return;
		}
        
        // No entries, assume we're the only player: 
        if (pCallback.m_cEntryCount == 0) {
            
            HopikoMenu.menu.UpdateGlobalSpeedrunRank(0);
            
        }
        
        LeaderboardEntry_t leaderboardEntry;
        // Entry 0 of the download is the player's own row, and its global rank goes to the menu.
        if (SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, 0, out leaderboardEntry, null, 0)) {
           HopikoMenu.menu.UpdateGlobalSpeedrunRank(leaderboardEntry.m_nGlobalRank);
        }
	}
}
