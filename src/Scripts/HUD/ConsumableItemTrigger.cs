/*
 * On pickup, sends UseItem to the ConsumableItemHUDButton on the object CachedUniqueTagObjectMap
 * returns for childName, resolving it lazily.
 */
using UnityEngine;

public class ConsumableItemTrigger : MonoBehaviour
{
	public string childName;
	
	private ConsumableItemHUDButton hudButton;
	
	private void Awake()
	{		
		GameObject childObject = CachedUniqueTagObjectMap.GetObject(childName);
		
		hudButton = childObject.GetComponent<ConsumableItemHUDButton>();
	}
	
	void OnPickedUp()
	{
		if(hudButton == null)
		{
			Awake();
		}
		hudButton.SendMessage("UseItem");
	}
}
