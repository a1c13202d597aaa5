/*
 * Implements InAppVendor with no outside service. Purchases are reported as available unless the
 * content is the demo, and each purchase completes at once through a call back into the Store.
 * Requesting product data marks every store item valid. The other calls only log.
 */
using UnityEngine;


public class InAppVendorStub : InAppVendor
{
	private Store					store;

	public							InAppVendorStub(Store newStore)
	{
		this.store = newStore;

		// In demo content the Store gets no availability call at all.
		if (Contents.content != Content.Demo)
		{
			store.VendorInAppPurchasesAvailable(true);
		}
	}

	public void						StartCheckInAppPurchasesAvailable()
	{
		Debug.Log("InAppVendorStub.StartCheckInAppPurchasesAvailable()");
	}

	public void						StopInAppPurchaseService()
	{
		Debug.Log("InAppVendorStub.StopInAppPurchaseService()");
	}

	public void						RestoreTransactions()
	{
		Debug.Log("InAppVendorStub.RestoreTransactions()");
	}
	
	public void						PurchaseProduct(string productID)
	{
		if (Contents.content != Content.Demo)
		{
			store.VendorPurchaseComplete(productID, 1);
		}
	}

	public void						PurchaseProduct(string productID, int quantity)
	{
		if (Contents.content != Content.Demo)
		{
			store.VendorPurchaseComplete(productID, quantity);
		}
	}

	public void						TestPurchaseProduct()
	{
		Debug.Log("InAppVendorStub.TestPurchaseProduct()");
	}

	public void RequestProductData(string productID)
	{
		// The productID argument is not used. Every item from Store.GetStoreItems is marked valid,
		// then the Store is told the data arrived.
		StoreItem[]	items = Store.GetStoreItems();

		for (int i = 0; i < items.Length; ++i)
		{
			items[i].SaleItemValid = true;
		}

		store.VendorStoreItemDataReceived();
	}

	public void						OnEnable()
	{
	}

	public void						OnDisable()
	{
	}

	public void TestRefundProduct()
	{
		Debug.Log("InAppVendorStub.TestRefundProduct()");
	}
}
//end class
