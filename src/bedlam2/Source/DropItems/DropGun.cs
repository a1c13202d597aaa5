/*
 * Picks what an enemy drops when it dies: usually coins, sometimes a gun matched to what the
 * player owns and to the level of the gun they are holding. Awake caches the player's
 * PlayerShooting, and Timebomb mode lowers the weapon chance. Drop rolls dropChance. On a miss it
 * spawns numCoins coins. On a hit it builds a candidate list, either the fixed
 * definateWeaponPickup or one gun per category from AddWeaponFromList, and spawns one candidate at
 * random, falling back to a single coin when the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropGun : DropItem
{
    public GameObject definateWeaponPickup;
    public GameObject[] dropRifles;
    public GameObject[] dropMachineGuns;
    public GameObject[] dropShotguns;
    public GameObject[] dropBazookas;
    public GameObject[] dropPistols;
    public GameObject[] dropSMGs;
    public GameObject[] dropGrenadeLaunchers;
    public GameObject[] dropSnipers;
    public GameObject[] dropSilenced;
    public GameObject dropCoin;
    public int numCoins = 1;	
    private PlayerShooting playerShooting;
    private List<GameObject> filteredDropObjects = new List<GameObject>(6);
    /// <summary>
    /// Two scratch lists are reused on every call, so no lists are allocated per drop.
    /// </summary>
    private List<GameObject> scratchObjects = new List<GameObject>(3);
    private List<GameObject> scratchObjects2 = new List<GameObject>(3);
    
    public override void Awake()
    {
        // Needs an object tagged "Player" with a PlayerShooting component at Awake, because Drop
        // reads its CurrentGun.
        playerShooting = CachedUniqueTagObjectMap.GetObject("Player").GetComponent<PlayerShooting>();
        if (GameModeManager.GetGameMode() == GameModes.Timebomb)
            dropChance = 0.09f;
        base.Awake();
    }

    /// <summary>
    /// Adds at most one gun from weaponList to finalList: the owned gun at index currentLevel, or
    /// the last owned one if the list is shorter. For example, with 3 owned guns and level 5 it
    /// picks index 2.
    /// </summary>
    void AddWeaponFromList(ref List<GameObject> finalList, GameObject[] weaponList, int currentLevel, GameObject playerCurrentGunPrefab)
    {
        scratchObjects.Clear();
        scratchObjects2.Clear();
        scratchObjects.AddRange(weaponList);
        // The loop walks the second copy and removes from the first, so removing an unowned gun
        // never shifts the entries still to be visited.
        scratchObjects2.AddRange(weaponList);
        for (int i=0;i<scratchObjects2.Count;i++)
        {
            GameObject weaponPickup = scratchObjects2[i];
            string storeID = weaponPickup.GetComponent<PickupGun>().storeID;
            if (!Store.GetItemOwned(storeID))
            {
                scratchObjects.Remove(weaponPickup);
            }
        }
        // If the player already has the best available gun from a given category, don't allow it to drop.
        if (playerCurrentGunPrefab != null &&
            scratchObjects.Contains(playerCurrentGunPrefab) &&
            scratchObjects.IndexOf(playerCurrentGunPrefab) == scratchObjects.Count - 1)
            return;
        if (scratchObjects.Count > 0)
        {
            // The clamp keeps the level inside the owned list. Level 0 gives the first owned gun.
            GameObject bestWeaponForPlayer = scratchObjects[Mathf.Min(currentLevel, scratchObjects.Count - 1)];
            finalList.Add(bestWeaponForPlayer);
        }
    }

    public override void Drop()
    {
        // Random.value can be exactly 0, so dropChance 0 is checked on its own to rule out any
        // weapon. With 0.09, about 9% of rolls reach the weapon path.
        if (!GameModeManager.GetWeaponDrops() || Random.value > dropChance || dropChance ==0)
        {
            if (dropCoin != null)
            {
                for (int i = 0; i < numCoins; i++)
                    Drop (dropCoin);
            }
            return;
        }
        int currentLevel = playerShooting.CurrentGun.level;		
        GameObject playerCurrentGunPrefab = playerShooting.CurrentGun.pickUp;
        filteredDropObjects.Clear();
        // A fixed pickup bypasses the category lists, unless the player already holds that exact
        // gun.
        if (definateWeaponPickup != null && definateWeaponPickup != playerCurrentGunPrefab)
        {
            filteredDropObjects.Add(definateWeaponPickup);
        }
        else
        {
            AddWeaponFromList(ref filteredDropObjects, dropRifles, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropMachineGuns, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropShotguns, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropBazookas, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropGrenadeLaunchers, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropPistols, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropSMGs, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropSnipers, currentLevel, playerCurrentGunPrefab);
            AddWeaponFromList(ref filteredDropObjects, dropSilenced, currentLevel, playerCurrentGunPrefab);
        }
        if (filteredDropObjects.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so each candidate is equally
            // likely.
            int random = Random.Range(0,filteredDropObjects.Count );
            random = Mathf.Clamp(random, 0, filteredDropObjects.Count - 1);
            Drop(filteredDropObjects[random]);
        }
        else
        {
            if (dropCoin != null)
                Drop (dropCoin);
        }	
    }
}
