/*
 * Clears the saved show-once popup records on request. Start must fetch the data component before
 * ResetSaveData is called.
 */
using UnityEngine;

public class ResetTutorials : MonoBehaviour
{
	private PersistentShowOncePopupData persistentShowOncePopupData;
	
	void Start()
	{
		persistentShowOncePopupData = PersistantDataSingleton.GetInstance().GetComponent<PersistentShowOncePopupData>();
	}
	
	public void ResetSaveData()
	{
		persistentShowOncePopupData.ResetData();
	}
}
