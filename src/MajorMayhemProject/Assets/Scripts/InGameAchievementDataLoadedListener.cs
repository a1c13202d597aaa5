/*
 * Registers this GameObject as a listener in Awake. It copies the manager's current listener
 * array, appends itself and writes the longer array back.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameAchievementDataLoadedListener : MonoBehaviour
{
	public					InGameAchievementDataLoadedListener()
	{
	}
	
	private void			Awake()
	{
		List<GameObject>	listenerObjects = new List<GameObject>();
		GameObject[]		managerObjects = InGameAchievementManager.GetAchievementDataLoadedListeners();
		
		// A null or empty array simply starts a new list.
		if (managerObjects != null && managerObjects.Length > 0)
		{
			listenerObjects.AddRange(managerObjects);
		}
		
		listenerObjects.Add(this.gameObject);
		
		InGameAchievementManager.SetAchievementdataLoadedListeners(listenerObjects.ToArray());
	}
}
