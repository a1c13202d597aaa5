/// <summary>
/// Contract for an achievement service: reporting progress with optional notification, viewing,
/// fetching, resetting and enable/disable hooks.
/// </summary>
interface Achievements {
	void OnEnable();
	
	void OnDisable();
	
	void ReportAchievement( string achievementID, float percentage, bool notification );
	
	bool Available();
	
	void ViewAchievements();
	
	void RetrieveOnlineAchievementsForPlayer();
	
	void ResetAll();
}
