using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class InGameAchievementMiniGoalManager : MonoBehaviour
{
	private bool debugSave = false;
	private const string ID_ACTIVE_GOALS = "ID_ACTIVE_GOALS";
	private const string ID_MINI_GOAL_MANAGER_END = "ID_MINI_GOAL_MANAGER_END";

	public int activeMiniGoalCount = 3;
	private List<InGameAchievement> activeMiniGoals = new List<InGameAchievement>(3);
	private List<InGameAchievement> miniGoalsByDifficulty = new List<InGameAchievement>(150);
	private List<string> loadedMiniGoalIDs = new List<string>(3);

	public InGameAchievement[] GetActiveMiniGoals()
	{
		return activeMiniGoals.ToArray();
	}

	//Get rid of the old goal and returns a new one.
	public InGameAchievement SwapGoal(InGameAchievement currentGoal)
	{
		if (currentGoal == null)
		{
			Debug.LogError("InGameAchievementMiniGoalManager.SwapGoal(): Completed null mini goal");
		}
		else if (!activeMiniGoals.Contains(currentGoal))
		{
			Debug.LogError("InGameAchievementMiniGoalManager.SwapGoal(): Completed inactive mini goal. " + currentGoal.achievementID);
		}
		else
		{
			activeMiniGoals.Remove(currentGoal);
		}

		return PickNewMiniGoal();
	}

	//Picks the next mini goal in order
	private InGameAchievement PickNewMiniGoal()
	{
		if (miniGoalsByDifficulty.Count > 0)
		{
			return PickNewMiniGoal(miniGoalsByDifficulty[0]);
		}

		return null;
	}

	private InGameAchievement PickNewMiniGoal(InGameAchievement newGoal)
	{
		if (newGoal == null)
		{
			return null;
		}

		miniGoalsByDifficulty.Remove(newGoal);

		activeMiniGoals.Add(newGoal);
		newGoal.Activate();

		if (activeMiniGoals.Count > activeMiniGoalCount)
		{
			Debug.LogError("More mini goals active than activeMiniGoalCount: " + activeMiniGoalCount);
		}

		return newGoal;
	}

	private void PopulateMiniGoalSelectionList(InGameAchievement[] achievements)
	{
		miniGoalsByDifficulty.Clear();
		for (int i = 0; i < achievements.Length; i++)
		{
			if (achievements[i].achievementType == InGameAchievement.AchievementType.MiniGoal)
			{
				if (!achievements[i].IsComplete())
				{
					miniGoalsByDifficulty.Add(achievements[i]);
				}
			}
		}

		int randomOrder = Random.Range(0, int.MaxValue);
		miniGoalsByDifficulty.Sort((InGameAchievement achievement1, InGameAchievement achievement2) =>
		{
			int value = achievement1.miniGoalOrder.CompareTo(achievement2.miniGoalOrder);

			//Pick one at random if they are equal in order
			if (value == 0)
			{
				return (achievement1.GetHashCode() ^ randomOrder).CompareTo(achievement2.GetHashCode() ^ randomOrder);
			}

			return value;
		});
	}

	public void Initialise(InGameAchievement[] achievements)
	{
		PopulateMiniGoalSelectionList(achievements);

		RefreshMiniGoals();
	}

	public void Write(ref System.IO.BinaryWriter writer)
	{
		if (debugSave) { Debug.Log("InGameAchievementsMiniGoalManager.Save(): saving active goals"); }
		writer.Write(ID_ACTIVE_GOALS);
		writer.Write(activeMiniGoals.Count);
		for (int i = 0; i < activeMiniGoals.Count; i++)
		{
			writer.Write(activeMiniGoals[i].achievementID);
		}
		writer.Write(ID_MINI_GOAL_MANAGER_END);
	}

	public void PostLoad(InGameAchievement[] achievements)
	{
		//Done again, here, because loading of actual states
		//may prompt additional mini goal load. But we deactivate
		//first to put back on the list the full mini goals that
		//may have been there prior
		DeactivateActiveMiniGoals(false);

		PopulateMiniGoalSelectionList(achievements);

		for (int i = 0; i < loadedMiniGoalIDs.Count; i++)
		{
			InGameAchievement achievement = InGameAchievementManager.GetAchievement(loadedMiniGoalIDs[i]);
			if (achievement != null)
			{
				PickNewMiniGoal(achievement);
			}
		}

		for (int i = activeMiniGoals.Count; i < activeMiniGoalCount; i++)
		{
			PickNewMiniGoal();
		}
	}

	public void Read(ref BinaryReader reader)
	{
		//The goals picked before the load go back before the saved states are read, so that resetting them loses none of those
		DeactivateActiveMiniGoals(false);
		loadedMiniGoalIDs.Clear();

		bool reading = true;
		while (reading)
		{
			switch (reader.ReadString())
			{
				case (ID_ACTIVE_GOALS):
					{
						int active_goal_count = reader.ReadInt32();
						for (int i = 0; i < active_goal_count; i++)
						{
							loadedMiniGoalIDs.Add(reader.ReadString());
						}
					}
					break;
				case (ID_MINI_GOAL_MANAGER_END):
					reading = false;
					break;
			}
		}
	}

	public void DeactivateActiveMiniGoals(bool includingCompleted)
	{
		for (int i = 0; i < activeMiniGoals.Count; i++)
		{
			//Reset legacy effect
			activeMiniGoals[i].Reset(true, true);

			//Deactivate for actual use
			activeMiniGoals[i].Deactivate(includingCompleted);

			//Re-enqueue, provided it's not currently present in the enqueued list.
			if (!miniGoalsByDifficulty.Contains(activeMiniGoals[i]))
			{
				miniGoalsByDifficulty.Insert(0, activeMiniGoals[i]);
			}
		}

		activeMiniGoals.Clear();
	}

	public void RefreshMiniGoals()
	{
		DeactivateActiveMiniGoals(false);

		for (int i = activeMiniGoals.Count; i < activeMiniGoalCount; i++)
		{
			PickNewMiniGoal();
		}
	}
}
