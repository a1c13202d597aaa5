/*
 * Holds per-level settings set in the editor (name, medal thresholds, modes, audio, tally
 * headings) and turns scores into medal counts and progress. Leaderboard IDs are stored as base
 * strings and returned with the current mode's suffix appended. Initialise fills defaults for an
 * unset scene index, display name or Story medal table.
 */
using UnityEngine;

public class LevelData : MonoBehaviour {
	
	// Level information generation
	private int sceneIndex;
	
	// Level information
	public string levelID;
	public string displayName;
	
	public int[] medalAwardValues;
	public int[] precisionAwardValues;
		
	// gameplay properties
	public bool isInTimebombMode;
	public bool isInArcadeMode = true;
	
	// other properties
	public bool isBriefing;
	
	// Level specific music and ambient loops 
	public AudioClip themeMusicLoop;
	public AudioClip ambientSound;

	public float musicPlayTime = -1;
	
	// animation/transition attributes
	public string tallyScreenHeadingTop = string.Empty;
	public string tallyScreenHeadingBottom = string.Empty;
	
	// music properties
	public bool fadeOnStartIfDefaultTrackPlaying = true;
	
	private string chapterScoreLeaderboardID = string.Empty;
	//This works for both timebomb and story mode, adding suffixes where appropriate
	private string levelScoreLeaderboardID = string.Empty;
	
	public MissionLocation missionLocation;
	
	public int SceneIndex {
		get {
			return sceneIndex;
		}
		set {
		sceneIndex = value;	
		}
	}
	
	public void SetChapterScoreLeaderboardID(string leaderboardID) {
		chapterScoreLeaderboardID = leaderboardID;
	}
	
	public void SetLevelScoreLeaderboardID(string leaderboardID) {
		levelScoreLeaderboardID = leaderboardID;
	}
	
	/// <summary>
	/// The base ID is empty until SetChapterScoreLeaderboardID is called, so the result would then
	/// be the suffix alone.
	/// </summary>
	public string GetChapterLeaderboardID(GameModes gameMode) {
		return chapterScoreLeaderboardID + GameModeManager.GetModeLeaderboardSuffix(gameMode);
	}
	
	public string GetLevelScoreLeaderboardID(GameModes gameMode) {
		return levelScoreLeaderboardID + GameModeManager.GetModeLeaderboardSuffix(gameMode);
	}
	
	/// <summary>
	/// Gives progress from the previous threshold toward the current one. With thresholds
	/// {0,499,999}, currentMedal 2 and score 750 it returns InverseLerp(499,999,750), about 0.5. A
	/// score above 999 returns 1, and currentMedal 3 or more returns 0.
	/// </summary>
	public float GetCurrentMedalPercentage(int score, int currentMedal, GameModes gameMode) {
		int[] medalAwward = null;
		switch(gameMode) {
		case GameModes.Story:
			medalAwward = medalAwardValues;
			break;
		case GameModes.Arcade:
		case GameModes.Survival:
		case GameModes.Timebomb:
			return 0;
		case GameModes.Precision:
			medalAwward = precisionAwardValues;
			break;
		}
		
		if(medalAwward == null) {
			return 0;
		}
		
		if(medalAwward.Length <= currentMedal) {
			return 0;
		}
		
		// Exceeded current medals percentage max, Earned enough for next medal.
		if(score > medalAwward[currentMedal]) {
			return 1;
		}
		
		int max = medalAwward[currentMedal];
		int min = 0;
		if(currentMedal >= 1) {
			min = medalAwward[currentMedal - 1];	
		}		
		
		// InverseLerp to work out percentage between current and next medal.
		return Mathf.InverseLerp( min, max, score);
	}
	
	/// <summary>
	/// Counts thresholds strictly beaten in order and stops at the first one not beaten. With
	/// {0,499,999} a score of 500 gives 2 and a score of 0 gives 0. Survival and Timebomb leave the
	/// table null and get 0.
	/// </summary>
	public int GetMedalEarnedCount(int score, GameModes gameMode) {
		
		int medals = 0;
		
		int[] medalAwward = null;
		
		switch(gameMode) {
		case GameModes.Story:
			medalAwward = medalAwardValues;
			break;
		case GameModes.Arcade:
			return 0;
		case GameModes.Precision:
			medalAwward = precisionAwardValues;
			break;
		}
		
		if(medalAwward == null) {
			return 0;
		}
		
		for(int i = 0; i < medalAwward.Length; ++i) {
			if(score > medalAwward[i]) {
				medals++;
			}else{
				break;
			}
		}
		return medals;
	}
	
	/// <summary>
	/// Throws if the matching array is null; Initialise fills the Story table but not the precision
	/// table.
	/// </summary>
	public int GetMaxMedals(GameModes gameMode) {
		switch(gameMode) {
		case GameModes.Story:
			return medalAwardValues.Length;
		case GameModes.Arcade:
			return 0;
		case GameModes.Precision:
			return precisionAwardValues.Length;
		default:
			return 0;	
		}
	}
	
	public void Initialise() {
		// Zero is treated as unset and replaced with int.MaxValue, so a real scene index of 0
		// cannot be stored through this path.
		if(sceneIndex == 0) {
			sceneIndex = int.MaxValue; // Max an indication of uninitialised state. There's no reason a level would be > 2Bn
		}
		
		if(displayName == string.Empty) {
			displayName = "Placeholder";	
		}
		
		if(medalAwardValues == null) {
			medalAwardValues = new int[] {0,499,999};
		}
	}
	
}
