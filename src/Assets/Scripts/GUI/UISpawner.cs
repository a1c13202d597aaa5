using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Put one in each scene. When the level loads it makes copies of the UI prefabs, then tells every registered
/// PostLoadMessage object that the level's UI is there (OnPostLoad), once per level load.
/// </summary>
public class UISpawner : MonoBehaviour
{
	public interface PostLoadMessage
	{
		void OnPostLoad();
	}

	public GameObject[] uiPrefabs = new GameObject[0];

	static List<PostLoadMessage> postLoadMessageObjects = new List<PostLoadMessage>();
	static bool postLoaded = false;

	public static void RegisterPostLoadMessageObject(PostLoadMessage postLoadMessageObject)
	{
		if(!postLoadMessageObjects.Contains(postLoadMessageObject))
		{
			postLoadMessageObjects.Add(postLoadMessageObject);
		}

		// Made after this level's post load (e.g. dropped during play): it won't get another, so tell it now.
		if(postLoaded)
		{
			postLoadMessageObject.OnPostLoad();
		}
	}

	public static void UnregisterPostLoadMessageObject(PostLoadMessage postLoadMessageObject)
	{
		postLoadMessageObjects.Remove(postLoadMessageObject);
	}

	void Awake()
	{
		for(int i = 0; i < uiPrefabs.Length; i++)
		{
			if(uiPrefabs[i] != null)
			{
				Instantiate(uiPrefabs[i]);
			}
		}

		CachedUniqueTagObjectMap.AquireCachedObjects();

		postLoaded = true;
		PostLoadMessage[] postLoadObjects = postLoadMessageObjects.ToArray();
		for(int i = 0; i < postLoadObjects.Length; i++)
		{
			// Skip objects destroyed (and so unregistered) by an earlier OnPostLoad.
			if(postLoadMessageObjects.Contains(postLoadObjects[i]))
			{
				postLoadObjects[i].OnPostLoad();
			}
		}
	}

	void OnDestroy()
	{
		// The level is unloading: objects registering from now on wait for the next level's post load.
		postLoaded = false;
	}
}
