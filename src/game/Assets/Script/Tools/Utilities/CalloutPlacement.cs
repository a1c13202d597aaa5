/*
 * Places this object in front of the LookAtXYZ follow target, 45 to 55 units away, by where its
 * own z falls between 0 and 70. It can also parent itself to that target.
 */
using UnityEngine;

public class CalloutPlacement : MonoBehaviour {

    private float minZ = 0.0f;
    private float maxZ = 70.0f;

    private float placementMin = 45.0f;
    private float placementMax = 55.0f;

    public bool parentToCamera = false;

    public LookAtXYZ lookAtComponent = null;

    public Vector3 offsetAfterCorrection = Vector3.zero;

	// Use this for initialization
	void Start ()
    {
        if (this.enabled == false)
        {
            return;
        }

        // InverseLerp clamps to 0..1, e.g. z of 35 gives 0.5 and a distance of 50, and any z above
        // 70 gives 55.
        float lerp = Mathf.InverseLerp(minZ, maxZ, transform.position.z);

		lookAtComponent.Start();

        if (lookAtComponent.followObject != null)
        {
            if (parentToCamera == true)
            {
                transform.parent = lookAtComponent.followObject;
            }            
            lookAtComponent.LookAt();
            transform.position = lookAtComponent.followObject.position + lookAtComponent.transform.forward * Mathf.Lerp(placementMin, placementMax, lerp) + offsetAfterCorrection;
        }
	}
}
