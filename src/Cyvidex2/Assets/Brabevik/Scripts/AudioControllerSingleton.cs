using UnityEngine;

/// <summary>
/// Use this class to get the singleton audio controller that will not be removed automatically
/// between levels (such as background music and ambient sounds).
/// </summary>
public class AudioControllerSingleton : MonoBehaviour {
	// Hold onto the instance so it can be accessed by Music Controllers and Ambient SoundControllers
	private static AudioControllerSingleton singletonInstance;
	
	/// <summary>
	/// The instance should only be accessed through this method (don't allow out to read it and write it incase other scripts change it)
	/// </summary>
	/// <returns>
	/// The instance.
	/// </returns>
	public static AudioControllerSingleton GetInstance() {
		// Null until the first instance has run Awake.
		return singletonInstance;
	}
	
	/// <summary>
	/// Does an instance of AudioControllerSingleton already exist?
	/// </summary>
	/// <returns>
	/// The exists.
	/// </returns>
	public static bool InstanceExists() {
		return singletonInstance != null;
	}
	
	void Awake() {
		// A later copy, such as one in a newly loaded scene, destroys its whole GameObject. The
		// return keeps it from taking over the instance, so only the first one survives.
		if (singletonInstance != null && singletonInstance != this) {
			DestroyImmediate(this.gameObject);
			return;
		}
		singletonInstance = this;
	
		// Don't allow this to be destroyed
		DontDestroyOnLoad(this.gameObject);
	}
	
	void OnEnable() {
	}
}
