using UnityEngine;

// Turns this object to face along the line from followObject (the camera unless set) through it,
// using only the chosen axes of that line.
public class LookAtXYZ : MonoBehaviour {

    public Transform followObject;

    public bool lookX = true;
    public bool lookY = true;
    public bool lookZ = true;

    public void Start()
    {
        if (followObject == null && Camera.main != null)
        {
            followObject = Camera.main.transform;
        }
    }

    void LateUpdate()
    {
        LookAt();
    }

    public void LookAt()
    {
        if (followObject == null)
        {
            return;
        }

        Vector3 direction = transform.position - followObject.position;
        if (!lookX)
        {
            direction.x = 0.0f;
        }
        if (!lookY)
        {
            direction.y = 0.0f;
        }
        if (!lookZ)
        {
            direction.z = 0.0f;
        }

        if (direction.sqrMagnitude > 0.0f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}
