/*
 * Opens the leaderboard and achievement screens through the LeaderboardManager singleton. Both
 * references are looked up in Start, so a launch made before Start, or with no manager present,
 * returns without doing anything. The music controller is told before each screen opens, and is
 * skipped if it could not be found.
 */
using UnityEngine;


public class LeaderboardLauncher : MonoBehaviour {	
	private LeaderboardManager leaderboardManager;
	private MusicController musicController;
	
	private void Start() {
		leaderboardManager = LeaderboardManager.GetInstance();
		musicController = AudioControllerSingleton.GetInstance().GetComponentInChildren<MusicController>();
	}
	
	private void LaunchLeaderboardsForCurrentLevel() {	
		if(leaderboardManager == null) {
			return;
		}
		
		if(musicController != null) {
			musicController.LeaderboardsActivated(true);
		}
		leaderboardManager.ViewLeaderboardsForCurrentLevel();
	}
	
	private void LaunchLeaderboards() {
		if(leaderboardManager == null) {
			return;
		}
		
		if(musicController != null) {
			musicController.LeaderboardsActivated(true);
		}
		leaderboardManager.ViewLeaderboards();
	}
	
	private void LaunchAchievements() {
		if(leaderboardManager == null) {
			return;
		}
		
		if(musicController != null) {
			musicController.LeaderboardsActivated(true);
		}
		
		leaderboardManager.ViewAchievements();
	}
	
	private void ResetAchievements() {
		if(leaderboardManager == null) {
			return;
		}
		// Resets achievements on the manager first, then clears the locally saved in-game
		// achievement data, so the two stay in step.
		leaderboardManager.ResetAchievements();
		
		InGameAchievementManager.ResetAllClearSaveData();
	}
}
