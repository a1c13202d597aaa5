/*
 * Shows a store item in a notification pop-up. ShowNotifcation fills the title, icon, prices and
 * category text, then restarts the animation. Pressed opens the store menu for the item's category
 * with that item. Dismiss skips the animation forward. Awake builds the category lookups that
 * Pressed depends on.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreItemNotificationUI : MonoBehaviour {

    public UIMenuManager uiMenuManager;
    public TextMesh uiTitle;
    public TextMesh uiCoinPrice;
    public TextMesh uiRealPrice;
    public Renderer uiIcon;

    public Animation animationNode;
    public float dismissAnimationeTime;
    
    private StoreItem notificationStoreItem;

    public UIMenu[] pushPauseMenus;
    public UIMenu pauseMenu;

    public UIMenu storeMainMenu;

    public CategoryMenuMap[] menuMapDef;

    public TextMesh description1;
    public TextMesh description2;
    public TextMesh description3;
    public CategoryDescriptionText[] descriptionsText;

    [System.Serializable]
    public class CategoryMenuMap
    {
        public StoreItem.Category category;
        public UIMenu menu;
        public StoreMenu scroller;
    }

    [System.Serializable]
    public class CategoryDescriptionText
    {
        public StoreItem.Category category;
        public string description1;
        public string description2;
        public string description3;
    }

    /// <summary>
    /// Filled in Awake from menuMapDef; listing the same category twice makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<StoreItem.Category, UIMenu> menuMap = new Dictionary<StoreItem.Category, UIMenu>(4);
    private Dictionary<StoreItem.Category, StoreMenu> scrollerMap = new Dictionary<StoreItem.Category, StoreMenu>(4);
    
    private string animationName = string.Empty;

    private void Awake() {
        for (int i = 0; i < menuMapDef.Length; i++) {
            menuMap.Add(menuMapDef[i].category, menuMapDef[i].menu);
            scrollerMap.Add(menuMapDef[i].category, menuMapDef[i].scroller);
        }
        // animationNode must have a default clip, because that clip's name is the key for every
        // AnimationState lookup.
        animationName = animationNode.clip.name;
    }

    /// <summary>
    /// Adds the time left in the current play to one full clip length per queued notification. For
    /// example, with a 3 s clip played for 1 s and countLeft 2, the result is 2 + 6 = 8 s.
    /// </summary>
    public float GetDisplayTimeLeft(int countLeft) {
        float displayTime = 0;
        AnimationState state = animationNode[animationName];
        if (state == null) {
            return 0;
        }
        if (animationNode.isPlaying) {
            displayTime += (state.length - state.time);
        }
        displayTime += countLeft * animationNode.clip.length;
        return displayTime;
    }

    public void ShowNotifcation(StoreItem storeItem) {

        StoreNotificationManager.NotificationShown(storeItem);

        notificationStoreItem = storeItem;
        uiTitle.text = storeItem.displayTitle;
        // Writes to sharedMaterial, so every renderer using that material shows the new icon.
        uiIcon.sharedMaterial.SetTexture("_MainTex", storeItem.Icon);
        uiCoinPrice.text = storeItem.GetCostText();
        uiRealPrice.text = storeItem.GetStoreCostText();
        // When several entries match the category, the last one wins; when none match, the
        // previous texts stay.
        for (int i = 0; i < descriptionsText.Length; i++) {
            if (descriptionsText[i].category == storeItem.category) {
                description1.text = descriptionsText[i].description1;
                description2.text = descriptionsText[i].description2;
                description3.text = descriptionsText[i].description3;
            }
        }
        animationNode.Play();
        // Rewinds to 0 so that a notification replayed mid-animation starts again from the
        // beginning.
        animationNode[animationName].time = 0;
    }

    public void Pressed() {
        if (menuMap.ContainsKey(notificationStoreItem.category)) {
            // Indexing scrollerMap directly works because both maps are filled from the same
            // entries.
            StoreMenu storeMenu = scrollerMap[notificationStoreItem.category];
            UIMenu lastMenu = uiMenuManager.GetCurrentMenu();
            bool wasInPause = false;
            for (int i = 0; i < pushPauseMenus.Length; i++) {
                if (pushPauseMenus[i] == lastMenu) {
                    wasInPause = true;
                    break;
                }
            }
            // If the current menu is one of pushPauseMenus, the pause menu is pushed first so the
            // store opens on top of it.
            if (wasInPause) {
                uiMenuManager.ShowMenu(pauseMenu, UIMenuManager.StackOptions.Push);
            }
            uiMenuManager.TransitionToMenu(storeMainMenu, 
                                           UIMenuManager.TransitionType.Forward, 
                                           UIMenuManager.StackOptions.Push,
                                           UIMenuManager.TransitionOptions.TransitionOffOnly);
            storeMenu.LoadMenuAsync(UIMenuManager.StackOptions.Push,
                                    UIMenuManager.TransitionOptions.TransitionOnOnly,
                                    notificationStoreItem);
            Dismiss();
        }
    }

    public void Dismiss()
    {
        // Moves the animation to at least dismissAnimationeTime and never moves it backward.
        animationNode[animationName].time = Mathf.Max(animationNode[animationName].time, dismissAnimationeTime);
    }

}
