/*
 * Drives one level-select entry. It shows either the normal or the locked element depending on
 * whether the stored level data reports `levelIndex` as unlocked. It launches the level or its
 * chapter through the end-screen scene transition. For a locked level it leads the player to the
 * store item that unlocks the chapter. The locked display is refreshed lazily: Awake, OnEnable and
 * the LockedStateDirty setter only raise a flag, and the next Update does the work once.
 */
using UnityEngine;

public class LevelLauncher : MonoBehaviour {
	public int levelIndex;
	
	private PersistantLevelDataManager levelData;
	
	public UIElement uiElement;
	public UIElement lockedUIElement;
	
	public UIMenuManager uiMenuManager;
	
	public UIMenu startScreenBackgroundMenu;
	public UIMenu storeMainMenu;
	
	public UIMenu lockedMessage;
	public MessageCallback lockedMessageCallBack;
	public UIMenu storeUnlockMenu;
	public StoreMenu storeMenuGenerator;
	
	private StoreItem storeItem;
	
	private bool lockedStateDirty = true;
	
	private void LaunchLevelByChapter(int chapter) {
		uiMenuManager.ClearMenuStack(true);
		
		EndScreenSceneTransition transition = MissionControl.GetInstance().GetComponent<EndScreenSceneTransition>();
		
		// Takes the first entry of the chapter's level list, so the chapter must contain at least
		// one level.
		int firstLevelOfChapter = levelData.GetChapterLevelIndices(chapter)[0];
		
		// If we're trying to load outside levels into a non material game. Load the first level instead. 
		if(firstLevelOfChapter >= Application.levelCount) {
			firstLevelOfChapter = 0;
		}
		
		// Only the chapter path records the initial level with GameModeManager. LaunchLevel does
		// not.
		GameModeManager.SetInitialLevel(firstLevelOfChapter);
		transition.StartTransitionToScene(firstLevelOfChapter);
	}
	
	private void LaunchLevel() {
		uiMenuManager.ClearMenuStack(true);
		
		EndScreenSceneTransition transition = MissionControl.GetInstance().GetComponent<EndScreenSceneTransition>();
		
		// If we're trying to load outside levels into a non material game. Load the first level instead. 
		if(levelIndex >= Application.levelCount) {
			// The fallback overwrites the `levelIndex` field itself, so later unlock checks on
			// this object use level 0.
			levelIndex = 0;
		}
		transition.StartTransitionToScene(levelIndex);
	}
	
	public bool LockedStateDirty {
		set {
			lockedStateDirty = value;
		}
	}
	
	/// <summary>
	/// When false, UpdateLockedState leaves both elements as they are.
	/// </summary>
	public bool updateLockedState = true;
	
	void Awake() {
		levelData = PersistantLevelDataManager.GetInstance();
		lockedStateDirty = true;
	}
	
	void Update() {
		if(lockedStateDirty) {
			// The flag is cleared before the refresh, so one dirty mark causes exactly one update.
			lockedStateDirty = false;
			UpdateLockedState();
		}
	}
	
	void OnEnable() {
		lockedStateDirty = true;
	}
	
	public void UpdateLockedState() {
		if(!updateLockedState){
			return;	
		}
		
		if(levelData.LevelUnlocked(levelIndex)) {
			uiElement.Enable();
			lockedUIElement.Disable();
		}else{
			uiElement.Disable();
			lockedUIElement.Enable();
		}
	}
	
	
	#region Locked Messages
		/// <summary>
		/// Both lookups are cached once made. The store item is the unlock item for the chapter
		/// that contains `levelIndex`.
		/// </summary>
		private void InitialiseLocked() {
			if(storeItem == null) {
				storeItem = levelData.GetUnlockItemForChapter(levelData.GetChapterIndex(levelIndex));
			}
			
			if(uiMenuManager == null) {
				uiMenuManager = UIMenuManager.GetInstance();
			}
		}
		
		private void PressedLocked() {
			InitialiseLocked();
			
			// Moves the start-screen background back. It then pushes the store main menu, which
			// only transitions off, under the locked message, which only transitions on, and
			// finally points the message's callback at ProceedToStore.
			uiMenuManager.TransitionMenuBackground(startScreenBackgroundMenu.name,
						UIMenuManager.TransitionType.Back,
						UIMenuManager.TransitionOptions.TransitionBoth);
			uiMenuManager.TransitionToMenu(
					storeMainMenu,
					UIMenuManager.TransitionType.ForwardAlternative,
					UIMenuManager.StackOptions.Push,
					UIMenuManager.TransitionOptions.TransitionOffOnly);
					
			uiMenuManager.TransitionToMenu(
					lockedMessage,
					UIMenuManager.TransitionType.Forward,
					UIMenuManager.StackOptions.Push,
					UIMenuManager.TransitionOptions.TransitionOnOnly);
			
			lockedMessageCallBack.SetCallback(ProceedToStore);
		}
		
		/// <summary>
		/// Relies on PressedLocked having cached `storeItem` first. It pops the message and
		/// asynchronously loads the store page for that item.
		/// </summary>
		public void ProceedToStore() {
			storeMenuGenerator.LoadMenuAsync(
				UIMenuManager.StackOptions.Pop,
				UIMenuManager.TransitionOptions.TransitionBoth,
				storeItem
			);
		}
		
	#endregion
}
