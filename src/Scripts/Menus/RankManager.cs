using UnityEngine;

// The player's rank, from the rank XP kept by the "XPCounter" StatCounter (StatisticsManager's RankXP stat, saved in
// statistics.save; InGameAchievementManager recounts it from the completed mini goals on load).
public static class RankManager
{
	// One rank per xpPerRank XP, rank 1 at 0 XP.
	public static int xpPerRank = 1000;

	private static StatCounter GetXPCounter()
	{
		GameObject xpCounter = CachedUniqueTagObjectMap.GetObject("XPCounter");
		// Without an XPCounter, AddXP does nothing and the rank reads as 1.
		if (xpCounter == null)
			return null;

		return xpCounter.GetComponent<StatCounter>();
	}

	public static void AddXP(int xp)
	{
		StatCounter xpCounter = GetXPCounter();
		if (xpCounter != null)
			xpCounter.Count += xp;
	}

	public static int GetCurrentRank()
	{
		StatCounter xpCounter = GetXPCounter();
		int xp = xpCounter != null ? xpCounter.Count : 0;

		// Integer division: 0–999 XP is rank 1, 1000 is rank 2, 2500 is rank 3. -1000 gives rank
		// 0, and an xpPerRank of 0 throws.
		return 1 + xp / xpPerRank;
	}
}
