using UnityEngine;
using System.Collections.Generic;


public class LevelDataLoadedListener : MonoBehaviour {
	private void Awake() {
		PersistantLevelDataManager dataManager = PersistantLevelDataManager.GetInstance();
		
		List<GameObject> listeners = new List<GameObject>();
		
		GameObject[] temp = dataManager.levelDataLoadedListeners;
		if(temp != null && temp.Length > 0) {
			listeners.AddRange(temp);
		}
		
		listeners.Add(gameObject);
		
		dataManager.levelDataLoadedListeners = listeners.ToArray();
	}
}
