/*
 * Sets the playback speed of a track animation from the motion of a rigidbody child named
 * tracksObjectName, which is found under searchTransform. The speed combines forward velocity and
 * yaw rate. The component uses its own Animation when no nodes are assigned. OnKill freezes the
 * tracks and disables the component; OnSpawn enables it again.
 */
using UnityEngine;

public class TankTracks : MonoBehaviour {

    public AnimationClip tracksAnimation;
    public Animation[] animationNodes;
    public Transform searchTransform;

    private Transform tracksBody;

    public string tracksObjectName = "CharlieRigidbody";

    public float animationSpeedFactor = 0.2f;
    public float animationRotateFactor = 1.0f;

    void Awake() {
        if (searchTransform == null) {
            searchTransform = transform;
        }
        tracksBody = searchTransform.FindChildRecursive(tracksObjectName);

        if (animationNodes == null || animationNodes.Length == 0) {
            animationNodes = new Animation[] {animation};
        }
    }

    void OnSpawn() {
        enabled = true;
    }

    void OnKill(bool gameOver) {
        for (int i = 0; i < animationNodes.Length; i++) {
            if (animationNodes[i] != null) {
                // Speed 0 holds the current frame, and disabling stops FixedUpdate from
                // overwriting it.
                animationNodes[i][tracksAnimation.name].speed = 0;
            }
        }
        enabled = false;
    }

    void FixedUpdate() {
        float speed = 0;
        if (tracksBody.rigidbody != null) {
            // Example: 10 units/s forward × 0.2 plus yaw 1 rad/s × 1.0 gives speed 3. Turning in
            // place still runs the tracks, and reversing gives a negative speed.
            speed = Vector3.Dot(tracksBody.rigidbody.velocity, tracksBody.forward) * animationSpeedFactor + tracksBody.rigidbody.angularVelocity.y*animationRotateFactor;
        }
        for (int i = 0; i < animationNodes.Length; i++) {
            Animation node = animationNodes[i];
            if (node != null) {
                node[tracksAnimation.name].speed = speed;
            }
        }
    }
}
