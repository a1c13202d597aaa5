/*
 * Activates an achievement when the equipped helmet, kevlar and weapon match the prefab names
 * given, and resets it otherwise. An empty requirement is skipped, and an empty achievement ID
 * does nothing.
 */
using UnityEngine;

public class ArmoryAchievementTrigger : MonoBehaviour {
	public string requiredHelmet = string.Empty;
	public string requiredKevlar = string.Empty;
	public string requireWeapon = string.Empty;
	public string achievementID = string.Empty;
	
	
/// <summary>
/// Ignores the equipment passed in and queries the currently equipped item for each slot.
/// </summary>
void OnEquippedPrefabChanged(Equipment equipment) {
	// So if all enabled stats meet their target, then gold it.
	// Otherwise grey it
	
	bool gold = true;
	
	if (achievementID == string.Empty){
		return;
	}
	
	if (requiredHelmet != string.Empty){
		Equipment helmet = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Helmet);
		// A required slot with nothing equipped fails the check just like a wrong prefab.
		if (helmet == null){
			gold = false;
		}
		else if (helmet.prefabName != requiredHelmet){
			gold = false;
		}
	}
	
	if (requiredKevlar != string.Empty){
		Equipment kevlar = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Kevlar);
		if (kevlar == null){
			gold = false;
		}
		else if (kevlar.prefabName != requiredKevlar){
			gold = false;
		}
	}
	
	if (requireWeapon != string.Empty){
		Equipment weapon = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Weapon);
		if (weapon == null){
			gold = false;
		}
		else if (weapon.prefabName != requireWeapon){
			gold = false;
		}
	}
	
	if (gold){
		InGameAchievementManager.ActivateAchievement(achievementID);
	}
	else{
		InGameAchievementManager.ResetAchievement(achievementID);
	}
}
}
