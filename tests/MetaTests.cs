using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menus between levels, as the player reaches them from the first scene: level select, score tally, continue,
// mini goals, achievements, leaderboards, sharing, web pages, settings and music.
public class MetaTests : GameTest
{
	/// <summary>
	/// Scene index. Base Camp goes back to scene 1.
	/// </summary>
	const int FirstLevel = 2;

	static PersistantLevelDataManager Levels { get { return PersistantLevelDataManager.GetInstance(); } }
	static UIMenu CurrentMenu { get { return UIMenuManager.GetInstance().GetCurrentMenu(); } }

	// The first level played through from the title menu, its tally run through.
	void PlayFirstLevelToTheTally()
	{
		PlayFirstLevel();
		ShootTheEnemiesAndReachTheChopper();
	}

	// All modes opened with the "unlock_modes" item; the mode's button on mode select, then the first level on level select.
	void PlayMode(string mode)
	{
		StartGame();
		// This is enough coins for selecting the item to buy it rather than open NotEnoughCoins.
		Wallet.AddCoins(10000);
		Store.GetStoreItem("unlock_modes").Selected();
		TapButton("TitleMenu", "ModesButton");
		// Each mode's entry is named after the mode, as "ArcadeMode/ArcadeButton".
		TapButton(mode + "Mode", mode + "Button");
		Assert.Equal("LevelSelectMenu", CurrentMenu.name);
		LaunchFirstLevel();
	}

	static GameObject[] LevelButtons()
	{
		Transform list = GameObject.Find("LevelSelectMenu").transform.Find("Levels");
		// Children of "Levels" in hierarchy order, so index 0 is the chapter's first level.
		return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject).ToArray();
	}

	static bool Locked(GameObject levelButton)
	{
		return levelButton.GetComponent<LevelLauncher>().uiElement.State == UIElement.UIElementState.Disabled;
	}

	static int ShownMedals(MedalDisplay display)
	{
		// A medal counts only once it is enabled and at full scale. The 0.99 allows for a scale
		// that stops just short of 1.
		return display.medals.Count(m => m.enabled && m.transform.localScale.x > 0.99f);
	}

	// J04, J05: level select lists the chapter's levels by name, the first open, the next locked; tapping one loads its
	// scene, with the mission's banner up until the level's HUD comes on.
	[Fact]
	public void LevelSelectShowsTheLevelsAndLaunchesOne()
	{
		StartGame();
		TapButton("TitleMenu", "PlayButton");

		GameObject[] buttons = LevelButtons();
		Assert.Equal(Levels.chapterLevelCount, buttons.Length);
		Assert.Equal(Levels.GetFullLevelName(FirstLevel), buttons[0].GetComponentInChildren<TextMesh>().text);
		Assert.False(Locked(buttons[0]));
		Assert.True(Locked(buttons[1]));
		// Only as many medal slots are enabled as the level can award.
		Assert.Equal(Levels.GetMaxLevelMedalCount(FirstLevel, GameModes.Story), buttons[0].GetComponent<MedalDisplay>().medalSlots.Count(s => s.enabled));

		TapButton(buttons[0].GetComponent<LevelLauncher>().uiElement.gameObject);
		InfoMessage banner = InfoMessage.GetInstance();
		Assert.True(banner.slideOnOff.OnScreen());
		// After 2.5 s the level has loaded but the banner is still up. It has gone one second
		// later.
		EngineHost.RunSeconds(2.5f);

		Assert.Equal(FirstLevel, Application.loadedLevel);
		EngineHost.RunSeconds(1f);
		Assert.False(banner.slideOnOff.OnScreen());
	}

	// J04: a locked level's tap shows the locked message, whose button opens the store at the chapter's unlock item.
	[Fact]
	public void ALockedLevelLeadsToTheStoreItemThatUnlocksItsChapter()
	{
		StartGame();
		TapButton("TitleMenu", "PlayButton");
		GameObject locked = LevelButtons()[1];
		int levelIndex = locked.GetComponent<LevelLauncher>().levelIndex;

		// A locked level is tapped through its locked element, not its uiElement.
		TapButton(locked.GetComponent<LevelLauncher>().lockedUIElement.gameObject);
		Assert.Equal("LockedMessageMenu", CurrentMenu.name);
		TapButton("LockedMessageMenu", "ProceedButton");

		Assert.Equal("StoreMenu", CurrentMenu.name);
		StoreItem unlock = Levels.GetUnlockItemForChapter(Levels.GetChapterIndex(levelIndex));
		// Passing true includes inactive rows.
		Assert.Contains(GameObject.Find("StoreMenu").GetComponentsInChildren<StoreMenuItem>(true), item => item.StoreItem == unlock);
	}

	// J16, J02, J20: a level played by shooting ends at the chopper in the tally: the score and its medals by the level's
	// thresholds, the high score, the next level unlocked, the scores submitted and saved; the medals and lock show on
	// level select after a restart. Under 10000 pays no coin bonus. Base Camp goes back to the title.
	[Fact]
	public void ALevelPlayedToTheChopperIsTalliedAndRecorded()
	{
		StartGame();
		PlayFirstLevelToTheTally();

		Assert.Equal("ScoreTallyMenu", CurrentMenu.name);
		int score = Levels.GetHighscore(FirstLevel, GameModes.Story);
		// Below 10000, so the tally pays no coin bonus and shows no bonus callout.
		Assert.InRange(score, 1, 9999);
		int medals = Levels.GetLevelData(FirstLevel).GetMedalEarnedCount(score, GameModes.Story);
		Assert.True(medals > 0);
		Assert.Equal(medals, ShownMedals(GameObject.Find("ScoreTallyMenu").GetComponent<MedalDisplay>()));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(BonusCoinsRewardCallout)));
		Assert.True(Levels.LevelUnlocked(FirstLevel + 1));
		Assert.Equal(score, LeaderboardManager.GetOnlineChapterScore(FirstLevel, GameModes.Story));
		string rank;
		// This is the only score submitted, so its rank is 1.
		Assert.Equal(1, LeaderboardManager.GetChapterRankForLevel(FirstLevel, GameModes.Story, out rank));
		Assert.True(File.Exists(Path.Combine(dataFolder, "unlocked.save")));
		TapTallyButton("BaseCampButton");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("TitleMenu", CurrentMenu.name);

		// After a restart, the medals and unlocks can only come from the save files.
		RestartGame();
		TapButton("TitleMenu", "PlayButton");
		GameObject[] buttons = LevelButtons();
		Assert.Equal(medals, ShownMedals(buttons[0].GetComponent<MedalDisplay>()));
		Assert.False(Locked(buttons[1]));
	}

	// J16: a combo of ten hits (three times the points) makes a score over 10000, which pays 10 coins per whole 10000 (beside
	// the first high score's award).
	[Fact]
	public void TallyPaysTheCoinBonusForEachWhole10000()
	{
		StartGame();
		PlayFirstLevel();
		int coins = Wallet.GetCoins();
		// 4 + 3 + 3 = 10 shots on the three enemies make the combo of ten hits.
		foreach(string enemy in new string[] { "Charlie", "Captor1", "Captor2" })
		{
			Vector3 position = GameObject.Find(enemy).transform.position;
			for(int i = 0; i < (enemy == "Charlie" ? 4 : 3); i++) Shoot(position);
		}
		Enter("Chopper");
		EngineHost.RunSeconds(8f);

		int score = Levels.GetHighscore(FirstLevel, GameModes.Story);
		Assert.True(score >= 10000);
		// For example, a score of 23456 gives 23456 / 10000 = 2 whole steps, so 20 coins, shown as
		// "r20".
		Assert.Equal("r" + 10 * (score / 10000), ((BonusCoinsRewardCallout)UnityEngine.Object.FindObjectOfType(typeof(BonusCoinsRewardCallout))).coinValueText.text);
		int highScoreAward = InGameAchievementManager.GetAchievement("new_high_score").Coins;
		// This is the first score on the level, so the new high score award is paid as well.
		Assert.Equal(coins + 10 * (score / 10000) + highScoreAward, Wallet.GetCoins());
	}

	// J16: a medal is earned by a score above its threshold, not at it; a lower score (a level run through without a
	// shot, through the tally's Retry) keeps the high score.
	[Fact]
	public void MedalsNeedAScoreAboveTheirThresholdAndTheHighScoreOnlyRises()
	{
		StartGame();
		LevelData level = Levels.GetLevelData(FirstLevel);
		int[] medals = level.medalAwardValues;
		// A score exactly at a threshold does not earn that medal; one point above it does.
		// int.MaxValue earns all of them.
		Assert.Equal(1, level.GetMedalEarnedCount(medals[1], GameModes.Story));
		Assert.Equal(2, level.GetMedalEarnedCount(medals[1] + 1, GameModes.Story));
		Assert.Equal(medals.Length, level.GetMedalEarnedCount(int.MaxValue, GameModes.Story));

		PlayFirstLevelToTheTally();
		int highscore = Levels.GetHighscore(FirstLevel, GameModes.Story);
		TapTallyButton("RetryButton");
		Assert.Equal(FirstLevel, Application.loadedLevel);
		// Reaching the chopper without firing gives a lower score than the first run.
		Enter("Chopper");
		EngineHost.RunSeconds(8f);

		Assert.Equal("ScoreTallyMenu", CurrentMenu.name);
		Assert.Equal(highscore, Levels.GetHighscore(FirstLevel, GameModes.Story));
	}

	// J03, J15: a mode opened with the "unlock_modes" item and chosen on mode select is the one played: an Arcade level
	// ends at the chopper in the next random level, not the tally; a death with no continue opens the continue screen,
	// whose count down falls through to the tally (Arcade's tally comes on death), which tallies the Arcade game.
	[Fact]
	public void AChosenModeIsPlayedAndItsDeathEndsInTheTally()
	{
		PlayMode("Arcade");
		Assert.Equal(GameModes.Arcade, GameModeManager.GetGameMode());

		Enter("Chopper");
		EngineHost.RunSeconds(5f);
		// Arcade goes on to another level instead of the tally, and the count reads 1 after the
		// first chopper.
		Assert.Equal(1, GameModeManager.GetLevelCount());
		Assert.NotEqual("ScoreTallyMenu", CurrentMenu.name);

		Enter("Spikes");
		EngineHost.RunSeconds(3f);
		Assert.Equal("ContinueMenu", CurrentMenu.name);
		// The 11 s let the continue countdown run out with no tap.
		EngineHost.RunSeconds(11f);
		Assert.Equal("ScoreTallyMenu", CurrentMenu.name);
		// The achievement is checked only after the tally has had 8 s to run.
		EngineHost.RunSeconds(8f);
		Assert.True(InGameAchievementManager.GetAchievement("addict").IsComplete());
	}

	// J15: where the mode allows no continue (Survival), a death goes straight to the continue screen's give up: the tally.
	[Fact]
	public void WithoutContinuesADeathGoesStraightToTheTally()
	{
		PlayMode("Survival");
		Enter("Spikes");
		EngineHost.RunSeconds(3f);

		Assert.Equal("ScoreTallyMenu", CurrentMenu.name);
	}

	// J19: a completed mini goal is checked off on the menu: its XP is added and a new goal takes its place; the next run
	// still counts it.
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
		// The 8 s let the menu's check-off play through.
		EngineHost.RunSeconds(8f);

		Assert.Equal(xpBefore + goal.XPGain, xp.Count);
		Assert.DoesNotContain(goal, InGameAchievementManager.GetActiveMiniGoals());
		// Only the first two characters are compared, so the check holds whatever total follows
		// the slash.
		Assert.Equal("1/", GameObject.Find("MiniGoalCounter").GetComponent<AchievementCounter>().counterText.text.Substring(0, 2));

		RestartGame();
		Assert.True(InGameAchievementManager.GetAchievement(goal.achievementID).IsComplete());
		Assert.Equal(xpBefore + goal.XPGain, GameObject.FindWithTag("XPCounter").GetComponent<StatCounter>().Count);
		TapButton("TitleMenu", "MiniGoalsButton");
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
		// The int cast truncates: 33.3 shows as "33%".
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
		// The reported progress is compared to 100 at one decimal place.
		Assert.Equal(100f, GameCenter.GetReportedAchievementProgress(achievement.achievementID), 1);
	}

	// J21, J16: a share of the score from the tally (Facebook, then a tweet sent from the tweet menu) pays each network's
	// coins once: coming back from the tweet menu does not tally again, so a second share pays nothing.
	[Fact]
	public void ASharePaysItsCoinsOncePerTally()
	{
		StartGame();
		PlayFirstLevelToTheTally();
		int coins = Wallet.GetCoins();
		SocialNetworkSharing sharing = UIMenuManager.GetInstance().GetComponent<SocialNetworkSharing>();

		TapButton("ScoreTallyMenu", "FacebookShareButton");
		// "At least", so coins paid alongside the share do not fail the check.
		Assert.True(Wallet.GetCoins() >= coins + sharing.facebookCoinReward);
		TapButton("ScoreTallyMenu", "TwitterShareButton");
		Assert.Equal("TweetMessageMenu", CurrentMenu.name);
		TapButton("TweetMessageMenu", "SendButton");
		Assert.Equal("ScoreTallyMenu", CurrentMenu.name);
		// The count restarts here, so only the second share is measured.
		coins = Wallet.GetCoins();
		TapButton("ScoreTallyMenu", "FacebookShareButton");

		Assert.Equal(coins, Wallet.GetCoins());
	}

	// J24: the title's Facebook page button opens the page and counts towards "community".
	[Fact]
	public void WebPageButtonOpensThePage()
	{
		StartGame();

		// The page opening is seen only through the console line it prints.
		Assert.Contains("OpenURL: http://social.example/pages/game", ConsoleOutputOf(() => TapButton("TitleMenu", "FacebookPageButton")));
	}

	// J25, J28: music plays the scene's theme; the settings' music mute stops it, and the mute survives a restart.
	[Fact]
	public void MusicFollowsTheLevelAndTheMuteSettingSurvivesARestart()
	{
		StartGame();
		EngineHost.RunSeconds(16f);
		AudioSource music = GameObject.FindWithTag("MusicController").GetComponent<MusicController>().musicSource;
		Assert.Same(Levels.GetLevelData(0).themeMusicLoop, music.clip);
		Assert.True(music.isPlaying);

		TapButton("TitleMenu", "SettingsButton");
		TapButton("SettingsMenu", "MusicButton");
		// The cursor setting is changed too, so the restart checks that both settings are kept.
		TapButton("SettingsMenu", "CursorOffButton");
		Assert.False(music.isPlaying);

		RestartGame();
		// Loading a level after the restart shows the mute holds for another scene's theme.
		LoadLevel(FirstLevel);
		EngineHost.RunSeconds(16f);
		music = GameObject.FindWithTag("MusicController").GetComponent<MusicController>().musicSource;
		Assert.Same(Levels.GetLevelData(FirstLevel).themeMusicLoop, music.clip);
		Assert.False(music.isPlaying);
		Assert.Equal(1, PlayerPrefs.GetInt("MuteMusic"));
		Assert.False(GameObject.Find("CustomCursor").GetComponent<PCCustomCursor>().useCustomCursor);
	}
}
