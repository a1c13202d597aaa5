/*
 * Cross-fades the Animation component on a tagged object into one clip picked at random from
 * startAnimations. The target is looked up in the post-load callback registered in Awake. Start
 * relies on that lookup having set targetObject, and if it is still null nothing plays.
 */
using UnityEngine;

public class PlayRandomAnimation : MonoBehaviour, UISpawner.PostLoadMessage
{
	public string targetTag;
	private GameObject targetObject;

	public AnimationClip[] startAnimations;
	
	void Awake()
	{
		//Register for post load callback.
		UISpawner.RegisterPostLoadMessageObject(this);
	}
	
	void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	public void OnPostLoad()
	{
		if(targetTag != string.Empty)
		{
			// A failed lookup is logged, not rethrown, so targetObject stays null and Start later
			// skips playback.
			try
			{
				targetObject = CachedUniqueTagObjectMap.GetObject(targetTag);
			}
			catch(UnityException)
			{
				Debug.LogError(GetType() + ".Start(): targetTag " + targetTag + " does not exist. GameObject " + gameObject.name + ".");
			}
		}
	}
	
	void Start ()
    {
		if(startAnimations == null || startAnimations.Length == 0)
			return;
		
		if(targetObject != null)
		{
			Animation targetAnimation = targetObject.GetComponent<Animation>();
			if(targetAnimation != null)
			{
				// The int overload of Random.Range excludes its upper bound, so with 3 clips the
				// index is 0, 1 or 2.
				int randomIndex = UnityEngine.Random.Range(0, startAnimations.Length);
	            targetAnimation.CrossFade(startAnimations[randomIndex].name);
			}	
		}
	}
}
