/// <summary>
/// Contract for a leaderboard service: reporting and saving scores, showing boards, checking
/// availability, fetching online scores, and enable/disable hooks.
/// </summary>
interface Leaderboards {
	void ReportScore( long score, string gameLeaderboardId );
	
	void ViewLeaderboards();

	void ViewLeaderboard(string gameLeaderboardID);
	
	bool Available();
	
	void OnEnable();
	
	void OnDisable();

	void SaveScoreReports();
	
	void RetrieveOnlineScores(string gameLeaderboardID);

	void RetrieveOnlineScoresForPlayer();
}
