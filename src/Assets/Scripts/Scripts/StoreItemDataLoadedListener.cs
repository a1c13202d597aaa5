/*
 * Registers this GameObject as a store-loaded listener at Start and unregisters it on destroy.
 */
using UnityEngine;

public class StoreItemDataLoadedListener : MonoBehaviour {
	// Use this for initialization
	void Start () {
        Store.AddStoreLoadedListener(gameObject);
	}
	
	void OnDestroy () {
        Store.RemoveStoreLoadedListener(gameObject);
	}
}
