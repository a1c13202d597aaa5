/*
 * Runs the mini-goal screen. It lazily creates one goal item per itemPositions slot plus an XP
 * bar, then fills the items from the active mini goals. When the screen is shown unpaused, a
 * coroutine stamps each completed goal and awards its XP, then slides the completed items off. It
 * then moves the remaining items up into the freed slots, swaps in new goals, and finally
 * re-enables the buttons picked by SetActiveButtons. ShowMiniGoalsMain and ShowMiniGoalsInGame
 * choose the buttons and open the menu. The shuffle arrays are indexed per item, so
 * shuffleTransforms needs at least as many entries as itemPositions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InGameMiniGoalMenu : MonoBehaviour
{
	public Transform[] itemPositions;
	/// <summary>
	/// Filled once by InitialiseItems in itemPositions order; index i pairs with
	/// shuffleTransforms[i].
	/// </summary>
	private List<InGameMiniGoalMenuItem> menuItems = new List<InGameMiniGoalMenuItem>(3);
	public GameObject menuItemPrefab;

	private RankXPBar xpBar;
	public Transform xpBarPosition;
	public GameObject xpBarPrefab;

	public Transform[] shuffleTransforms;
	/// <summary>
	/// Resting local positions captured on first initialisation. They serve as the slots items
	/// return to and move between.
	/// </summary>
	private Vector3[] shufflePositions;
	
	public AudioSource audioNode;
	public AudioClip slideOnSound;
	public AudioClip slideOffSound;
	public AudioClip shuffleSound;
	public AudioClip goalsCompleteSound;
	
	/// <summary>
	/// Per-item scratch data for the shuffle animation, sized in Awake and rewritten on every
	/// completion sequence.
	/// </summary>
	private Vector3[] shuffleStartPoints;
	private Vector3[] shuffleTargets;
	private float[] shuffleStartDelays;

	public UIMenu miniGoalsMenu;
	public UIMenuManager menuManager;

	public UIElement uiElementBack;
	public UIElement uiElementMenu;
	public UIElement uiElementNext;
	public PauseGameControl pauseGameControl;
	public PromotionPopup promotionPopup;
	public RewardRoulette rewardRoulette;
	public MiniGoalsComplete miniGoalsCompletePopup;
	public AchievementCounter minigoalCounter;
	public NotificationManager notificationManager;
	
	/// <summary>
	/// The buttons picked by SetActiveButtons, which stay disabled until the sequence ends.
	/// </summary>
	private List<UIElement> activeUIElements = new List<UIElement>(3);
	private System.Action nextButtonCallback;

	private bool itemsInitialised = false;
	
	void Awake()
	{
		// Only sized here; the positions are read in InitialiseItems, before any shuffle has moved
		// the items.
		this.shufflePositions = new Vector3[this.shuffleTransforms.Length];
		this.shuffleTargets = new Vector3[shuffleTransforms.Length];
		this.shuffleStartPoints = new Vector3[shuffleTransforms.Length];
		this.shuffleStartDelays = new float[shuffleTransforms.Length];
	}
	
	public void OnAchievementDataLoaded ()
	{
		this.Initialise(GetActiveMiniGoals(), this.pauseGameControl.Paused);
	}
	
	private void InitialiseItems()
	{
		// Prefabs are instantiated only once; later Initialise calls just reset positions and
		// goals.
		if(itemsInitialised)
		{
			return;
		}
		
		for(int i = 0; i < this.shufflePositions.Length; i++)
		{
			this.shufflePositions[i] = this.shuffleTransforms[i].localPosition;
		}
		
		itemsInitialised = true;
		for(int i = 0; i < this.itemPositions.Length; i++)
		{
			GameObject newItem = GameObject.Instantiate(this.menuItemPrefab, this.itemPositions[i].position, this.itemPositions[i].rotation) as GameObject;
			newItem.transform.parent = this.itemPositions[i];
			this.menuItems.Add(newItem.GetComponent<InGameMiniGoalMenuItem>());
		}
		
		GameObject newXPBar = GameObject.Instantiate(this.xpBarPrefab, this.xpBarPosition.position, this.xpBarPosition.rotation) as GameObject;
		newXPBar.transform.parent = this.xpBarPosition;
		this.xpBar = newXPBar.GetComponent<RankXPBar>();
		this.xpBar.promotionPopup = this.promotionPopup;
		this.xpBar.rewardRoulette = this.rewardRoulette;
		this.xpBar.darkenAnimationNode = this.animation;
	}
	
	private void Initialise(InGameAchievement[] miniGoals, bool paused)
	{
		this.InitialiseItems();

		for(int i = 0; i < this.shufflePositions.Length; i++)
		{
			// Undoes any earlier shuffle so that item i sits in slot i again.
			this.shuffleTransforms[i].localPosition = this.shufflePositions[i];
		}

		for(int i = 0; i < this.menuItems.Count; i++)
		{
			if(miniGoals != null
			&& i < miniGoals.Length)
			{
				this.menuItems[i].SetCurrentGoal(miniGoals[i]);
				// When paused, completed goals show their medal already stamped; otherwise the
				// medal is reset so UpdateMenuItems can stamp it.
				if(paused && this.menuItems[i].IsComplete())
				{
					this.menuItems[i].SetMedalAchieved();
				}
				else
				{
					this.menuItems[i].ResetMedal();
				}
			}
			else
			{
				// Items beyond the number of goals are hidden, and all items are hidden when
				// miniGoals is null.
				this.menuItems[i].Hide();
			}
		}
	}
	
	public IEnumerator UpdateMenuItems(InGameAchievement[] miniGoals)
	{
		int completedCount = 0;
		for(int i = 0; i < this.menuItems.Count; i++)
		{
			if(!this.menuItems[i].HasGoal())
			{
				continue;
			}
			
			if(this.menuItems[i].IsComplete())
			{
				completedCount++;
			}
		}
		
		// With nothing completed, the else branch only re-enables the buttons.
		if(completedCount > 0)
		{
			float delay = 0.0f;
			this.notificationManager.storeItemNotification.Dismiss();
			// Waits at least 0.8 seconds or the notification's remaining time, then waits again
			// for any display time still left.
			yield return new WaitForSeconds(Mathf.Max(0.8f, this.notificationManager.GetDisplayTimeLeft()));
			yield return new WaitForSeconds(notificationManager.GetDisplayTimeLeft());
			for (int i = 0; i < this.menuItems.Count; i++)
			{
				if(!this.menuItems[i].HasGoal())
				{
					continue;
				}
				
				if(this.menuItems[i].IsComplete())
				{
					// Completed goals are handled one by one: stamp the medal, wait for the stamp,
					// add the XP, then wait until the XP bar has filled.
					yield return new WaitForSeconds(0.2f);
					int xpGain = this.menuItems[i].GetCurrentGoal().XPGain;
					delay = this.menuItems[i].StampMedal();
					this.minigoalCounter.OnMiniGoalCheckedOff();
					
					yield return new WaitForSeconds(delay);
					
					RankManager.AddXP(xpGain);
					yield return StartCoroutine(this.xpBar.FillBar());
				}
			}
			
			delay = 0.0f;
			for (int i = 0; i < this.menuItems.Count; i++)
			{
				if(!this.menuItems[i].HasGoal())
				{
					continue;
				}
				
				if(!this.menuItems[i].IsComplete())
				{
					continue;
				}

				// All completed items slide off together, and the wait is the longest slide time.
				delay = Mathf.Max(delay, this.menuItems[i].SlideOff());
			}

			if(delay > 0.0f)
			{
				if(this.slideOffSound != null)
				{
					this.audioNode.PlayOneShot(this.slideOffSound);
				}

				yield return new WaitForSeconds(delay);
			}

			delay = 0.0f;
			int activeGoalCount = 0;
			int inActiveGoalCount = 0;
			int shuffleCount = 0;
			// Example with three slots where item 1 is complete: item 0 stays in slot 0, item 1
			// jumps to slot 2 (3-1+0), and item 2 moves to slot 1. This sets shuffleCount to 1,
			// and each later mover is delayed 0.1 seconds more than the one before.
			for(int i = 0; i < this.menuItems.Count; i++)
			{
				if(this.menuItems[i].HasGoal() && !this.menuItems[i].IsComplete())
				{
					this.shuffleTargets[i] = this.shufflePositions[activeGoalCount];
					this.shuffleStartDelays[i] = shuffleCount*0.1f;
					this.shuffleStartPoints[i] = this.shuffleTransforms[i].localPosition;
					if(inActiveGoalCount > 0)
					{
						shuffleCount++;
					}
					
					activeGoalCount++;
				}
				else
				{
					// Inactive items fill the bottom slots in order. Hidden items also count as
					// inactive, so the clamp keeps the index inside the array.
					int index = Mathf.Clamp(this.shufflePositions.Length-completedCount+inActiveGoalCount, 0, this.shufflePositions.Length-1);
					this.shuffleTargets[i] = this.shufflePositions[index];
					this.shuffleStartDelays[i] = 0.0f;
					this.shuffleStartPoints[i] = this.shuffleTargets[i];
					inActiveGoalCount++;
				}
			}
			
			// The animation runs only if some active item comes after an inactive one.
			if(shuffleCount > 0)
			{
				if(this.shuffleSound != null)
				{
					this.audioNode.PlayOneShot(this.shuffleSound);
				}
				
				float shuffleStartTime = Time.time;
				bool shuffling = true;
				while(shuffling)
				{
					shuffling = false;
					for(int i = 0; i < this.menuItems.Count; i++)
					{
						float delayedTime = shuffleStartTime+this.shuffleStartDelays[i];
						// Each item's t rises from 0 to 1 over a third of a second after its own
						// delay and is eased by a sine curve. The loop ends once every item
						// reaches 1.
						float t = Mathf.Clamp((Time.time-delayedTime)*3.0f, 0.0f, 1.0f);
						t = Mathf.Sin(t*Mathf.PI*0.5f);
						if(t < 1.0f)
						{
							shuffling = true;
						}
						this.shuffleTransforms[i].localPosition = Vector3.Lerp(this.shuffleStartPoints[i], this.shuffleTargets[i], t);
					}

					yield return null;
				}
			}
			
			yield return new WaitForSeconds(0.2f);
			
			delay = 0.0f;
			bool goalsLeft = false;
			for(int i = 0; i < this.menuItems.Count; i++)
			{
				if(this.menuItems[i].HasGoal() && this.menuItems[i].IsComplete())
				{
					// Completed items receive new goals, and the wait is the longest swap time.
					// goalsLeft is checked after swapping, so it is false only if no item still
					// holds a goal.
					delay = Mathf.Max(delay, this.menuItems[i].SwapGoal());
				}
				
				if(this.menuItems[i].HasGoal())
				{
					goalsLeft = true;
				}
			}
			
			if(!goalsLeft)
			{
				this.audioNode.PlayOneShot(this.goalsCompleteSound);
				yield return StartCoroutine(this.miniGoalsCompletePopup.Show(RankManager.GetCurrentRank()));
			}
			SaveGameManager.Trigger(SaveGameManager.onRankIncreasedEvent, false);
			
			if(delay > 0.0f)
			{
				if(this.slideOnSound != null)
				{
					this.audioNode.PlayOneShot(this.slideOnSound);
				}

				yield return new WaitForSeconds(delay);
			}
			
			for(int i = 0; i < this.activeUIElements.Count; i++)
			{
				this.activeUIElements[i].Enable();
			}
		}
		else //No goals to complete on screen so reenable options.
		{
			for(int i = 0; i < this.activeUIElements.Count; i++)
			{
				this.activeUIElements[i].Enable(true);
			}
		}
	}

	InGameAchievement[] GetActiveMiniGoals()
	{
		return InGameAchievementManager.GetActiveMiniGoals();
	}
	
	public void OnTransitionOn()
	{
		InGameAchievement[] miniGoals = this.GetActiveMiniGoals();
		this.Initialise(miniGoals, this.pauseGameControl.Paused);

		// The sequence runs only when unpaused with goals. Otherwise the buttons are enabled at
		// once, and the complete popup shows when there are no goals.
		if(!this.pauseGameControl.Paused
		&& miniGoals != null
		&& miniGoals.Length > 0)
		{
			StartCoroutine(this.UpdateMenuItems(miniGoals));
		}
		else
		{
			if(miniGoals == null
			|| miniGoals.Length <= 0)
			{
				StartCoroutine(this.miniGoalsCompletePopup.Show(RankManager.GetCurrentRank()));
			}
			
			for(int i = 0; i < this.activeUIElements.Count; i++)
			{
				this.activeUIElements[i].Enable(true);
			}
		}
	}
	
	private void SetActiveButtons(bool backButton, bool menuButton, bool nextButton)
	{
		// All three buttons are disabled first; only the chosen ones are queued to be re-enabled
		// after the sequence.
		this.activeUIElements.Clear();
		this.uiElementBack.Disable(true);
		this.uiElementMenu.Disable(true);
		this.uiElementNext.Disable(true);
		if(backButton)
		{
			this.activeUIElements.Add(this.uiElementBack);
		}
		
		if(menuButton)
		{
			this.activeUIElements.Add(this.uiElementMenu);
		}
		
		if(nextButton)
		{
			this.activeUIElements.Add(this.uiElementNext);
		}
	}
	
	public void ShowMiniGoalsMain()
	{
		this.SetActiveButtons(true, false, false);
		this.menuManager.TransitionToMenu(this.miniGoalsMenu, UIMenuManager.TransitionType.Forward, 
			UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionBoth);
	}

	/// <summary>
	/// With no active goals the menu is not shown and the callback runs immediately; a null
	/// callback then means nothing happens.
	/// </summary>
	public void ShowMiniGoalsInGame(System.Action callback, bool backButton, bool menuButton, bool nextButton)
	{
		InGameAchievement[] miniGoals = this.GetActiveMiniGoals();
		if(miniGoals != null
		&& miniGoals.Length > 0)
		{
			this.nextButtonCallback = callback;
			this.SetActiveButtons(backButton, menuButton, nextButton);
			this.menuManager.TransitionToMenu(this.miniGoalsMenu, UIMenuManager.TransitionType.ForwardAlternative, 
				UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		}
		else if(callback != null)
		{
			callback();
		}
	}
	
	public void NextPressed()
	{
		// Calls the callback stored by the last ShowMiniGoalsInGame call that opened the menu.
		this.nextButtonCallback();
	}
}
