/*
 * Keeps one scene-surviving manager that sends local scores and achievements to an online
 * leaderboard service, and caches the current player's own results for menus to read. Awake makes
 * the first instance the static singleton and creates one GameCenter object that serves as both
 * the leaderboard and achievement backend. Static wrappers forward to that instance and return -1
 * when none exists. Score callbacks fill a cache keyed by leaderboard ID. The rank and score
 * getters read only that cache, so they show data only after a retrieval has completed. Pausing or
 * quitting asks the backend to save pending score reports.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One player's entry on one leaderboard as handed back by the backend; leaderboardId is the key it
/// is cached under.
/// </summary>
public struct LeaderboardScore {
	public string leaderboardId;
	public string formattedValue;
	public int value;
	public System.DateTime date;
	public string playerId;
	public int rank;
	public bool isFriend;
	public string alias;
	
	public override string ToString() {
		string returnVal =  "LeaderboardScore: leaderboardId: " + leaderboardId + 
							" formattedValue: " + formattedValue + 
							" value: " + value + 
							" date " + date + 
							" playerId " + playerId + 
							" rank " + rank + 
							" isFriend " + isFriend + 
							" alias " + alias;
		return returnVal;
	}
}

[RequireComponent(typeof(LocaliseTextTable))]
public class LeaderboardManager : MonoBehaviour {	
	private static LeaderboardManager instance;
	
	public PersistantLevelDataManager levelData;
	private Leaderboards leaderboards;
	private Achievements achievements;
	
	public IDMapStringString gameCenterLeaderboardIDs;
	public IDMapStringString steamLeaderboardIDs;
	public IDMapStringString gameCenterAchievementIDs;
	
	private bool debugLeaderboards = false;
	private bool debugAchievements = false;
	
	/// <summary>
	/// Latest score per leaderboard ID for the signed-in player only; a later score for the same
	/// board replaces the earlier one, and sign-in changes empty it.
	/// </summary>
	private Dictionary<string, LeaderboardScore> playerRankings = new Dictionary<string, LeaderboardScore>();
	
	/// <summary>
	/// Shown in place of a rank when the leaderboard has no entry for the player, picked by whether
	/// the backend is reachable.
	/// </summary>
	public string rankingOfflineText = "OFFLINE";
	public string rankingNotRankedText = "NOT RANKED";
	
	public static LeaderboardManager GetInstance() {
		return instance;
	}
	
	public static void SubmitOnlineScore(int levelIndex, GameModes gameMode) {
		if(instance != null) {
			instance.SubmitOnlineScoreInternal(levelIndex, gameMode);
		}
	}
	
	public static int GetOnlineModeScore(GameModes gameMode) {
		if(instance != null) {
			return instance.GetOnlineModeScoreInternal(gameMode);
		}
		return -1;
	}
	
	/// <summary>
	/// When no manager exists the out string is empty rather than one of the offline or not-ranked
	/// texts.
	/// </summary>
	public static int GetModeRank(GameModes gameMode, out string rankFormatted) {
		if(instance != null) {
			return instance.GetModeRankInternal(gameMode, out rankFormatted);
		}
		rankFormatted = string.Empty;
		return -1;
	}
	
	public static int GetOnlineChapterScore(int levelIndex, GameModes gameMode) {
		if(instance != null) {
			return instance.GetOnlineChapterScoreInternal(levelIndex, gameMode);
		}
		return -1;
	}
	
	public static int GetChapterRankForLevel(int levelIndex, GameModes gameMode, out string rankFormatted) {
		if(instance != null) {
			return instance.GetChapterRankForLevelInternal(levelIndex, gameMode, out rankFormatted);
		}
		rankFormatted = string.Empty;
		return -1;
	}
	
	/// <summary>
	/// Goes through the static instance, so calling this on a duplicate component still resets
	/// through the first manager.
	/// </summary>
	public void ResetAchievements() {
		if(instance != null) {
			instance.ResetAchievementsInternal();
		}
	}
	
	private bool LeaderboardsAvailable() {
		if(leaderboards != null) {
			return leaderboards.Available();
		}
		return false;
	}
	
	/// <summary>
	/// A later copy returns before creating a backend, so its leaderboards and achievements stay
	/// null and every availability check on it is false.
	/// </summary>
	private void Awake() {
		if(instance != null) {
			return;
		}
		leaderboards = new GameCenter();
		// The cast makes both fields refer to the same backend object.
		achievements = (Achievements)leaderboards;
		instance = this;
	}
	
	public void Initialise() {
		DontDestroyOnLoad(gameObject);
	}
	
	private void OnEnable() {
		if(LeaderboardsAvailable()) {
			leaderboards.OnEnable();
		}
		
		if(AchievementsAvailable()) {
			achievements.OnEnable();
		}
	}
	
	private void OnDisable() {
		if(LeaderboardsAvailable()) {
			leaderboards.OnDisable();
		}
		
		if(AchievementsAvailable()) {
			achievements.OnDisable();
		}
	}
	
	private void OnApplicationPause( bool pause) {
		if(!LeaderboardsAvailable()) {
			return;
		}
		
		// Only the singleton saves, so one backend is not asked to save twice.
		if(instance != null && instance != this) {
			return;
		}
		
		if(pause) {
			leaderboards.SaveScoreReports();
		}
	}
	
	private void OnApplicationQuit() {
		if(!LeaderboardsAvailable()) {
			return;
		}
		if(instance != null && instance != this) {
			return;
		}
		leaderboards.SaveScoreReports();
	}	
	#region PlayerAuthentication
	
	public void Authenticate() {

	}
	
	public bool Authenticated() {
		return false;	
	}
	
	#endregion
	
	#region Leaderboards
	
	public void ViewLeaderboards() {
		if(debugLeaderboards) {
			Debug.Log("LeaderboardManager.ViewLeaderboards");
		}
		
		if(leaderboards == null) {
			return;
		}
		
		if(!Authenticated()) {
			Authenticate();
		}
			
		leaderboards.ViewLeaderboards();
	}
	
	public void ViewLeaderboardsForCurrentLevel() {
		
		if(!Authenticated()) {
			Authenticate();
		}
		
		if(!LeaderboardsAvailable()) {
			return;
		}
		
		// The mode picks the board: Story and Survival show the chapter board for the loaded
		// scene, Timebomb and Arcade show the mode board, and any other mode leaves the ID empty.
		GameModes gameMode = GameModeManager.GetGameMode();
		string currentLeaderboardID = string.Empty;
		if(gameMode == GameModes.Story || gameMode == GameModes.Survival) {
			currentLeaderboardID =  levelData.GetChapterScoreLeaderboardID(Application.loadedLevel, gameMode);
		}else if(gameMode == GameModes.Timebomb || gameMode == GameModes.Arcade){
			currentLeaderboardID = GameModeManager.GetModeLeaderboardID(gameMode);
		}
		
		leaderboards.ViewLeaderboard(currentLeaderboardID);
	}
	
	/// <summary>
	/// Sends two reports: the chapter score for Story or Survival, the mode score otherwise, and
	/// then always the overall total to the overall board.
	/// </summary>
	public void SubmitOnlineScoreInternal(int levelIndex, GameModes gameMode) {
		
		if(LeaderboardsAvailable()) {
			
			int levelScore = levelData.GetLocalChapterScoreLevelIndex(levelIndex, gameMode);
			int modeScore = levelData.GetLocalModeScore(gameMode);
			int totalScore = levelData.GetLocalTotalScore();
			
			if(gameMode == GameModes.Story || gameMode == GameModes.Survival) {
				leaderboards.ReportScore(levelScore, levelData.GetChapterScoreLeaderboardID(levelIndex, gameMode));
			}else{
				leaderboards.ReportScore(modeScore, GameModeManager.GetModeLeaderboardID(gameMode));
			}
			
			leaderboards.ReportScore(totalScore, levelData.overallLeaderboardID);
		}
	}
	
	private string GetCurrentPlayerID() {
		return GameCenter.GetPlayerID();
	}
	
	//Parameter list is not notneccesarily cleared by the Service before it is called.
	//NEVER EVER EVER keep a reference to this list outside the scope of this function.
	//NEVER EVER EVER modify the scores from outside this method
	public void OnScoresForPlayerLoaded(List<LeaderboardScore> leaderboardScores) {
		
		string playerID = GetCurrentPlayerID();
		
		if(leaderboardScores != null && leaderboardScores.Count > 0) {
			for(int i = 0; i < leaderboardScores.Count; ++i) {
				OnScoreForPlayerLoaded(playerID, leaderboardScores[i]);
			}
		}
	}
	
	public void OnScoreForPlayerLoaded(LeaderboardScore leaderboardScore) {
		string playerID = GetCurrentPlayerID();
		OnScoreForPlayerLoaded(playerID, leaderboardScore);
	}
	
	/// <summary>
	/// Scores for other players are ignored, so a board listing many players caches only this
	/// player's row.
	/// </summary>
	public void OnScoreForPlayerLoaded(string currentPlayer, LeaderboardScore leaderboardScore) {
		if(leaderboardScore.playerId != currentPlayer) {
			return;
		}
		
		if(debugLeaderboards) {
			Debug.Log(leaderboardScore.ToString());
		}
		
		// Indexer assignment rather than Add, so a repeated report for the same board overwrites
		// instead of throwing.
		playerRankings[leaderboardScore.leaderboardId] = leaderboardScore;
	}
	
	public void RetrieveOnlineScoresForPlayer() {
		if(LeaderboardsAvailable()) {
			leaderboards.RetrieveOnlineScoresForPlayer();
		}
	}
	
	/// <summary>
	/// Standard level sets fetch the chapter board for the level; other level types fetch the board
	/// for the mode as a whole.
	/// </summary>
	public void RetrieveOnlineScoresForPlayer(int levelIndex, GameModes gameMode) {
		if(LeaderboardsAvailable()) {
			
			if(GameModeManager.GetLevelsType() == GameModeSettings.LevelsType.Standard) {
				leaderboards.RetrieveOnlineScores(levelData.GetChapterScoreLeaderboardID(levelIndex, gameMode));
			}else{
				leaderboards.RetrieveOnlineScores(GameModeManager.GetModeLeaderboardID(gameMode));
			}
			
		}
	}
	
	/// <summary>
	/// Clearing first keeps the previous player's ranks from showing while the new player's scores
	/// are fetched.
	/// </summary>
	private void OnAuthenticationChanged(string currentPlayerIdentifier) {
		playerRankings.Clear();
		
		if(LeaderboardsAvailable()) {
			leaderboards.RetrieveOnlineScoresForPlayer();
		}
		
		if(debugAchievements) {
			Debug.Log("OnAuthenticationChanged() currentPlayerIdentifier: " + currentPlayerIdentifier);
		}
		
		if(AchievementsAvailable()) {
			achievements.RetrieveOnlineAchievementsForPlayer();
		}
	}
	
	/// <summary>
	/// Returns 0, not -1, when the manager exists but nothing is cached for the mode board, so "no
	/// score yet" and "no manager" can be told apart.
	/// </summary>
	private int GetOnlineModeScoreInternal(GameModes gameMode) {
		string mode = GameModeManager.GetModeLeaderboardID(gameMode);
		int returnValue = 0;
		if(playerRankings.ContainsKey(mode)) {
			returnValue = playerRankings[mode].value;
		}
		return returnValue;
	}
	
	/// <summary>
	/// On a cache hit the formatted text is the plain number, such as "12" for rank 12; on a miss
	/// it returns -1 with the not-ranked text if the backend is available, otherwise with the
	/// offline text.
	/// </summary>
	private int GetModeRankInternal(GameModes gameMode, out string rankFormatted) {
		string leaderboardID = GameModeManager.GetModeLeaderboardID(gameMode);
		if(playerRankings.ContainsKey(leaderboardID)) {
			
			LeaderboardScore score = playerRankings[leaderboardID];
			rankFormatted = score.rank.ToString();
			
			return playerRankings[leaderboardID].rank;
		}
		
		if(LeaderboardsAvailable()) {
			rankFormatted = rankingNotRankedText;
		}else{
			rankFormatted = rankingOfflineText;
		}
		
		return -1;
	}
	
	private int GetOnlineChapterScoreInternal(int levelIndex, GameModes gameMode) {
		string chapter = levelData.GetChapterScoreLeaderboardID(levelIndex, gameMode);
		int returnValue = 0;
		if(playerRankings.ContainsKey(chapter)) {
			returnValue = playerRankings[chapter].value;
		}
		return returnValue;
	}
	
	/// <summary>
	/// Works like the mode rank lookup, but the key is the chapter board ID for the given level and
	/// mode.
	/// </summary>
	private int GetChapterRankForLevelInternal(int levelIndex, GameModes gameMode, out string rankFormatted) {
		string leaderboardID = levelData.GetChapterScoreLeaderboardID(levelIndex, gameMode);
		if(playerRankings.ContainsKey(leaderboardID)) {
			
			LeaderboardScore score = playerRankings[leaderboardID];
			rankFormatted = score.rank.ToString();
			
			return playerRankings[leaderboardID].rank;
		}
		
		if(LeaderboardsAvailable()) {
			rankFormatted = rankingNotRankedText;
		}else{
			rankFormatted = rankingOfflineText;
		}
		
		return -1;
	}
	
	
	#endregion
	
	#region Achievements
	
	public static void RetrieveOnlineAchievementsForPlayer() {
		if(instance != null && instance.AchievementsAvailable()) {
			instance.achievements.RetrieveOnlineAchievementsForPlayer();
		}
	}
	
	
	public static void ReportAchievement(string achievementID, float completion, bool notification) {
		if(instance != null) {
			instance.ReportAchievementInternal(achievementID, completion, notification);
		}
	}
	
	private void ReportAchievementInternal(string achievementID, float completion, bool notification) {
		if(debugAchievements) {
			Debug.Log("ReportAchievementInternal() achievementID: " + achievementID + " completion: " +  completion); 
		}
		
		if(AchievementsAvailable()) {
			achievements.ReportAchievement(achievementID, completion, notification);
		}else if (debugAchievements){
			Debug.Log("ReportAchievementInternal(): AchievementsAvailable() == false");
		}
	}
	
	/// <summary>
	/// A missing backend counts as unavailable, so callers never dereference null.
	/// </summary>
	private bool AchievementsAvailable() {
		if(achievements == null) {
			if(debugAchievements) {
				Debug.Log("AchievementsAvailable() achievements == null");
			}
			return false;
		}
		return achievements.Available();
	}
	
	public void ViewAchievements() {
		
		if(achievements == null) {
			return;
		} 
		
		if(!Authenticated()) {
			Authenticate();
		}
		
		achievements.ViewAchievements();
	}
	
	private void ResetAchievementsInternal() {
		if(!Authenticated()) {
			Authenticate();
		}
		
		if(achievements != null) {
			achievements.ResetAll();
		}
	}
	
	#endregion
}
