/*
 * Represents one store entry: its price, purchase type, stock count and an optional link to
 * Equipment. Awake picks the coin price for the content version and resets the count.
 * StartPurchase either spends coins or hands the purchase to the in-app vendor. PurchaseSuccessful
 * adds stock, then notifies listeners, analytics and the save system. The count can be held by
 * another item through sharedQuantity. Save/Load and Write/Read store the count and the equipped
 * state as tagged records that close with an end tag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class StoreItem : MonoBehaviour {
    /// <summary>
    /// Tags that mark each value in a saved record; Load and Read switch on them, and
    /// ID_STORE_ITEM_END closes one item's record.
    /// </summary>
    private const string ID_QUANTITY = "ID_QUANTITY";
    private const string ID_EQUIPPED = "ID_EQUIPPED";
    private const string ID_STORE_ITEM_END = "ID_STORE_ITEM_END";

    private bool testOffline = false;
    public bool testStoreItem = false;

    public StoreItem.CurrencyType currencyType;
    public StoreItem.PurchaseType purchaseType;
    public int cost;
    public int costPaidVersion;
    /// <summary>
    /// Price actually charged, chosen in Awake from cost or costPaidVersion; it is set only for
    /// InGame currency, so it stays 0 for RealWorld items.
    /// </summary>
    private int usedCost;

    public bool showConsumableQuantity = false;

    /// <summary>
    /// When set, every quantity read, write and change goes to this other item instead, so several
    /// entries share one count; the call recurses if that item is linked too.
    /// </summary>
    public StoreItem sharedQuantity;

    public StoreItem[] prerequisites;

    public enum CurrencyType {InGame, RealWorld};
    public enum PurchaseType {OnceOff, Consumable, Owned};

    public enum Category {All, Coins, Weapons, Supplies, Clothes};

    public string displayTitle;
    public string description1;
    public string description2;

    private bool saleItemValid = false;

    public string storeItemID = string.Empty;
    public int purchaseQuantity = 1;

    private string priceString = "Sorry, offline.";

    private Texture icon;
    public Material iconMaterial;
    public string currencySymbol = string.Empty;
    public string iconAsset = string.Empty;

    public Equipment equipment;

    public Category category = Category.Coins;

    private string notEnoughCoinsMenu = "NotEnoughCoins";

    public AudioClip purchaseSound;
    private AudioSource audioSource;

    private UIMenuManager uiManager;

    private InAppVendor inAppVendor;

    /// <summary>
    /// This item's own count, consulted by GetQuantity only when sharedQuantity is null.
    /// </summary>
    private int quantity = 0;

    /// <summary>
    /// Rebuilt in Awake; for example displayTitle "Ammo" with purchaseQuantity 10 gives "Ammo 10".
    /// </summary>
    private string analyticsEventDetailString = "Store Item";

    public string PriceString
    {
        get {return priceString;}
        set {priceString = value;}
    }

    public bool SaleItemValid {
        get {return saleItemValid;}
        set {saleItemValid = value;}
    }

    public void LoadIcon()
    {
        icon = Resources.Load("StoreIcons/" + iconAsset) as Texture;
    }

    /// <summary>
    /// Loads lazily; if Resources.Load finds nothing, icon stays null and each later read tries
    /// again.
    /// </summary>
    public Texture Icon
    {
        get {
            if (icon == null) {
                LoadIcon();
            }
            return icon;
        }
    }

    /// <summary>
    /// Met when every listed item has a positive count or is of type Owned; a null or empty array
    /// counts as met.
    /// </summary>
    public bool ArePrerequisitesMet() 
    {
        if (prerequisites == null) {return true;}
        if (prerequisites.Length == 0) {return true;}
        for (int i = 0; i < prerequisites.Length; i++) {
            if (prerequisites[i].GetQuantity() <= 0 && prerequisites[i].purchaseType != StoreItem.PurchaseType.Owned) {return false;}
        }
        return true;
    }

    public bool GetOwned() {
        return (GetQuantity() > 0 || purchaseType == PurchaseType.Owned);
    }

    public int GetQuantity() {
        if (sharedQuantity != null)
        {
            return sharedQuantity.GetQuantity();
        }
        return quantity;
    }

    /// <summary>
    /// Stores the value as given, without the clamp at zero that ChangeQuantityBy applies.
    /// </summary>
    public void SetQuantity(int newQuantity)
    {
        if (sharedQuantity != null)
        {
            sharedQuantity.SetQuantity(newQuantity);
        }
        else
        {
            quantity = newQuantity;
        }
    }

    public bool IsEquipped()
    {
        if (equipment == null)
        {
            return false;
        }
        return equipment.IsEquipped();
    }

    public void OnEquip()
    {

    }

    public void OnDequip()
    {

    }

    public void SetEquipped(bool equppied)
    {
        if (equipment == null)
        {
            return;
        }
        // Clearing equippedByDefault first lets a loaded equipped state take precedence over the
        // default; Dequip runs only when the item is currently equipped.
        equipment.equippedByDefault = false;
        if (equppied)
        {
            equipment.Equip(true);
        }
        else if (equipment.IsEquipped())
        {
            equipment.Dequip();
        }
    }

    /// <summary>
    /// ResetItem runs at the end of Awake, so any saved quantity must be loaded after Awake or it
    /// is wiped.
    /// </summary>
    void Awake() {
        if (equipment == null)
        {
            equipment = GetComponent<Equipment>();
        }

        if (audioSource == null)
        {
            audioSource = gameObject.GetComponentInParents<AudioSource>();
        }

        if (purchaseQuantity > 1) {
            analyticsEventDetailString = displayTitle + " " + purchaseQuantity.ToString();
        } else {
            analyticsEventDetailString = displayTitle;
        }

        if (currencyType == CurrencyType.InGame)
        {
            saleItemValid = true;
            // Full content charges costPaidVersion, other content charges cost.
            if (Contents.content == Content.Full) {
                usedCost = costPaidVersion;
            } else {
                usedCost = cost;
            }
        }

        ResetItem();
    }

    public int GetCost()
    {
        return usedCost;
    }

    void Start() {
        uiManager = UIMenuManager.GetInstance();
    }

    void OnEnable() {

    }

    public void Initialise(InAppVendor vendor) {
        inAppVendor = vendor;
    }

    /// <summary>
    /// Returns true only when the purchase completes within this call: coins were spent, or a
    /// RealWorld item was bought in the editor or with testOffline. When the request goes to the
    /// vendor, this returns false and leaves the count unchanged.
    /// </summary>
    public bool StartPurchase() {
        bool isPurchased = false;
        if (currencyType == CurrencyType.InGame) {
            isPurchased = Wallet.SpendCoins(usedCost);
            if (!isPurchased) {
                // Runs when SpendCoins reports that the wallet cannot cover usedCost.
                uiManager.TransitionToMenu(notEnoughCoinsMenu, 
                                       UIMenuManager.TransitionType.Back,
                                       UIMenuManager.StackOptions.Push,
                                       UIMenuManager.TransitionOptions.TransitionBoth);
            }
        } else if (currencyType == CurrencyType.RealWorld) {
            // In the editor or with testOffline, a RealWorld purchase succeeds at once without
            // contacting the vendor.
            if (testOffline || Application.isEditor) {isPurchased = true;}
            else if (saleItemValid) {
                TriggerAnalyticsEvent("Attempt_Event", "Attempt: Purchase");
                // inAppVendor is only set by Initialise, which must run before this path is
                // reached.
                inAppVendor.PurchaseProduct(storeItemID, purchaseQuantity);
            } else {
                TriggerAnalyticsEvent("Failure_Event", "Failure: Purchase");
            }
        }

        if (isPurchased) {PurchaseSuccessful(purchaseQuantity);}

        return isPurchased;
    }

    /// <summary>
    /// Consumables can always be bought; other types only while this item's own quantity field is
    /// zero or less.
    /// </summary>
    public bool CanPurchase()
    {
        return purchaseType == PurchaseType.Consumable || quantity <= 0;
    }

    public void Selected() {
        if (!CanPurchase())
        {
            // Components on this GameObject receive OnStoreItemSelected instead of a purchase
            // starting.
            SendMessage("OnStoreItemSelected", this, SendMessageOptions.DontRequireReceiver);
            return;
        }
        StartPurchase();
    }

    /// <summary>
    /// Clamps at zero: a count of 1 changed by -3 becomes -2, then 0.
    /// </summary>
    private void ChangeQuantityBy(int additionQuantity)
    {
        if (sharedQuantity != null) {
            sharedQuantity.ChangeQuantityBy(additionQuantity);
        } else {
            quantity += additionQuantity;
            quantity = Mathf.Max(0, quantity);
        }
    }

    /// <summary>
    /// Adds purchaseQuantity like a purchase but plays no sound and sends no achievement, analytics
    /// or OnStoreItemPurchased message; prerequisites and the save trigger still fire.
    /// </summary>
    public void Gift() {
        ChangeQuantityBy(purchaseQuantity);

        if (prerequisites != null) {
            for (int i = 0; i < prerequisites.Length; i++) {
                prerequisites[i].SendMessage("OnUpgrade", this, SendMessageOptions.DontRequireReceiver);
            }
        }
        SaveGameManager.Trigger(SaveGameManager.onStoreItemPurchasedEvent);
    }

    public void PurchaseSuccessful(int purchasedQuantity) {
        ChangeQuantityBy(purchasedQuantity);
        if (audioSource != null)
        {
            audioSource.PlayOneShot(purchaseSound);
        }
        InGameAchievementManager.ReportAchievement("armory_purchase", 1);
        TriggerAnalyticsEvent("Success_Event", "Success: Purchase");

        SendMessage("OnStoreItemPurchased", this, SendMessageOptions.DontRequireReceiver);

        if (prerequisites != null) {
            for (int i = 0; i < prerequisites.Length; i++) {
                // Each prerequisite receives OnUpgrade with this item as the argument.
                prerequisites[i].SendMessage("OnUpgrade", this, SendMessageOptions.DontRequireReceiver);
            }
        }

        SaveGameManager.Trigger(SaveGameManager.onStoreItemPurchasedEvent);
    }

    public void PurchaseRefunded(int refundQuantity) {
        // Removes one unit; refundQuantity is only forwarded in the OnStoreItemRefunded message.
        ChangeQuantityBy(-1);
        SendMessage("OnStoreItemRefunded", refundQuantity, SendMessageOptions.DontRequireReceiver);

        SaveGameManager.Trigger(SaveGameManager.onStoreItemPurchasedEvent);
    }

    public void PurchasesFailed(int quantity) {

    }

    public void InAppPurchasesAvailable(bool available) 
    {

    }

    /// <summary>
    /// Zeroes this item's own field even when a shared item holds the count. Owned items then get
    /// purchaseQuantity added, which goes to the shared item when one is linked.
    /// </summary>
    public void ResetItem() {
        quantity = 0;
        if (purchaseType == PurchaseType.Owned) {
            ChangeQuantityBy(purchaseQuantity);
        }
    }

    public string GetCostText()
    {
        // Only InGame items show a coin price; RealWorld items return an empty string here.
        if (currencyType == CurrencyType.InGame) {
            return "r" + usedCost.ToString();
        }
        return string.Empty;
    }

    public string GetStoreCostText()
    {
        // Empty once a OnceOff item is held, for Owned items, and for InGame items; a RealWorld
        // item shows currencySymbol followed by priceString.
        if ((purchaseType == PurchaseType.OnceOff && GetQuantity() > 0) || purchaseType == PurchaseType.Owned) {
            return string.Empty;
        }
        if (currencyType == CurrencyType.RealWorld) {
            return currencySymbol + priceString;
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses stock when the item's own count is positive. Otherwise it tries StartPurchase, and a
    /// purchase that completes at once is drawn down by one. With purchaseQuantity 5 and a count of
    /// 0, the purchase adds 5 and the use leaves 4.
    /// </summary>
    public bool UseItem()
    {
        bool usedItem = false;
        if (quantity > 0) {
            usedItem = true;
        } else {
            if (StartPurchase()) {
                usedItem = true;
            }
        }
        
        if (usedItem) {
            ChangeQuantityBy(-1);
        }
        return usedItem;
    }

    /// <summary>
    /// Appends five strings: a tag, the count, a tag, "True" or "False", and the end tag;
    /// bool.Parse in Load accepts that text.
    /// </summary>
    public void Save(ref List<string> saveList)
    {
        saveList.Add(ID_QUANTITY);
        saveList.Add(GetQuantity().ToString());
        saveList.Add(ID_EQUIPPED);
        saveList.Add(IsEquipped().ToString());
        saveList.Add(ID_STORE_ITEM_END);
    }

    /// <summary>
    /// index must point into this item's record. Tag and value pairs are applied until the end tag,
    /// and index is left on that tag. Strings that match no tag are skipped one at a time.
    /// </summary>
    public void Load(ref int index, string[] elements)
    {
        while (index < elements.Length) {
            switch (elements[index]) {
            case ID_QUANTITY:
                index++;
                SetQuantity(int.Parse(elements[index]));
                break;
            case ID_EQUIPPED:
                index++;
                SetEquipped(bool.Parse(elements[index]));
                break;
            case ID_STORE_ITEM_END:
                return;
            }
            index++;
        }
    }


    /// <summary>
    /// Binary form of Save; BinaryWriter length-prefixes each tag string so that ReadString can
    /// recover it.
    /// </summary>
    public void Write(ref BinaryWriter writer)
    {
        writer.Write(ID_QUANTITY);
        writer.Write(GetQuantity());
        writer.Write(ID_EQUIPPED);
        writer.Write(IsEquipped());
        writer.Write(ID_STORE_ITEM_END);
    }

    /// <summary>
    /// Static so that a record can be consumed with a null storeItem, which keeps the reader
    /// positioned for the data that follows.
    /// </summary>
    public static void Read(StoreItem storeItem, ref BinaryReader reader)
    {
        while (true) {
            string readId = reader.ReadString();
            switch (readId) {
            case ID_QUANTITY:
                int quantity = reader.ReadInt32();
                if (storeItem != null) {storeItem.SetQuantity(quantity);}
                break;
            case ID_EQUIPPED:
                bool isEquipped = reader.ReadBoolean();
                if (storeItem != null) {storeItem.SetEquipped(isEquipped);}
                break;
            case ID_STORE_ITEM_END:
                return;
            }
        }
    }

    public void OnEquip(Equipment equipment)
    {

    }

    public string GetAnalyticsEventDetailString() {
        return analyticsEventDetailString;
    }

    public void TriggerAnalyticsEvent(string eventName, string eventDetail) {
        string currency;
        string phase;
        // Phase is "In Game" only during a mission. Currency is "Paid" for RealWorld items and
        // "Achieve" otherwise.
        if (AnalyticsGamePhase.GetCurrentPhase() == AnalyticsGamePhase.GamePhase.On_Mission)  {
            phase = "In Game";
        } else {
            phase = "In Menu";
        }
        if (currencyType == CurrencyType.RealWorld) {
            currency = "Paid";
        } else {
            currency = "Achieve";
        }
        AnalyticsManager.OnStoreItemEvent(eventName, GetAnalyticsEventDetailString(), eventDetail, AnalyticsHelper.GetCustomStoreItemParameters(currency, category.ToString(), phase));
    }
}
