/*
 * Keeps one object alive across scene loads and indexes its direct children by name and by tag, so
 * that any script can fetch a shared effect object by string. Awake stores the instance in a
 * static field and builds both maps. GetSharedEffect looks up the name map first and then the tag
 * map, which logs an obsolete warning. It returns null with an error when Awake has not yet run or
 * nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedParticles : MonoBehaviour 
{
	// We only want one of these, save a static ref in awake 
	private static SharedParticles sharedParticlesInstance;
	
	private Dictionary<string, GameObject> childMap = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> childTagMap = new Dictionary<string, GameObject>( );
	
	public static SharedParticles GetInstance()
	{
		return sharedParticlesInstance;
	}

	public static bool InstanceExists()
	{
		return (sharedParticlesInstance != null);
	}

	void Awake()
	{
		// A later instance's Awake overwrites this reference, so only the newest object is
		// reachable through the static accessors.
		sharedParticlesInstance = this;
		
		DontDestroyOnLoad(gameObject);

		for (int i = 0; i < transform.childCount; i++) 
		{
			GameObject child = transform.GetChild(i).gameObject;
			
			// On a repeated name the first child is kept and later ones are only logged.
			if (!childMap.ContainsKey(child.name))
			{
				childMap.Add(child.name, child);
			}
			else 
			{
				Debug.LogError("SharedParticles.GetSharedEffect() two children have the same name. They must be unique.");
			}

			// Empty and "Untagged" tags are skipped without an error, because many children share
			// the default tag; on a repeated real tag the first child is kept.
			if (!childTagMap.ContainsKey(child.tag) && child.tag != string.Empty && child.tag != "Untagged" )
			{
				childTagMap.Add(child.tag, child);
			}
			else if( childTagMap.ContainsKey( child.tag ))
			{
				Debug.LogError("SharedParticles.GetSharedEffect() two children have the same tag. They must be unique.");
			}
		}
	}
	
	void OnEnable()
	{
	}
	
	public static GameObject GetSharedEffect(string name) 
	{
		if (sharedParticlesInstance == null)
		{
			Debug.LogError("SharedParticles.GetSharedEffect() sharedParticlesInstance does not exist");
			return null;
		}
		
		// Names take precedence, so a string matching one child's name and another child's tag
		// returns the named child.
		if (sharedParticlesInstance.childMap.ContainsKey(name))
		{
			return sharedParticlesInstance.childMap[name];
		}		
		else if (sharedParticlesInstance.childTagMap.ContainsKey(name))
		{
			Debug.LogWarning("SharedParticles.GetSharedEffect() script using shared effect Tag, This is obsolete. Tag: " + name);
			return sharedParticlesInstance.childTagMap[name];
		}
		
		Debug.LogError("SharedParticles.GetSharedEffect() shared effect does not exist: " + name);
		return null;
	}
}
