/*
 * Keeps one object alive across scene loads and relays calls as messages to the components on that
 * same GameObject. GetInstance returns the static instance set in Awake. After each level load it
 * sends OnPersistData, so any retain or do-not-retain call must happen before the load.
 */
using UnityEngine;

public class PersistantDataSingleton : MonoBehaviour
{
	private static PersistantDataSingleton persistantDataInstance;
	
	public static PersistantDataSingleton GetInstance() {
		// Awake normally sets the field. The tag lookup covers calls made before any Awake has
		// run, and it returns null when no object with that tag exists.
		if (persistantDataInstance == null) {
			GameObject sceneTransferDataObject = CachedUniqueTagObjectMap.GetObject ("SceneTransferData");
			if (sceneTransferDataObject != null) {
				persistantDataInstance = sceneTransferDataObject.GetComponent<PersistantDataSingleton>();
			}
		}
		return persistantDataInstance;
	}
	
	
	void Awake() {
		persistantDataInstance = this;
		gameObject.tag = "SceneTransferData";
		DontDestroyOnLoad(gameObject);
	}

    void OnLevelWasLoaded(int level) {
    	persistantDataInstance.PersistData();
    }
	void OnEnable() {
	}
	
	public void RetainData() {
		SendMessage("OnRetainData", SendMessageOptions.DontRequireReceiver);
	}
	
	void PersistData() {
		SendMessage("OnPersistData", SendMessageOptions.DontRequireReceiver);
	}
	
	public void DoNotRetainData() {
		SendMessage("OnDoNotRetainData", SendMessageOptions.DontRequireReceiver);
	}
	
	public void RetainPowerupsOnlyData() {
		SendMessage("OnRetainPowerupsOnlyData", SendMessageOptions.DontRequireReceiver);
	}
}
