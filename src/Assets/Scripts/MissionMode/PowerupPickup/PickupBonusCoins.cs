/*
 * Pickup that hands its coin amount and useCointMint flag to the BonusCoinsRewardCallout on the
 * first effect instance, then spawns that callout. Every other override simply calls the
 * PickupItem version.
 */
using UnityEngine;

public class PickupBonusCoins : PickupItem
{
    public int coins;
    public bool useCointMint = true;

    public override void Awake()
    {
        base.Awake();
    }

    protected override void OnPostLoadSpecific()
    {
        base.OnPostLoadSpecific();
    }

    public override void PickedUp()
    {
        base.PickedUp();
    }

    public override void Disable()
    {
        base.Disable();
    }

    protected override void PickedUpSpecific(GameObject effect1Instance, GameObject effect2Instance)
    {
        BonusCoinsRewardCallout rewardCallout = effect1Instance.GetComponent<BonusCoinsRewardCallout>();

        // If the first effect lacks the callout component, no coins are initialised or spawned
        // here.
        if (rewardCallout != null)
        {
            rewardCallout.Initialise(coins, useCointMint);
            rewardCallout.Spawn();
        }
    }
}
