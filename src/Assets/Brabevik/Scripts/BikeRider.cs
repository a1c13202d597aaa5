using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Allows a bike mount to move with the player and handle the players death.
/// </summary>
[ExecuteInEditMode]
public class BikeRider : MonoBehaviour {
	public GameObject rider;
	public FollowRotationXYZ followRotation;
	public FollowXYZ followPosition;
	
	public MonoBehaviour[] disableBehaviours;
	
	public Rigidbody rigidbodyNode;
	
	public BlinkerParameters blinkerParameters;
	
	/// <summary>
	/// Cached health reference
	/// </summary>
	private Health health;
		
	void Awake() {
		// ExecuteInEditMode also runs Awake in the editor; listener registration and the Health
		// lookup happen only in play mode.
		if(!Application.isPlaying) {
			return;
		}
		
		if(rider == null || followPosition == null || followRotation == null) {
			enabled = false;
			return;	
		}
		
		Health potentialRiderHealth = rider.GetComponent<Health>();
		if(potentialRiderHealth != null) {
			// Add ourselves to the rider as a listener
			List<GameObject> listeners = new List<GameObject>();
			
			// The kill listener array is rebuilt with this object appended, so existing listeners
			// are kept.
			GameObject[] original = potentialRiderHealth.killListeners;
			if(original != null && original.Length > 0) {
				listeners.AddRange(original);
			}
			listeners.Add(gameObject);
			
			potentialRiderHealth.killListeners = listeners.ToArray();
		}
		
		health = GetComponent<Health>();
	}
	
	/// <summary>
	/// Update, if not in playmode make sure targets are set and always match up to rider
	/// </summary>
	void Update () {
		if(rider == null || followPosition == null || followRotation == null) {
			return;	
		}
		
		// In the editor, both follow targets are reassigned every frame so they track whichever
		// rider is set.
		if(!Application.isPlaying) {
			followPosition.target = rider.transform;
			followRotation.target = rider.transform;
		}
	}

	void OnKill(bool gameOver) {
		if(disableBehaviours != null && disableBehaviours.Length > 0) {
			for(int i = 0; i < disableBehaviours.Length; i++) {
				disableBehaviours[i].enabled = false;
			}
		}
		
		// Make the rigidbody fly off
		if(rigidbodyNode != null)  {
			rigidbodyNode.isKinematic = false;
			// VelocityChange ignores mass: an upward 0.5 velocity kick and a -20 spin about local
			// x, whatever the body weighs.
			rigidbodyNode.AddForce(new Vector3(0.0f, 0.5f, 0.0f), ForceMode.VelocityChange);
			rigidbodyNode.AddRelativeTorque(new Vector3(-20.0f, 0.0f, 0.0f), ForceMode.VelocityChange);
		}
		
		if(blinkerParameters != null) {
			blinkerParameters.StartBlink();
		}
		
		if(health != null) {
			// Turns off the bike's own Health once the rider is killed.
			health.enabled = false;
		}
	}
}
