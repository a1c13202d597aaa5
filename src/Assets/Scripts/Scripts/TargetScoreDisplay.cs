/*
 * Sets the StatCounter on this object to the stored high score for the loaded level and current
 * game mode, after caching both in Awake.
 */
using UnityEngine;

public class TargetScoreDisplay : MonoBehaviour {

	StatCounter targetScore;
	PersistantLevelDataManager leveldata;

	// Use this for initialization
	void Awake () {
		targetScore = GetComponent<StatCounter> ();
		leveldata = PersistantLevelDataManager.GetInstance ();
	}

	void Start() {
		targetScore.Count = leveldata.GetHighscore (Application.loadedLevel, GameModeManager.GetGameMode ());
	}
}
