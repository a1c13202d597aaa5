/*
 * Builds a scrollable store menu from the store's item list, filtered by displayCategory, with one
 * storeMenuItem prefab instance per entry placed at startPosition plus one itemSpacing step per
 * earlier item. Initialise builds only while not initialised, which FreeMenu resets. Its
 * synchronous path creates every item at once and then loads icons one per frame, and its async
 * path creates one item per frame while widening the scroll limit. LoadMenu can show loadingMenu
 * during the async build, then transitions to storeMenu and scrolls to a focus item. Refreshes
 * write the wallet total to coinsDisplay and pass it to every item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoreMenu : MonoBehaviour
{
	/// <summary>
	/// Prefab to clone for each entry; it needs a StoreMenuItem component, which GenerateStoreItem
	/// fetches and initialises.
	/// </summary>
	public GameObject storeMenuItem;
	public UIMenu storeMenu;
	public UIMenuManager uiManager;
    public UIMenu loadingMenu;
	public Vector3 startPosition = Vector3.zero;
	public Vector3 itemSpacing = Vector3.zero;
	
	private StoreItem[] storeItems;
	public StoreItem.Category displayCategory = StoreItem.Category.Coins;
	public Transform storeItemParent;
	public UIDragScroll scroller;
    public bool startActive = false;
	private List<StoreMenuItem> storeItemsList;
	private List<StoreItem> categoryItems;
	public TextMesh coinsDisplay;
    private bool initialised = false;
    private bool destroyMenuOnDeactivate = false;
    private bool showLoadingScreen = false;

    private bool testLoadingScreen = false;
    private bool testMenuDestroy = false;
	
	private IEnumerator Initialise(bool async)
	{
        if (!initialised)
        {
            // The flag is set before the build starts, so the Initialise that
            // UpdateStoreItemsInternal starts on every refresh cannot start a second build. If
            // GetStoreItems returns null, the flag stays set and nothing is built until FreeMenu
            // clears it.
            initialised = true;
		    storeItems = Store.GetStoreItems();
		
            if (storeItems != null)
		    {
                categoryItems = GetCategotyItems();
			    storeItemsList = new List<StoreMenuItem>(categoryItems.Count);
			    if (async)
                {
                    yield return StartCoroutine(Generate());
                }
                else
                {
                    GenerateStoreItems();
				    // Calculate initial scroll bounds
				    scroller.GenerateScrollLimit();
			    }
            }
		}
	}
	
	private List<StoreItem> GetCategotyItems()
	{
		List<StoreItem> validStoreItems = new List<StoreItem>(storeItems.Length);
		for (int i=0; i<storeItems.Length; i++)
		{
			// An item is kept if its own category is All, the menu shows All, or the two match.
			// For example, displayCategory Coins keeps Coins and All items and drops the rest.
			if ((storeItems[i].category == StoreItem.Category.All) || (displayCategory == StoreItem.Category.All) || (storeItems[i].category == displayCategory))
			{
				validStoreItems.Add(storeItems[i]);
			}
		}
		
		return validStoreItems;
	}
	
	private IEnumerator Generate()
	{
        int totalCoins = Wallet.GetCoins();
		coinsDisplay.text = "r" + totalCoins.ToString();
		Vector3 position = startPosition;
		
        for (int i=0; i<categoryItems.Count; i++)
		{
			// New items copy the scroller's active state.
			StoreMenuItem menuItem = GenerateStoreItem(position, categoryItems[i], scroller.gameObject.active);
			menuItem.UpdateStoreItem(totalCoins);
			position += itemSpacing;

            // calculate scroll bounds based on number of items so far generated
			scroller.GenerateScrollLimit();
			
			yield return null;
		}

        UpdateStoreItems();
	}

	public void LoadMenuAsync(UIMenuManager.StackOptions stackOption, UIMenuManager.TransitionOptions tranitionOption)
	{
		StartCoroutine(LoadMenu(stackOption, tranitionOption, null));
	}
	
	public void LoadMenuAsync(UIMenuManager.StackOptions stackOption, UIMenuManager.TransitionOptions tranitionOption, StoreItem focusItem)
	{
		StartCoroutine(LoadMenu(stackOption, tranitionOption, focusItem));
	}

    private IEnumerator LoadMenu(UIMenuManager.StackOptions stackOption, UIMenuManager.TransitionOptions tranitionOption, StoreItem focusItem)
	{
        if (!initialised && showLoadingScreen)
        {
            float delay = uiManager.TransitionToMenu(loadingMenu, UIMenuManager.TransitionType.Forward, stackOption, tranitionOption);
            // Counts the returned transition delay down by the capped real-time delta each frame
            // before building starts.
            while (delay > 0)
            {
                delay -= DeltaRealtime.deltaRealtimeCapped;
                yield return null;
            }

            Store.RequestOnlineProductInformationIfNeeded();
            yield return StartCoroutine(Initialise(true));
            UpdateStoreItemsInternal();
            // Passes Pop here rather than the caller's stack option, which was already used for
            // the loading menu.
            uiManager.TransitionToMenu(storeMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop);
        }
        else
        {
            // If the menu is not yet initialised, this starts the async build, so items appear
            // over the frames after the transition begins.
            UpdateStoreItems();
            uiManager.TransitionToMenu(storeMenu, UIMenuManager.TransitionType.Forward, stackOption, tranitionOption);
        }

		if (focusItem != null)
		{
			StoreMenuItem[] items = scroller.GetComponentsInChildren<StoreMenuItem>(true);
			for (int i=0; i<items.Length; i++)
			{
				if (items[i].StoreItem == focusItem)
				{
					// The scroll offset is the item's negated distance from startPosition. With
					// startPosition zero and the item at local (0,-4,0), the scroller moves to
					// (0,4,0).
					scroller.SetScrollerPosition(-(items[i].positionNode.transform.localPosition - startPosition), false);
					break;
				}
			}
		}
	}

	private void GenerateStoreItems()
	{
		Vector3 position = startPosition;
		for (int i=0; i<categoryItems.Count; i++)
		{
			GenerateStoreItem(position, categoryItems[i], startActive);
			position += itemSpacing;
		}

        UpdateStoreItems();

        StartCoroutine(LoadIcons());
    }

    private IEnumerator LoadIcons()
    {
        if (storeItemsList != null)
		{
            for (int i=0; i<storeItemsList.Count; i++)
		    {
                storeItemsList[i].LoadIcon();
                yield return null;
            }
        }
	}
	
	private StoreMenuItem GenerateStoreItem(Vector3 localPosition, StoreItem storeItem, bool active)
	{
		GameObject menuItemObject = Instantiate(storeMenuItem, storeItemParent.position, storeItemParent.rotation) as GameObject;
		
		// Instantiating with a parent argument does not keep the world position, so parent it manually.
		menuItemObject.transform.parent = storeItemParent;

		StoreMenuItem menuItem = menuItemObject.GetComponent<StoreMenuItem>();
		menuItem.Initialise(this, storeItem, localPosition);
		
		if (!active)
		{
			// Disables the whole hierarchy when the item should start hidden.
			menuItemObject.SetActiveRecursivelyNoAlloc(false);
		}
		
		storeItemsList.Add(menuItem);
        
		return menuItem;
	}
	
	public void UpdateStoreItems()
	{
        Store.RequestOnlineProductInformationIfNeeded();
        UpdateStoreItemsInternal();
    }

    private void UpdateStoreItemsInternal()
    {
        // Does nothing once initialised. On a first call it starts the async build, and the loop
        // below refreshes only the items created so far.
        StartCoroutine(Initialise(true));
        
		if ((storeItemsList == null) || (storeItemsList.Count == 0))
        {
			return;
        }
		
		int totalCoins = Wallet.GetCoins();
		coinsDisplay.text = "r" + totalCoins.ToString();
		
		for (int i=0; i<storeItemsList.Count; i++)
		{
			storeItemsList[i].UpdateStoreItem(totalCoins);
		}
	}

    /// <summary>
    /// Unlike OnStoreDataLoaded, this refresh does not request online product information again.
    /// </summary>
    public void OnVendorStoreItemDataReceived()
    {
        if (initialised)
        {
            UpdateStoreItemsInternal();
        }
    }

    public void OnStoreDataLoaded()
    {
        if (initialised)
        {
            UpdateStoreItems();
        }
    }

    void Awake()
    {
        destroyMenuOnDeactivate = testMenuDestroy;
		// Whenever the menu is destroyed on deactivation it must be rebuilt, so the loading screen
		// is enabled as well.
		showLoadingScreen = destroyMenuOnDeactivate || testLoadingScreen;
    }

    public void DeactivateMenu()
    {
        if (destroyMenuOnDeactivate)
        {
            FreeMenu();
        }
    }

    /// <summary>
    /// Stopping coroutines halts any build in progress, and clearing initialised lets the next load
    /// rebuild from scratch. storeItemsList must already exist, which Initialise ensures once store
    /// items were found.
    /// </summary>
    public void FreeMenu()
    {
        StopAllCoroutines();
        initialised = false;
        for (int i=0; i<storeItemsList.Count; i++)
		{
            // Each item is unparented before it is destroyed immediately.
            storeItemsList[i].transform.parent = null;
            DestroyImmediate(storeItemsList[i].gameObject);
        }
        storeItemsList.Clear();
    }
}
