using UnityEngine;

// On the effect a coin pickup spawns (PickupBonusCoinSingle): pays the coins it is given into the wallet.
public class CoinPickedUp : MonoBehaviour
{
	public int coinsValue = 0;

	void LateUpdate()
	{
		if (coinsValue > 0)
		{
			Wallet.AddCoins(coinsValue);
			coinsValue = 0;
		}
	}
}
