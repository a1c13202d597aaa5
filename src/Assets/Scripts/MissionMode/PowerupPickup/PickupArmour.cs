/*
 * Armour pickup that gives the player kevlar first and a helmet second. After load it fetches the
 * player's armour and animation components. On pickup it reports an achievement and sets the
 * message and particle spawn point for the piece it added. Unless the player is blocking, it plays
 * the new-weapon animation. It then spawns a pooled effect parented to the player. When both
 * pieces are already worn, the message is cleared and the effect spawns at the player's own
 * transform.
 */
using UnityEngine;

public class PickupArmour : PickupItem 
{
	public string helmetMessage = "Helmet";
	public string kevlarMessage = "Kevlar";
	
	public GameObject armourAddedEffect;
	
    PlayerArmourController playerArmourController;
	PlayerAnimation playerAnimation;
	
	public override void Awake()
	{
		base.Awake();
	}
	
	protected override void OnPostLoadSpecific()
    {
		GameObject player = CachedUniqueTagObjectMap.GetObject ("Player");
		
		if(player != null)
		{
			playerArmourController = player.GetComponent<PlayerArmourController>();
			playerAnimation = player.GetComponent<PlayerAnimation>();
		}

        base.OnPostLoadSpecific();
	}
	
	public override void PickedUp ()
	{
		base.PickedUp();
	}

    public override void Disable()
    {
        base.Disable();
    }

	protected override void PickedUpSpecific (GameObject effect1Instance, GameObject effect2Instance)
    {	
		if(playerArmourController != null)
		{
            // Reported on every pickup, including when both pieces are already worn.
            InGameAchievementManager.ReportAchievement("armour_pickup", 1);

			// Fallback spawn point, used when no armour piece is added.
			Transform spawnEffectLocation = playerArmourController.transform;
			if(!playerArmourController.HasKevlar())
            {
				// A null or empty kevlarMessage leaves the existing pickupMessage in place.
				if(kevlarMessage != null && kevlarMessage != string.Empty)
					pickupMessage = kevlarMessage;
				
                playerArmourController.PutOnKevlar();
				
				spawnEffectLocation = playerArmourController.KevlarParticlesSpawn;
                
            }
            else if(!playerArmourController.HasHelmet())
            {
				if(helmetMessage != null && helmetMessage != string.Empty)
					pickupMessage = helmetMessage;

                playerArmourController.PutOnHelmet();
				
				spawnEffectLocation = playerArmourController.HelmetParticlesSpawn;
                
            }
			else
			{
				// Clearing the message means a pickup with full armour shows no text.
				pickupMessage = string.Empty;
			}
				
			if(!playerAnimation.Blocking)
            {
				playerAnimation.PlayAnimation(PlayerAnimation.PlayerAnimationType.NewWeapon, false);
			}
			
			if(armourAddedEffect != null)
			{
				GameObject pickupAddedEffectInstance = ObjectPoolManager.InstantiatePooled(armourAddedEffect, 
					spawnEffectLocation.position, 
					spawnEffectLocation.rotation);
				
				// Parenting makes the effect move with the player instead of staying where it
				// spawned.
				pickupAddedEffectInstance.transform.parent = playerArmourController.transform;
			}
		}
	}
}
