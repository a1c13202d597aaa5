/*
 * Keeps game statistics as StatCounter components indexed by StatID, and saves their counts to a
 * checksummed file. Start builds the ID map and registers Load and Save with SaveGameManager
 * events, and OnDestroy removes the same handlers. Save writes each counter as a tag, the name of
 * its ID and its count. Load maps each name back through the enum and updates the matching
 * counter. A static list of GameObjects can also be registered to receive messages through
 * SendMessage.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Utility;

public class StatisticsManager : MonoBehaviour {
	
	#region STATID
	/// <summary>
	/// Stats are saved by member name, not by number, so renaming a member drops its saved count
	/// while reordering members does not. None marks an unset counter and is never mapped.
	/// </summary>
	public enum StatID
	{
		None,
		BodyCount,
		RankXP,
		TotalShots,
		TotalHits,
	}
	#endregion
	
	private const string ID_COUNTER = "ID_COUNTER";
	private const string ID_STATS_MANAGER_END = "ID_STATS_MANAGER_END";
	
    #region Listeners
    /// <summary>
    /// The list is static, so it outlives any one manager and is shared by all of them.
    /// </summary>
    static List<GameObject> listeners = new List<GameObject>();
    /// <summary>
    /// A null listener is rejected, and a GameObject that is already listed is logged rather than
    /// added twice.
    /// </summary>
    public static void AddListener(GameObject listener)
    {
        if (listener == null)
        {
            Debug.LogError("StatisticsManager.AddListener() Trying to add null listener.");
            return; ;
        }
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
        else
        {
            Debug.LogError("StatisticsManager.AddListener() Listener added twice! " + listener.name);
        }
    }
    public static void RemoveListener(GameObject listener)
    {
        if (listener == null)
        {
            Debug.LogError("StatisticsManager.RemoveListener() Trying to remove null listener.");
            return; ;
        }
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
        else
        {
            Debug.LogError("StatisticsManager.AddListener() Listener removed twice or was never added! " + listener.name);
        }
    }
    void SendMessageToListeners(string message)
    {
        // work backwards to avoid index errors if an element is removed via the callback;
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            // A destroyed GameObject compares equal to null, so a stale entry is pruned here
            // instead of failing in SendMessage.
            if (listeners[i] == null)
            {
                Debug.LogError("RankManager.SendMessageToListeners() Listener has been destroyed without being removed.");
                listeners.RemoveAt(i);
                continue;
            }
            listeners[i].SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
    #endregion
    #region Singleton methods
    /// <summary>
    /// aww, yea, might as well make a GameManger Singleton..
    /// </summary>
    static StatisticsManager instance;
    public static StatisticsManager GetInstance()
    {
        return instance;
    }
    public static bool InstanceExists()
    {
        return instance != null;
    }
    #endregion
    
    public StatCounter[] stats;
    
    /// <summary>
    /// Built in Start from stats. Counters whose ID is None or already taken are left out.
    /// </summary>
    Dictionary<StatID, StatCounter> intStatMap = new Dictionary<StatID, StatCounter>();
	string saveFileName = "statistics.save";
	
	bool debugSave;
	/// <summary>
	/// Holds the checksum of the last applied data. A Load with the same checksum is not applied
	/// again.
	/// </summary>
	ulong loadedCRC;
	
	void Start()
	{
		// The instance is set in Start rather than Awake, with no duplicate check, so the last
		// manager to start replaces it.
		instance = this;
		
		for (int i=0; i<stats.Length; i++)
		{
			// A statID of 0 is StatID.None and is treated as unset. When two counters share an ID,
			// the first one in the array keeps it.
			if (stats[i].statID == 0)
				Debug.LogError( "StatisticsManager.Awake(): int stat id not set. " +
								"Cannot use stat counter on game object: " + 
								stats[i].name + " stat name: " + stats[i].statName);
			else if (intStatMap.ContainsKey(stats[i].statID) == false)
				intStatMap[stats[i].statID] = stats[i];
			else
				Debug.LogError( "StatisticsManager.Awake(): Two int stats share the same ID: " + stats[i].statID + 
								" gameObject1: " + intStatMap[stats[i].statID].name + 
								" gameObject2: " + stats[i].name);
		}
		
		SaveGameManager.RegistrationHelper(ref SaveGameManager.onAwakeEvent, Load);
		SaveGameManager.RegistrationHelper(ref SaveGameManager.onLevelEndedEvent, Save);
		SaveGameManager.RegistrationHelper(ref SaveGameManager.onRankIncreasedEvent, Save);
	}
	
	void OnDestroy()
	{
		SaveGameManager.onAwakeEvent -= Load;
		SaveGameManager.onLevelEndedEvent -= Save;
		SaveGameManager.onRankIncreasedEvent -= Save;
	}
	
	#region Serialize
	public void Save(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		
		for (int i=0; i<stats.Length; i++)
		{
			// Every counter is written, mapped or not, as the tag, the enum name of its ID and its
			// count, for example ID_COUNTER, RankXP, 150.
			bw.Write(ID_COUNTER);
			bw.Write(stats[i].statID.ToString());
			bw.Write(stats[i].Count);
		}
		
		bw.Write(ID_STATS_MANAGER_END);
		
		byte[] data = ms.GetBuffer();
		byte[] finalData = CRCCheckManager.CRCData(data, ref loadedCRC);

		if (debugSave == true)
			Debug.Log("Store.Save(): saving stats data to " + saveFileName);

		try
		{
			P31CloudFile.writeAllBytes(saveFileName, finalData);	
		}
		catch (System.Exception ex)
		{
			Debug.LogError( GetType() + ".Save(): Error saving stats. " + ex.Message);	
		}
	}
	
	public void Load(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		if (debugSave == true)
			Debug.Log("StatisticsManager.Load(): Attempting stats load.");
		
		bool fileReadyToUse = P31CloudFileHelper.FileReadyToRead(saveFileName, debugSave);
		
		if (fileReadyToUse == true)
		{
			try
			{
				if (debugSave == true)
					Debug.Log("StatisticsManager.Load(): Loading data...");
	
				byte[] data = P31CloudFile.readAllBytes(saveFileName);
				MemoryStream source = new MemoryStream(data);
				BinaryReader br = new BinaryReader(source);
				
				ulong crc = 0;
				bool crcValid = CRCCheckManager.CheckCRCValid(ref br, data, ref crc);

				// Counts are applied only when the checksum is valid and differs from the last
				// applied one.
				if (crcValid == true && loadedCRC != crc)
				{
					loadedCRC = crc;
					
					bool loadingStats = true;
					
					while (loadingStats == true)
					{
						string saveID = br.ReadString();
						switch (saveID)
						{
						case ID_COUNTER:
							string statName = br.ReadString();
							// A name that is no longer in StatID falls back to None, which is
							// never in the map. Its count is still read and then discarded, which
							// keeps the stream aligned.
							StatID statID = System.Enum.IsDefined(typeof(StatID), statName) ? ((StatID)System.Enum.Parse(typeof(StatID), statName)) : StatID.None;
							int count = br.ReadInt32();
							if (intStatMap.ContainsKey(statID) == true)
							{
								intStatMap[statID].Count = count;
							}
							break;
						case ID_STATS_MANAGER_END:
							// Unlike Store.Load, there is no exit on an empty tag, so running out
							// of data throws EndOfStreamException, which the IOException handler
							// catches. Listeners are not told after a load.
							loadingStats = false;
							break;
						default:
							break;
						}					
					}
					
					if (debugSave == true)
						Debug.Log("StatisticsManager.Load(): Data Read Successfully!");		
				}
				else if (loadedCRC == crc && debugSave == true)
				{
					Debug.Log("StatisticsManager.Load(): Hack crc check match. Data already loaded.");
				}
				else if (debugSave == true)
				{
					Debug.Log("StatisticsManager.Load(): CRC invalid for stats data.");
				}
				
				
			}
			catch (IOException ex)
			{
				Debug.Log("StatisticsManager.Load(): Something went wrong reading stats data! " + ex.Message);
			}
		}
		else if (debugSave == true)
			Debug.Log("StatisticsManager.Load(): No stats data to load.");
	}
	

	#endregion
	
	public void DeleteSaveData(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		// Removes only the file, and the counters in memory and loadedCRC keep their values.
		P31CloudFile.delete(saveFileName);
	}

}
