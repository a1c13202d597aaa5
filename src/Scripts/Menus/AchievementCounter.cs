using UnityEngine;

// Counts the mini goals the player has checked off, out of all mini goals, on the mini goals menu.
public class AchievementCounter : MonoBehaviour
{
	public TextMesh counterText;

	private int checkedOffCount = 0;
	private int miniGoalCount = 0;

	void OnEnable()
	{
		checkedOffCount = 0;
		miniGoalCount = 0;

		InGameAchievement[] achievements = InGameAchievementManager.GetAchievements();
		InGameAchievement[] activeMiniGoals = InGameAchievementManager.GetActiveMiniGoals();
		if (achievements != null)
		{
			for (int i = 0; i < achievements.Length; i++)
			{
				if (achievements[i].achievementType != InGameAchievement.AchievementType.MiniGoal)
				{
					continue;
				}

				miniGoalCount++;

				// A complete goal that is still active waits on the menu to be checked off.
				if (achievements[i].IsComplete() && System.Array.IndexOf(activeMiniGoals, achievements[i]) < 0)
				{
					checkedOffCount++;
				}
			}
		}

		UpdateText();
	}

	public void OnMiniGoalCheckedOff()
	{
		checkedOffCount++;
		UpdateText();
	}

	private void UpdateText()
	{
		counterText.text = checkedOffCount.ToString() + "/" + miniGoalCount.ToString();
	}
}
