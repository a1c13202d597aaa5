/*
 * Coin pickup that writes its coinValue into the CoinPickedUp component on the first effect
 * instance created at pickup. Every other override only calls PickupItem.
 */
using UnityEngine;

public class PickupBonusCoinSingle : PickupItem {
	public int coinValue;
	
	public override void Awake ()
    {
		base.Awake ();
	}
	
	protected override void OnPostLoadSpecific()
    {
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
		CoinPickedUp coinPickedUp = effect1Instance.GetComponent<CoinPickedUp>();
		// If the first effect has no CoinPickedUp component, the value is not passed on.
		if(coinPickedUp != null)
        {
			coinPickedUp.coinsValue = coinValue;
		}
	}
}
