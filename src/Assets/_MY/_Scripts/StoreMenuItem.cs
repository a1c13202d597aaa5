/*
 * Drives one row of the store menu. Initialise binds the row to a StoreItem and its parent
 * StoreMenu and lays out the text. UpdateStoreItem refreshes ownership, cost colouring, equip
 * state and whether the row can be pressed. Pressing is a two-step action for items bought with
 * non-real-world currency: the first press slides a confirmation on, and a second press on the
 * same row calls Selected and refreshes the whole store. The static currentConfirmItem keeps at
 * most one confirmation open across all rows. LateUpdate closes it once input has been held for
 * enough frames.
 */
using UnityEngine;

public class StoreMenuItem : MonoBehaviour
{
    /// <summary>
    /// LateUpdate closes the confirmation only after input has been present for more than 2 frames
    /// in a row, which means 3 or more.
    /// </summary>
    private const int frameCountThreshold = 2;
    public TextMesh heading;
    public TextMesh description1;
    public TextMesh description2;
    public TextMesh costText;
    public TextMesh appStoreCostText;
    public Material canAffordMaterial;
    public Material cantAffordMaterial;
    public Material equippedMaterial;
    public TextMesh quantityDisplay;
    public Renderer icon;
    public Transform positionNode;
    public Renderer purchasedIcon;
    public UIElement uiElement;
    public SlideOnOff confirmOnOff;
    public Renderer[] confirmRenderers;
    
    private StoreItem storeItem;
    private StoreMenu store;
    /// <summary>
    /// Shared by every row, so opening a confirmation on one row closes the confirmation on any
    /// other row.
    /// </summary>
    private static StoreMenuItem currentConfirmItem = null;
    private int inputFrameCount = 0;

    public StoreItem StoreItem
    {
        get { return storeItem; }
    }

	public void Initialise(StoreMenu parentStore, StoreItem newStoreItem, Vector3 localPosition)
	{
        gameObject.name = "StoreMenuItem " + newStoreItem.name;

        storeItem = newStoreItem;
		store = parentStore;
		
        positionNode.localPosition = localPosition;
        
        // A consumable sold in bundles shows its quantity first, for example a quantity of 5 gives
        // "5 X " followed by the title.
        if ((storeItem.purchaseType == StoreItem.PurchaseType.Consumable) && (storeItem.purchaseQuantity > 1))
        {
			heading.text = storeItem.purchaseQuantity.ToString() + " X " + storeItem.displayTitle;
        }
        else
        {
			heading.text = storeItem.displayTitle;
        }

		description1.text = storeItem.description1;
		description2.text = storeItem.description2;
		
		// With no second description line, the first line moves halfway toward the second line's
		// height. For example, heights 0.2 and -0.2 put it at 0.
		if (description2.text == string.Empty)
		{
			Vector3 TextPosition = description1.transform.localPosition;
			TextPosition.y+=description2.transform.localPosition.y;
			TextPosition.y/=2.0f;
			description1.transform.localPosition = TextPosition;
		}

        LoadIcon();
		purchasedIcon.enabled = false;
	}
	
	public void LoadIcon()
	{
		icon.material.SetTexture("_MainTex", storeItem.Icon);
	}
	
	public void UpdateStoreItem(int totalCoins)
	{
        // Lets scripts on the item refresh their state before quantity, cost and prerequisites are
        // read below.
        storeItem.SendMessage("OnUpdateStoreItem", SendMessageOptions.DontRequireReceiver);
        
        bool alreadyOwned = false;
        bool isEnabled = true;
        int quantity = storeItem.GetQuantity();

        bool prereqsSatisified = storeItem.ArePrerequisitesMet();
        
        if ((storeItem.purchaseType == StoreItem.PurchaseType.OnceOff) ||
            (storeItem.purchaseType == StoreItem.PurchaseType.Owned))
        {
            if (quantity > 0)
            {
                alreadyOwned = true;
                purchasedIcon.enabled = true;
                if (currentConfirmItem == this)
                {
                    HideCurrentConfirm();
                }

                // only disable if it doesn't have an equipment script
                if (storeItem.equipment == null)
                {
                    isEnabled = false;
                }
            }
            else
            {
                purchasedIcon.enabled = false;
            }
        }
        else if (storeItem.purchaseType == StoreItem.PurchaseType.Consumable)
        {
            if (storeItem.showConsumableQuantity)
            {
                quantityDisplay.text = storeItem.GetQuantity().ToString();
                quantityDisplay.renderer.enabled = true;
            }
        }
        
        // OnceOff items never show a quantity, and neither does any item whose
        // showConsumableQuantity is off.
        if ((storeItem.purchaseType == StoreItem.PurchaseType.OnceOff) || (!storeItem.showConsumableQuantity))
        {
            quantityDisplay.renderer.enabled = false;
        }

        appStoreCostText.text = storeItem.GetStoreCostText();
        heading.renderer.sharedMaterial = canAffordMaterial;
        
        // A priced item that is not yet owned shows its cost. Unmet prerequisites grey out the row
        // and disable it, while met prerequisites only colour the cost by whether totalCoins
        // covers it.
        if ((storeItem.GetCost() > 0) && (!alreadyOwned))
        {
            costText.renderer.enabled = true;
            if (!prereqsSatisified)
            {
                costText.text = storeItem.GetCostText();
                costText.renderer.sharedMaterial = cantAffordMaterial;
                isEnabled = false;
                heading.renderer.sharedMaterial = cantAffordMaterial;
            }
            else
            {
                costText.text = storeItem.GetCostText();
                costText.renderer.sharedMaterial = (totalCoins >= storeItem.GetCost()) ? canAffordMaterial : cantAffordMaterial;
            }
        }
        else if ((storeItem.equipment != null) && (storeItem.equipment.IsEquipped()))
        {
            costText.text = "EQUIPPED";
            costText.renderer.enabled = true;
            isEnabled = false;
            costText.renderer.sharedMaterial = canAffordMaterial;
        }
        else if (storeItem.equipment != null)
        {
            costText.text = "EQUIP";
            costText.renderer.enabled = true;
            costText.renderer.sharedMaterial = equippedMaterial;
        }
        else
        {
            costText.text = string.Empty;
            costText.renderer.enabled = false;
        }
        
        if (isEnabled)
        {
            uiElement.Enable();
        }
        else
        {
            uiElement.Disable();
        }
	}

    private void SetConfirmRenderers(bool render)
    {
        for (int i=0; i<confirmRenderers.Length; i++)
        {
            if (confirmRenderers[i] != null)
            {
                confirmRenderers[i].enabled = render;
            }
        }
    }

    void OnDisable()
    {
        // A disabled row that holds the open confirmation resets the confirmation's slide and
        // releases the shared slot.
        if ((currentConfirmItem != null) && (currentConfirmItem == this))
        {
            confirmOnOff.ResetAtEndOfOff();
            currentConfirmItem = null;
        }
        
        SetConfirmRenderers(false);
        inputFrameCount = 0;
    }

    public void Pressed()
    {
        // The confirmation opens only for purchasable items that are not bought with real-world
        // currency, and only when it is not already open for this row. Otherwise the press falls
        // through and performs the selection.
        if (storeItem.CanPurchase() &&
            (storeItem.currencyType != StoreItem.CurrencyType.RealWorld) &&
            ((!confirmOnOff.OnScreen()) ||
            (currentConfirmItem != this)))
        {
            confirmOnOff.SlideOn();
            SetConfirmRenderers(true);
            if (currentConfirmItem != this)
            {
                // Slides off another row's confirmation before this row takes the shared slot.
                HideCurrentConfirm();
            }
            currentConfirmItem = this;
        }
        else
        {
            if ((currentConfirmItem != null) && (currentConfirmItem != this))
            {
                HideCurrentConfirm();
            }

            storeItem.Selected();
            if (store != null)
            {
                store.UpdateStoreItems();
            }
        }
    }
    
    public void LateUpdate()
    {
        // Counts consecutive input frames only while this row holds the confirmation and its UI
        // element is in the Normal state. Any other case resets the count.
        if ((currentConfirmItem == this) && (uiElement.State == UIElement.UIElementState.Normal))
        {
            if (InputManager.inputData.Count > 0)
            {
                inputFrameCount++;
            }
            else
            {
                inputFrameCount = 0;
            }
        }
        else
        {
            inputFrameCount = 0;
        }

        if (inputFrameCount > frameCountThreshold)
        {
            HideCurrentConfirm();
            inputFrameCount = 0;
        }
    }

    /// <summary>
    /// Safe to call when nothing is open, and it always clears the shared slot.
    /// </summary>
    public static void HideCurrentConfirm()
    {
        if ((currentConfirmItem != null) && (currentConfirmItem.confirmOnOff != null))
        {
            currentConfirmItem.confirmOnOff.SlideOff();
        }

        currentConfirmItem = null;
    }
}
