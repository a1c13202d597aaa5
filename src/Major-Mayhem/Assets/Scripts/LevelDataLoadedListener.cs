/*
 * Adds its own GameObject to the persistent level data manager's list of objects that are told
 * when level data has loaded. The array is copied into a list, extended and written back, so
 * listeners already in it are kept. This relies on the manager instance already existing when
 * Awake runs.
 */
using UnityEngine;
using System.Collections.Generic;


public class LevelDataLoadedListener : MonoBehaviour {
	private void Awake() {
		PersistantLevelDataManager dataManager = PersistantLevelDataManager.GetInstance();
		
		List<GameObject> listeners = new List<GameObject>();
		
		GameObject[] existingListeners = dataManager.levelDataLoadedListeners;
		if(existingListeners != null && existingListeners.Length > 0) {
			listeners.AddRange(existingListeners);
		}
		
		listeners.Add(gameObject);
		
		dataManager.levelDataLoadedListeners = listeners.ToArray();
	}
}
