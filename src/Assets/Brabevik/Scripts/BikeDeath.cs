using UnityEngine;

/// <summary>
/// Disables the given behaviours when the bike is killed
/// </summary>
public class BikeDeath : MonoBehaviour {
	public MonoBehaviour[] disableBehaviours;
	
	/// <summary>
	/// Every listed behaviour must be assigned; the gameOver flag is not used.
	/// </summary>
	void OnKill(bool gameOver) {
		if(disableBehaviours != null && disableBehaviours.Length > 0) {
			for(int i = 0; i < disableBehaviours.Length; i++) {
				disableBehaviours[i].enabled = false;
			}
		}
	}
}
