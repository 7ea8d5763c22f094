// Stand-in for Steamworks.NET (namespace Steamworks): a local client for one user, written from the game's calls
// (Leaderboards.cs, Statistics.cs) and what an achievements caller needs. Everything lives under
// Application.persistentDataPath/Steam/: remote storage files in "remote/", each leaderboard in
// "leaderboards/<name>.txt" (one "user\tscore" a line; the local user is "local"; other lines are other players),
// achievements in "achievements.txt" (one achieved API name a line). Call results are delivered by
// SteamAPI.RunCallbacks, one call after they were made.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
	public struct SteamAPICall_t { public ulong m_SteamAPICall; }
	public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
	public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }
	public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobalAroundUser = 1 }

	public struct LeaderboardFindResult_t
	{
		public SteamLeaderboard_t m_hSteamLeaderboard;
	}

	/// <summary>
	/// Has none of the fields of the Steamworks.NET struct, such as the success flag, the score and
	/// the new global rank.
	/// </summary>
	public struct LeaderboardScoreUploaded_t
	{
	}

	public struct LeaderboardScoresDownloaded_t
	{
		public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
		public int m_cEntryCount;
	}

	public struct LeaderboardEntry_t
	{
		public int m_nGlobalRank;
	}

	public static class SteamAPI
	{
		static ulong lastCall;
		internal static Dictionary<ulong, object> results = new Dictionary<ulong, object> ();
		internal static List<CallResult> waiting = new List<CallResult> ();

		/// <summary>
		/// Always reports success here, whereas Steamworks.NET's SteamAPI.Init returns false when
		/// the Steam client is not running or the app cannot be initialized.
		/// </summary>
		public static bool Init () { return true; }

		/// <summary>Forgets pending calls and unsaved achievements.</summary>
		public static void Shutdown () {
			results.Clear ();
			waiting.Clear ();
			SteamUserStats.Forget ();
		}

		/// <summary>Delivers the results of the calls made before this call to the CallResults set on them.</summary>
		public static void RunCallbacks () {
			List<KeyValuePair<CallResult, ulong>> due = waiting.Where (c => results.ContainsKey (c.Call))
				.Select (c => new KeyValuePair<CallResult, ulong> (c, c.Call)).ToList ();
			foreach (KeyValuePair<CallResult, ulong> d in due) { waiting.Remove (d.Key); }
			foreach (KeyValuePair<CallResult, ulong> d in due) {
				object result = results[d.Value];
				if (d.Key.Call == d.Value) { d.Key.Deliver (result); }
			}
			foreach (KeyValuePair<CallResult, ulong> d in due) { results.Remove (d.Value); }
		}

		internal static SteamAPICall_t Complete (object result) {
			results[++lastCall] = result;
			return new SteamAPICall_t { m_SteamAPICall = lastCall };
		}

		internal static string Folder (string name) {
			string path = Path.Combine (Application.persistentDataPath, "Steam", name);
			Directory.CreateDirectory (path);
			return path;
		}
	}

	public abstract class CallResult
	{
		internal ulong Call;
		internal abstract void Deliver (object result);
	}

	public sealed class CallResult<T> : CallResult where T : struct
	{
		public delegate void APIDispatchDelegate (T param, bool bIOFailure);

		APIDispatchDelegate handler;

		public static CallResult<T> Create (APIDispatchDelegate func = null) {
			return new CallResult<T> { handler = func };
		}

		/// <summary>Waits for the call's result (replacing any call this was waiting for).</summary>
		public void Set (SteamAPICall_t hAPICall, APIDispatchDelegate func = null) {
			if (func != null) { handler = func; }
			Call = hAPICall.m_SteamAPICall;
			if (!SteamAPI.waiting.Contains (this)) { SteamAPI.waiting.Add (this); }
		}

		internal override void Deliver (object result) {
			Call = 0;
			// bIOFailure is always false here; Steam passes true when a call result could not be
			// delivered.
			if (handler != null) { handler ((T)result, false); }
		}
	}

	public static class SteamUserStats
	{
		const string LocalUser = "local";

		static List<string> boards = new List<string> ();
		static Dictionary<ulong, LeaderboardEntry_t[]> downloads = new Dictionary<ulong, LeaderboardEntry_t[]> ();
		static ulong lastDownload;
		static HashSet<string> achieved;
		static string achievedFrom;

		// ---- leaderboards: every name is a board; lower scores rank first (time boards) ----

		public static SteamAPICall_t FindLeaderboard (string pchLeaderboardName) {
			// Any name gets a board here, made on first use, whereas Steam's FindLeaderboard finds
			// only boards that already exist.
			if (!boards.Contains (pchLeaderboardName)) { boards.Add (pchLeaderboardName); }
			return SteamAPI.Complete (new LeaderboardFindResult_t {
				m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)boards.IndexOf (pchLeaderboardName) + 1 }
			});
		}

		static string BoardFile (SteamLeaderboard_t board) {
			return Path.Combine (SteamAPI.Folder ("leaderboards"), boards[(int)board.m_SteamLeaderboard - 1] + ".txt");
		}

		/// <summary>The board's (user, score) pairs, best first; equal scores keep the order of the file.</summary>
		static List<KeyValuePair<string, int>> Scores (SteamLeaderboard_t board) {
			string file = BoardFile (board);
			if (!File.Exists (file)) { return new List<KeyValuePair<string, int>> (); }
			return File.ReadAllLines (file).Select (line => line.Split ('\t')).Where (p => p.Length == 2)
				.Select (p => new KeyValuePair<string, int> (p[0], int.Parse (p[1], CultureInfo.InvariantCulture)))
				.OrderBy (p => p.Value).ToList ();
		}

		static int RankOf (List<KeyValuePair<string, int>> scores, string user) {
			return scores.FindIndex (p => p.Key == user) + 1;
		}

		public static SteamAPICall_t UploadLeaderboardScore (SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) {
			List<KeyValuePair<string, int>> scores = Scores (hSteamLeaderboard);
			int old = scores.FindIndex (p => p.Key == LocalUser);
			// The lower score wins whatever upload method is given, and the score details are
			// dropped; Steam's KeepBest follows the board's own sort order, and Steam stores the
			// details.
			if (old < 0 || nScore < scores[old].Value) {
				if (old >= 0) { scores.RemoveAt (old); }
				scores.Add (new KeyValuePair<string, int> (LocalUser, nScore));
				scores = scores.OrderBy (p => p.Value).ToList ();
				File.WriteAllLines (BoardFile (hSteamLeaderboard),
					scores.Select (p => p.Key + "\t" + p.Value.ToString (CultureInfo.InvariantCulture)));
			}
			return SteamAPI.Complete (new LeaderboardScoreUploaded_t ());
		}

		/// <summary>Global around user: the entries from the user's rank + nRangeStart to rank + nRangeEnd
		/// (none if the user has no score on the board).</summary>
		public static SteamAPICall_t DownloadLeaderboardEntries (SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) {
			List<KeyValuePair<string, int>> scores = Scores (hSteamLeaderboard);
			int rank = RankOf (scores, LocalUser);
			List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t> ();
			for (int r = Math.Max (1, rank + nRangeStart); rank > 0 && r <= Math.Min (scores.Count, rank + nRangeEnd); r++) {
				entries.Add (new LeaderboardEntry_t { m_nGlobalRank = r });
			}
			downloads[++lastDownload] = entries.ToArray ();
			return SteamAPI.Complete (new LeaderboardScoresDownloaded_t {
				m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = lastDownload },
				m_cEntryCount = entries.Count
			});
		}

		public static bool GetDownloadedLeaderboardEntry (SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax) {
			LeaderboardEntry_t[] entries;
			pLeaderboardEntry = default (LeaderboardEntry_t);
			if (!downloads.TryGetValue (hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out entries)
				|| index < 0 || index >= entries.Length) { return false; }
			pLeaderboardEntry = entries[index];
			return true;
		}

		// ---- achievements: set in memory, kept by StoreStats ----

		static string AchievementsFile { get { return Path.Combine (SteamAPI.Folder (""), "achievements.txt"); } }

		static HashSet<string> Achieved {
			get {
				if (achieved == null || achievedFrom != AchievementsFile) {
					achievedFrom = AchievementsFile;
					achieved = new HashSet<string> (File.Exists (achievedFrom) ? File.ReadAllLines (achievedFrom) : new string[0]);
				}
				return achieved;
			}
		}

		internal static void Forget () {
			achieved = null;
			downloads.Clear ();
		}

		/// <summary>
		/// Any name is accepted here, whereas Steam returns false for a name the app does not
		/// define or before the user's stats have been received.
		/// </summary>
		public static bool SetAchievement (string pchName) { Achieved.Add (pchName); return true; }

		public static bool GetAchievement (string pchName, out bool pbAchieved) {
			pbAchieved = Achieved.Contains (pchName);
			return true;
		}

		public static bool StoreStats () {
			// Writes at once and always reports success, whereas Steam stores stats asynchronously
			// and reports the outcome through a UserStatsStored_t callback.
			File.WriteAllLines (AchievementsFile, Achieved.OrderBy (a => a, StringComparer.Ordinal));
			return true;
		}
	}

	public static class SteamRemoteStorage
	{
		static string FilePath (string name) { return Path.Combine (SteamAPI.Folder ("remote"), name); }

		public static bool FileExists (string pchFile) { return File.Exists (FilePath (pchFile)); }

		public static int GetFileSize (string pchFile) {
			return FileExists (pchFile) ? (int)new FileInfo (FilePath (pchFile)).Length : 0;
		}

		/// <summary>Reads up to cubDataToRead bytes into pvData; returns the count read.</summary>
		public static int FileRead (string pchFile, byte[] pvData, int cubDataToRead) {
			if (!FileExists (pchFile)) { return 0; }
			byte[] data = File.ReadAllBytes (FilePath (pchFile));
			int count = Math.Min (Math.Min (cubDataToRead, data.Length), pvData.Length);
			Array.Copy (data, pvData, count);
			return count;
		}

		public static bool FileWrite (string pchFile, byte[] pvData, int cubData) {
			byte[] data = new byte[cubData];
			Array.Copy (pvData, data, cubData);
			File.WriteAllBytes (FilePath (pchFile), data);
			return true;
		}
	}
}
