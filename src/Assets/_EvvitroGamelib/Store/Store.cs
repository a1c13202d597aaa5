/*
 * Keeps the one active store: it gathers the StoreItem components under its GameObject, indexes
 * them by storeItemID, and serves static lookups, ownership checks and purchases. Awake builds the
 * sorted item array and the map, and it creates the in-app vendor before any item is initialised.
 * Start wires the UI pieces, registers Load and Save with SaveGameManager events, and asks the
 * vendor for product data. Wallet and item state go into one tagged, checksummed file, which Load
 * reads back. The public Vendor methods pass purchase, refund, failure and restore results on to
 * the items, the UI and the listener GameObjects, which are told by SendMessage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Utility;

public class Store : MonoBehaviour 
{
	/// <summary>
	/// These are the names of the methods that listeners receive through SendMessage. The first is
	/// sent after a save file is read, and the second after product data or a purchase result
	/// arrives.
	/// </summary>
	private const string storeDataLoadedMessage = "OnStoreDataLoaded";
	private const string storeVendorItemDataRecievedMessage = "OnVendorStoreItemDataReceived";

	/// <summary>
	/// These tags precede each record in the save stream and are matched by Load's switch. Changing
	/// one makes records in existing save files stop matching.
	/// </summary>
	private const string ID_STORE_ITEM_ID = "ID_STORE_ITEM_ID";
	private const string ID_WALLET = "ID_WALLET";
	private const string ID_STORE_END = "ID_STORE_END";
	
	/// <summary>
	/// Global messages are fired to these GameObjects when events occur.
	/// </summary>
	List<GameObject> storeDataLoadedListeners = new List<GameObject>(10);
	
	/// <summary>
	/// The store item resources. These resources are located as children
	/// of this GameObject. Each containing a pointer to another Resource
	/// (unless they are base resources) for double entry accounting and
	/// information on game effects when the player uses them.
	/// </summary>
	private StoreItem[] storeItems;
	
	/// <summary>
	/// A faster method to find resources on demand by id.
	/// </summary>
	Dictionary<string, StoreItem> storeItemMap;
	
	/// <summary>
	/// Created in InitialiseVendor during Awake. A duplicate Store that destroys itself never
	/// creates one, so OnDestroy and OnApplicationQuit check for null.
	/// </summary>
	private InAppVendor inAppVendor;
	
    /// <summary>
    /// The first Store to run Awake claims this slot, and later ones disable and destroy
    /// themselves. While it is null, every static method returns a default value.
    /// </summary>
    private static Store storeManagerInstance = null;
	
	string saveFileName = "store.save";
	/// <summary>
	/// Only acted on in the editor, where Start asks SaveGameManager to run DeleteSaveData.
	/// </summary>
	public bool deleteStoreDataOnLaunch;
	
	/// <summary>
	/// When set, GetItemOwned reports every item as owned whatever its quantity. GetItemQuantity is
	/// unaffected.
	/// </summary>
	public bool unlockAll = false;
	
	public string purchaseFailedMessageMenuName = "InAppPurchaseFailedMessage";
	public string iTunesConnectionMessageMenuName = "iTunesConnectionMessage";
	
	UIMenuManager uiMenuManager;
	/// <summary>
	/// These layer indices are looked up in Start, and the input-blocking collider is moved between
	/// them during a purchase.
	/// </summary>
	int uiDisabledLayerIndex;
	int uiLayerIndex;
    SlideOnOff iAPDarken;
    Collider blockInput;
	
	public static bool InstanceExists()
    {
        return storeManagerInstance != null;
    }
    
    /// <summary>
    /// Does nothing before a Store has run Awake, so a listener added that early is not kept. A
    /// GameObject that is already in the list is warned about and not added again.
    /// </summary>
    public static void AddStoreLoadedListener(GameObject newListener)
    {
        if (storeManagerInstance == null)
            return;

        if (storeManagerInstance.storeDataLoadedListeners.Contains(newListener))
        {
            Debug.LogWarning("Store.AddStoreLoadedListener() same object added twice. Most likely from two seperate components");
            return;
        }
        storeManagerInstance.storeDataLoadedListeners.Add(newListener);
    }
    
    public static void RemoveStoreLoadedListener(GameObject oldListener)
    {
        if (storeManagerInstance == null)
            return;
        
        storeManagerInstance.storeDataLoadedListeners.Remove(oldListener);
    }
	
	/// <summary>
	/// Example: with unlockAll off and a quantity of 2, this returns true. An unknown ID makes
	/// GetItemQuantity log an error and return 0, so the result is false.
	/// </summary>
	public static bool GetItemOwned(string itemId)
	{
		if (storeManagerInstance == null)
			return false;
		
		if (storeManagerInstance.unlockAll == true)
			return true;
		
		return (Store.GetItemQuantity(itemId) > 0);
	}
	
	/// <summary>
	/// An unknown ID logs an error and counts as zero instead of throwing from the dictionary.
	/// </summary>
	public static int GetItemQuantity(string itemId)
	{
		if (storeManagerInstance == null)
			return 0;
		
		if (storeManagerInstance.storeItemMap.ContainsKey(itemId) == false)
		{
			Debug.LogError("Store.GetItemQuantity(): Item is not in the store, possible wrong ID defined. ID: " + itemId);
			return 0;
		}
		
		return (storeManagerInstance.storeItemMap[itemId].GetQuantity());
	}
	
	/// <summary>
	/// Returns the store item with the given ID.
	/// </summary>
	/// <returns>The store item.</returns>
	/// <param name="itemId">Item identifier.</param>
	public static StoreItem GetStoreItem(string itemId)
	{
		if (storeManagerInstance == null)
			return null;
		
		if (storeManagerInstance.storeItemMap.ContainsKey(itemId) == false)
			return null;
		
		return storeManagerInstance.storeItemMap[itemId];
	}

	#region MonoBehavior Messages
	
	void Awake()
	{
		if (storeManagerInstance == null || storeManagerInstance == this)
		{
			storeManagerInstance = this;
			
			storeItems = GetComponentsInChildren<StoreItem>();
			
			List<StoreItem> sorter = new List<StoreItem>();
			sorter.AddRange(storeItems);
			
			// Sorting by GameObject name fixes the order used both for saving and for the product
			// ID list. For example, children named Gems and Coins end up in the order Coins, Gems.
			sorter.Sort(
			    delegate(StoreItem item1, StoreItem item2)
			    {
			        return item1.name.CompareTo(item2.name);
			    }
			);
			
			// Converting back to array
			storeItems = sorter.ToArray();
			
			storeItemMap = new Dictionary<string, StoreItem>();
			// The vendor must exist before the loop below, because each item's Initialise receives
			// it.
			InitialiseVendor();
			
			for (int i=0; i<storeItems.Length; i++)
			{
				// When two items share an ID, the later one in name order is logged, left out of
				// the map and never initialised. It still stays in storeItems, so Save still
				// writes it.
				if (storeItemMap.ContainsKey(storeItems[i].storeItemID) == true)
				{
					Debug.LogError("Store: Two items have the same storeItemID " + storeItems[i].storeItemID);
				}
				else
				{
					storeItemMap.Add(storeItems[i].storeItemID, storeItems[i]);
					storeItems[i].Initialise(inAppVendor);
				}
			}
		}
		else
		{
			// Disabling first keeps this component from running Start before Destroy takes effect
			// at the end of the frame.
			enabled = false;
			Destroy(this);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		if (storeManagerInstance == this)
		{
			
			uiMenuManager = UIMenuManager.GetInstance();
			uiLayerIndex = LayerMask.NameToLayer("UI");
			uiDisabledLayerIndex = LayerMask.NameToLayer("DisabledUILayer");

			// The darkening overlay is optional. If no object is found under IAPDarken, purchases
			// run with no overlay and no blocking collider.
			GameObject iapDarkenObject = CachedUniqueTagObjectMap.GetObject("IAPDarken");
			if (iapDarkenObject != null)
			{
				iAPDarken = iapDarkenObject.GetComponent<SlideOnOff>();
				blockInput = iAPDarken.GetComponentInChildren<Collider>();
			}

			if (deleteStoreDataOnLaunch == true && Application.isEditor)
				SaveGameManager.Trigger(DeleteSaveData, false);
						
			// subscribe to cloud manager to know when to load
			SaveGameManager.RegistrationHelper(ref SaveGameManager.onAwakeEvent, Load);
			SaveGameManager.RegistrationHelper(ref SaveGameManager.onCloudSyncDocumentEvent, saveFileName, Load);
			SaveGameManager.RegistrationHelper(ref SaveGameManager.onStoreItemPurchasedEvent, Save);
			SaveGameManager.RegistrationHelper(ref SaveGameManager.onAchievementCompletedEvent, Save);
			SaveGameManager.RegistrationHelper(ref SaveGameManager.onSaveStoreEvent, Save);
			SaveGameManager.RegistrationHelper(ref SaveGameManager.onLevelEndedEvent, Save);
			
			RequestOnlineProductInformation();
		}
	}
	#endregion
	
	public static void RequestOnlineProductInformationIfNeeded()
	{
		if (storeManagerInstance == null)
			return;
		
		// The loop stops at the first real-money item that lacks valid sale data, because one
		// request already covers every real-money item.
		for (int i=0; i<storeManagerInstance.storeItems.Length; i++)
		{
			if (	storeManagerInstance.storeItems[i].currencyType == StoreItem.CurrencyType.RealWorld &&
					storeManagerInstance.storeItems[i].SaleItemValid == false)
			{
				storeManagerInstance.RequestOnlineProductInformation();
				break;
			}
		}
	}
	
	public void RequestOnlineProductInformation()
	{
		// do this in pieces, we can't string together too many product ids together or the request will fail
		string productIDs = string.Empty;
		int productCount = 0;
		// IDs are joined with commas in storeItems order, so items coins and gems become
		// "coins,gems". No request is made when no item is priced in real money.
		for (int i=0; i<storeItems.Length; i++)
		{
			if (storeItems[i].currencyType == StoreItem.CurrencyType.RealWorld)
			{
				if (productCount != 0)
					productIDs += ",";
				productIDs += storeItems[i].storeItemID;
				productCount++;
			}
		}
		
		if (productCount > 0)
			inAppVendor.RequestProductData(productIDs);
	}
	
	void InitialiseVendor()
	{
		if (inAppVendor == null)
			inAppVendor = new InAppVendorStub(this);

		inAppVendor.OnEnable();
	}
	
	void OnDestroy()
	{
		if (inAppVendor != null)
			inAppVendor.OnDisable();

		// unsubscribe to cloud manager of load message
		SaveGameManager.onAwakeEvent -= Load;
		SaveGameManager.onCloudSyncDocumentEvent[saveFileName] -= Load;
		SaveGameManager.onStoreItemPurchasedEvent -= Save;
		SaveGameManager.onAchievementCompletedEvent -= Save;
		SaveGameManager.onSaveStoreEvent -= Save;
		SaveGameManager.onLevelEndedEvent -= Save;
	}
	
	/// <summary>
	/// Returns an array of all the resources in this store.
	/// </summary>
	/// <returns>The store items.</returns>
	public static StoreItem[] GetStoreItems()
	{
		if (storeManagerInstance == null)
			return null;
			
		// Returns the internal array itself, so a caller that changes it changes the store's own
		// order and contents.
		return storeManagerInstance.storeItems;
	}
	
	public static void Purchase(string itemID)
	{
		if (storeManagerInstance == null)
			return;
		
		storeManagerInstance.PurchaseInternal(itemID);
	}
	
	void PurchaseInternal(string purchaseID)
	{
		// An unknown ID is logged, and no purchase starts.
		if (storeItemMap.ContainsKey(purchaseID) == false)
		{
			Debug.LogError("Store: purchaseItemID does not exist in the store. " + purchaseID);
			return;
		}
		
		storeItemMap[purchaseID].StartPurchase();
	}

	#region Serialize
	
	public void DeleteSaveData(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		if (debugSave == true)
			Debug.LogError("Store.DeleteSaveData(): deleting " + saveFileName);
		P31CloudFile.delete(saveFileName);
	}
	
	bool debugSave;
	/// <summary>
	/// Holds the checksum of the last data Load applied. It is passed to CRCData on every Save, and
	/// a later Load with an equal checksum is not applied again.
	/// </summary>
	ulong loadedCRC;
	
	public void Save(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		// Record layout: the wallet tag and the wallet data come first. Then each item gets its
		// tag, its ID and its own data, and the end tag closes the stream.
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		
		// write wallet data
		bw.Write(ID_WALLET);
		Wallet.Write(ref bw);
		
		for (int i=0; i<storeItems.Length; i++)
		{
			bw.Write(ID_STORE_ITEM_ID);
			bw.Write(storeItems[i].storeItemID);
			storeItems[i].Write(ref bw);
		}
		
		bw.Write(ID_STORE_END);
		
		byte[] data = ms.GetBuffer();
		byte[] finalData = CRCCheckManager.CRCData(data, ref loadedCRC);

		if (debugSave == true)
			Debug.Log("Store.Save(): saving store data to " + saveFileName);

		// A write failure is logged and swallowed, so the event that triggered the save is not
		// told that it failed.
		try
		{
			P31CloudFile.writeAllBytes(saveFileName, finalData);
		}
		catch (System.Exception ex)
		{
			Debug.LogError( GetType() + ".Save(): Error saving store. " + ex.Message);	
		}
	}
	
	public void Load(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		if (debugSave == true)
			Debug.Log("StoreItem.Load(): Attempting Store load.");
		
		// When the file is not ready, nothing is read and listeners get no loaded message.
		bool fileReadyToUse = P31CloudFileHelper.FileReadyToRead(saveFileName, debugSave);
		
		if (fileReadyToUse == true)
		{
			// Only IOException is caught, and it includes reading past the end of the stream. Any
			// other exception leaves Load before listeners are told.
			try
			{
				if (debugSave == true)
					Debug.Log("StoreItem.Load(): Loading data...");
	
				byte[] data = P31CloudFile.readAllBytes(saveFileName);
				MemoryStream source = new MemoryStream(data);
				BinaryReader br = new BinaryReader(source);
				
				ulong crc = 0;
				bool crcValid = CRCCheckManager.CheckCRCValid(ref br, data, ref crc);

				// Data is applied only when the checksum is valid and differs from loadedCRC. For
				// example, a second sync of the same file yields the same CRC and is skipped.
				if (crcValid == true && loadedCRC != crc)
				{
					loadedCRC = crc;
					
					bool loadingData = true;
					
					// read Store item stuff
					while (loadingData == true)
					{
						// Tags may come in any order, and each case reads the fields that Save
						// wrote after that tag.
						string saveID = br.ReadString();
						switch (saveID)
						{
						case ID_STORE_ITEM_ID:
							string storeItemID = br.ReadString();
							
							// An ID that is no longer in the store is still handed to
							// StoreItem.Read, with null in place of the item, rather than being
							// skipped here.
							if (storeItemMap.ContainsKey(storeItemID) == true)
								StoreItem.Read(storeItemMap[storeItemID], ref br);
							else
								StoreItem.Read(null, ref br);
							break;
						case ID_WALLET:
							Wallet.Read(ref br);
							break;
						case ID_STORE_END:
						// An empty tag ends the loop just as the end tag does. An unknown tag is
						// ignored, and the next string is read as a tag.
						case "":
							loadingData = false;
							break;
						default:
							break;
						}						
					}
					
					if (debugSave == true)
						Debug.Log("StoreItem.Load(): Data Read Successfully!");		
				}
				else if (loadedCRC == crc && debugSave == true)
				{
					Debug.Log("StoreItem.Load(): Hack crc check match. Data already loaded.");
				}
				else if (debugSave == true)
				{
					Debug.Log("StoreItem.Load(): CRC invalid for store data.");
				}
				
			}
			catch (IOException ex)
			{
				Debug.Log("StoreItem.Load(): Something went wrong reading store data! " + ex.Message);
			}
			
			// Listeners are told even when the checksum was invalid or the data had already been
			// loaded.
			FireStoreDataLoadedMessage(storeDataLoadedMessage);
		}
		else if (debugSave == true)
			Debug.Log("StoreItem.Load(): No store data to load.");
	}


	void FireStoreDataLoadedMessage(string message)
	{
		if (this.storeDataLoadedListeners != null)
		{
			for (int i = 0; i < storeDataLoadedListeners.Count; i++)
			{
				GameObject listener = storeDataLoadedListeners[i];
				// A destroyed listener compares equal to null, so it is skipped but left in the
				// list.
				if (listener != null)
				{
					// if this object is not active, set it active so we can send it a message
					bool wasActive = listener.active;
					listener.active = true;
					listener.SendMessage(message, SendMessageOptions.DontRequireReceiver);
					listener.active = wasActive;
				}
			}
		}
	}
	#endregion

	#region iTunes Manager callbacks
	
	void OnApplicationQuit()
	{
		if (inAppVendor != null)
			inAppVendor.StopInAppPurchaseService();
	}
	
	public void VendorStoreItemDataReceived()
	{
		// Forward this message
		FireStoreDataLoadedMessage(storeVendorItemDataRecievedMessage);
	}
	
	public void VendorPurchaseComplete(string storeItemID, int quantity)
	{
		if (storeItemMap.ContainsKey(storeItemID) == true)
		{
			storeItemMap[storeItemID].PurchaseSuccessful(quantity);
		}
		
		FireStoreDataLoadedMessage(storeVendorItemDataRecievedMessage);
	}
	
	public void VendorPurchaseRefunded(string storeItemID, int quantity)
	{
		if (storeItemMap.ContainsKey(storeItemID) == true)
		{
			storeItemMap[storeItemID].PurchaseRefunded(quantity);
		}
		
		FireStoreDataLoadedMessage(storeVendorItemDataRecievedMessage);
	}
	
	public void VendorPurchaseCanceled()
	{
	}
	
	public void VendorPurchaseFailed(string error)
	{
		// Only this exact error text selects the connection menu, and any other error shows the
		// generic failure menu. This needs uiMenuManager, which Start sets.
		if (error == "Cannot connect to iTunes Store")
			uiMenuManager.TransitionToMenu(iTunesConnectionMessageMenuName, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionBoth);
		else
			uiMenuManager.TransitionToMenu(purchaseFailedMessageMenuName, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionBoth);
	}
	
	public void VendorPurchaseStarted()
	{
        // Puts the blocking collider on the UI layer and shows the overlay while a purchase runs.
        // VendorPurchaseOver moves the collider back to the disabled layer and hides the overlay.
        if (blockInput != null)
            blockInput.gameObject.layer = uiLayerIndex;

		if (iAPDarken != null)
			iAPDarken.SlideOn();
	}
	
	public void VendorPurchaseOver()
	{
		if (blockInput != null)
			blockInput.gameObject.layer = uiDisabledLayerIndex;
		
		if (iAPDarken != null)
			iAPDarken.SlideOff();
	}
	
	public void VendorInAppPurchasesAvailable(bool available)
	{
		// The flag goes to every item in storeItems, including duplicates that were left out of
		// the map.
		for (int i=0; i<storeItems.Length; i++)
		{
			storeItems[i].InAppPurchasesAvailable(available);
		}
	}
	
	public static void RestoreCompletedTransactions()
	{
		if (storeManagerInstance == null)
			return;

		if (storeManagerInstance.inAppVendor == null)
			return;
		storeManagerInstance.inAppVendor.RestoreTransactions();
	}
	
	public void VendorTransactionsRestored()
	{
		// Sets this GameObject's AudioSource volume back to full. The failure path does the same
		// before it logs.
		audio.volume = 1f;
	}
	
	public void VendorTransactionsRestoreFailed(string error)
	{
		audio.volume = 1f;
		
		Debug.LogError("Store.VendorTransactionsRestoreFailed() error: " + error);
	}

	#endregion
}
