using UnityEngine;
using System.Collections.Generic;

// Reuses deactivated copies of a prefab instead of instantiating and destroying new ones.
// A copy is free while it is deactivated (DestroyPooled, or its own scripts turning it off).
// Copies are ordinary scene objects: a level load destroys them, and the pool forgets them.
public static class ObjectPoolManager
{
	private class Pool
	{
		public GameObject prefab;
		public List<GameObject> copies = new List<GameObject>();
	}

	// One pool per prefab, by the prefab's instance id
	private static Dictionary<int, Pool> pools = new Dictionary<int, Pool>();

	public static GameObject InstantiatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		Pool pool;
		if(!pools.TryGetValue(prefab.GetInstanceID(), out pool))
		{
			pool = new Pool();
			pool.prefab = prefab;
			pools.Add(prefab.GetInstanceID(), pool);
		}

		GameObject copy = null;
		for(int i = pool.copies.Count - 1; i >= 0; i--)
		{
			GameObject candidate = pool.copies[i];
			if(candidate == null)
			{
				// Destroyed, by a level load or by its own scripts
				pool.copies.RemoveAt(i);
			}
			else if(copy == null && !candidate.activeSelf)
			{
				copy = candidate;
			}
		}

		if(copy == null)
		{
			copy = (GameObject)Object.Instantiate(prefab, position, rotation);
			pool.copies.Add(copy);
		}
		else
		{
			// Make the copy look as a new instance would: unparented, placed, children active as in the prefab
			Transform copyTransform = copy.transform;
			copyTransform.parent = null;
			copyTransform.position = position;
			copyTransform.rotation = rotation;
			copyTransform.localScale = prefab.transform.localScale;
			RestoreChildrenActive(prefab.transform, copyTransform);

			copy.SetActive(true);

			// Start only runs once per component, so the reused copy's scripts are restarted by message
			copy.BroadcastMessage("Start", SendMessageOptions.DontRequireReceiver);
		}

		copy.BroadcastMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);

		return copy;
	}

	// Takes a copy back: it is deactivated and kept for reuse
	public static void DestroyPooled(GameObject gameObject)
	{
		gameObject.SetActive(false);
	}

	// Takes back every copy still out before the level is left, letting its scripts clean up first
	public static void EndOfLevelAutoPool()
	{
		List<int> keys = new List<int>(pools.Keys);
		for(int k = 0; k < keys.Count; k++)
		{
			Pool pool = pools[keys[k]];
			pool.copies.RemoveAll(IsDestroyed);

			GameObject[] copies = pool.copies.ToArray();
			for(int i = 0; i < copies.Length; i++)
			{
				GameObject copy = copies[i];
				if(copy != null && copy.activeSelf)
				{
					copy.BroadcastMessage("OnEndOfLevelAutoPool", SendMessageOptions.DontRequireReceiver);

					if(copy != null && copy.activeSelf)
					{
						DestroyPooled(copy);
					}
				}
			}

			if(pool.copies.Count == 0 && pool.prefab == null)
			{
				pools.Remove(keys[k]);
			}
		}
	}

	private static bool IsDestroyed(GameObject copy)
	{
		return copy == null;
	}

	private static void RestoreChildrenActive(Transform source, Transform copy)
	{
		for(int i = 0; i < source.childCount; i++)
		{
			Transform sourceChild = source.GetChild(i);
			Transform copyChild = FindCopyChild(copy, sourceChild.name, i);
			if(copyChild != null)
			{
				copyChild.gameObject.SetActive(sourceChild.gameObject.activeSelf);
				RestoreChildrenActive(sourceChild, copyChild);
			}
		}
	}

	// The copy's child made from the prefab's child at index (children may have been moved since)
	private static Transform FindCopyChild(Transform copy, string name, int index)
	{
		if(index < copy.childCount && copy.GetChild(index).name == name)
		{
			return copy.GetChild(index);
		}

		for(int i = 0; i < copy.childCount; i++)
		{
			if(copy.GetChild(i).name == name)
			{
				return copy.GetChild(i);
			}
		}
		return null;
	}
}
