/*
 * Caches whether the configured store item is owned, refreshing on equip, upgrade and store-data
 * load so AutoCollects needs no store query.
 */
using UnityEngine;

public class EquipmentAutoCoinCollector : MonoBehaviour
{
	public string autoCoinCollectorItemID = string.Empty;
	private bool autoCollects = false;

	public bool AutoCollects()
	{
		return autoCollects;
	}

	public void OnEquip()
	{
		autoCollects = Store.GetItemOwned(autoCoinCollectorItemID);
	}

	public void OnUpgrade(StoreItem upgrade)
	{
		autoCollects = Store.GetItemOwned(autoCoinCollectorItemID);
	}
	
	public void OnStoreDataLoaded()
	{
		autoCollects = Store.GetItemOwned(autoCoinCollectorItemID);
	}

}
