/*
 * Swaps the player from gun to grenade. After load it caches the player's shooting, grenade and
 * movement components. Pickup is refused while the player runs or already holds a grenade. On
 * pickup it disables shooting, hides the gun, enables the grenade component and spawns the
 * grenade.
 */
using UnityEngine;

public class PickupGrenade : PickupItem
{
    PlayerShooting playerShooting;
    PlayersGrenade playerGrenade;
    PlayerMovement playerMovement;

    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnPostLoadSpecific()
    {
        GameObject player = CachedUniqueTagObjectMap.GetObject("Player");

        if (player != null)
        {
            playerShooting = player.GetComponent<PlayerShooting>();
            playerGrenade = player.GetComponent<PlayersGrenade>();
            playerMovement = player.GetComponent<PlayerMovement>();
        }

        base.OnPostLoadSpecific();
    }

    public override void PickedUp()
    {
        //Can't pick up if the player is running.
        if (playerMovement.State == PlayerMovement.MovementState.Run)
        {
            // Returning before base.PickedUp means none of the base pickup handling runs for this
            // attempt.
            return;
        }

        //Only one grenade can be held at once.
        if (playerGrenade.IsHoldingGrenade())
        {
            return;
        }

        base.PickedUp();
    }

    protected override void PickedUpSpecific(GameObject effect1Instance, GameObject effect2Instance)
    {
        playerShooting.enabled = false;
        playerGrenade.enabled = true;
        playerShooting.HideGun();
        playerGrenade.SpawnGrenade();
    }
}
