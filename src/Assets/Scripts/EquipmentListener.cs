/*
 * Registers its game object with Equipment as an equip listener during Awake.
 */
using UnityEngine;

public class EquipmentListener : MonoBehaviour
{
	private void Awake()
	{
		Equipment.AddEquipListener(this.gameObject);
	}
}
