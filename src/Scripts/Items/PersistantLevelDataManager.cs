/*
 * Keeps per-level static data and player progress for levels grouped into chapters, and answers
 * unlock, medal, highscore, heading and leaderboard questions by scene index. Awake collects the
 * LevelData children and sorts them by object name. Each level's scene index is its position in
 * that sorted order, and a LevelSaveData array and two maps keyed by level ID are built to match.
 * It then subscribes to SaveGameManager events: unlocks load on awake and on cloud sync, scores
 * load on authentication and on sync of the player's own file, and both are saved when a level
 * ends. Saves write a token-tagged binary stream through CRCCheckManager to P31CloudFile. Loads
 * check the CRC, skip data already loaded, read records back by level ID and then notify listener
 * objects.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;

public class PersistantLevelDataManager : MonoBehaviour
{
	private const int levelSaveVersionNumber = 1; //dont change this! this will break compatibility with cloud save	
	private const string ID_LEVEL_ID = "ID_LEVEL_ID";
	private const string ID_LEVEL_DATA_END = "ID_LEVEL_DATA_END";

    /// <summary>
    /// Chapter layout: chapter c spans scene indices firstLevelSceneIndex + c * chapterLevelCount
    /// onward, for chapterLevelCount scenes. With the defaults, chapter 0 is scenes 2..17 and
    /// chapter 1 is scenes 18..33.
    /// </summary>
    public int chapterLevelCount = 16;
    public int chapterCount = 3;
    public int firstLevelSceneIndex = 2;
    public int sceneIndexStart = 1;
    public string[] chapterNames;
    public string chapterLeaderboardNamePrefix = "chapter_";
    public string overallLeaderboardID = "overall_hero_rating";
    public string missionHeadingTopDefault = "MISSISON";
    public string missionHeadingBottomDefault = "ACCOMPLISHED";
    public string chapterHeadingBottomDefault = "COMPLETE";

    private string unlockedFileName = "unlocked.save";
    private string saveFileNamePostFix = "scores.save";
    private bool debugSave = false;

    /// <summary>
    /// Parallel to scores: after Awake, index i in both arrays describes the same level, and that
    /// level's scene index is also i.
    /// </summary>
    private LevelData[] levelData; //static levels data loaded from prefabs
    private LevelSaveData[] scores; //player saved data like medals and unlocking
    /// <summary>
    /// Both maps are keyed by levelID, so loading matches saved records by ID rather than by their
    /// position in the file.
    /// </summary>
    private Dictionary<string, LevelData> levelIDLevelDataMap = new Dictionary<string, LevelData>(60);
    private Dictionary<string, LevelSaveData> levelIDLevelSaveDataMap = new Dictionary<string, LevelSaveData>(60);
	/// <summary>
	/// In a debug build, unlock checks are bypassed only when this is false.
	/// </summary>
	private bool testingUnlockables = true;

    public bool clearSaveAndUnlockData;
    public bool deleteSaveDataOnStart;
    public GameObject[] levelDataLoadedListeners;

    /// <summary>
    /// Indexed by chapter index; owning the store item for a chapter unlocks every level in it.
    /// </summary>
    public string[] chapterUnlockStoreItemIDs;

    private static PersistantLevelDataManager levelDataManagerInstance = null;

	private bool unlockAll = false;

	private string  authenticatedFileName = string.Empty;

	/// <summary>
	/// CRC of the last file read or written for each kind of data, compared on load so the same
	/// contents are not parsed twice.
	/// </summary>
	private ulong loadedUnlockedCRC;
	private ulong loadedScoresCRC;

	public static PersistantLevelDataManager GetInstance()
	{
		// Found lazily through the tag cache; returns null if no object tagged SceneTransferData
		// carries this component.
		if(PersistantLevelDataManager.levelDataManagerInstance == null)
		{
			GameObject sceneTransferDataObject = CachedUniqueTagObjectMap.GetObject("SceneTransferData");
			if(sceneTransferDataObject != null )
			{
				levelDataManagerInstance = sceneTransferDataObject.GetComponent<PersistantLevelDataManager>();
			}
		}
		return levelDataManagerInstance;
	}

	/// <summary>
	/// Collects the scene indices of levels flagged for timebomb mode, in sorted level order.
	/// </summary>
	public int[] GetTimebombLevels()
	{
		List<int> timebombLevels = new List<int>(10);

		int levelDataLength = levelData.Length;

		for(int i = 0; i < levelDataLength; i++)
		{
			if(levelData[i].isInTimebombMode)
			{
				timebombLevels.Add(levelData[i].SceneIndex);
			}
		}

		return timebombLevels.ToArray();
	}

	public int[] GetArcadeLevels()
	{
		List<int> arcadeLevels = new List<int>(Application.levelCount);
		
		int levelDataLength = levelData.Length;

		for(int i = 0; i < levelDataLength; i++)
		{
			if(levelData[i].isInArcadeMode)
			{
				arcadeLevels.Add(levelData[i].SceneIndex);
			}
		}
		
		return arcadeLevels.ToArray();
	}

	/// <summary>
	/// Computes indices arithmetically, without checking levelData. For example, chapter 1 with the
	/// defaults gives 18, 19 … 33.
	/// </summary>
	public int[] GetChapterLevelIndices(int chapterIndex)
	{
		int[] levels					= new int[chapterLevelCount];
		
		for(int i = 0; i < levels.Length; i++)
		{
			levels[i] = chapterIndex * chapterLevelCount + firstLevelSceneIndex + i;
		}
		
		return levels;
	}

	/// <summary>
	/// Returns the full dispalyName
	/// </summary>
	/// <returns>
	/// Returns the full dispalyName
	/// </returns>
	public string GetFullLevelName(int levelIndex)
	{
		// Linear search by scene index; the same lookup pattern is repeated by most queries below.
		LevelData level			= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetFullLevelName() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			// Returns a placeholder string rather than null, so callers can display it directly.
			return "No Level Found";
		}
		
		return level.displayName;
	}

	public bool ChapterUnlocked(int chapterIndex)
	{
		// A chapter counts as unlocked when its first level is unlocked.
		int levelIndex							= this.firstLevelSceneIndex + (chapterIndex * chapterLevelCount);
		return LevelUnlocked(levelIndex);
	}

	public bool ChapterCompletelyUnlocked(int chapterIndex)
	{
		int levelIndex							= this.firstLevelSceneIndex + (chapterIndex * chapterLevelCount);

		for(int i = levelIndex; i < levelIndex + chapterLevelCount; i++)
		{
			if(!LevelUnlocked(i))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Sets the unlocked flag on the level before each one, because LevelUnlocked reads the
	/// previous level's flag. For chapter 1 with the defaults, this unlocks scenes 17..32, which
	/// opens levels 18..33.
	/// </summary>
	public void UnlockChapterCompletely(int chapterIndex)
	{
		int levelIndex							= this.firstLevelSceneIndex + (chapterIndex * chapterLevelCount);
		for(int i = levelIndex; i < levelIndex + chapterLevelCount; i++)
		{
			UnlockLevel(i - 1);
		}
	}

	/// <summary>
	/// Checks in order: the global override, the debug bypass, the always-open levels up to the
	/// first level scene, chapter purchase, and finally the saved flag of the previous level.
	/// </summary>
	public bool LevelUnlocked(int levelIndex)
	{
		if(unlockAll)
		{
			return true;
		}

		if(Debug.isDebugBuild && !testingUnlockables)
		{
			return true;
		}

		// Scenes up to and including the first level scene are always playable.
		if(levelIndex <= firstLevelSceneIndex)
		{
			return true;
		}

		int chapterIndex = GetChapterIndex(levelIndex);

		// Chapters without a store item ID skip the purchase check.
		if(chapterIndex < chapterUnlockStoreItemIDs.Length)
		{
			if(Store.GetItemOwned(chapterUnlockStoreItemIDs[chapterIndex]))
			{
				return true;
			}
		}

		// A level becomes playable once the level before it is marked unlocked. For example, level
		// 5 checks the saved flag of scene 4.
		levelIndex--;

		LevelSaveData levelSaveData				= Array.Find(scores, (LevelSaveData data) => data.sceneIndex == levelIndex);
		if(levelSaveData == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No SaveData found for LevelIndex " + levelIndex + ".");
			}
			
			// No saved record means the level stays locked.
			return false;
		}

		return levelSaveData.unlocked;
	}

    /// <summary>
    /// Returns the number of medals that this level has to earn
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <returns></returns>
    public int GetMaxLevelMedalCount(int levelIndex, GameModes gameMode)
	{
		LevelData level					= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return 0;
		}
		
		return level.GetMaxMedals(gameMode);
	}

	/// <summary>
	/// A null level yields 0, so lookups that fail still produce a usable value.
	/// </summary>
	public float GetCurrentMedalPercentage(LevelData level, int score, int currentMedal, GameModes gameMode)
	{
		if(level == null)
		{
			return 0.0f;
		}

		return level.GetCurrentMedalPercentage(score, currentMedal, gameMode);
	}
	
	public float GetCurrentMedalPercentage(int levelIndex, int score, int currentMedal, GameModes gameMode)
	{
		LevelData level					= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return 0.0f;
		}
		
		return GetCurrentMedalPercentage(level, score, currentMedal, gameMode);
	}

	/// <summary>
	/// Returns the full number of medals that are earned for this level
	/// </summary>
	/// <returns>
	/// Full Medal Count
	/// </returns>
	public int GetMedalEarnedCount(LevelData level, int score, GameModes gameMode)
	{
		if(level == null)
		{
			return 0;
		}
		
		return level.GetMedalEarnedCount(score, gameMode);
	}

    /// <summary>
    /// Returns the full number of medals that are earned for this level
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <returns>
    /// Full Medal Count
    /// </returns>
	public int GetMedalEarnedCount(int levelIndex, int score, GameModes gameMode)
	{
		LevelData level					    = Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return 0;
		}
		
		return GetMedalEarnedCount(level, score, gameMode);
	}

    public string GetHeadingTopText(int levelIndex)
    {
        LevelData level						= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
        // A heading set on the level itself wins; otherwise the last level of a chapter shows the
        // chapter or mode name; otherwise the default is used.
        if(level != null && level.tallyScreenHeadingTop != string.Empty)
        {
            return level.tallyScreenHeadingTop;
        }

        if(IsLastLevelOfChapter(levelIndex))
        {
            return GetChapterNameByLevelIndex(levelIndex);
        }

        return missionHeadingTopDefault;
    }

    public string GetHeadingBottomText(int levelIndex)
    {
        LevelData level					= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		// Same precedence as the top heading, with the chapter-complete text standing in for the
		// chapter name.
		if(level != null && level.tallyScreenHeadingBottom != string.Empty)
        {
            return level.tallyScreenHeadingBottom;
        }

        if(IsLastLevelOfChapter(levelIndex))
        {
            return chapterHeadingBottomDefault;
        }

        return missionHeadingBottomDefault;
    }

	/// <summary>
	/// Returns the full number of medals that are earned for the level's saved highscore
	/// </summary>
	/// <returns>
	/// Full Medal Count
	/// </returns>
	public int GetMedalEarnedCount(int levelIndex, GameModes gameMode)
	{
		// Requires both a save record and level data. The medal count is worked out from the saved
		// highscore for the given mode.
		LevelSaveData saveData				= Array.Find(scores, (LevelSaveData data) => data.sceneIndex == levelIndex);
		if(saveData == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No SaveData found for LevelIndex " + levelIndex + ".");
			}
			
			return 0;
		}
		
		LevelData level							= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return 0;
		}

		return GetMedalEarnedCount(level, saveData.GetHighscore(gameMode), gameMode);
	}

	public string GetChapterScoreLeaderboardID(int levelIndex, GameModes gameMode)
	{
		// Lite content uses one leaderboard per mode rather than per chapter.
		if(Contents.content == Content.Lite)
		{
			return GameModeManager.GetModeLeaderboardID(gameMode);
		}

		LevelData level							= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetScoreLeaderboardID() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return string.Empty;
		}
		
		return level.GetChapterLeaderboardID(gameMode);
	}

	public string GetLevelScoreLeaderboardID(int levelIndex, GameModes gameMode)
	{
		LevelData level							= Array.Find(levelData, (LevelData data) => data.SceneIndex == levelIndex);
		if(level == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetScoreLeaderboardID() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return string.Empty;
		}
		
		return level.GetLevelScoreLeaderboardID(gameMode);
	}

    public int GetHighscore(int levelIndex, GameModes gameMode)
    {
        LevelSaveData saveData			= Array.Find(scores, (LevelSaveData data) => data.sceneIndex == levelIndex);
        if(saveData == null)
        {
            if(debugSave)
            {
                Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetHighscore() No SaveData found for LevelIndex " + levelIndex + ".");
            }

            return 0;
        }

        return saveData.GetHighscore(gameMode);
    }

	/// <summary>
	/// Marks this level's own flag. Under LevelUnlocked, that opens the next scene index, not this
	/// one.
	/// </summary>
	public void UnlockLevel(int levelIndex)
	{
		LevelSaveData saveData				= Array.Find(scores, (LevelSaveData data) => data.sceneIndex == levelIndex);
		if(saveData == null)
		{
			if(debugSave)
			{
				Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetScoreLeaderboardID() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			
			return;
		}

		saveData.unlocked					= true;
	}

    private int GetFirstSceneIndexOfChapter(int chapterIndex)
    {
        return firstLevelSceneIndex + (chapterIndex * chapterLevelCount);
    }

    /// <summary>
    /// Survival score is shared by the chapter: every level in it is raised to the new score.
    /// scores is indexed directly by scene index, which works because ResetLevelData gives slot i
    /// scene index i.
    /// </summary>
    private void SetSurvivalChapterScore(int levelIndex, int newScore)
    {
        int chapterIndex					= GetChapterIndex(levelIndex);
        int firstSceneIndexOfChapter		= GetFirstSceneIndexOfChapter(chapterIndex);

        for(int i = firstSceneIndexOfChapter; i < firstSceneIndexOfChapter + chapterLevelCount; i++)
        {
            // A level is overwritten when its stored score is lower, or when no score has been set
            // yet, so a first result of 0 is still recorded.
            if(scores[i].GetHighscore(GameModes.Survival) < newScore || !scores[i].GetHighscoreSet(GameModes.Survival))
            {
                scores[i].SetHighscore(newScore, GameModes.Survival);
            }
        }
    }

    /// <summary>
    /// For any mode except Survival, only the one level's record changes. A missing record is
    /// ignored.
    /// </summary>
    public void SetHighscore(int levelIndex, int newScore, GameModes gameMode)
    {
        if(gameMode == GameModes.Survival)
        {
            //special case where chapter Scores and arcades score need to be shared over all the levels in the chapter
            SetSurvivalChapterScore(levelIndex, newScore);
        }
        else
        {
            LevelSaveData saveData			= Array.Find(scores, (LevelSaveData data) => data.sceneIndex == levelIndex);
            if(saveData == null)
            {
                if(debugSave)
                {
                    Debug.LogWarning(this.gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No SaveData found for LevelIndex " + levelIndex + ".");
                }
                
                return;
            }

            // Keeps the best score only, but always accepts the first score for a mode.
            if(saveData.GetHighscore(gameMode) < newScore || !saveData.GetHighscoreSet(gameMode))
            {
                saveData.SetHighscore(newScore, gameMode);
            }
        }
    }

    public bool IsLastLevelOfChapter(int levelIndex)
    {
        // Compares chapter indices of this scene and the next. With the defaults, scene 17 is in
        // chapter 0 and scene 18 in chapter 1, so 17 is a last level.
        return GetChapterIndex(levelIndex) != GetChapterIndex(levelIndex + 1);
    }

    /// <summary>
    /// A helper for autolevel prefabs to see if
    /// they should be triggering the "game" over a "chapter"
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <returns></returns>
    public bool IsLastLevelOfGame(int levelIndex)
    {
        // True only for the last level of the final chapter (index chapterCount - 1).
        return IsLastLevelOfChapter(levelIndex) && chapterCount - 1 == GetChapterIndex(levelIndex);
    }

	public StoreItem GetUnlockItemForChapter(int chapterIndex)
	{
		// Throws IndexOutOfRangeException if chapterIndex is beyond chapterUnlockStoreItemIDs.
		return Store.GetStoreItem(chapterUnlockStoreItemIDs[chapterIndex]);
	}

    /// <summary>
    /// Integer division truncates toward zero, so scenes before firstLevelSceneIndex also map to
    /// chapter 0. For example, (1 - 2) / 16 is 0, and (20 - 2) / 16 is 1.
    /// </summary>
    public int GetChapterIndex(int levelIndex)
    {
        return (levelIndex - firstLevelSceneIndex) / chapterLevelCount;
    }
	
	public int GetChapterScoreForLevel(int levelIndex, GameModes gameMode)
	{
		return GetChapterScore(levelIndex, gameMode);
	}

	public int GetLocalChapterScoreChapterIndex(int chapterIndex, GameModes gameMode)
	{
		return GetLocalChapterScoreLevelIndex(this.GetFirstSceneIndexOfChapter(chapterIndex), gameMode);
	}

    /// <summary>
    /// Story sums the highscores of every level in the chapter. Survival reads the first level
    /// only, since SetSurvivalChapterScore stores the same value on each level. Other modes give 0.
    /// </summary>
    public int GetLocalChapterScoreLevelIndex(int levelIndex, GameModes gameMode)
    {
        int localChapterScore		= 0;
        if(gameMode == GameModes.Story)
        {
            int chapterIndex				    = GetChapterIndex(levelIndex);
            int firstLevelSceneIndexInChapter	= GetFirstSceneIndexOfChapter(chapterIndex);
            int lastLevelSceneIndexInChapter	= firstLevelSceneIndexInChapter + chapterLevelCount - 1;
            for(int i = firstLevelSceneIndexInChapter; i <= lastLevelSceneIndexInChapter; i++)
            {
                localChapterScore += GetHighscore(i, gameMode);
            }
        }
        else if(gameMode == GameModes.Survival)
        {
            int chapterIndex				    = GetChapterIndex(levelIndex);
            int firstLevelSceneIndexInChapter	= GetFirstSceneIndexOfChapter(chapterIndex);
            localChapterScore		            = GetHighscore(firstLevelSceneIndexInChapter, gameMode);
        }
        return localChapterScore;
    }
	
	/// <summary>
	/// Story sums every level in every chapter. Arcade and Timebomb keep a single score on the
	/// first level scene. Survival adds up each chapter's shared score. Other modes give 0.
	/// </summary>
	public int GetLocalModeScore(GameModes gameMode)
	{
		int localModeScore				= 0;
		if(gameMode == GameModes.Story)
		{
            int lastLevelSceneIndex				    = firstLevelSceneIndex + chapterCount * chapterLevelCount - 1;

			for(int i = firstLevelSceneIndex; i <= lastLevelSceneIndex; i++)
			{
				localModeScore += GetHighscore(i, gameMode);
			}
		}
        else if(gameMode == GameModes.Arcade || gameMode == GameModes.Timebomb)
        {
            localModeScore                      = GetHighscore(firstLevelSceneIndex, gameMode);
        }
		else if(gameMode == GameModes.Survival)
		{
			for(int i = 0; i < chapterCount; i++)
			{
				localModeScore		+= GetLocalChapterScoreChapterIndex(i, gameMode);
			}
		}

		return localModeScore;
	}

	public int GetLocalTotalScore()
	{
		int totalLocalScore				= 0;
		
		int gameModes					= GameModeManager.GameModesCount;
		
		// Casts 0..GameModesCount-1 to GameModes, so it relies on the enum values running
		// contiguously from 0.
		for(int i = 0; i < gameModes; i++)
		{
			totalLocalScore				+= GetLocalModeScore((GameModes)i);
		}

		return totalLocalScore;
	}

    public int GetChapterScoreChapterIndex(int chapterIndex, GameModes gameMode)
    {
	    return GetChapterScore(GetFirstSceneIndexOfChapter(chapterIndex), gameMode);
    }

	/// <summary>
	/// Returns the higher of the leaderboard score and the local score. For Survival, a higher
	/// online value is also written back to all levels in the chapter.
	/// </summary>
	public int GetChapterScore(int levelIndex, GameModes gameMode)
	{
		int onlineChapterScore				= LeaderboardManager.GetOnlineChapterScore(levelIndex, gameMode);
        int localChapterScore		        = GetLocalChapterScoreLevelIndex(levelIndex, gameMode);
		if(onlineChapterScore > localChapterScore)
		{
			if(gameMode == GameModes.Survival)
			{
				SetSurvivalChapterScore(levelIndex, onlineChapterScore);
			}

			return onlineChapterScore;	
		}
		else
		{
			return localChapterScore;
		}
	}

    public int GetModeScore(GameModes gameMode)
    {
	   	int onlineModeScore					= 0;
		int localModeScore					= 0;
		// Arcade and Timebomb compare the online mode score with the local one held on the first
		// level scene.
		if(gameMode == GameModes.Timebomb || gameMode == GameModes.Arcade)
		{
			onlineModeScore					= LeaderboardManager.GetOnlineModeScore(gameMode);
			localModeScore					= GetLocalModeScore(gameMode);
		}
		else if(gameMode == GameModes.Story || gameMode == GameModes.Survival)
		{
			for(int i = 0; i < chapterCount; i++)
			{
				onlineModeScore				+= GetChapterScoreChapterIndex(i,  gameMode);
			}
		}

		if(onlineModeScore > localModeScore)
		{
			// Writing the higher online value back makes later local reads agree with the
			// leaderboard.
			if(gameMode == GameModes.Timebomb || gameMode == GameModes.Arcade)
			{
				SetHighscore(firstLevelSceneIndex,	onlineModeScore, gameMode);
			}

			return onlineModeScore;
		}
		else
		{
			return localModeScore;
		}
    }

	public int GetAggregateScore(int levelIndex, GameModes gameMode)
	{
		int score							= 0;

		// Standard level sets aggregate by chapter; other level types aggregate across the whole
		// mode.
		if(GameModeManager.GetLevelsType() == GameModeSettings.LevelsType.Standard)
		{
			score							= GetChapterScoreForLevel(levelIndex, gameMode);
		}
		else
		{
			score							= GetModeScore(gameMode);
		}

		return score;
	}

	public int GetAggregateRank(int levelIndex, GameModes gameMode, out string rankingText)
	{
		int rank							= 0;
		
		// Picks the rank source the same way GetAggregateScore picks its score, so both describe
		// the same aggregate.
		if(GameModeManager.GetLevelsType() == GameModeSettings.LevelsType.Standard)
		{
			rank							= LeaderboardManager.GetChapterRankForLevel(levelIndex, gameMode, out rankingText);
		}
		else
		{
			rank							= LeaderboardManager.GetModeRank(gameMode, out rankingText);
		}

		return rank;
	}
	
    void Awake()
    {
		// A second manager leaves itself uninitialised and unsubscribed, so only the first
		// instance owns the save data.
		if(levelDataManagerInstance != this && levelDataManagerInstance != null)
		{
			return;
		}

		levelData						= GetComponentsInChildren<LevelData>();
		// Sorting by object name fixes the order, and ResetLevelData turns each sorted position
		// into that level's scene index.
		Array.Sort(levelData, (data1, data2) => data1.gameObject.name.CompareTo(data2.gameObject.name));

		scores                          = new LevelSaveData[levelData.Length];
		for(int i = 0; i < scores.Length; i++)
		{
			scores[i]                   = new LevelSaveData();
		}

		GameModeManager modeManager								    = GetComponent<GameModeManager>();		
		// The mode manager's Awake is run here so it is set up before ResetLevelData runs,
		// whatever order Unity calls Awake in.
		modeManager.Awake();
		
        ResetLevelData();

		levelIDLevelDataMap.Clear();
        levelIDLevelSaveDataMap.Clear();
		for(int i = 0; i < levelData.Length; i++)
		{
			// Dictionary.Add throws on a repeated levelID, so each level child needs a unique ID.
			levelIDLevelDataMap.Add(levelData[i].levelID, levelData[i]);
			levelIDLevelSaveDataMap.Add(levelData[i].levelID, scores[i]);
		}

		// Set only after the arrays and maps are built, so GetInstance never hands out a
		// half-initialised manager from this path.
		levelDataManagerInstance					= this;

		SaveGameManager.RegistrationHelper(ref SaveGameManager.onPlayerIDChangedEvent, new Action<string,string> (this.PlayerIDChanged));
		
		// Authentication changes load the player's scores file. PlayerIDChanged, registered above,
		// sets which file that is.
		SaveGameManager.RegistrationHelper(ref SaveGameManager.onAuthenticationChangedEvent, new Action<string, string, bool> (this.LoadScores));

        SaveGameManager.RegistrationHelper(ref SaveGameManager.onAwakeEvent, new Action<string, string, bool> (this.LoadUnlocked));

		// Unlocks are reloaded whenever the cloud syncs the shared unlocked file.
		SaveGameManager.RegistrationHelper(ref SaveGameManager.onCloudSyncDocumentEvent, unlockedFileName, new Action<string, string, bool> (this.LoadUnlocked));

		SaveGameManager.RegistrationHelper(ref SaveGameManager.onLevelEndedEvent, new Action<string, string, bool> (this.Save));

        // Editor-only reset: the cloud files are deleted, then local data goes back to its initial
        // state.
        if(deleteSaveDataOnStart && Application.isEditor)
        {
            SaveGameManager.Trigger(DeleteSaveData, false);
            ResetLevelData();
        }
    }

	void OnDestroy()
	{
		SaveGameManager.onPlayerIDChangedEvent             -= PlayerIDChanged;
		SaveGameManager.onAuthenticationChangedEvent       -= LoadScores;
		SaveGameManager.onAwakeEvent                       -= LoadUnlocked;
		SaveGameManager.onLevelEndedEvent                  -= Save;

		// The scores-file subscription exists only once a player ID has set authenticatedFileName.
		if(authenticatedFileName != string.Empty && SaveGameManager.onCloudSyncDocumentEvent.ContainsKey(authenticatedFileName))
		{
			SaveGameManager.onCloudSyncDocumentEvent[authenticatedFileName] -= LoadScores;
		}
		
		SaveGameManager.onCloudSyncDocumentEvent[unlockedFileName] -= LoadUnlocked;     
	}

    void OnEnable()
    {
    }

    /// <summary>
    /// Re-initialises every record but carries over its levelID and unlocked flag, so reloading
    /// scores does not lose unlocks or the ID mapping.
    /// </summary>
    private void ResetScoresData()
    {
        for(int i = 0; i < scores.Length; i++)
        {
            scores[i].Initialise(i, scores[i].levelID, scores[i].unlocked);
        }
    }

    //called when data deleted from cloud and core settings chagned for levels
    private void ResetLevelData()
    {
        // Also resets the unlocked flags: only scenes below firstLevelSceneIndex start unlocked.
        for(int i = 0; i < levelData.Length; i++)
        {
            levelData[i].Initialise();
            levelData[i].SceneIndex						= i;
            // The chapter leaderboard ID is the prefix plus a zero-padded three-digit chapter
            // index. For example, scene 20 with the defaults gives chapter_001.
            levelData[i].SetChapterScoreLeaderboardID(chapterLeaderboardNamePrefix + this.GetChapterIndex(i).ToString("D3"));
            levelData[i].SetLevelScoreLeaderboardID(levelData[i].name);
            scores[i].Initialise(i, levelData[i].levelID, i < firstLevelSceneIndex);
        }
    }

    public void PlayerIDChanged(string newPlayerID, string oldPlayerID)
	{
		string oldFileName					= authenticatedFileName;
		// The scores file is per player: the player ID followed by scores.save.
		authenticatedFileName				= newPlayerID + saveFileNamePostFix;

		// Moves the cloud sync subscription from the previous player's file to the new one, so
		// only the current player's file triggers LoadScores.
		if(oldFileName != string.Empty && SaveGameManager.onCloudSyncDocumentEvent.ContainsKey(oldFileName))
		{
			SaveGameManager.onCloudSyncDocumentEvent[oldFileName] -= LoadScores;
		}
		
		SaveGameManager.RegistrationHelper(ref SaveGameManager.onCloudSyncDocumentEvent, authenticatedFileName, new Action<string, string, bool> (this.LoadScores));
	}

	public void DeleteSaveData(string playerID, string deviceID, bool playerIDAuthenticated)
	{
        // The scores file is deleted only when a player is authenticated and a file name is known.
        // The unlocked file is always deleted.
        if(playerIDAuthenticated)
        {
			if(authenticatedFileName != string.Empty)
			{
				P31CloudFile.delete(authenticatedFileName);
			}
        }

		P31CloudFile.delete(unlockedFileName);
	}

	public void Save(string playerID, string deviceID, bool playerIDAuthenticated)
	{
		// Scores are written only for an authenticated player with a known file name; unlocks are
		// saved regardless.
		if(playerIDAuthenticated && authenticatedFileName != string.Empty)
		{
			SaveScores(authenticatedFileName);
		}

		SaveUnlocked();
	}

    public void SaveUnlocked()
    {
		MemoryStream memoryStream			                = new System.IO.MemoryStream();
		BinaryWriter binaryWriter			                = new BinaryWriter(memoryStream);
		
		// Record layout: the ID_LEVEL_ID token, the levelID, then the fields LevelSaveData writes.
		// ID_LEVEL_DATA_END closes the stream.
		for(int i = 0; i < scores.Length; i++)
		{
			binaryWriter.Write(ID_LEVEL_ID);		
			binaryWriter.Write(scores[i].levelID);		
			scores[i].WriteUnlocked(ref binaryWriter);
		}
		
		binaryWriter.Write(ID_LEVEL_DATA_END);

		// GetBuffer returns the whole internal buffer, which can be longer than the written data.
		// Trailing zero bytes read back as empty strings, which the loaders treat as the end.
		byte[] rawData				        = memoryStream.GetBuffer();

        // The same CRC field that LoadUnlocked compares against is passed by reference here.
        byte[] crcCheckedData                   = CRCCheckManager.CRCData(rawData, ref loadedUnlockedCRC);

		if(debugSave)
		{
			Debug.Log("Store.Save(): saving unlocked data to " + unlockedFileName);
		}

		try
		{
			P31CloudFile.writeAllBytes(unlockedFileName, crcCheckedData);
		}
		catch(Exception e)
		{
			Debug.LogError(this.GetType().ToString() + ".SaveScores(): Error saving unlocks. " + e.Message);
		}
    }
	
	public void SaveScores(string saveFileName)
	{
		MemoryStream memoryStream			                = new System.IO.MemoryStream();
		BinaryWriter binaryWriter			                = new BinaryWriter(memoryStream);
		
		// Same record layout as SaveUnlocked, but each record carries score fields through
		// WriteScores.
		for(int i = 0; i < scores.Length; i++)
		{
			binaryWriter.Write(ID_LEVEL_ID);		
			binaryWriter.Write(scores[i].levelID);		
			scores[i].WriteScores(ref binaryWriter);
		}
		
		binaryWriter.Write(ID_LEVEL_DATA_END);

		byte[] rawData				        = memoryStream.GetBuffer();

        byte[] crcCheckedData                   = CRCCheckManager.CRCData(rawData, ref loadedScoresCRC);

		if(debugSave)
		{
			Debug.Log(this.GetType().ToString() + ".LoadFile(): saving scores data to " + saveFileName);
		}
		
		try
		{
			P31CloudFile.writeAllBytes(saveFileName, crcCheckedData);
		}
		catch(Exception e)
		{
			Debug.LogError(this.GetType().ToString() + ".SaveScores(): Error saving scores. " + e.Message);
		}
	}
	
    /// <summary>
    /// Parses the file only when its CRC checks out and differs from loadedCRC. A file that is not
    /// ready returns whether iCloud reports it as present.
    /// </summary>
    public bool LoadUnlocked(string saveFileName, ref ulong loadedCRC)
	{
		if(debugSave)
		{
			Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): Attempting unlocked data load. " + saveFileName);
		}

        bool readyToRead                    = P31CloudFileHelper.FileReadyToRead(saveFileName, debugSave);

        if(readyToRead)
        {
            try
            {
                if(debugSave)
                {
                    Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): Loading data... " + saveFileName);
                }

                byte[] rawData				    = P31CloudFile.readAllBytes(saveFileName);

                MemoryStream memoryStream	    = new MemoryStream(rawData);
                BinaryReader reader			    = new BinaryReader(memoryStream);

                ulong fileLoadedCRC				= 0;
                bool isCRCOK    				= CRCCheckManager.CheckCRCValid(ref reader, rawData, ref fileLoadedCRC);

                // The CRC is recorded before parsing, so the same contents delivered again are
                // skipped.
                if(isCRCOK && loadedCRC != fileLoadedCRC)
                {
                    loadedCRC                               = fileLoadedCRC;

                    bool done					            = false;
                    while(!done)
                    {
                        // Reads tokens until the end marker or an empty string. Records whose
                        // levelID is not in the map are not read into any slot, and unknown tokens
                        // are ignored.
                        string theToken = reader.ReadString();
                        switch(theToken)
                        {
                        case ID_LEVEL_ID:
                            string levelID        =  reader.ReadString();

                            if(levelIDLevelSaveDataMap.ContainsKey(levelID))
                            {
                                // Unlike LoadScores, existing records are not reset first, so
                                // levels absent from the file keep their current values.
                                LevelSaveData.Read(levelIDLevelSaveDataMap[levelID], ref reader);
                            }
                            break;
                        case ID_LEVEL_DATA_END:
                        case "":
                            done = true;
                            break;
                        default:
                            break;
                        }
                    }

                    if(debugSave)
                    {
                        Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): Data Read Successfully! " + saveFileName);
                    }
                }
                else if(loadedCRC == fileLoadedCRC && debugSave)
                {
                    Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): Hack crc check match. Data already loaded. " + saveFileName);
                }
                else if(debugSave)
                {
                    Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): CRC invalid for unlocked data." + saveFileName);
                }
            }	
            catch(System.IO.IOException e)
            {
                Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): Something went wrong reading unlocked data! " + saveFileName + ". " + e.Message);
            }

            // Listeners are notified after every read attempt on a ready file, including when the
            // CRC matched or the data was skipped.
            FireOnLevelDataLoadedEvent();
        }
        else
        {
            if(debugSave)
            {
                Debug.Log(this.GetType().ToString() + ".LoadUnlocked(): No unlocked data to load. " + saveFileName);
            }

            return iCloudBinding.isiCloudAvailable() && iCloudBinding.documentStoreAvailable() && iCloudBinding.isFileInCloud(saveFileName);
        }

        return readyToRead;
    }
	
	public bool LoadScores(string saveFileName, ref ulong loadedCRC)
	{
		if(debugSave)
		{
			Debug.Log(this.GetType().ToString() + ".LoadScores(): Attempting scores data load. " + saveFileName);
		}
		
		bool readyToRead					= P31CloudFileHelper.FileReadyToRead(saveFileName, debugSave);
		
		if(readyToRead)
		{
			try
			{
				if(debugSave)
				{
					Debug.Log(this.GetType().ToString() + ".LoadScores(): Loading data... " + saveFileName);
				}
				
				byte[] rawData				= P31CloudFile.readAllBytes(saveFileName);
				
				MemoryStream memoryStream	= new MemoryStream(rawData);
				BinaryReader reader			= new BinaryReader(memoryStream);

				ulong fileLoadedCRC					= 0;
				bool isCRCOK    					= CRCCheckManager.CheckCRCValid(ref reader, rawData, ref fileLoadedCRC);
				
				if(isCRCOK && loadedCRC != fileLoadedCRC)
				{
					// Clears scores but keeps IDs and unlocks before reading, so levels missing
					// from the file end up with default scores.
					ResetScoresData();

                    loadedCRC                               = fileLoadedCRC;

					bool done					            = false;
					while(!done)
					{
						string theToken = reader.ReadString();
						switch(theToken)
						{
						    case ID_LEVEL_ID:
						    	string levelID        =  reader.ReadString();

						    	// Records are matched by levelID, so the order of levels in the
						    	// file does not matter.
						    	if(levelIDLevelSaveDataMap.ContainsKey(levelID))
						    	{
						    		LevelSaveData.Read(levelIDLevelSaveDataMap[levelID], ref reader);
						    	}

						    	break;
						    case ID_LEVEL_DATA_END:
						    case "":
						    	done = true;
						    	break;
						    default:
						    	
						    	break;
						}
					}

					if(debugSave)
					{
						Debug.Log(this.GetType().ToString() + ".LoadScores(): Data Read Successfully! " + saveFileName);
					}
				}
                else if(loadedCRC == fileLoadedCRC && debugSave)
                {
                    Debug.Log(this.GetType().ToString() + ".LoadScores(): Hack crc check match. Data already loaded. " + saveFileName);
                }
				else if(debugSave)
				{
					Debug.Log(this.GetType().ToString() + ".LoadScores(): CRC invalid for level data." + saveFileName);
				}
			}	
			catch(System.IO.IOException e)
			{
				Debug.Log(this.GetType().ToString() + ".LoadScores(): Something went wrong reading level data! " + saveFileName + ". " + e.Message);
			}

			FireOnLevelDataLoadedEvent();
		}
        else
        {
            if(debugSave)
			{
				Debug.Log(this.GetType().ToString() + ".LoadScores(): No level data to load. " + saveFileName);
			}

            // Returns true when iCloud reports the file as present even though it is not yet
            // readable.
            return iCloudBinding.isiCloudAvailable() && iCloudBinding.documentStoreAvailable() && iCloudBinding.isFileInCloud(saveFileName);
        }

		return readyToRead;
	}

    public void LoadUnlocked(string playerID, string deviceID, bool playerIDAuthenticated)
    {
		// Unlock loading is skipped entirely while LegacyAwardPrompt.testLegacyLoad is set.
		if(!LegacyAwardPrompt.testLegacyLoad)
		{
			LoadUnlocked(unlockedFileName, ref loadedUnlockedCRC);
		}
    }
	
	public void LoadScores(string playerID, string deviceID, bool playerIDAuthenticated)
	{
		// Does nothing before authentication or before PlayerIDChanged has named the scores file.
		if(!playerIDAuthenticated || authenticatedFileName == string.Empty )
		{
			return;
		}
		
		LoadScores(authenticatedFileName, ref loadedScoresCRC);
	}

	public void FireOnLevelDataLoadedEvent()
	{

        if(levelDataLoadedListeners != null)
        {
            for(int i = 0; i < levelDataLoadedListeners.Length; i++)
            {
                GameObject levelDataListener        = levelDataLoadedListeners[i];

                if(levelDataListener != null)
                {
                    // The listener is switched active for the SendMessage call, and its previous
                    // active flag is restored afterwards.
                    bool oldValue                   = levelDataListener.active;
                    levelDataListener.active        = true;
                    levelDataListener.SendMessage("OnLevelDataLoaded");
                    levelDataListener.active        = oldValue;
                }
            }
        }
    }
	
	public int FirstLevelSceneIndex()
	{
		return firstLevelSceneIndex;
	}
	
    void Update()
    {
        // Inspector toggle: it clears itself so the reset runs once. It resets in memory only;
        // nothing is saved here.
        if(clearSaveAndUnlockData)
        {
            clearSaveAndUnlockData = false;
            ResetLevelData();
        }
    }

    public int GetModeMaxMedals(GameModes gameMode)
    {
		int maxModeMedals			= 0;
		for(int i = 0; i < chapterCount; i++)
		{
			maxModeMedals			+= GetChapterMaxMedals(i, gameMode);
		}

		return maxModeMedals;
    }

    public int GetChapterMaxMedals(int chapterNumber, GameModes gameMode)
    {
        int maxMedalsChapterCount	= 0;
        // lastLevelIndex is exclusive. For chapter 1 with the defaults, levels 18 to 33 are
        // summed.
        int lastLevelIndex			= (chapterNumber + 1) * chapterLevelCount  + firstLevelSceneIndex;
        int firstLevelIndex			= (chapterNumber) * chapterLevelCount + firstLevelSceneIndex;
        for(int levelIndex = firstLevelIndex; levelIndex < lastLevelIndex; levelIndex++)
        {
            maxMedalsChapterCount	+= GetMaxLevelMedalCount(levelIndex, gameMode);
        }
        return maxMedalsChapterCount;
    }

	public string GetChapterNameByLevelIndex(int levelIndex)
	{
		if(GameModeManager.GetLevelsType() == GameModeSettings.LevelsType.Standard)
		{
			return GetChapterName(GetChapterIndex(levelIndex));
		}
		
		return GameModeManager.GetModeName();
	}

	public string GetAggregateName(int levelIndex)
	{
		return GetChapterNameByLevelIndex(levelIndex);
	}

    public string GetChapterName(int chapterIndex)
    {
        // Returns an empty string for a negative index, an index past the end, or a missing name
        // list.
        if(chapterNames 		== null ||
		   chapterIndex 		>= chapterNames.Length ||
		   chapterIndex			< 0)
        {
            return string.Empty;
        }
		
        return chapterNames[chapterIndex];
    }

    public int GetModeMedalEarnedCount(GameModes gameMode)
    {
		int modeMedalCount			= 0;
		for(int i = 0; i < chapterCount; i++)
		{
			modeMedalCount			+= GetChapterMedalEarnedCount(i, gameMode);
		}
		
		return modeMedalCount;
    }

    /// <summary>
    /// Uses each level's saved highscore for the mode; levels without save or level data add 0.
    /// </summary>
    public int GetChapterMedalEarnedCount(int chapterNumber, GameModes gameMode)
    {
        int chapterMedalCount		= 0;
        int lastLevelIndex			= (chapterNumber + 1) * chapterLevelCount + firstLevelSceneIndex;
        int firstLevelIndex			= (chapterNumber) * chapterLevelCount + firstLevelSceneIndex;
        for(int levelIndex = firstLevelIndex; levelIndex < lastLevelIndex; levelIndex++)
        {
			chapterMedalCount		+= GetMedalEarnedCount(levelIndex, gameMode);
        }
        return chapterMedalCount;
    }

	public LevelData GetLevelData(int sceneIndex)
	{
		// Returns null when no level has this scene index.
		return System.Array.Find<LevelData>(levelData, (LevelData data) => data.SceneIndex == sceneIndex);
	}
}
