using UnityEngine;

/// <summary>
/// Handle character feet colliding with bamboo, causing it to shift and wobble.
/// </summary>
public class BambooFlex : MonoBehaviour {
	public AnimationClip collisionEnterAnimation;			/// The bending that occurs when the feet actually hit the bamboo
	public AnimationClip CollisionExitAnimation;			/// The relaxing motion when the feet leave
	public Animation animationNode;							/// The animation node that contains these animations
	
	public float flexThreshold = 1.0f;						/// A threshold in feet velocity weighting
	
	private bool flexing;									/// Whether or not we are bending already
	
	void OnCollisionEnter(Collision collision) {
		if(collision.gameObject.tag != "Player") {
			return;
		}
		
		if(flexing == false) {
			// Check against flex threshold so the bamboo doesn't bend when the player is
			// not actully moving, only when feet actually hit it
			if(collision.gameObject.rigidbody.velocity.magnitude >= flexThreshold) {
				animationNode.CrossFade(collisionEnterAnimation.name);
				flexing = true;
				
				// Drops a pending StopFlex from an earlier slowdown or exit so the relax clip
				// doesn't cut into this bend.
				CancelInvoke("StopFlex");
			}
		}
	}
	
	void OnCollisionStay(Collision collision) {
		if(collision.gameObject.tag != "Player") {
			return;
		}
		
		// Check again if the player is moving so if the player is in motion but they stop
		// on top of the bamboo (we check with OnCollisionStay, not just enter)  
		if(flexing == false) {
			if (collision.gameObject.rigidbody.velocity.magnitude > flexThreshold) {
				animationNode.CrossFade(collisionEnterAnimation.name);
				flexing = true;
				
				CancelInvoke("StopFlex");
			}
		}
		
		if(flexing == true) {
			// The IsInvoking check keeps the stop timer from restarting on every physics step
			// while the player stands still.
			if(collision.gameObject.rigidbody.velocity.magnitude < flexThreshold && !IsInvoking("StopFlex")) {
				Invoke("StopFlex", collisionEnterAnimation.length);
			}
		}
	}
	
	void OnCollisionExit(Collision collision) {
		if(collision.gameObject.tag != "Player" || flexing == false) {
			return;
		}
		
		// Relaxing waits one bend clip length so the bend can finish first.
		Invoke("StopFlex", collisionEnterAnimation.length);
	}
	
	void StopFlex() {
		flexing = false;
		animationNode.CrossFade(CollisionExitAnimation.name);
	}
}
