/*
 * Holds the single active game mode and the progress of the current run: levels played, difficulty
 * and a factor that scales difficulty after a continue. Static accessors reach the instance stored
 * by the first Awake and read per-mode options from modeSettings, indexed by the enum value,
 * falling back to fixed defaults when no instance exists. LevelAccomplished advances progress,
 * ContinueUsed zeroes the factor, and SetGameMode and ResetMode clear progress and reset two
 * achievements.
 */
using UnityEngine;

public class GameModeManager : MonoBehaviour
{
	public const int GameModesFirst = 1;
	public const int GameModesCount = 6;
		
	/// <summary>
	/// Set by the first Awake; every static accessor goes through it.
	/// </summary>
	private static GameModeManager gameModeManagerInstance;
	
	private static GameModes defaultGameMode = GameModes.Timebomb;
		
#region Sheet
	private int levelCount = 0; //Levels played
	private int difficulty = 0; //Difficulty
	/// <summary>
	/// Kept between 0 and 1 and multiplied into difficulty by GetDifficultyCount.
	/// </summary>
	private float continueDifficultyFactor = 1.0f; // Difficulty factor.
#endregion
	
	public GameModes gameMode = defaultGameMode;
	public int initialLevel = 0;
	/// <summary>
	/// Indexed by (int)GameModes, so each entry's position must match its enum value.
	/// </summary>
	public GameModeSettings[] modeSettings;
	
	public void Awake()
	{
		if(gameModeManagerInstance==null)
		{
			gameModeManagerInstance=this;
		}
		else if(gameModeManagerInstance != this) 
		{
			// Destroys only this component, leaving its GameObject in place.
			Destroy(this);
		}
	}
		
	void OnEnable()
	{
	}
	
	public static string GetModeName()
	{
		return GetModeName(GetGameMode());
	}
	public static string GetModeName(GameModes mode)
	{
		if(gameModeManagerInstance == null)
		{
			return "UNDEFINED1";
		}
		
		int modeAsInt = (int)mode;
		// Only this lookup checks bounds; GetModeSettings and GetCurrentModeSettings index the
		// array directly.
		if(gameModeManagerInstance.modeSettings == null
		   || gameModeManagerInstance.modeSettings.Length <= modeAsInt)
		{
			return "UNDEFINED2";
		}
		
		return gameModeManagerInstance.modeSettings[modeAsInt].displayName;
	}

	public static string GetModeLeaderboardID()
	{
		if(gameModeManagerInstance == null)
		{
			return string.Empty;
		}
		
		return GetModeLeaderboardID(gameModeManagerInstance.gameMode);
	}
	public static string GetModeLeaderboardID(GameModes mode)
	{
		if(gameModeManagerInstance == null)
		{
			return string.Empty;
		}
		
		return GetModeSettings(mode).modeLeaderboardID;
	}
	
	public static string GetModeLeaderboardSuffix()
	{
		if(gameModeManagerInstance == null)
		{
			return string.Empty;
		}
		
		return GetModeLeaderboardSuffix(gameModeManagerInstance.gameMode);
	}
	public static string GetModeLeaderboardSuffix(GameModes mode)
	{
		if(gameModeManagerInstance == null)
		{
			return string.Empty;
		}
		
		return GetModeSettings(mode).modeLeaderboardSuffix;
	}
	
	public static int GetLevelCount()
	{
		if(gameModeManagerInstance == null)
		{
			return 0;
		}
		
		return gameModeManagerInstance.levelCount;
	}
	
	public static GameModeSettings.ScoringType GetScoringType()
	{
		if(gameModeManagerInstance == null)
		{
			return GameModeSettings.ScoringType.Standard;
		}
			
		return GetCurrentModeSettings().scoringType;
	}

	public static bool GetBuyContinues()
	{
		if(gameModeManagerInstance == null)
		{
			return false;
		}
		
		return GetCurrentModeSettings().buyContinues;
	}

	public static bool GetEnableContinues()
	{
		if(gameModeManagerInstance == null)
		{
			return true;
		}
		
		return GetCurrentModeSettings().enableContinues;
	}

	public static bool GetEnableArmourDrops()
	{
		if(gameModeManagerInstance == null)
		{
			return true;
		}
		
		return GetCurrentModeSettings().enableArmourDrops;
	}

	public static GameModeSettings.LevelsType GetLevelsType(GameModes gameMode)
	{
		if(gameModeManagerInstance == null)
		{
			return GameModeSettings.LevelsType.Standard;
		}
		
		return GetModeSettings(gameMode).levels;
	}

	public static GameModeSettings.LevelsType GetLevelsType()
	{
		if(gameModeManagerInstance == null)
		{
			return GameModeSettings.LevelsType.Standard;
		}
		
		return GetCurrentModeSettings().levels;
	}

	public static GameModeSettings.TallyScreenEvent GetTallyScreenEvent()
	{
		if(gameModeManagerInstance == null)
		{
			return GameModeSettings.TallyScreenEvent.LevelEnd;
		}
		
		return GetCurrentModeSettings().tallyScreenEvent;
	}
		
		public static GameModeSettings.TallyScreenType GetTallyScreenType()
		{
				if (gameModeManagerInstance == null)
				{
						return GameModeSettings.TallyScreenType.Score;
				}

				return GetCurrentModeSettings().tallyScreenType;
		}

	public static int GetDifficultyCount()
	{
		if(gameModeManagerInstance == null)
		{
			return 0;
		}

		// The product is truncated: difficulty 7 with factor 0.4 gives 2.8, returned as 2.
		return (int)((float)gameModeManagerInstance.difficulty * gameModeManagerInstance.continueDifficultyFactor);
	}
	
	public static void ContinueUsed()
	{
		if(gameModeManagerInstance == null)
		{
			return;
		}
		// The factor climbs back by 0.2 per level that raises difficulty, so five such levels
		// restore full difficulty.
		gameModeManagerInstance.continueDifficultyFactor = 0.0f;
	}
		
		public static bool GetWeaponDrops()
		{
				if(gameModeManagerInstance == null)
				{
						return false;
				}
		
				return GetCurrentModeSettings().weaponDrops;
		}

	public static GameModes GetGameMode()
	{
		if(gameModeManagerInstance == null)
		{
			return defaultGameMode;
		}
		
		return gameModeManagerInstance.gameMode;
	}

	public static void SetGameMode(GameModes newGameMode)
	{
		if(gameModeManagerInstance == null)
		{
			return;
		}
		gameModeManagerInstance.gameMode = newGameMode;
		// Changing mode always starts the run's progress from zero.
		ResetMode();
	}

	// For the mode select buttons: editor wiring calls instance methods only
	public void SelectGameMode(string modeName)
	{
		// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
		// GameModes member.
		SetGameMode((GameModes)System.Enum.Parse(typeof(GameModes), modeName));
	}
	
	public static int GetInitialLevel()
	{
		if(gameModeManagerInstance == null)
		{
			return 0;
		}
		
		return gameModeManagerInstance.initialLevel;
	}

	public static void SetInitialLevel(int level)
	{
		if(gameModeManagerInstance == null)
		{
			return;
		}
		gameModeManagerInstance.initialLevel = level;
	}
	
	private static GameModeSettings GetModeSettings(GameModes mode)
	{
		if(gameModeManagerInstance == null)
		{
			return null;
		}

		// Requires an entry for every mode value used, or the index throws.
		return gameModeManagerInstance.modeSettings[(int)mode];
	}
	
	private static GameModeSettings GetCurrentModeSettings()
	{
		if(gameModeManagerInstance == null)
		{
			return null;
		}
		
		return gameModeManagerInstance.modeSettings[(int)gameModeManagerInstance.gameMode];
	}
	
	public static void LevelAccomplished()
	{
		if(gameModeManagerInstance == null)
		{
			return;
		}
		
		gameModeManagerInstance.levelCount++;
		// The level count always rises; difficulty and the continue factor change only in modes
		// with increaseDifficulty.
		if(GetCurrentModeSettings().increaseDifficulty)
		{
			if(gameModeManagerInstance.continueDifficultyFactor < 1.0f)
			{
				gameModeManagerInstance.continueDifficultyFactor += 0.2f;
				// Float sums of 0.2 can overshoot 1.0, so the factor is clamped back to exactly 1.
				if(gameModeManagerInstance.continueDifficultyFactor > 1.0f) 
				{
					gameModeManagerInstance.continueDifficultyFactor = 1.0f;
				}
			}
			gameModeManagerInstance.difficulty++;
		}
	}
	
	public static void ResetMode()
	{
		if(gameModeManagerInstance == null)
		{
			return;
		}
		
		// These two achievements are reset by ID on every mode reset, before the progress
		// counters.
		InGameAchievementManager.ResetAchievement("around_the_world");
		InGameAchievementManager.ResetAchievement("multi_weaponry");
		
		//Reset all data on mode reset
		gameModeManagerInstance.levelCount = 0; //Levels played
		gameModeManagerInstance.difficulty = 0; //Difficulty
		gameModeManagerInstance.continueDifficultyFactor = 1.0f; // Difficulty factor.
	}
}
