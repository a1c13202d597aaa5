/*
 * Tracks which Equipment is equipped in each slot (weapon, helmet, kevlar) through a static
 * dictionary shared by every instance. It sends a message to registered listener GameObjects
 * whenever a slot changes. Equip loads the prefab from Resources by prefabName, takes over the
 * slot, notifies listeners, and dequips the previous holder. It reports an achievement unless the
 * call comes from loading. The store callbacks equip the item when its quantity is positive, and a
 * purchase also marks it as free armour. Start equips default items and caches an analytics string
 * from a StoreItem on the same object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Equipment : MonoBehaviour
{
	public enum EquipmentType
	{
		Weapon,
		Helmet,
		Kevlar
	}
	
	private static Dictionary<EquipmentType, Equipment> equippedEquipment = new Dictionary<EquipmentType, Equipment>();
	/// <summary>
	/// Destroyed listeners compare equal to null under Unity's object equality, so they are pruned
	/// whenever a new listener is added.
	/// </summary>
	private static List<GameObject> equipListener = new List<GameObject>(5);
	private GameObject equipmentPrefab;
	private bool freeArmour = false;
	public EquipmentType equipementType = EquipmentType.Weapon;
	public bool equippedByDefault = false;
	public string prefabName;
	private string analyticsEventDetailString = "";

	public GameObject EquipmentPrefab
	{
		get
		{
			return equipmentPrefab;
		}
	}

	public bool FreeArmour
	{
		get
		{
			return freeArmour;
		}
	}

	public static GameObject GetEquippedPrefab(EquipmentType equippedType)
	{
		if(equippedEquipment.ContainsKey(equippedType))
		{
			return equippedEquipment[equippedType].equipmentPrefab;
		}
		return null;
	}

	public static Equipment GetEquippedEquipment(Equipment.EquipmentType equippedType)
	{
		if(equippedEquipment.ContainsKey(equippedType))
		{
			return equippedEquipment[equippedType];
		}
		return null;
	}


	private static void CleanUpListeners()
	{
		// The list is walked backwards so that RemoveAt does not shift entries that have not been
		// checked yet.
		for(int i = equipListener.Count - 1; i >= 0; --i)
		{
			if(equipListener[i] == null)
			{
				equipListener.RemoveAt(i);
			}
		}
	}
	
	private static void SendEquippedChangedMessage(Equipment equipment)
	{
		for(int i = 0; i < equipListener.Count; ++i)
		{
			if(equipListener[i] != null)
			{
				// RequireReceiver makes Unity report an error for any listener without an
				// OnEquippedPrefabChanged method.
				equipListener[i].SendMessage("OnEquippedPrefabChanged", equipment, SendMessageOptions.RequireReceiver);
			}
		}
	}
	
	public static void AddEquipListener(GameObject listener)
	{
		if(listener == null)
		{
			return;
		}
		if(equipListener.Contains(listener))
		{
			return;
		}
		CleanUpListeners();
		equipListener.Add(listener);
	}

	
	private void Start()
	{
		if(equippedByDefault)
		{
			// Items equipped by default are never flagged as free armour.
			freeArmour = false;
			Equip(true);
		}
		StoreItem storeItem = GetComponent<StoreItem>();
		if(storeItem != null)
		{
			analyticsEventDetailString = storeItem.GetAnalyticsEventDetailString();
		}
		else
		{
			Debug.LogWarning("Equipment.Start() analyticsEventDetailString not properly set. game object: " + gameObject.name);
			analyticsEventDetailString = gameObject.name;
		}
	}
	
	public void Dequip()
	{
		SendMessage("OnDequip", this, SendMessageOptions.DontRequireReceiver);
		equipmentPrefab = null;
	}
	
	public void Equip(bool setFromLoad)
	{
		if(equipmentPrefab == null)
		{
			equipmentPrefab = Resources.Load(prefabName) as GameObject;
		}
		
		Equipment equipmentToDequip = null;
		// Only a different, non-null holder is dequipped. Re-equipping the same item skips Dequip,
		// which would otherwise clear this item's prefab.
		if(equippedEquipment.ContainsKey(equipementType) && equippedEquipment[equipementType] != null && equippedEquipment[equipementType] != this)
		{
			equipmentToDequip = equippedEquipment[equipementType];
		}
		equippedEquipment[equipementType] = this;
		// Listeners hear about the new item before the old one receives OnDequip.
		SendEquippedChangedMessage(this);
		
		if(equipmentToDequip != null)
		{
			equipmentToDequip.Dequip();
		}
		SendMessage("OnEquip", this, SendMessageOptions.DontRequireReceiver);
		// Equips restored from a load do not count toward achievements.
		if(!setFromLoad)
		{
			if(equipementType == Equipment.EquipmentType.Helmet)
			{
				InGameAchievementManager.ReportAchievement("helmet", 1);
			}
			if(equipementType == Equipment.EquipmentType.Kevlar)
			{
				InGameAchievementManager.ReportAchievement("clothes", 1);
			}
			if(equipementType == Equipment.EquipmentType.Weapon)
			{
				InGameAchievementManager.ReportAchievement("new_gun", 1);
			}
		}
	}

	public bool IsEquipped()
	{
		if(equippedEquipment.ContainsKey(equipementType))
		{
			return equippedEquipment[equipementType] == this;
		}
		return false;
	}

	public string GetAnalyticsEventDetailString()
	{
		return analyticsEventDetailString;
	}

	public void OnStoreItemSelected(StoreItem item)
	{
		// Selecting an owned item equips it, while an item with zero quantity is ignored.
		if(item.GetQuantity() > 0)
		{
			freeArmour = false;
			Equip(false);
		}
	}
	
	public void OnStoreItemPurchased(StoreItem item)
	{
		if( item.GetQuantity() > 0)
		{
			freeArmour = true;
			Equip(false);
			
		}
	}

}
