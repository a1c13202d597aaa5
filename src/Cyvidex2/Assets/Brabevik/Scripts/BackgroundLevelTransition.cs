using UnityEngine;

/// <summary>
/// Class to keep background gameobjects from being recycled between levels, so that its momentum
/// can continue and make progress when levels are being entered.
/// </summary>
public class BackgroundLevelTransition : MonoBehaviour {
	private static BackgroundLevelTransition backgroundInstance = null;
	
	public FollowXYZ cameraFollow;	// Rather than globally suppress following, just suppress the camera (which doesn't need to follow anyway) so that the background's y doesn't jump during transitions.
	
	/// <summary>
	/// If there was a previous instance take over its camera offset and kill it.
	/// </summary>
	void Start() {
		if(backgroundInstance != null) {
			cameraFollow.Offset = backgroundInstance.cameraFollow.Offset;
			Destroy(backgroundInstance.gameObject);
		}
		
		backgroundInstance = this;
		
		// Don't allow this to be destroyed
		DontDestroyOnLoad(this.gameObject);
	}
}
