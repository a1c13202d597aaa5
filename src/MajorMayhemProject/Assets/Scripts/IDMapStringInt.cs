/*
 * Builds two lookup dictionaries in Awake from the serialized entry array, so a string game ID and
 * its int ID can be translated in either direction. Lookups only work after Awake has created the
 * dictionaries. An unknown key logs an error and returns -1 or an empty string instead of
 * throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class IDMapStringInt : MonoBehaviour
{
	[System.Serializable]
	public class IDMapEntry
	{
		public string gameId			= string.Empty;
		public int mappedId				= -1;

		public IDMapEntry()
		{
		}
	}

	public IDMapEntry[] achievementIDMap;

	public Dictionary<string, int> 	achievementGameToAchievementID;
	public Dictionary<int, string> 	achievementIDToAchievementGameID;

	public string 		identifier		= "IDMapStringInt";

	public 				IDMapStringInt()
	{
	}

	private void			Awake()
	{
		achievementGameToAchievementID = new Dictionary<string, int>();
		achievementIDToAchievementGameID = new Dictionary<int, string>();

		if (achievementIDMap != null)
		{
			for (int i = 0; i < achievementIDMap.Length; ++i)
			{
				// Dictionary.Add throws on a duplicate key, so every gameId and every mappedId
				// must be unique. For example, two entries both mapping to 3 stop the loop at the
				// second entry.
				achievementGameToAchievementID.Add(achievementIDMap[i].gameId, achievementIDMap[i].mappedId);
				achievementIDToAchievementGameID.Add(achievementIDMap[i].mappedId, achievementIDMap[i].gameId);
			}
		}
	}

	public int		GetMappedIDFromGameID(string gameID)
	{
		if (achievementGameToAchievementID.ContainsKey(gameID) == true)
		{
			return achievementGameToAchievementID[gameID];
		}

		Debug.LogError("GetMappedIDFromGameID no int ID found for string gameID " + gameID);
		return -1;
	}

	public string	GetGameIDFromMappedID(int mappedId)
	{
		if (achievementIDToAchievementGameID.ContainsKey(mappedId) == true)
		{
			return achievementIDToAchievementGameID[mappedId];
		}

		Debug.LogError("GetGameIDFromMappedID no string ID found for int mappedId " + mappedId);
		return string.Empty;
	}
}
