using UnityEngine;
using System.Collections.Generic;
using System.IO;

// The player's in-game coins and the awards already paid. Saved inside store.save (Store.Save writes ID_WALLET then Wallet.Write).
public static class Wallet
{
	private const string coinsAddedMessage = "CoinsAdded";
	private const string coinsSpentMessage = "CoinsSpent";

	private const string ID_COINS = "ID_COINS";
	private const string ID_CLAIMED_AWARD = "ID_CLAIMED_AWARD";
	private const string ID_WALLET_END = "ID_WALLET_END";

	private const int coinMintValue = 1;

	private static int coins = 0;
	private static List<string> claimedAwards = new List<string>();

	/// <summary>
	/// Told "CoinsAdded" / "CoinsSpent" with the new total of coins.
	/// </summary>
	private static List<GameObject> listeners = new List<GameObject>();

	public static void AddListener(GameObject listener)
	{
		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
	}

	private static void SendMessageToListeners(string message)
	{
		// work backwards: listeners in unloaded scenes are gone
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i] == null)
			{
				listeners.RemoveAt(i);
				continue;
			}
			listeners[i].SendMessage(message, coins, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static int GetCoins()
	{
		return coins;
	}

	/// <summary>
	/// How many coins one minted coin is worth (coin drops and coin bonuses are multiplied by it).
	/// </summary>
	public static int GetCoinMintValue()
	{
		return coinMintValue;
	}

	public static bool SpendCoins(int cost)
	{
		if (cost > coins)
		{
			return false;
		}

		coins -= cost;
		SendMessageToListeners(coinsSpentMessage);
		return true;
	}

	/// <summary>
	/// Adds picked up coins.
	/// </summary>
	public static void AddCoins(int addedCoins)
	{
		AddCoins(addedCoins, true);
	}

	private static void AddCoins(int addedCoins, bool notifyListeners)
	{
		coins += addedCoins;

		if (notifyListeners)
		{
			SendMessageToListeners(coinsAddedMessage);
		}
	}

	public static void AwardCoins(string awardID, int awardedCoins)
	{
		AwardCoins(awardID, awardedCoins, true);
	}

	/// <summary>
	/// Pays an award once: an award ID already claimed pays nothing. notifyListeners false adds the coins quietly
	/// (awards paid again while loading).
	/// </summary>
	public static void AwardCoins(string awardID, int awardedCoins, bool notifyListeners)
	{
		if (ClaimedAward(awardID))
		{
			return;
		}

		claimedAwards.Add(awardID);
		AddCoins(awardedCoins, notifyListeners);
	}

	public static bool ClaimedAward(string awardID)
	{
		return claimedAwards.Contains(awardID);
	}

	/// <summary>
	/// The wallet is saved in the store's file, so this has the store save.
	/// </summary>
	public static void SaveWallet()
	{
		SaveGameManager.Trigger(SaveGameManager.onSaveStoreEvent, false);
	}

	public static void Write(ref BinaryWriter writer)
	{
		writer.Write(ID_COINS);
		writer.Write(coins);

		for (int i = 0; i < claimedAwards.Count; i++)
		{
			writer.Write(ID_CLAIMED_AWARD);
			writer.Write(claimedAwards[i]);
		}

		writer.Write(ID_WALLET_END);
	}

	public static void Read(ref BinaryReader reader)
	{
		claimedAwards.Clear();

		while (true)
		{
			string readID = reader.ReadString();
			switch (readID)
			{
			case ID_COINS:
				coins = reader.ReadInt32();
				break;
			case ID_CLAIMED_AWARD:
				claimedAwards.Add(reader.ReadString());
				break;
			case ID_WALLET_END:
			case "":
				return;
			}
		}
	}
}
