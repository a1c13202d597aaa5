/*
 * Gives the same two-way lookup as the int version, but both IDs are strings and the dictionaries
 * are filled in Awake. An unknown key comes back unchanged, so an ID with no entry passes through
 * as itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class IDMapStringString : MonoBehaviour
{
	[System.Serializable]
	public class IDMapEntry
	{
		public string gameId			= string.Empty;
		public string mappedId			= string.Empty;

		public IDMapEntry()
		{
		}
	}

	public IDMapEntry[] achievementIDMap;

	public Dictionary<string, string> 	achievementGameToAchievementID;
	public Dictionary<string, string> 	achievementIDToAchievementGameID;

	public string indentifier = "IDMapStringString";

	public 				IDMapStringString()
	{
	}

	private void			Awake()
	{
		achievementGameToAchievementID = new Dictionary<string, string>();
		achievementIDToAchievementGameID = new Dictionary<string, string>();

		if (achievementIDMap != null)
		{
			for (int i = 0; i < achievementIDMap.Length; ++i)
			{
				// Add throws on duplicates, so gameIds and mappedIds must each be unique within
				// the array.
				achievementGameToAchievementID.Add(achievementIDMap[i].gameId, achievementIDMap[i].mappedId);
				achievementIDToAchievementGameID.Add(achievementIDMap[i].mappedId, achievementIDMap[i].gameId);
			}
		}
	}

	public string	GetMappedIDFromGameID(string gameID)
	{
		if (achievementGameToAchievementID.ContainsKey(gameID) == true)
		{
			return achievementGameToAchievementID[gameID];
		}

		// Fallback without logging: "abc" with no entry returns "abc".
		return gameID;
	}

	public string	GetGameIDFromMappedID(string mappedId)
	{
		if (achievementIDToAchievementGameID.ContainsKey(mappedId) == true)
		{
			return achievementIDToAchievementGameID[mappedId];
		}

		return mappedId;
	}
}
