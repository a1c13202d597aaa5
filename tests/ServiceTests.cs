using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The outside services' stand-ins as the game uses them: GameCenter across runs, and the analytics events.
public class ServiceTests : GameTest
{
	// J20: the score of a level the hero finished and a completed achievement, reported to GameCenter, are what the
	// next run's leaderboards and achievements find there.
	[Fact]
	public void GameCenterKeepsTheScoresAndAchievementsForTheNextRun()
	{
		StartGame();
		InGameAchievement achievement = InGameAchievementManager.GetAchievements().First(a => a.achievementType == InGameAchievement.AchievementType.BigAchievement);
		InGameAchievementManager.ReportAchievement(achievement.achievementID, achievement.countLimit);
		GameModeManager.SetGameMode(GameModes.Story);
		LoadLevel(2);
		// The tally, which the game opens at the level's end, submits the level's score.
		UIMenuManager.GetInstance().TransitionToMenu("ScoreTallyMenu", UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		EngineHost.RunSeconds(8f);

		RestartGame();
		string rank;
		Assert.Equal(1, LeaderboardManager.GetChapterRankForLevel(2, GameModes.Story, out rank));
		Assert.Equal("1", rank);
		Assert.True(InGameAchievementManager.GetAchievements().First(a => a.achievementID == achievement.achievementID).HasBeenReported);
	}

	// J22: a tap that opens a menu sends its page view to analytics, which logs it.
	[Fact]
	public void OpeningAMenuLogsItsPageView()
	{
		StartGame();
		StringWriter console = new StringWriter();
		TextWriter previous = Console.Out;
		Console.SetOut(console);
		try
		{
			EngineHost.RunSeconds(0.3f);
			Tap(FirstScene.ScreenPosition(GameObject.Find("TitleMenu").transform.Find("AchievementsButton").gameObject));
			EngineHost.RunSeconds(0.5f);
		}
		finally { Console.SetOut(previous); }

		Assert.Contains("AnalyticsStub.OnPageView(, AchievementsMenu, ", console.ToString());
	}
}
