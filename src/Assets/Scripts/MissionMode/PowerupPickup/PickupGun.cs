/*
 * Weapon pickup that passes its weapon prefab to PlayerShooting.InitialiseGun. Unless the player
 * is blocking, it also cross-fades the new-weapon animation. It reports which unlock scene number
 * applies under the current content setting.
 */
using UnityEngine;

public class PickupGun : PickupItem
{
	PlayerShooting playerShooting;
	PlayerAnimation playerAnimation;
	
	public GameObject weapon;
	public int unlockScene;
    public int unlockSceneLite;
    public int unlockScenePublisherDemo;
	public string storeID = "pistol";
	
	public override void Awake()
	{
		base.Awake();
	}

    public int UnlockScene
    {
        get
        {
            // Full returns unlockScene and Lite returns unlockSceneLite. Any other content value
            // falls through to unlockScenePublisherDemo.
            if (Contents.content == Content.Full)
            {
                return unlockScene;
            }
            else if (Contents.content == Content.Lite)
            {
                return unlockSceneLite;
            }
            else
            {
                return unlockScenePublisherDemo;
            }
        }
    }

	protected override void OnPostLoadSpecific()
    {
		GameObject player = CachedUniqueTagObjectMap.GetObject ("Player");
		if(player != null)
        {
			playerShooting = player.GetComponent<PlayerShooting>();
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
		// If no player was found after load, playerShooting stays null and this pickup grants
		// nothing.
		if(playerShooting != null)
		{
            playerShooting.InitialiseGun(weapon);

            if (!playerAnimation.Blocking)
            {
                playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.NewWeapon, false);
            }
		}
	}
}
