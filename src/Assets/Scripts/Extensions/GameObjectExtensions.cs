using UnityEngine;

public static class GameObjectExtensions
{
	// The first T on this object or on the nearest of its parents
	public static T GetComponentInParents<T>(this GameObject gameObject) where T : Component
	{
		Transform current = gameObject.transform;
		while(current != null)
		{
			T component = current.GetComponent<T>();
			if(component != null)
			{
				return component;
			}
			current = current.parent;
		}
		return null;
	}

	// Same as SetActiveRecursively, without building arrays of the children
	public static void SetActiveRecursivelyNoAlloc(this GameObject gameObject, bool state)
	{
		gameObject.SetActive(state);

		Transform transform = gameObject.transform;
		for(int i = 0; i < transform.childCount; i++)
		{
			SetActiveRecursivelyNoAlloc(transform.GetChild(i).gameObject, state);
		}
	}

	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;

		Transform transform = gameObject.transform;
		for(int i = 0; i < transform.childCount; i++)
		{
			SetLayerRecursively(transform.GetChild(i).gameObject, layer);
		}
	}
}
