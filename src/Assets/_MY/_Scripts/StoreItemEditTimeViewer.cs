using UnityEngine;

/// <summary>
/// Store item edit time viewer. Initialises a PrefabMenuItem based on a Store Item during edit time.
/// Useful for choreographing ui animations. Don't use this in game.
/// Requires a Collider on the item to work as expected as it uses a ray cast from the mouse and ignores invisible colliders.
/// </summary>
[ExecuteInEditMode]
public class StoreItemEditTimeViewer : MonoBehaviour
{
	public StoreMenuItem menuItem;
	public StoreItem storeItem;
	public bool updateWithSelected = true;
	
	public void Update ()
	{
	}
}
