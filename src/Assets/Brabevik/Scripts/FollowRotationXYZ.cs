/*
 * Copies a target's rotation onto this object after each frame's updates, either whole or per
 * Euler axis; with no target it leaves its rotation alone.
 */
using UnityEngine;

/// <summary>
/// Follows a target's rotation on the chosen axes.
/// </summary>
public class FollowRotationXYZ : MonoBehaviour {
	public Transform target;
	
	public bool followX = true;
	public bool followY = true;
	public bool followZ = true;
	
	void LateUpdate() {
		if(target == null) {
			return;
		}
		
		// When all three axes are followed, the quaternion is copied directly, skipping the
		// Euler-angle round trip.
		if(followX && followY && followZ) {
			transform.rotation = target.rotation;
			return;
		}
		
		Vector3 targetAngles = target.eulerAngles;
		Vector3 angles = transform.eulerAngles;
		if(followX) {
			angles.x = targetAngles.x;
		}
		if(followY) {
			angles.y = targetAngles.y;
		}
		if(followZ) {
			angles.z = targetAngles.z;
		}
		transform.eulerAngles = angles;
	}
}
