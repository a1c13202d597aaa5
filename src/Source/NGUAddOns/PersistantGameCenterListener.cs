/*
 * Declares static listener registration, Unity lifecycle and player authentication callbacks, each
 * with an empty body, so calling any of them changes no state.
 */
using UnityEngine;

public class PersistantGameCenterListener : MonoBehaviour
{

	/// <summary>
	/// The listener passed in is not stored anywhere.
	/// </summary>
	public static void AddListener(GameObject newListener) {
		
	}
	
	public static void RemoveListener(GameObject oldListener)  {
		
	}

	void Awake() {

	}

	void OnPlayerAuthenticated() {

	}

	void OnPlayerAuthentionFailed(string error) {

	}

	void OnPlayerLoggedOut() {

	}


	void OnEnable(){

	}
	
	void SetAutherisedPlayer(string newPlayerIdentifier) {

	}
	
	void OnDisable() {

	}

	void Start () {
	}
}
