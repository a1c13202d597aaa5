/*
 * Picks at most one power-up from a weighted table each time Drop runs and spawns it, multiplying
 * coin counts by the wallet's mint value. OnPostLoad finds the HUD button by tag, and Drop uses it
 * to skip the airstrike entry when that button says it can't be used. Before OnPostLoad runs, the
 * button is null and that check is skipped.
 */
using UnityEngine;

public class DropPowerUp : DropItem, UISpawner.PostLoadMessage
{
    [System.Serializable]
    public class PowerUpDropChance
    {
        public GameObject powerUp;
        public float chance;
        public int quantity = 1;
    }
    
    public string airStrikeTag = "AirStrikeButton";
    private ConsumableItemHUDButton hudButton;
    public GameObject airStrike;
    public PowerUpDropChance[] powerUps;
    public GameObject coin;
    public bool useCoinMint = true;
        
    public override void Awake()
    {
        UISpawner.RegisterPostLoadMessageObject(this);
        base.Awake();
    }

    void OnDestroy()
    {
        UISpawner.UnregisterPostLoadMessageObject(this);
    }
    
    public void OnPostLoad()
    {
        GameObject go = CachedUniqueTagObjectMap.GetObject(airStrikeTag);
        hudButton = go.GetComponent<ConsumableItemHUDButton>();
    }
    
    public override void Drop()
    {
        // A single roll is compared with running sums of the chances. With chances 0.2 and 0.3 and
        // a roll of 0.4, the first entry fails (0.2) and the second passes (0.5). If no sum
        // reaches the roll, nothing drops.
        float random = Random.value;
        float chanceTotal = 0.0f;
        for (int i=0;i<powerUps.Length;i++)
        {
            if (powerUps[i].chance+chanceTotal >= random)
            {
                // Don't drop the Airstrike if the player already owns one.
                if (powerUps[i].powerUp == airStrike)
                    if (hudButton != null)
                        if (!hudButton.CanUseAirStrike())
                            continue;
                int quantity = powerUps[i].quantity;
                bool isCoin = powerUps[i].powerUp == coin;
                if (isCoin && useCoinMint)
                {
                    quantity *= Wallet.GetCoinMintValue();
                }
                for (int j = 0; j < quantity; j++)
                {   
                    GameObject dropped = Drop(powerUps[i].powerUp);
                    if (isCoin)
                    {
                        if (autoPickupCoins || autoPickupCoinsOverride)
                        {
                            // The coin's index in this batch is passed as the message argument.
                            dropped.SendMessage("AutoPickup", j, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                break;
            }
            chanceTotal += powerUps[i].chance;
        }
    }
}
