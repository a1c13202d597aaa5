using UnityEngine;

/// <summary>
/// Unity static batching doesn't work on prefabs because the static batch scripts activate
/// after the UISpawner actually instantiates a copy of the prefab.  It ends up batching the
/// parent prefab, but none of the copied items.
/// </summary>
public class StaticBatch : MonoBehaviour, UISpawner.PostLoadMessage 
{
	public bool activated = true;
	
	// Do this in Awake so the UISpawner doesn't bother queueing this item on releases
	void Awake()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	/// <summary>
	/// Runs after the UISpawner copy exists, so the instantiated objects get batched. Skipped when
	/// activated is false.
	/// </summary>
	public void OnPostLoad()
	{
		if (activated)
			StaticBatchingUtility.Combine(this.gameObject);
	}
}
