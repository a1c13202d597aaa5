/*
 * Serializable configuration for one game mode. It records which level set and scoring rule the
 * mode uses, when the tally screen appears and in what form, which continue, difficulty and drop
 * options apply, and its display names and leaderboard identifiers. It holds data only, and its
 * field defaults describe a mode named "Story" with a score tally, continues and armour drops.
 */
using UnityEngine;

[System.Serializable]
public class GameModeSettings
{
		public enum LevelsType
		{
				Standard,
				Arcade,
				Arena,
		}

		public enum ScoringType
		{
				Standard,
				Accuracy,
		}

		public enum TallyScreenEvent
		{
				LevelEnd,
				OnDeath,
		}

		public enum TallyScreenType
		{
				Medal,
				Score,
		}

		public GameModes mode;
		public TallyScreenEvent tallyScreenEvent;
		public LevelsType levels;
		public ScoringType scoringType;

		public TallyScreenType tallyScreenType = TallyScreenType.Score;
		public bool increaseDifficulty;
		public bool buyContinues;
		public bool enableContinues = true;
		public bool enableArmourDrops = true;
		public bool weaponDrops;

		public string displayName = "Story";
		public string displayNameLower = "Story";
		
		public string modeLeaderboardID = string.Empty;
		public string modeLeaderboardSuffix = string.Empty;
}
