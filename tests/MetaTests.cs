using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menus between levels, as the player reaches them from the first scene: level select, score tally, continue,
// mini goals, achievements, leaderboards, sharing, web pages, settings and music.
public class MetaTests : GameTest
{
	const int FirstLevel = 2;

	static PersistantLevelDataManager Levels { get { return PersistantLevelDataManager.GetInstance(); } }
	static UIMenu CurrentMenu { get { return UIMenuManager.GetInstance().GetCurrentMenu(); } }

	// A tap on a button of an open menu once its transition is over (input waits for it), then time for the next.
	void TapButton(string parentName, string buttonName)
	{
		EngineHost.RunSeconds(0.3f);
		Tap(FirstScene.ScreenPosition(GameObject.Find(parentName).transform.Find(buttonName).gameObject));
		EngineHost.RunSeconds(0.5f);
	}

	// The menu the game's own code opens at this point (the end of a level, the hero's death).
	void OpenMenu(string menuName)
	{
		UIMenuManager.GetInstance().TransitionToMenu(menuName, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		EngineHost.RunSeconds(0.5f);
	}

	// A finished story level with the score the player made, and its tally run through.
	void FinishLevel(int score)
	{
		GameModeManager.SetGameMode(GameModes.Story);
		LoadLevel(FirstLevel);
		OpenMenu("HUD");
		GameObject.FindWithTag("ScoreCounter").GetComponent<StatCounter>().Count = score;
		OpenMenu("ScoreTallyMenu");
		EngineHost.RunSeconds(8f);
	}

	static GameObject[] LevelButtons()
	{
		Transform list = GameObject.Find("LevelSelectMenu").transform.Find("Levels");
		return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject).ToArray();
	}

	static bool Locked(GameObject levelButton)
	{
		return levelButton.GetComponent<LevelLauncher>().uiElement.State == UIElement.UIElementState.Disabled;
	}

	static int ShownMedals(MedalDisplay display)
	{
		return display.medals.Count(m => m.enabled && m.transform.localScale.x > 0.99f);
	}

	// J04, J05: level select lists the chapter's levels by name, the first open, the next locked; tapping one loads its scene.
	[Fact]
	public void LevelSelectShowsTheLevelsAndLaunchesOne()
	{
		StartGame();
		GameModeManager.SetGameMode(GameModes.Story);
		TapButton("TitleMenu", "PlayButton");

		GameObject[] buttons = LevelButtons();
		Assert.Equal(Levels.chapterLevelCount, buttons.Length);
		Assert.Equal(Levels.GetFullLevelName(FirstLevel), buttons[0].GetComponentInChildren<TextMesh>().text);
		Assert.False(Locked(buttons[0]));
		Assert.True(Locked(buttons[1]));
		Assert.Equal(Levels.GetMaxLevelMedalCount(FirstLevel, GameModes.Story), buttons[0].GetComponent<MedalDisplay>().medalSlots.Count(s => s.enabled));

		EngineHost.RunSeconds(0.3f);
		Tap(FirstScene.ScreenPosition(buttons[0].GetComponent<LevelLauncher>().uiElement.gameObject));
		EngineHost.RunSeconds(3f);

		Assert.Equal(FirstLevel, Application.loadedLevel);
	}

	// J04: a locked level's tap shows the locked message, whose button opens the store at the chapter's unlock item.
	[Fact]
	public void ALockedLevelLeadsToTheStoreItemThatUnlocksItsChapter()
	{
		StartGame();
		GameModeManager.SetGameMode(GameModes.Story);
		TapButton("TitleMenu", "PlayButton");
		GameObject locked = LevelButtons()[1];
		int levelIndex = locked.GetComponent<LevelLauncher>().levelIndex;

		EngineHost.RunSeconds(0.3f);
		Tap(FirstScene.ScreenPosition(locked.GetComponent<LevelLauncher>().lockedUIElement.gameObject));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("LockedMessageMenu", CurrentMenu.name);
		TapButton("LockedMessageMenu", "ProceedButton");

		Assert.Equal("StoreMenu", CurrentMenu.name);
		StoreItem unlock = Levels.GetUnlockItemForChapter(Levels.GetChapterIndex(levelIndex));
		Assert.Contains(GameObject.Find("StoreMenu").GetComponentsInChildren<StoreMenuItem>(true), item => item.StoreItem == unlock);
	}

	// J16, J20: the tally keeps the high score and medals, unlocks the next level, submits the scores, saves; and the
	// medals and lock show on level select after a restart.
	[Fact]
	public void TallyRecordsTheLevelAndUnlocksTheNext()
	{
		StartGame();
		int[] medals = Levels.GetLevelData(FirstLevel).medalAwardValues;
		int score = medals[1] + 1;

		FinishLevel(score);

		Assert.Equal(score, Levels.GetHighscore(FirstLevel, GameModes.Story));
		Assert.Equal(2, ShownMedals(GameObject.Find("ScoreTallyMenu").GetComponent<MedalDisplay>()));
		Assert.True(Levels.LevelUnlocked(FirstLevel + 1));
		Assert.Equal(score, LeaderboardManager.GetOnlineChapterScore(FirstLevel, GameModes.Story));
		string rank;
		Assert.Equal(1, LeaderboardManager.GetChapterRankForLevel(FirstLevel, GameModes.Story, out rank));
		Assert.True(File.Exists(Path.Combine(dataFolder, "unlocked.save")));

		RestartGame();
		GameModeManager.SetGameMode(GameModes.Story);
		TapButton("TitleMenu", "PlayButton");
		GameObject[] buttons = LevelButtons();
		Assert.Equal(2, ShownMedals(buttons[0].GetComponent<MedalDisplay>()));
		Assert.False(Locked(buttons[1]));
	}

	// J05: the tally's Next goes (by way of the mini goals) to the next level's scene.
	[Fact]
	public void TallyNextLoadsTheNextLevel()
	{
		StartGame();
		FinishLevel(100);

		TapButton("ScoreTallyMenu", "NextButton");
		if(CurrentMenu != null && CurrentMenu.name == "MiniGoalsMenu")
		{
			EngineHost.RunSeconds(3f);
			TapButton("MiniGoalsMenu", "NextButton");
		}
		EngineHost.RunSeconds(3f);

		Assert.Equal(FirstLevel + 1, Application.loadedLevel);
	}

	// J16: a score of 10000 or more pays 10 coins per whole 10000 into the wallet; less pays no bonus.
	[Fact]
	public void TallyPaysTheCoinBonusForEachWhole10000()
	{
		StartGame();
		FinishLevel(9999);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(BonusCoinsRewardCallout)));
		int coins = Wallet.GetCoins();

		FinishLevel(25000);
		Assert.Equal("r20", ((BonusCoinsRewardCallout)UnityEngine.Object.FindObjectOfType(typeof(BonusCoinsRewardCallout))).coinValueText.text);
		Assert.Equal(coins + 20, Wallet.GetCoins());
	}

	// J16: a medal is earned by a score above its threshold, not at it; a lower score keeps the high score.
	[Fact]
	public void MedalsNeedAScoreAboveTheirThresholdAndTheHighScoreOnlyRises()
	{
		StartGame();
		LevelData level = Levels.GetLevelData(FirstLevel);
		int[] medals = level.medalAwardValues;
		Assert.Equal(1, level.GetMedalEarnedCount(medals[1], GameModes.Story));
		Assert.Equal(2, level.GetMedalEarnedCount(medals[1] + 1, GameModes.Story));
		Assert.Equal(medals.Length, level.GetMedalEarnedCount(int.MaxValue, GameModes.Story));

		FinishLevel(500);
		FinishLevel(200);
		Assert.Equal(500, Levels.GetHighscore(FirstLevel, GameModes.Story));
	}

	// J15: the continue button spends a continue and brings back the HUD; with none, the count down falls through to the tally.
	[Fact]
	public void ContinueSpendsAContinueOrFallsThroughToTheTally()
	{
		StartGame();
		GameModeManager.SetGameMode(GameModes.Arcade);
		LoadLevel(FirstLevel);
		StoreItem continues = Store.GetStoreItem("continues_1");
		continues.SetQuantity(1);

		OpenMenu("ContinueMenu");
		TapButton("ContinueMenu", "ContinueButton");
		Assert.Equal(0, continues.GetQuantity());
		Assert.Equal("HUD", CurrentMenu.name);

		OpenMenu("ContinueMenu");
		EngineHost.RunSeconds(12f);
		Assert.Equal("ScoreTallyMenu", CurrentMenu.name);
	}

	// J19: a completed mini goal is checked off on the menu: its XP is added and a new goal takes its place.
	[Fact]
	public void MiniGoalMenuChecksOffACompletedGoal()
	{
		StartGame();
		InGameAchievement goal = InGameAchievementManager.GetActiveMiniGoals()[0];
		StatCounter xp = GameObject.FindWithTag("XPCounter").GetComponent<StatCounter>();
		int xpBefore = xp.Count;
		InGameAchievementManager.ReportAchievement(goal.achievementID, goal.countLimit);
		EngineHost.RunSeconds(0.5f);
		Assert.True(goal.IsComplete());

		TapButton("TitleMenu", "MiniGoalsButton");
		EngineHost.RunSeconds(8f);

		Assert.Equal(xpBefore + goal.XPGain, xp.Count);
		Assert.DoesNotContain(goal, InGameAchievementManager.GetActiveMiniGoals());
		Assert.Equal("1/", GameObject.Find("MiniGoalCounter").GetComponent<AchievementCounter>().counterText.text.Substring(0, 2));
	}

	// J18: the achievements list shows a row per achievement, with its progress.
	[Fact]
	public void AchievementsListShowsProgress()
	{
		StartGame();
		InGameAchievement achievement = InGameAchievementManager.GetAchievements().First(a => a.achievementType == InGameAchievement.AchievementType.BigAchievement && a.completionType == InGameAchievement.CompletionType.Counter);
		InGameAchievementManager.ReportAchievement(achievement.achievementID, 1);
		EngineHost.RunSeconds(0.5f);

		TapButton("TitleMenu", "AchievementsButton");
		EngineHost.RunSeconds(1f);

		InGameAchievementMenuItem row = GameObject.Find("AchievementsMenu").GetComponentsInChildren<InGameAchievementMenuItem>().First(r => r.Achievement == achievement);
		Assert.Equal(((int)achievement.GetCompletionPercentage()).ToString() + "%", row.percentage.text);
		Assert.Equal(InGameAchievementManager.GetAchievements().Length, GameObject.Find("AchievementsMenu").GetComponentsInChildren<InGameAchievementMenuItem>().Length);
	}

	// J20: a completed achievement is reported to GameCenter through LeaderboardManager.
	[Fact]
	public void ACompletedAchievementReachesGameCenter()
	{
		StartGame();
		InGameAchievement achievement = InGameAchievementManager.GetAchievements().First(a => a.achievementType == InGameAchievement.AchievementType.BigAchievement);
		InGameAchievementManager.ReportAchievement(achievement.achievementID, achievement.countLimit);
		EngineHost.RunSeconds(0.5f);

		Assert.True(achievement.IsComplete());
		Assert.Equal(100f, GameCenter.GetReportedAchievementProgress(achievement.achievementID), 1);
	}

	// J21: a published Facebook share of the score pays its coins once per tally.
	[Fact]
	public void AShareOfTheScorePaysItsCoinsOnce()
	{
		StartGame();
		FinishLevel(300);
		int coins = Wallet.GetCoins();
		RJFacebookManager facebook = GameObject.Find("SocialNetworking").GetComponent<RJFacebookManager>();

		for(int i = 0; i < 2; i++)
		{
			TapButton("ScoreTallyMenu", "FacebookShareButton");
			facebook.SendMessage("OnFacebookPostCompletedWithURL", "fbconnect://success?post_id=1");
		}

		Assert.Equal(coins + UIMenuManager.GetInstance().GetComponent<SocialNetworkSharing>().facebookCoinReward, Wallet.GetCoins());
	}

	// J24: the title's Facebook page button opens the page and counts towards "community".
	[Fact]
	public void WebPageButtonOpensThePage()
	{
		StartGame();
		StringWriter console = new StringWriter();
		TextWriter previous = Console.Out;
		Console.SetOut(console);
		try { TapButton("TitleMenu", "FacebookPageButton"); }
		finally { Console.SetOut(previous); }

		Assert.Contains("OpenURL: http://social.example/pages/game", console.ToString());
	}

	// J25, J28: music plays the level's theme; the music mute stops it, and both survive a restart.
	[Fact]
	public void MusicFollowsTheLevelAndTheMuteSettingSurvivesARestart()
	{
		StartGame();
		LoadLevel(FirstLevel);
		EngineHost.RunSeconds(16f);
		AudioSource music = GameObject.FindWithTag("MusicController").GetComponent<MusicController>().musicSource;
		Assert.Same(Levels.GetLevelData(FirstLevel).themeMusicLoop, music.clip);
		Assert.True(music.isPlaying);

		OpenMenu("SettingsMenu");
		TapButton("SettingsMenu", "MusicButton");
		TapButton("SettingsMenu", "CursorOffButton");
		Assert.False(music.isPlaying);

		RestartGame();
		LoadLevel(FirstLevel);
		EngineHost.RunSeconds(1f);
		Assert.False(GameObject.FindWithTag("MusicController").GetComponent<MusicController>().musicSource.isPlaying);
		Assert.Equal(1, PlayerPrefs.GetInt("MuteMusic"));
		Assert.False(GameObject.Find("CustomCursor").GetComponent<PCCustomCursor>().useCustomCursor);
	}
}
