/*
 * Switches the FollowXYZs component onto a set of objects for a limited time, then blends the
 * transform back to its parent's local origin.
 */
using UnityEngine;

public class TempFocus : MonoBehaviour {

	private Transform originalParent;
	
    private float blendTime;
    private FollowXYZs follow;

    void Awake() {
        follow = GetComponent<FollowXYZs>();
    }

	// Use this for initialization
	void Start () {
		follow.enabled = false;
	}
	
	public void StartTempFocus(float totalTime, float blendTime, params GameObject[] focusOn) {
        // Cancelling first lets a repeated call restart the timer instead of stacking.
        CancelInvoke("FocusOff");
        this.blendTime = blendTime;
		if (originalParent == null) {
			originalParent = transform.parent;
		}
		follow.enabled = true;
		follow.followObjects = focusOn;
        // Keeps 85% of the current z distance between this transform and the targets' average
        // position.
        follow.Offset = new Vector3(0, 0, (transform.position.z - follow.GetAveragePosition().z)*0.85f);
		// Example: totalTime 5 and blendTime 1 start the blend-back after 3 seconds.
		Invoke("FocusOff", totalTime-blendTime*2.0f);
    }

    private void FocusOff() {
		follow.enabled = false;
		StartCoroutine(BlendPosition.BlendNodeToTargetLocal(transform, Vector3.zero, Quaternion.identity, blendTime));
    }
}
