/*
 * Runs the end-of-level score screen. TallyScore reads the finished run's score, records the
 * highscore and unlocks and submits the level, then starts AnimateScoreValues, which counts the
 * shown score up from zero, moves the medal display, flashes any improved records, reports
 * achievements, awards bonus coins, saves, and finally re-enables the menu elements. The fields
 * tallyGoing and tallySuspended let a menu transition stop the count partway and start it again
 * later. Any input during the count sets hurryTally, which skips the waits and speeds up the
 * count.
 */
using UnityEngine;
using System.Collections;

public class ScoreTally : MonoBehaviour
{
    public StatCounter scoreCounter;
	public StatCounter accuracyCounter;
	public ScoreCounter scoreCounterController;
	public MedalDisplay medalDisplay;
    public float startTallyDelay = 0.5f;
    public float itemTallyTime = 0.3f;
    public float betweenItemTallyDelay = 0.2f;
	public float tallySpeed = 0.25f;
    private PersistantLevelDataManager levelData;

	public TextMesh headingTop;
	public TextMesh headingBottom;

    private int totalScore;
    public FastDigits totalScoreGUI;
    
    private int highscore;
    public TextMesh highscoreGUI;
    public BlinkerParameters highscoreBlinkerParameters;
	
	private int aggregateScore;
    private int aggregateRank = -1;
	public TextMesh aggregateNameGUI;
	public TextMesh aggregateScoreGUI;
	public BlinkerParameters aggregateScoreBlinkerParameters;
	public TextMesh aggregateRankingGUI;
	public BlinkerParameters aggregateRankingBlinkerParameters;
    
    public AudioClip newHighScoreSound;

    public UIElement[] enableElements;
    public GameObject restartButton;
    public NotificationManager notificationManager;
    public SocialNetworkSharing socialNetworkSharing;
    public ReviewApp reviewApp;
    public GameObject mayhemCoinsBonus;
    public Transform mayhenCoinBonusSpawn;
    public Transform mayhenCoinsSpawn;
    public AudioClip coinsManySound;
    
    private	bool hurryTally = false;
	private bool tallyGoing = false;
	private bool coinsSpawned = false;
    private int minMedals;
    private int animatiedScore;
	private bool tallySuspended = false;
	
	/// <summary>
	/// When the review prompt is due, this returns before anything is read, saved or shown, so no
	/// tally runs.
	/// </summary>
	void TallyScore()
	{
        if (reviewApp.CheckShouldPrompt()) { return; }
        reviewApp.LevelCompleted();

        hurryTally = false;

        GameModes gameMode = GameModeManager.GetGameMode();

        socialNetworkSharing.ResetCoinRewards();

        levelData = PersistantLevelDataManager.GetInstance();

		if (headingTop != null)
		{
			headingTop.text = levelData.GetHeadingTopText(Application.loadedLevel);
		}
		
		if (headingBottom != null)
		{
			headingBottom.text = levelData.GetHeadingBottomText(Application.loadedLevel);
		}

        if (medalDisplay != null)
        {
            medalDisplay.ResetActuallyDisplayed();
            medalDisplay.SetMaxVisibleMedals(levelData.GetMaxLevelMedalCount(Application.loadedLevel, gameMode));
            // Medals already earned before this run, kept as a floor so the display never drops
            // below them while the score counts up.
            minMedals = levelData.GetMedalEarnedCount(Application.loadedLevel, gameMode);	
            medalDisplay.DisplayMedals(minMedals, 0);
        }

        // Read before SetHighscore below, so the coroutine can still compare the run against the
        // old highscore.
        highscore = levelData.GetHighscore(Application.loadedLevel, gameMode);

		if (GameModeManager.GetScoringType() == GameModeSettings.ScoringType.Accuracy)
		{
			totalScore = accuracyCounter.Count;
		}
		else
		{
			totalScore = scoreCounter.Count;
		}
        
		scoreCounterController.ResetScore();

        if (highscoreGUI != null)
        {
            highscoreGUI.text = highscore.ToString();
        }
            
        totalScoreGUI.SetDigits(0);
		
        // Read before the new highscore is saved, so the second read in AnimateScoreValues can
        // detect a higher aggregate score or a better rank.
        aggregateScore = levelData.GetAggregateScore(Application.loadedLevel, gameMode);
		
		string aggregateRankText = string.Empty;
        aggregateRank = levelData.GetAggregateRank(Application.loadedLevel, gameMode, out aggregateRankText);
        if (aggregateNameGUI != null)
        {
            aggregateNameGUI.text = levelData.GetAggregateName(Application.loadedLevel);
        }
		aggregateScoreGUI.text = aggregateScore.ToString();
        if (aggregateRankingGUI != null)
        {
            aggregateRankingGUI.text = aggregateRankText;
        }
		
		if (totalScore > highscore)
		{
			levelData.SetHighscore(Application.loadedLevel, totalScore, gameMode);
		}
		
		if (GameModeManager.GetLevelsType() == GameModeSettings.LevelsType.Standard) // unlock the level if we're not playing user levels
        {
            levelData.UnlockLevel(Application.loadedLevel);
		}

        LeaderboardManager.SubmitOnlineScore(Application.loadedLevel, gameMode);
        LeaderboardManager.GetInstance().RetrieveOnlineScoresForPlayer(Application.loadedLevel, gameMode);

		// Stops any tally still running, so two coroutines never write the same displays.
		StopAllCoroutines();

		// These elements stay disabled until AnimateScoreValues re-enables them at its very end.
		for (int enabling = 0; enabling < enableElements.Length; enabling++)
		{
			UIElement element = enableElements[enabling];
			if (element != null)
			{
				element.Disable();
			}
		}

        tallyGoing = true;
        coinsSpawned = false;
        tallySuspended = false;

        animatiedScore = 0;
		StartCoroutine(AnimateScoreValues());
    }

    
	
	void OnMenuDeactivate()
	{
		OnTransitionOff();
	}
	
	void OnTransitionOff()
	{
		if (tallyGoing)
		{
			StopAllCoroutines();
			tallySuspended = true;
		}
	}

	void OnLevelWasLoaded(int levelIndex)
	{
		tallySuspended = false;
		tallyGoing = false;
	}
	
	/// <summary>
	/// Restarts a tally that OnTransitionOff stopped. The coroutine starts again from the
	/// beginning, so the count restarts from zero, and coinsSpawned keeps the coin reward from
	/// being given twice.
	/// </summary>
	void OnTransitionOn()
	{
		if (!tallySuspended || !tallyGoing)
		{
			return;
		}

		tallySuspended = false;
		
		if (tallyGoing)
		{
			StartCoroutine(AnimateScoreValues());
		}
	}
	
	IEnumerator AnimateScoreValues()
	{
		float tallyTime = itemTallyTime;
        GameModes gameMode = GameModeManager.GetGameMode();

		yield return new WaitForSeconds(startTallyDelay);

		if (!hurryTally)
		{
			yield return new WaitForSeconds(0.3f);
		}
		
		float timer = 0;
		float inverseTallyTime = 1.0f / tallyTime;
		
		// With the defaults (itemTallyTime 0.3, tallySpeed 0.25) the timer gains 0.25 per second,
		// so the count takes about 1.2 s. When hurrying it gains 2.25 per second, so the count
		// takes about 0.13 s.
		while (timer < tallyTime)
		{
			timer += Time.deltaTime * tallySpeed;
		
			if (hurryTally)
			{
				timer += Time.deltaTime * 2;
			}
			
			float lerp = timer * inverseTallyTime;
			int lastAnimatedScore = animatiedScore;
            // SmoothStep clamps lerp to the range 0 to 1, so the last frame never overshoots
            // totalScore.
            animatiedScore = (int)Mathf.SmoothStep(0, totalScore, lerp);
            // Restarts the tick sound only when the shown value changed and the clip has stopped
            // or has played for more than 0.05 s, so fast counting gives a steady ticking instead
            // of one clip cut off each frame.
            if ((lastAnimatedScore != animatiedScore) &&
                (audio != null) &&
                ((audio.isPlaying == false) || (audio.time > 0.05f)))
            {
                audio.Play();
            }

			totalScoreGUI.SetDigits(animatiedScore);

            if (medalDisplay != null)
            {
                // Medals come from the score shown so far, never fewer than minMedals, and the
                // percentage is the progress toward the next medal.
                int currentMedal = Mathf.Max(minMedals, levelData.GetMedalEarnedCount(Application.loadedLevel, animatiedScore, gameMode));
                medalDisplay.SetDisplayMedalsTarget(currentMedal, levelData.GetCurrentMedalPercentage(Application.loadedLevel, animatiedScore, currentMedal, gameMode));
            }

			yield return null;
		}

        // Forces the exact final value, because the last loop frame may stop short of totalScore.
        totalScoreGUI.SetDigits(totalScore);
        if ((totalScore != animatiedScore)  &&
            (audio != null) &&
            ((audio.isPlaying == false) || (audio.time > 0.05f)))
        {
                audio.Play();
        }

        if (medalDisplay != null)
        {
            int totalMedalsEarnedOnLevel = levelData.GetMedalEarnedCount(Application.loadedLevel, totalScore, gameMode);
            int currentMedal = Mathf.Max(minMedals, totalMedalsEarnedOnLevel);
            float finalMedalPercentage = levelData.GetCurrentMedalPercentage(Application.loadedLevel, totalScore, currentMedal, gameMode);
            medalDisplay.SetDisplayMedalsTarget(currentMedal, finalMedalPercentage);
        }

		if (!hurryTally)
		{
			yield return new WaitForSeconds(betweenItemTallyDelay);
		}
		
		bool newHighScore = false;
		if (totalScore > highscore)
		{
            if (highscoreGUI != null)
            {
                newHighScore = true;
                highscoreGUI.text = totalScore.ToString();
            }

            if (highscoreBlinkerParameters != null)
            {
			    highscoreBlinkerParameters.StartBlink();
            }
		}
		
		int newAggregateScore = levelData.GetAggregateScore(Application.loadedLevel, gameMode);
		string rankingText = string.Empty;
		int newAggregateRank = levelData.GetAggregateRank(Application.loadedLevel, gameMode, out rankingText);
        // A lower rank number counts as an improvement, and only a new rank above zero counts.
        // This also covers the starting value of -1.
        if ((newAggregateRank < aggregateRank) && (newAggregateRank > 0))
		{
			newHighScore = true;
            if (aggregateRankingGUI != null)
            {
                aggregateRankingGUI.text = rankingText;
            }
            if (aggregateRankingBlinkerParameters != null)
            {
		        aggregateRankingBlinkerParameters.StartBlink();
            }
		}

		if (newAggregateScore > aggregateScore)
		{
			newHighScore = true;
			aggregateScoreGUI.text = newAggregateScore.ToString();
			aggregateScoreBlinkerParameters.StartBlink();
		}

		if ((newHighScore) && (newHighScoreSound != null) && (audio != null))
		{
			audio.PlayOneShot(newHighScoreSound);
            string highScoreAchievementID = "new_high_score";
            InGameAchievementManager.ReportAchievement(highScoreAchievementID, 1);
		}

        // Chapter index 1 or 2 picks its own achievement id, and every other chapter uses the
        // default id. The value reported is the medal count for the whole chapter.
        if (gameMode == GameModes.Story)
        {
            string achievementID = "banana_boat";
            int chapterIndex = levelData.GetChapterIndex(Application.loadedLevel);
            if (chapterIndex == 1)
            {
                achievementID = "city_slicker";
            }
            else if (chapterIndex == 2)
            {
                achievementID = "golden_shower";
            }

            InGameAchievementManager.ReportAchievement(achievementID, levelData.GetChapterMedalEarnedCount(levelData.GetChapterIndex(Application.loadedLevel), gameMode));
        }
        else if (gameMode == GameModes.Arcade)
        {
            InGameAchievementManager.ReportAchievement("addict", 1);
        }
        else if (gameMode == GameModes.Timebomb)
        {
            InGameAchievementManager.ReportAchievement("timebomber", 1);
        }

        // The reward is 10 coins for each full 10000 points, using integer division. For example,
        // 25000 gives 10 * 2 = 20 coins.
        if ((totalScore >= 10000) && (!coinsSpawned))
        {
            yield return new WaitForSeconds(0.3f);
            coinsSpawned = true;
            GameObject coinsRewardInstance = ObjectPoolManager.InstantiatePooled(mayhemCoinsBonus, mayhenCoinBonusSpawn.position, mayhenCoinBonusSpawn.rotation);
            BonusCoinsRewardCallout bonusCoins = coinsRewardInstance.GetComponent<BonusCoinsRewardCallout>();
            bonusCoins.Initialise(10 * (totalScore / 10000), false);
            yield return new WaitForSeconds(0.5f);
            bonusCoins.Spawn(mayhenCoinsSpawn);
            coinsRewardInstance.audio.PlayOneShot(coinsManySound);
            yield return new WaitForSeconds(0.7f);
        }

        notificationManager.ClearAffordableItems();
        yield return new WaitForSeconds(0.5f);
        SaveGameManager.Trigger(SaveGameManager.onLevelEndedEvent, true);

        // Waits until the notifications have finished showing before the mode is reset and the
        // menu becomes usable.
        if (notificationManager != null)
        {
            float displayNotifications = notificationManager.GetDisplayTimeLeft();
            yield return new WaitForSeconds(displayNotifications);
        }

        tallyGoing = false;
		tallySuspended = false;

		GameModeManager.ResetMode();

        GameObject playerObject = CachedUniqueTagObjectMap.GetObject("Player");
        Health playerHealth = null;
        if (playerObject != null)
        {
            playerHealth = playerObject.GetComponent<Health>();
        }
        // The run is reported as failed only when a Player object with a Health component is found
        // dead. A missing player counts as accomplished.
        if ((playerHealth != null) && (!playerHealth.Alive()))
        {
			AnalyticsHelper.ReportMissionEvent(Application.loadedLevel, AnalyticsHelper.Condition.Failed);
        }
        else
        {
			AnalyticsHelper.ReportMissionEvent(Application.loadedLevel, AnalyticsHelper.Condition.Accomplished);
		}
		
		for (int enabling = 0; enabling < enableElements.Length; enabling++)
		{
			UIElement element = enableElements[enabling];
			if (element != null)
			{
				element.Enable();
			}
		}
	}
	
	void Update()
	{
        // Any input while the tally is running makes the rest of it hurry. The flag is cleared
        // only at the next TallyScore call.
        if ((InputManager.inputData.Count >= 1) && (tallyGoing))
		{
			hurryTally = true;
		}
	}

    /// <summary>
    /// Uses the totalScore stored by the last TallyScore call.
    /// </summary>
    public void ShareScoreOnFacebook()
    {
        socialNetworkSharing.ShareScoreOnFacebook(totalScore, GameModeManager.GetGameMode(), Application.loadedLevel);
    }

    public void ShareScoreOnTwitter()
    {
        socialNetworkSharing.BeginScoreTweet(totalScore, GameModeManager.GetGameMode(), Application.loadedLevel);
    }
}
