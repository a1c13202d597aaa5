/*
 * Queues achievement, mini-goal and affordable-store-item notifications and shows them one at a
 * time through three popup UIs. ShowNotification sends an achievement to the mini-goal or
 * achievement queue according to its type, or enqueues a store item. Update dequeues the next item
 * whenever no popup animation is playing. The store queue is emptied when coins are spent, when
 * store data loads, or when ClearAffordableItems is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour
{
	public InGameAchievementNotificationUI achievementNotification;
	public StoreItemNotificationUI storeItemNotification;
	public InGameMiniGoalNotificationUI miniGoalNotification;
	
	/// <summary>
	/// 5 is only the starting capacity; the queues grow as needed.
	/// </summary>
	Queue<InGameAchievement> completedAchievements = new Queue<InGameAchievement>(5);
	Queue<InGameAchievement> completedMiniGoals = new Queue<InGameAchievement>(5);
	Queue<StoreItem> affordableStoreItems = new Queue<StoreItem>(5);

	void Start ()
	{
		Wallet.AddListener(gameObject);
	}

	public void ShowNotification( InGameAchievement achievement )
	{
		if(achievement.achievementType == InGameAchievement.AchievementType.MiniGoal)
		{
			completedMiniGoals.Enqueue(achievement);
		}
		else
		{
			completedAchievements.Enqueue(achievement);
		}
	}

	public void ShowNotification( StoreItem storeItem )
	{
		affordableStoreItems.Enqueue( storeItem );
	}

	public bool NotificationActive()
	{
		return achievementNotification.animationNode.isPlaying || miniGoalNotification.animationNode.isPlaying || storeItemNotification.animationNode.isPlaying;
	}

	/// <summary>
	/// Each UI estimates its own remaining time from the length of its queue, and the result is the
	/// sum across all three.
	/// </summary>
	public float GetDisplayTimeLeft ()
	{
		return achievementNotification.GetDisplayTimeLeft(completedAchievements.Count) + 
				storeItemNotification.GetDisplayTimeLeft(affordableStoreItems.Count) +
				miniGoalNotification.GetDisplayTimeLeft(completedMiniGoals.Count);
	}

	void Update ()
	{
		if ( completedAchievements.Count > 0 && !NotificationActive() )
		{
			achievementNotification.ShowAchievementPopup(completedAchievements.Dequeue());
		}
		// Because of the else-if, store items wait until the mini-goal queue is empty.
		if ( completedMiniGoals.Count > 0 && !NotificationActive() )
		{
			miniGoalNotification.ShowAchievementPopup(completedMiniGoals.Dequeue());
		}
		else if ( affordableStoreItems.Count > 0  && !NotificationActive() )
		{
			storeItemNotification.ShowNotifcation(affordableStoreItems.Dequeue());
		}
	}

	public void CoinsSpent ( int coins )
	{
		// Discards every queued store item, whatever the amount spent.
		affordableStoreItems.Clear();
	}
	
	void OnStoreDataLoaded()
	{
		affordableStoreItems.Clear();
	}
	
	public void ClearAffordableItems()
	{
		affordableStoreItems.Clear();
	}
}
