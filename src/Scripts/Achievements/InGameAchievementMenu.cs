/*
 * Builds a scrollable list of achievement menu items from the achievements that
 * InGameAchievementManager returns, keeping only those whose category and type match this menu's
 * filters. Initialise fetches the achievements once and starts the Generate coroutine, which
 * instantiates one item per frame under achievementItemParent at positions stepped by itemSpacing.
 * The completed, reset and data-loaded handlers refresh every created item, but only after
 * initialisation has happened. FreeMenu stops generation, destroys the items and clears the flag
 * so a later Initialise fetches and builds the list again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameAchievementMenu : MonoBehaviour
{
		/// <summary>
		/// Pairs an achievement difficulty with the texture shown for it.
		/// </summary>
		[System.Serializable]
		public struct AchievementIcon
		{
				public InGameAchievement.AchievementDifficulty difficulty;
				public Texture icon;		
		}

		public GameObject achievementMenuItem;
		public Vector3 startPosition = Vector3.zero;
		/// <summary>
		/// Added once per displayed item, so with spacing (0,-50,0) the third displayed item sits
		/// at startPosition + (0,-100,0); skipped achievements take no slot.
		/// </summary>
		public Vector3 itemSpacing = Vector3.zero;
		public InGameAchievement.AchievementCategory displayCategory = InGameAchievement.AchievementCategory.All;
		public InGameAchievement.AchievementType displayType = InGameAchievement.AchievementType.BigAchievement;

		private InGameAchievement[] achievements; //All Achievemnets
		private List<InGameAchievementMenuItem> achievementItems;

		public Transform achievementItemParent;
		public UIDragScroll scroller;		
		public bool startActive = false;

		/// <summary>
		/// Guards Initialise so the fetch and generation run once until FreeMenu clears it.
		/// </summary>
		private bool initialised = false;
		
		private void Initialise ()
		{
				if(initialised)
				{
						return;
				}
				
				// The flag is set before the null check, so a null achievement array is not
				// fetched again until FreeMenu, and achievementItems then stays null, which
				// UpdateAchievementItems checks for.
				initialised = true;
				achievements = InGameAchievementManager.GetAchievements ();
				if(achievements == null)
				{
						return;
				}
				achievementItems = new List<InGameAchievementMenuItem> (achievements.Length);
				StartCoroutine(Generate());
		}	

		/// <summary>
		/// Spreads creation over frames, one item per yield; each item starts active only if the
		/// scroller's GameObject is active, and the scroll limit is recomputed after each item so
		/// scrolling covers the items built so far.
		/// </summary>
		IEnumerator Generate()
		{
				Vector3 position = startPosition;
				for (int i = 0; i < achievements.Length; i++) 
				{
						if(this.DisplayAchievementInThisMenu(achievements[i]))
						{
								GenerateAchievementItem (position, achievements[i], scroller.gameObject.active);
								position += itemSpacing;
								scroller.GenerateScrollLimit();
								yield return null;
						}
				}
		}

		private bool DisplayAchievementInThisMenu(InGameAchievement achievement)
		{
				// Both tests must pass; in each, All on the menu side or on the achievement side
				// matches anything, otherwise the values must be equal.
				return ((displayCategory == InGameAchievement.AchievementCategory.All || achievement.category == InGameAchievement.AchievementCategory.All || achievement.category == displayCategory)
						&& (displayType == InGameAchievement.AchievementType.All || achievement.achievementType == InGameAchievement.AchievementType.All || achievement.achievementType == displayType));
		}
		
		private void GenerateAchievementItems() //Creates menu items
		{
				Vector3 position = startPosition;
				for (int i = 0; i < achievements.Length; i++)
				{
						if(this.DisplayAchievementInThisMenu(achievements[i]))
						{
								GenerateAchievementItem (position, achievements[i], startActive);
								position += itemSpacing;
						}
				}
		}

	private void GenerateAchievementItem (Vector3 localPosition, InGameAchievement achievement, bool active) 
		{
				// Spawned at the parent's world position and rotation; its real placement comes
				// from the local position handed to the item's Initialise.
				GameObject newItem = GameObject.Instantiate(achievementMenuItem, achievementItemParent.position, achievementItemParent.rotation) as GameObject;
				newItem.transform.parent = achievementItemParent;
				InGameAchievementMenuItem newItemScript = newItem.GetComponent<InGameAchievementMenuItem>();
				newItemScript.Initialise (achievement, localPosition);
				// The active state is applied after the item has been initialised.
				newItem.SetActiveRecursivelyNoAlloc (active);
				achievementItems.Add (newItemScript);
		}

		private void UpdateAchievementItems ()
		{
				Initialise();
				// Null when the achievement fetch returned nothing; empty while Generate has not
				// yet produced an item.
				if(achievementItems == null || achievementItems.Count == 0)
				{
						return;
				}
				
				for(int i = 0; i < achievementItems.Count; i++)
				{
						achievementItems[i].UpdateAchievement ();
				}
		}

		public void OnAchievementCompleted ()
		{
			if(initialised)
			{
				UpdateAchievementItems ();				
			}
		}
	
		public void OnAchievementsReset () 
		{
			if(initialised)
			{
				UpdateAchievementItems ();				
			}
		}
		
		public void OnAchievementDataLoaded () 
		{
			if(initialised)
			{
				UpdateAchievementItems ();				
			}
		}
		
		public void FreeMenu ()
		{
				// Stopping the coroutine first keeps Generate from adding items while the list is
				// being destroyed and cleared.
				this.StopAllCoroutines();
				initialised = false;
				for(int i = 0; i < achievementItems.Count; i++)
				{	
						// Detaching first removes the item from the parent's children before it is
						// destroyed.
						achievementItems[i].transform.parent = null;
						DestroyImmediate(achievementItems[i].gameObject);				
				}
				achievementItems.Clear();			
		}
}
