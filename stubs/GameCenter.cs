// Stands in for Apple GameCenter (player sign-in, leaderboards, achievements): one signed-in local player; the scores and achievement progress reported for that player are kept (in GameCenter.txt in the data folder, so a next run finds them) and handed back through the game's own callbacks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// The game reaches it through its own interfaces: LeaderboardManager holds it as its Leaderboards and Achievements
// (`new GameCenter()`), SaveGameManager asks the static members who the player is.
class GameCenter : Leaderboards, Achievements
{
	public const string DefaultPlayerID = "G:LocalPlayer";
	public const string DefaultPlayerAlias = "Local Player";
	public const string DefaultDeviceID = "LocalDevice";

	// The local player and device. A host or test may sign the player out (or another player in) by setting these.
	public static string localPlayerID = DefaultPlayerID;
	public static string localPlayerAlias = DefaultPlayerAlias;
	public static string localDeviceID = DefaultDeviceID;
	public static bool localPlayerAuthenticated = true;

	// What the service holds for the player: the best score on each leaderboard, the progress (percent) of each achievement.
	static readonly Dictionary<string, LeaderboardScore> scores = new Dictionary<string, LeaderboardScore>();
	static readonly Dictionary<string, float> achievementProgress = new Dictionary<string, float>();

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "GameCenter.txt"); } }

	// The game connects to the service (LeaderboardManager's `new GameCenter()`) and finds what it held from earlier runs:
	// a line per best score (leaderboard, score, player, alias) and per achievement (id, percent).
	public GameCenter()
	{
		scores.Clear();
		achievementProgress.Clear();
		if (!File.Exists(FilePath)) return;
		foreach (string line in File.ReadAllLines(FilePath))
		{
			string[] parts = line.Split('\t');
			if (parts.Length == 4) scores[parts[0]] = Score(parts[0], long.Parse(parts[1]), parts[2], parts[3]);
			else achievementProgress[parts[0]] = float.Parse(parts[1], CultureInfo.InvariantCulture);
		}
	}

	static void Save()
	{
		List<string> lines = new List<string>();
		foreach (LeaderboardScore score in scores.Values) lines.Add(score.leaderboardId + "\t" + score.value + "\t" + score.playerId + "\t" + score.alias);
		foreach (KeyValuePair<string, float> progress in achievementProgress) lines.Add(progress.Key + "\t" + progress.Value.ToString("R", CultureInfo.InvariantCulture));
		File.WriteAllLines(FilePath, lines);
	}

	public static string GetPlayerID() { return localPlayerAuthenticated ? localPlayerID : string.Empty; }
	public static string GetDeviceID() { return localDeviceID; }
	public static bool IsAuthenticated() { return localPlayerAuthenticated; }

	public static float GetReportedAchievementProgress(string achievementID)
	{
		float percentage;
		return achievementProgress.TryGetValue(achievementID, out percentage) ? percentage : 0f;
	}

	public bool Available() { return true; }

	// The local player is signed in: the game is told, as the service tells it, and fetches what the service holds.
	public void OnEnable()
	{
		if (localPlayerAuthenticated) LeaderboardManager.GetInstance().SendMessage("OnAuthenticationChanged", localPlayerID);
	}

	public void OnDisable() {}

	#region Leaderboards

	public void ReportScore(long score, string gameLeaderboardId)
	{
		if (!localPlayerAuthenticated)
		{
			Debug.Log("GameCenter.ReportScore(): no player signed in, score " + score + " for " + gameLeaderboardId + " not reported.");
			return;
		}

		LeaderboardScore best;
		if (scores.TryGetValue(gameLeaderboardId, out best) && best.value >= score) return;

		scores[gameLeaderboardId] = Score(gameLeaderboardId, score, localPlayerID, localPlayerAlias);
		Save();
	}

	static LeaderboardScore Score(string gameLeaderboardId, long score, string playerId, string alias)
	{
		LeaderboardScore entry = new LeaderboardScore();
		entry.leaderboardId = gameLeaderboardId;
		entry.value = (int)score;
		entry.formattedValue = score.ToString();
		entry.date = DateTime.Now;
		entry.playerId = playerId;
		entry.alias = alias;
		entry.rank = 1; // the local player is the only one on every board
		entry.isFriend = false;
		return entry;
	}

	// Every report is kept as it is made, so none waits to be sent.
	public void SaveScoreReports() {}

	public void RetrieveOnlineScores(string gameLeaderboardID)
	{
		List<LeaderboardScore> loaded = new List<LeaderboardScore>();
		LeaderboardScore score;
		if (localPlayerAuthenticated && scores.TryGetValue(gameLeaderboardID, out score)) loaded.Add(score);
		HandBackScores(loaded);
	}

	public void RetrieveOnlineScoresForPlayer()
	{
		List<LeaderboardScore> loaded = new List<LeaderboardScore>();
		if (localPlayerAuthenticated) loaded.AddRange(scores.Values);
		HandBackScores(loaded);
	}

	static void HandBackScores(List<LeaderboardScore> loaded)
	{
		LeaderboardManager manager = LeaderboardManager.GetInstance();
		if (manager != null) manager.OnScoresForPlayerLoaded(loaded);
	}

	public void ViewLeaderboards() { Debug.Log("GameCenter.ViewLeaderboards()"); }

	public void ViewLeaderboard(string gameLeaderboardID) { Debug.Log("GameCenter.ViewLeaderboard(): " + gameLeaderboardID); }

	#endregion

	#region Achievements

	public void ReportAchievement(string achievementID, float percentage, bool notification)
	{
		if (!localPlayerAuthenticated)
		{
			InGameAchievementManager.SetAchievementReportSuccess(achievementID, false);
			return;
		}

		float kept;
		if (!achievementProgress.TryGetValue(achievementID, out kept) || percentage > kept)
		{
			achievementProgress[achievementID] = percentage;
			Save();
		}

		if (notification && percentage >= 100f) Debug.Log("GameCenter: achievement " + achievementID + " complete.");

		InGameAchievementManager.SetAchievementReportSuccess(achievementID, true);
	}

	public void RetrieveOnlineAchievementsForPlayer()
	{
		if (!localPlayerAuthenticated) return;

		foreach (KeyValuePair<string, float> progress in new List<KeyValuePair<string, float>>(achievementProgress))
			InGameAchievementManager.SetAchievementProgress(progress.Key, progress.Value, progress.Value >= 100f);
	}

	public void ViewAchievements() { Debug.Log("GameCenter.ViewAchievements()"); }

	public void ResetAll()
	{
		achievementProgress.Clear();
		Save();
		Debug.Log("GameCenter.ResetAll(): achievements reset.");
	}

	#endregion
}
