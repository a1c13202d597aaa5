/*
 * Loads scenes for each game mode and can send the player back to the base camp scene. Awake
 * registers the static instance and fetches the persistent level data manager, and Start copies
 * that manager's arcade and timebomb scene index arrays into working lists. The public retry and
 * launch methods pick a scene by index or by name. Most of them first use SendMessage to tell the
 * persistent data object whether to keep all data, only powerups, or nothing, and then start a
 * LoadLevel coroutine. The index-based coroutine can show an info message and waits at least as
 * long as that message before loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>Serves to provide a list of scenarons in the game, can launch individual scenarios by index (alternatively through action scripts)
/// </summary>
public class MissionControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last MissionControl to awake is the one returned; GetInstance returns
    /// null before any has awoken.
    /// </summary>
    private static MissionControl missionControlInstance;

    public UIMenuManager uiManager;
    public UIMenu baseCampMenu;
    
    public string baseCamp;
    
    public string nextLevel;

    public UIMenu levelSelect;

    /// <summary>
    /// Full pools copied from the level data in Start; the arcade array is also used to refill its
    /// working list once that list runs empty.
    /// </summary>
    private int[] randomArcadeLevels;
    private int[] randomTimebombLevels;

    /// <summary>
    /// Arcade scene indices not yet picked in the current cycle; each arcade launch removes its
    /// pick. The capacity of 45 only sets the initial size.
    /// </summary>
    private List<int> randomArcadeLevelsList = new List<int>(45);
    private List<int> randomTimebombLevelsList = new List<int>(3);

    public InfoMessage infoMessage;

    /// <summary>
    /// Stays null when no level data manager was found in Awake, and then every retain or drop-data
    /// message in this class is skipped.
    /// </summary>
    private GameObject persistantDataObject;

    private PersistantLevelDataManager levelData;

    public static MissionControl GetInstance()
    {
        return missionControlInstance;
    }

    void Awake()
    {
        missionControlInstance = this;

        // If this returns null, Start tries again before reading the level arrays.
        levelData = PersistantLevelDataManager.GetInstance();

        if (levelData == null)
        {
            Debug.LogWarning("persistantDataObject is null, data will not be retained between levels.");
        }

        persistantDataObject = levelData != null ? levelData.gameObject : null;
    }

    void Start()
    {
        if (levelData == null)
        {
            levelData = PersistantLevelDataManager.GetInstance();
        }

        if (levelData != null)
        {
            randomArcadeLevels = levelData.GetArcadeLevels();
            randomTimebombLevels = levelData.GetTimebombLevels();

            // When levelData is still null, both lists stay empty, so random launches log a
            // warning and return 0.
            randomArcadeLevelsList.AddRange(randomArcadeLevels);
            randomTimebombLevelsList.AddRange(randomTimebombLevels);
        }

        // Only in the editor, when play starts directly in the base camp scene; ReturnToBaseCamp
        // instead passes baseCampMenu as the post-load menu.
        if (Application.isEditor)
        {
            if (Application.loadedLevelName == baseCamp)
            {
                uiManager.TransitionToMenu(baseCampMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
            }
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void Retry(bool retainData)
    {
        Retry(retainData, 0f);
    }

    public void Retry(bool retainData, float minLoadDelay)
    {
        if (persistantDataObject != null)
        {
            if (retainData)
            {
                persistantDataObject.SendMessage("RetainData");
            }
            else
            {
                persistantDataObject.SendMessage("RetainPowerupsOnlyData");
            }
        }

        // Story reloads the current scene. Survival loads the scene after GetInitialLevel, so an
        // initial level of 5 loads scene 6. Any other mode launches a new random level.
        if (GameModeManager.GetGameMode() == GameModes.Story)
        {
            StartCoroutine(LoadLevel(Application.loadedLevel, minLoadDelay, true));
        }
        else if(GameModeManager.GetGameMode() == GameModes.Survival)
        {
            int sceneIndex = GameModeManager.GetInitialLevel() + 1;
            StartCoroutine(LoadLevel(sceneIndex, minLoadDelay, true));
        }
        else
        {
            LaunchRandomLevel(retainData, minLoadDelay);
        }
    }

    public float ShowInfoMessage(int sceneIndex)
    {
        // Returning 0 leaves the caller's delay unchanged. No message is shown without level data,
        // for briefing scenes, or for scenes before firstLevelSceneIndex.
        if (levelData == null || levelData.GetLevelData(sceneIndex).isBriefing || sceneIndex < levelData.firstLevelSceneIndex)
        {
            return 0f;
        }

        string chapterText = string.Empty;
        string campaignText = string.Empty;
        string missionText = string.Empty;

        if (GameModeManager.GetGameMode() == GameModes.Story || GameModeManager.GetGameMode() == GameModes.Survival)
        {
            chapterText = levelData.GetChapterNameByLevelIndex(sceneIndex);
            campaignText = GameModeManager.GetModeName();

            missionText = levelData.GetFullLevelName(sceneIndex);
        }
        else if(GameModeManager.GetGameMode() == GameModes.Timebomb)
        {
            campaignText = string.Empty;
            chapterText = string.Empty;

            missionText =  GameModeManager.GetModeName();
        }
        else if (GameModeManager.GetGameMode() == GameModes.Arcade)
        {
            chapterText = string.Empty;
            campaignText = GameModeManager.GetModeName();
            // If GetLevelCount returns 2, the message reads "Level 3".
            missionText = "Level " + (GameModeManager.GetLevelCount() + 1).ToString();
        }

        // The index-based LoadLevel uses the returned duration as a minimum load delay.
        return infoMessage.Display(missionText, chapterText, campaignText, false, true);
    }


    /// <summary>
    /// Name-based load: it shows no info message, counts down with the uncapped real-time delta,
    /// and stops once the delay is no longer above 0. A delay of 0 loads in the same frame the
    /// coroutine starts.
    /// </summary>
    private IEnumerator LoadLevel(string levelName, float minLoadDelay, UIMenu postLoadMenu)
    {
        DayNightCycle.LoseAllMaterialReferences();
        ObjectPoolManager.EndOfLevelAutoPool();

        while (minLoadDelay > 0f)
        {
            minLoadDelay -= DeltaRealtime.deltaRealtime;

            yield return new WaitForEndOfFrame();
        }

        Application.LoadLevel(levelName);

        // ReturnToBaseCamp passes baseCampMenu here; LoadLevelByName and LaunchNextLevel pass
        // null.
        if (postLoadMenu != null)
        {
            uiManager.SetPostLoadMenu(postLoadMenu);
        }
    }

    private void StartLoadLevel(int sceneIndex, float minLoadDelay)
    {
        StartCoroutine(LoadLevel(sceneIndex, minLoadDelay, true));
    }

    /// <summary>
    /// Waits for the larger of the requested delay and the message duration, so a 1 s request with
    /// a 2.5 s message waits about 2.5 s. The loop runs while the delay is &gt;= 0, so it always
    /// yields at least one frame, even at 0.
    /// </summary>
    private IEnumerator LoadLevel(int sceneIndex, float minLoadDelay, bool showMessage)
    {
        DayNightCycle.LoseAllMaterialReferences();
        ObjectPoolManager.EndOfLevelAutoPool();

        if (showMessage)
        {
            minLoadDelay = Mathf.Max(minLoadDelay, ShowInfoMessage(sceneIndex));
        }

        while (minLoadDelay >= 0f)
        {
            // Uses the capped real-time delta, unlike the name-based load.
            minLoadDelay -= DeltaRealtime.deltaRealtimeCapped;

            yield return new WaitForEndOfFrame();
        }

        Application.LoadLevel(sceneIndex);
    }

    public void LaunchRandomLevel(bool retainData)
    {
        LaunchRandomLevel(retainData, 0f);
    }

    public int LaunchRandomLevel(bool retainData, float minLoadDelay)
    {
        GameModes gameMode = GameModeManager.GetGameMode();

        // Every mode other than Arcade falls through to a timebomb level.
        if (gameMode == GameModes.Arcade)
        {
            return LaunchRandomArcadeLevel(retainData, minLoadDelay);
        }
        else
        {
            return LaunchRandomTimebombLevel(minLoadDelay);
        }
    }

    public int LaunchRandomTimebombLevel()
    {
        return LaunchRandomTimebombLevel(0f);
    }

    public int LaunchRandomTimebombLevel(float minLoadDelay)
    {
        if (randomTimebombLevelsList.Count == 0)
        {
            Debug.LogWarning("MissionControl.LaunchRandomTimebombLevel(): no levels indicies in randomTimebombLevelsList");
            return 0;
        }

        // Random.value in [0,1] is scaled to 0..1000 and taken modulo the count. For example,
        // 0.4567 gives 456, and with 3 levels 456 % 3 = 0. The timebomb list never shrinks, so the
        // same level can repeat.
        int chosenLevel = (int)(Random.value * 1000f);
        chosenLevel %= randomTimebombLevelsList.Count;

        int chosenSceneIndex = randomTimebombLevelsList[chosenLevel];

        StartLoadLevel(chosenSceneIndex, minLoadDelay);
        return chosenSceneIndex;
    }

    public int LaunchRandomArcadeLevel(bool retainData)
    {
        return LaunchRandomArcadeLevel(retainData, 0f);
    }

    public int LaunchRandomArcadeLevel(bool retainData, float minLoadDelay)
    {
        if (randomArcadeLevelsList.Count == 0)
        {
            Debug.LogWarning("MissionControl.LaunchRandomArcadeLevel(): no levels indicies in randomArcadeLevelsList");
            return 0;
        }

        int chosenLevel = (int)(Random.value * 1000f);
        chosenLevel %= randomArcadeLevelsList.Count;

        int chosenSceneIndex = randomArcadeLevelsList[chosenLevel];

        // The retain message goes out before the load starts, matching Retry and LaunchNextLevel.
        if (persistantDataObject != null)
        {
            if (retainData)
            {
                persistantDataObject.SendMessage("RetainData");
            }
            else
            {
                persistantDataObject.SendMessage("RetainPowerupsOnlyData");
            }
        }

        // Removing the pick prevents repeats within a cycle. When the last entry is taken, the
        // list refills from the full array, so the next pick can be the level just played.
        randomArcadeLevelsList.RemoveAt(chosenLevel);

        if (randomArcadeLevelsList.Count == 0)
        {
            randomArcadeLevelsList.AddRange(randomArcadeLevels);
        }
        
        StartLoadLevel(chosenSceneIndex, minLoadDelay);

        return chosenSceneIndex;
    }

    /*
     * This method will load the next level as defined by a previously populated level name "string" variable or script file.
     * This is designed for campaign mode as endless mode requires longer more complex logic as defined in LaunchRandomLevel
     */
    public int LaunchNextLevel(bool retainData)
    {
        return LaunchNextLevel(retainData, 0f, true);
    }

    public int LaunchNextLevel(bool retainData, float minLoadDelay)
    {
        return LaunchNextLevel(retainData, minLoadDelay, true);
    }

    public int LaunchNextLevel(bool retainData, float minLoadDelay, bool showMessage)
    {
        int nextSceneIndex = -1;

        // A null name opens level select, a non-empty name loads that scene with no data message,
        // and an empty name moves to the next scene index or back to base camp.
        if (nextLevel != null)
        {
            if (nextLevel != string.Empty)
            {
                StartCoroutine(LoadLevel(nextLevel, minLoadDelay, null));
            }
            else
            {
                if (levelData.IsLastLevelOfGame(Application.loadedLevel))
                {
                    ReturnToBaseCamp(minLoadDelay);
                }
                else
                {
                    // From scene 7 this loads scene 8 and returns 8; every other branch returns
                    // -1.
                    nextSceneIndex = Application.loadedLevel + 1;
                    StartCoroutine(LoadLevel(nextSceneIndex, minLoadDelay, showMessage));

                    // This is sent after the coroutine starts, but the index-based load always
                    // yields at least one frame first, so the message arrives before the scene
                    // changes.
                    if (persistantDataObject != null)
                    {
                        if (retainData)
                        {
                            persistantDataObject.SendMessage("RetainData");
                        }
                        else
                        {
                            persistantDataObject.SendMessage("RetainPowerupsOnlyData");
                        }
                    }
                }
            }
        }
        else if (levelSelect != null)
        {
            // Uses the UIMenu on this same GameObject and pops it from the menu stack while moving
            // to level select. Nothing happens if that menu or its manager is missing.
            UIMenu thisMenu = GetComponent<UIMenu>();

            if (thisMenu != null && thisMenu.currentMenuManager != null)
            {
                thisMenu.currentMenuManager.TransitionToMenu(levelSelect, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop, UIMenuManager.TransitionOptions.TransitionBoth);
            }
        }

        return nextSceneIndex;
    }

    public void LoadLevelByIndex(int sceneIndex)
    {
        LoadLevelByIndex(sceneIndex, 0f);
    }

    public void LoadLevelByIndex(int sceneIndex, float minLoadDelay)
    {
        StartCoroutine(LoadLevel(sceneIndex, minLoadDelay, true));
    }

    public void LoadLevelByName(string sceneName)
    {
        LoadLevelByName(sceneName, 0f);
    }

    public void LoadLevelByName(string sceneName, float minLoadDelay)
    {
        StartCoroutine(LoadLevel(sceneName, minLoadDelay, null));
    }

    public void ReturnToBaseCamp()
    {
        ReturnToBaseCamp(0f);
    }

    public void ReturnToBaseCamp(float minLoadDelay)
    {
        // Marks the analytics phase as main screens, then drops retained data completely before
        // loading the base camp scene.
        AnalyticsGamePhase.SetNewPhaseStatic(AnalyticsGamePhase.GamePhase.Main_Screens);

        if (persistantDataObject != null)
        {
            persistantDataObject.SendMessage("DoNotRetainData");
        }

        StartCoroutine(LoadLevel(baseCamp, minLoadDelay, baseCampMenu));
    }
}
