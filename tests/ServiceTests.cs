using UnityEngine;
using Xunit;

// The outside services' stand-ins as the game uses them: GameCenter across runs, and the analytics events.
public class ServiceTests : GameTest
{
	// J20: the score of a level played to the chopper and the achievement its first high score completes, reported to
	// GameCenter, are what the next run's leaderboards and achievements find there.
	[Fact]
	public void GameCenterKeepsTheScoresAndAchievementsForTheNextRun()
	{
		StartGame();
		PlayFirstLevel();
		ShootTheEnemiesAndReachTheChopper();
		Assert.True(InGameAchievementManager.GetAchievement("new_high_score").HasBeenReported);

		RestartGame();
		string rank;
		// Level 2 is the one played above, and its single reported score ranks first both as the
		// returned number and as the text.
		Assert.Equal(1, LeaderboardManager.GetChapterRankForLevel(2, GameModes.Story, out rank));
		Assert.Equal("1", rank);
		Assert.True(InGameAchievementManager.GetAchievement("new_high_score").HasBeenReported);
	}

	// J22: a tap that opens a menu sends its page view to analytics, which logs it.
	[Fact]
	public void OpeningAMenuLogsItsPageView()
	{
		StartGame();

		// Only the start of the logged line is matched, so the arguments after the menu name may
		// vary.
		Assert.Contains("AnalyticsStub.OnPageView(, AchievementsMenu, ", ConsoleOutputOf(() => TapButton("TitleMenu", "AchievementsButton")));
	}
}
