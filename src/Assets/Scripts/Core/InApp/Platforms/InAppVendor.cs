/// <summary>
/// Contract for a store backend: checking availability, stopping the service, restoring
/// transactions, purchases and product-data requests, plus enable/disable hooks.
/// </summary>
public interface InAppVendor {
	void StartCheckInAppPurchasesAvailable();
	
	void StopInAppPurchaseService();
		
	void RestoreTransactions();
	
	void PurchaseProduct( string productID );
	
	void PurchaseProduct( string productID, int quantity );
	
	void RequestProductData( string productID );
	
	void OnEnable();
	
	void OnDisable();
}
