/*
 * Drops armour from the first drop object when the player's armour isn't full and armour drops are
 * enabled; otherwise falls back to the optional power-up drop.
 */
using UnityEngine;

public class DropArmour : DropItem
{
	private PlayerArmourController armourController;
	
	public DropPowerUp powerupDrop;
	
	public override void Awake()
	{
		this.armourController = CachedUniqueTagObjectMap.GetObject("Player").GetComponent<PlayerArmourController>();
		
		if(this.powerupDrop != null)
		{
			// The fallback power-up drop uses this drop's offset.
			this.powerupDrop.dropOffset = this.dropOffset;
		}
		
		base.Awake();
	}
	
	public override void Drop()
	{
		if(!this.armourController.FullArmour() && GameModeManager.GetEnableArmourDrops())
		{
			base.Drop(this.dropObjects[0]);
		}
		else if(this.powerupDrop != null)
		{
			this.powerupDrop.Drop();
		}
	}
}
