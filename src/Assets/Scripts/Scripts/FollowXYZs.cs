using UnityEngine;

// Follows the average position of a group of objects on the chosen axes, keeping an offset from it.
public class FollowXYZs : FollowXYZ {

    public GameObject[] followObjects;

    // The average position of the objects followed; this object's own position when there are none
    public Vector3 GetAveragePosition() {
        Vector3 total = Vector3.zero;
        int count = 0;
        if (followObjects != null) {
            for (int i = 0; i < followObjects.Length; i++) {
                if (followObjects[i] != null) {
                    total += followObjects[i].transform.position;
                    count++;
                }
            }
        }

        if (count == 0) {
            return transform.position;
        }
        return total / count;
    }

    protected override bool HasTarget() {
        return followObjects != null && followObjects.Length > 0;
    }

    protected override Vector3 GetTargetPosition() {
        return GetAveragePosition() + Offset;
    }
}
