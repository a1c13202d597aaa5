/*
 * Splits a coin reward across spawned coin pickups and shows the total on a text mesh. Initialise
 * must run before spawning: it sets how many coins the base spawner emits (count) and each coin's
 * value, both scaled by the wallet's coin mint value when requested. Each Spawn gives the first
 * coin its share plus the remainder and sends every spawned object AutoPickup with its spawn
 * index.
 */
using UnityEngine;

public class BonusCoinsRewardCallout : SpawnObject
{
    public TextMesh coinValueText = null;
    private int coins = 0;
    public int maxCount = 1;
    private bool useCoinMint = false;
    private int usedCoinValue = 0;

    private int valuePerSpawnedCoin = 0;
    private int leftOverCoins = 0;

    private int coinCount = 0;

    private bool first = true;

    public void Initialise(int _coins, bool _useCoinMint)
    {
        coinCount = 0;
        useCoinMint = _useCoinMint;
        coins = _coins;
        first = true;
        count = maxCount;
        if (useCoinMint == true)
        {
            int coinMint = Wallet.GetCoinMintValue();
            usedCoinValue = coins * coinMint;
            count *= coinMint;
        }
        else
        {
            usedCoinValue = coins;
        }
        
        // For example, 7 coins over a count of 3 gives 2 each with 1 left, so the first coin is
        // worth 3; 2 coins over a count of 3 gives 0 each, so count drops to 2 coins worth 1.
        valuePerSpawnedCoin = usedCoinValue / count;
        leftOverCoins = usedCoinValue % count;
        if (valuePerSpawnedCoin == 0)
        {
            count = leftOverCoins;
            valuePerSpawnedCoin = 1;
            leftOverCoins = 0;
        }

        coinValueText.text = "r" + usedCoinValue;
    }

    public override void Update()
    {
        base.Update();
    }
	
    public void Spawn(Transform coinSpawn)
    {
        spawnTransform = coinSpawn;
        Spawn();
    }

    public override GameObject Spawn()
    {
        GameObject coinObject = base.Spawn();

        PickupBonusCoinSingle coin = coinObject.GetComponent<PickupBonusCoinSingle>();
        if (coin != null)
        {
            if (first == true)
            {
                first = false;
                coin.coinValue = valuePerSpawnedCoin + leftOverCoins;
            }
            else
            {
                coin.coinValue = valuePerSpawnedCoin;
            }
        }

        coinObject.SendMessage("AutoPickup", coinCount, SendMessageOptions.DontRequireReceiver);        
        coinCount++;
        return coinObject;
    }

}
