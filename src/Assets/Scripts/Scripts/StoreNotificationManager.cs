/*
 * Builds two candidate lists of store items: items with a quantity of zero, sorted by cost, and
 * from those the unowned weapons. It then picks one at random to show through notificationManager,
 * but only while the player is on one of notificationMenus. CheckAffordableItems is skipped while
 * a notification is still on screen and otherwise acts on every third call. CoinsAdded offers only
 * guns the new coin total has just made affordable. NotificationShown drops the shown item so it
 * is not repeated until CoinsSpent or OnStoreDataLoaded rebuild the lists. The static methods use
 * the instance set in Awake and do nothing before it exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreNotificationManager : MonoBehaviour {

    private List<StoreItem> storeItems = new List<StoreItem>(100);
    private List<StoreItem> gunItems = new List<StoreItem>(20);
    private static StoreNotificationManager instance = null;
    /// <summary>
    /// Coin total recorded at the end of the last DisplayRandomItem call, or the value passed to
    /// CoinsSpent; gun checks use it as the lowest cost to consider.
    /// </summary>
    private int lastCheckedCoins = 0;

    public NotificationManager notificationManager;

    private UIMenuManager uiMenuManager;

    public UIMenu[] notificationMenus;

    private int checkCount = 0;

    /// <summary>
    /// Scratch lists are cleared and refilled on every check rather than reallocated.
    /// </summary>
    private List<StoreItem> scratchItems = new List<StoreItem>(10);
    private List<StoreItem> scratchRealWorldItems = new List<StoreItem>(10);
    
    // Use this for initialization
    void Awake () {
        uiMenuManager = UIMenuManager.GetInstance();
        instance = this;
    }

    void Start() {
        PopulateNotificationLists();
    }

    private void PopulateNotificationLists() {
        storeItems.Clear();
        gunItems.Clear();
        storeItems.AddRange(Store.GetStoreItems());
        // Ascending by cost.
        storeItems.Sort(delegate(StoreItem item1, StoreItem item2) {
            return item1.GetCost().CompareTo(item2.GetCost());
        });
        // Walks backwards so RemoveAt does not shift unvisited entries; items with any quantity
        // above zero are dropped.
        for (int s = storeItems.Count - 1; s >= 0; s--) {
            if (storeItems[s].GetQuantity() > 0) {
                storeItems.RemoveAt(s);
            }
        }
        for (int i = 0; i < storeItems.Count; i++) {
            if (storeItems[i].category == StoreItem.Category.Weapons && !storeItems[i].GetOwned() && storeItems[i].purchaseType != StoreItem.PurchaseType.Owned) {
                gunItems.Add(storeItems[i]);
            }
        }
    }

    private void CheckAffordableGuns() {
        DisplayRandomItem(gunItems, lastCheckedCoins);
    }

    public static void CheckAffordableItems() {
        if (instance == null) {
            return;
        }
        if (instance.notificationManager != null && instance.notificationManager.GetDisplayTimeLeft() > 0) {return;}

        instance.checkCount++;
        // Only calls 3, 6, 9 and so on reach the display step.
        if (instance.checkCount%3 != 0) {return;}

        // A minimum of 0 admits any in-game item the player can currently pay for.
        instance.DisplayRandomItem(instance.storeItems, 0);
    }

    public static void NotificationShown(StoreItem displayedItem) {
        if (instance == null) {
            return;
        }
        instance.gunItems.Remove(displayedItem);
        // Real-world-currency items stay in storeItems so they can be suggested again; gunItems
        // loses the item either way.
        if (displayedItem.currencyType == StoreItem.CurrencyType.InGame) {
            instance.storeItems.Remove(displayedItem);
        }
    }

    private bool CanNotify() {
        UIMenu currentMenu = uiMenuManager.GetCurrentMenu();
        for (int i = 0; i < notificationMenus.Length; i++) {
            if (notificationMenus[i] == currentMenu) {
                return true;
            }
        }
        return false;
    }

    private void DisplayRandomItem(List<StoreItem> items, int minCoins) {
        int coins = Wallet.GetCoins();
        // Coins are still recorded here so the next gun check measures from the current total.
        if (!CanNotify() || items.Count == 0) {
            lastCheckedCoins = coins;
            return;
        }
        scratchItems.Clear();
        scratchRealWorldItems.Clear();
        if (scratchItems.Count == 0) {
            for (int i = 0; i < items.Count; i++) {
                if (items[i].GetOwned()) {continue;}
                // Example: with lastCheckedCoins 90 and 120 coins now, a gun check admits in-game
                // guns costing 90 to 120.
                if (items[i].currencyType == StoreItem.CurrencyType.InGame && items[i].GetCost() <= coins && items[i].GetCost() >= minCoins && items[i].sharedQuantity == null) {
                    scratchItems.Add(items[i]);
                } else if (items[i].currencyType == StoreItem.CurrencyType.RealWorld) {
                    scratchRealWorldItems.Add(items[i]);
                }
            }
        }
        // Real-world items are a fallback only when nothing in-game qualifies, and only on roughly
        // one check in five.
        if (scratchRealWorldItems.Count > 0 && scratchItems.Count == 0 && Random.value < 0.2f) {
            scratchItems.AddRange(scratchRealWorldItems);
        }
        if (scratchItems.Count > 0) {
            int randomIndex = Random.Range(0, scratchItems.Count);
            notificationManager.ShowNotification(scratchItems[randomIndex]);
        }

        lastCheckedCoins = coins;
    }

    public void CoinsAdded(int coins) {
        CheckAffordableGuns();
    }

    public void CoinsSpent(int coins) {
        lastCheckedCoins = coins;
        PopulateNotificationLists();
    }

    public void OnStoreDataLoaded () {
        PopulateNotificationLists();
    }
}
