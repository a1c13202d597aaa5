/*
 * Shows a mode-select button as unlocked once a kill counter reaches the threshold in unlockKills,
 * or once the unlock store item is owned; otherwise it shows the kills still needed. Awake and
 * OnEnable only set a dirty flag. The next Update clears it and rebuilds the button once through
 * UpdateButton. Initialise fetches the store item and menu manager on first use. UpdateButton and
 * PressedLocked call it, which ProceedToStore relies on for storeItem.
 */
using UnityEngine;

/// <summary>
/// Normally used on the Unlockable mode select button
/// It tells you how many kills you have currently and how many you need to make to unlock the mode
/// </summary>
public class ModeSelectUnlockItem : MonoBehaviour
{
    /// <summary>
    /// Each value is a kill threshold; Max is an alias for Survival's 1000.
    /// </summary>
    public enum UnlockModeKills
    {
        Timebomb = 250,
        Arcade = 500,
        Survival = 1000,

        Max = Survival
    }
    public TextMesh unlockText;
    public Renderer scoreText;
    public UIElement uiElement;
    public UIElement lockedUIIElement;
    public StatCounter bodyCounter;
    public int achievementValue;

    public UnlockModeKills unlockKills = UnlockModeKills.Timebomb;
    public string unlockModeItem = "unlock_modes";

    private UIMenuManager uiMenuManager;

    public StoreMenu storeMenuGenerator;

    private StoreItem storeItem;


    public UIMenu startScreenBackgroundMenu;
    public UIMenu storeMainMenu;
    public UIMenu storeUnlockMenu;
    public UIMenu lockedMessage;

    private bool lockedStateDirty = true;

    void Awake()
    {
        lockedStateDirty = true;
    }

    void Initialise()
    {
        if (storeItem == null)
        {
            storeItem = Store.GetStoreItem(unlockModeItem);
        }

        if (uiMenuManager == null)
            uiMenuManager = UIMenuManager.GetInstance();
    }

    void UpdateButton()
    {
        Initialise();

        int kills = bodyCounter.Count;

        // For example, Arcade (500) with 430 kills gives 70, which is displayed as "70 kills to
        // unlock".
        int killsToGo = (int)unlockKills - kills;

        if (killsToGo <= 0 || storeItem.GetOwned())
        {
            unlockText.text = string.Empty;
            scoreText.enabled = true;

            unlockText.renderer.enabled = false;
            uiElement.Enable();
            lockedUIIElement.Disable();

            // Reports the achievement every time an unlocked refresh runs, not just the first
            // time.
            InGameAchievementManager.ReportAchievement("mode_mad", achievementValue);
        }
        else
        {
            // The custom format adds group separators, so 1000 becomes "1,000".
            string killsStr = killsToGo.ToString("###,###");

            if (killsToGo == 1)
            {
                killsStr += " kill";
            }
            else
            {
                killsStr += " kills";
            }

            killsStr += " to unlock";

            unlockText.text = killsStr;
            unlockText.renderer.enabled = true;

            scoreText.enabled = false;

            uiElement.Disable();
            lockedUIIElement.Enable();
        }
    }

    void Update()
    {
        if(lockedStateDirty)
        {
            lockedStateDirty = false;
            UpdateButton();
        }
    }

    void OnEnable()
    {
        lockedStateDirty = true;
    }

    void PressedLocked()
    {
        Initialise();

        // Moves the background back to the start screen. It then pushes the store main menu
        // off-only and pushes the locked message on over it.
        uiMenuManager.TransitionMenuBackground(startScreenBackgroundMenu.name, UIMenuManager.TransitionType.Back, UIMenuManager.TransitionOptions.TransitionBoth);
        uiMenuManager.TransitionToMenu(storeMainMenu, UIMenuManager.TransitionType.Back, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionOffOnly);
        uiMenuManager.TransitionToMenu(lockedMessage, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionOnOnly);
    }

    void ProceedToStore()
    {
        storeMenuGenerator.LoadMenuAsync(UIMenuManager.StackOptions.Pop, UIMenuManager.TransitionOptions.TransitionBoth, storeItem);
    }
}
