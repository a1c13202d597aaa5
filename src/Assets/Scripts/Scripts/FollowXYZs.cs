using UnityEngine;

// Follows the average position of a group of objects on the chosen axes, keeping an offset from it.
public class FollowXYZs : MonoBehaviour {

    public GameObject[] followObjects;

    public bool followX = true;
    public bool followY = true;
    public bool followZ = true;

    // How fast each axis closes the gap (fraction per second); 0 keeps up exactly
    public Vector3 followSpeed = Vector3.zero;

    public Vector3 Offset = Vector3.zero;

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

    void LateUpdate() {
        if (followObjects == null || followObjects.Length == 0) {
            return;
        }

        Vector3 targetPosition = GetAveragePosition() + Offset;
        Vector3 position = transform.position;
        if (followX) {
            position.x = Follow(position.x, targetPosition.x, followSpeed.x);
        }
        if (followY) {
            position.y = Follow(position.y, targetPosition.y, followSpeed.y);
        }
        if (followZ) {
            position.z = Follow(position.z, targetPosition.z, followSpeed.z);
        }
        transform.position = position;
    }

    private float Follow(float current, float wanted, float speed) {
        if (speed <= 0.0f) {
            return wanted;
        }
        return Mathf.Lerp(current, wanted, speed * Time.deltaTime);
    }
}
