using UnityEngine;

/// <summary>
/// Follows a target's position on the chosen axes, optionally keeping an offset from it.
/// </summary>
public class FollowXYZ : MonoBehaviour {
	public Transform target;
	
	public bool followX = true;
	public bool followY = true;
	public bool followZ = true;
	
	// How fast each axis closes the gap to the target (fraction per second); 0 keeps up exactly
	public Vector3 followSpeed = Vector3.zero;
	
	public bool useOffset = true;
	public Vector3 Offset = Vector3.zero;
	
	public void UseOffset(bool use) {
		useOffset = use;
	}
	
	/// <summary>
	/// Jump straight to the target on the given axes.
	/// </summary>
	public void ResetPosition(bool x, bool y, bool z) {
		if(!HasTarget()) {
			return;
		}
		
		Vector3 targetPosition = GetTargetPosition();
		Vector3 position = transform.position;
		if(x) {
			position.x = targetPosition.x;
		}
		if(y) {
			position.y = targetPosition.y;
		}
		if(z) {
			position.z = targetPosition.z;
		}
		transform.position = position;
	}
	
	// FollowXYZs follows a group instead of one target.
	protected virtual bool HasTarget() {
		return target != null;
	}
	
	protected virtual Vector3 GetTargetPosition() {
		if(useOffset) {
			return target.position + Offset;
		}
		return target.position;
	}
	
	void LateUpdate() {
		if(!HasTarget()) {
			return;
		}
		
		Vector3 targetPosition = GetTargetPosition();
		Vector3 position = transform.position;
		if(followX) {
			position.x = Follow(position.x, targetPosition.x, followSpeed.x);
		}
		if(followY) {
			position.y = Follow(position.y, targetPosition.y, followSpeed.y);
		}
		if(followZ) {
			position.z = Follow(position.z, targetPosition.z, followSpeed.z);
		}
		transform.position = position;
	}
	
	private float Follow(float current, float wanted, float speed) {
		if(speed <= 0.0f) {
			return wanted;
		}
		return Mathf.Lerp(current, wanted, speed * Time.deltaTime);
	}
}
