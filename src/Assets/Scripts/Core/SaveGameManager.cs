using UnityEngine;
using System;
using System.Collections.Generic;

// Starts every load and save: the savers register their Load/Save handlers on these events, and each handler is called
// with who the player is (playerID, deviceID, playerIDAuthenticated), which this learns from GameCenter.
public class SaveGameManager : MonoBehaviour
{
	public static Action<string, string, bool> onAwakeEvent;
	public static Action<string, string, bool> onLevelEndedEvent;
	public static Action<string, string, bool> onAuthenticationChangedEvent;
	public static Action<string, string, bool> onRankIncreasedEvent;
	public static Action<string, string, bool> onAchievementCompletedEvent;
	public static Action<string, string, bool> onStoreItemPurchasedEvent;
	public static Action<string, string, bool> onSaveStoreEvent;

	// (newPlayerID, oldPlayerID)
	public static Action<string, string> onPlayerIDChangedEvent;

	// Fired when iCloud brings a newer document (by file name) or key-value (by key) from another device.
	public static Dictionary<string, Action<string, string, bool>> onCloudSyncDocumentEvent = new Dictionary<string, Action<string, string, bool>>();
	public static Dictionary<string, Action<string, string, bool>> onCloudSyncKeyValueEvent = new Dictionary<string, Action<string, string, bool>>();

	private static SaveGameManager saveGameManagerInstance = null;

	private static string playerID = string.Empty;
	private static string deviceID = string.Empty;
	private static bool playerIDAuthenticated = false;

	private bool awakeEventSent = false;
	private bool debugSave = false;

	void Awake()
	{
		if (saveGameManagerInstance != null && saveGameManagerInstance != this)
		{
			enabled = false;
			Destroy(this);
			return;
		}

		saveGameManagerInstance = this;
		DontDestroyOnLoad(gameObject);

		// Nobody is signed in until GameCenter says so.
		playerID = string.Empty;
		playerIDAuthenticated = false;
		deviceID = GameCenter.GetDeviceID();
	}

	// The first frame comes after the Awake and Start of every object in the first scene, and the savers register in both.
	void Update()
	{
		if (!awakeEventSent)
		{
			awakeEventSent = true;

			if (debugSave)
				Debug.Log(GetType().Name + ".Update(): game started, loading.");

			Trigger(onAwakeEvent, false);
		}

		UpdatePlayer();
	}

	void UpdatePlayer()
	{
		string newPlayerID = GameCenter.GetPlayerID();
		bool newPlayerIDAuthenticated = GameCenter.IsAuthenticated();

		if (newPlayerID == playerID && newPlayerIDAuthenticated == playerIDAuthenticated)
			return;

		string oldPlayerID = playerID;
		playerID = newPlayerID;
		playerIDAuthenticated = newPlayerIDAuthenticated;

		Debug.Log(GetType().Name + ".UpdatePlayer(): player " + playerID + " authenticated " + playerIDAuthenticated);

		if (playerID != oldPlayerID && onPlayerIDChangedEvent != null)
			onPlayerIDChangedEvent(playerID, oldPlayerID);

		Trigger(onAuthenticationChangedEvent, false);
	}

	// Adds the handler once, however often its owner registers.
	public static void RegistrationHelper(ref Action<string, string, bool> saveEvent, Action<string, string, bool> handler)
	{
		saveEvent -= handler;
		saveEvent += handler;
	}

	public static void RegistrationHelper(ref Action<string, string> saveEvent, Action<string, string> handler)
	{
		saveEvent -= handler;
		saveEvent += handler;
	}

	public static void RegistrationHelper(ref Dictionary<string, Action<string, string, bool>> saveEvents, string key, Action<string, string, bool> handler)
	{
		if (!saveEvents.ContainsKey(key))
			saveEvents.Add(key, null);

		saveEvents[key] -= handler;
		saveEvents[key] += handler;
	}

	public static void Trigger(Action<string, string, bool> handler)
	{
		Trigger(handler, false);
	}

	// synchronise: also commit what the handlers stored in PlayerPrefs now rather than at quit (the game asks for it at
	// the end of a level). On a device with iCloud the key-values would be pushed then too; iCloud is not available here.
	public static void Trigger(Action<string, string, bool> handler, bool synchronise)
	{
		if (handler != null)
			handler(playerID, deviceID, playerIDAuthenticated);

		if (synchronise)
			PlayerPrefs.Save();
	}
}
