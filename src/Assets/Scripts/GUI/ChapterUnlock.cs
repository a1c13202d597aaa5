/*
 * Shows either a chapter's normal element or its locked element, depending on whether the
 * persistent level data reports the chapter unlocked. The check runs once, on the first Update
 * after each enable. Pressing the locked element moves the menus from the start screen to the
 * store, with a locked-chapter message on top. That message's callback then opens the store at the
 * chapter's unlock item.
 */
using UnityEngine;

public class ChapterUnlock : MonoBehaviour
{

	public int chapterIndex;

	private PersistantLevelDataManager levelData;
	private UIElement uiElement;
	/// <summary>
	/// Set in Awake and OnEnable; Update clears it and refreshes once, so the unlock check does not
	/// repeat every frame.
	/// </summary>
	private bool lockedStateDirty = true;
	public UIElement lockedUIElement;
	public UIMenu startScreenBackgroundMenu;
	public UIMenu storeMainMenu;
	public UIMenu lockedMessage;
	public MessageCallback lockedMessageCallBack;
	public UIMenu storeUnlockMenu;
	public StoreMenu storeMenuGenerator;
	private StoreItem storeItem;
	private UIMenuManager uiMenuManager;

	// Use this for initialization
	void Awake ()
	{
		uiElement = GetComponent<UIElement>();
		levelData = PersistantLevelDataManager.GetInstance();
		lockedStateDirty = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(lockedStateDirty)
		{
			lockedStateDirty = false;
			UpdateLockedState();
		}
	}

	void OnEnable()
	{
		lockedStateDirty = true;
	}

	public void UpdateLockedState()
	{
		if(levelData.ChapterUnlocked(chapterIndex))
		{
			uiElement.Enable();
			lockedUIElement.Disable();
		}
		else
		{
			uiElement.Disable();
			lockedUIElement.Enable();
		}
	}

	void Initialise()
	{
		// Both lookups are lazy and run at most once per instance; later presses reuse the cached
		// values.
		if(storeItem == null)
		{
			PersistantLevelDataManager levelDataManager = PersistantLevelDataManager.GetInstance();
			storeItem = levelDataManager.GetUnlockItemForChapter(chapterIndex);
		}
		if(uiMenuManager == null)
		{
			uiMenuManager    = UIMenuManager.GetInstance();
		}
	}

	public void PressedLocked()
	{
		Initialise();
		uiMenuManager.TransitionMenuBackground(startScreenBackgroundMenu.name, UIMenuManager.TransitionType.Back, UIMenuManager.TransitionOptions.TransitionBoth);
		uiMenuManager.TransitionToMenu(storeMainMenu, UIMenuManager.TransitionType.ForwardAlternative, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionOffOnly);
		uiMenuManager.TransitionToMenu(lockedMessage, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionOnOnly);
		lockedMessageCallBack.SetCallback(ProceedToStore);
	}
	/// <summary>
	/// storeItem is only assigned in Initialise, so this depends on PressedLocked having run first.
	/// </summary>
	public void ProceedToStore()
	{
		storeMenuGenerator.LoadMenuAsync(UIMenuManager.StackOptions.Pop, UIMenuManager.TransitionOptions.TransitionBoth, storeItem);
	}
}
