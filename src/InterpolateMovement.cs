/*
 * Smooths how a physics-driven object is drawn between fixed steps: it moves the target back along
 * its last velocity, then eases it to its rest position.
 */
using UnityEngine;

public class InterpolateMovement : MonoBehaviour
{
	public Transform target;
	public Rigidbody rigidbodyNode;
	Vector3 localPositionBlend = Vector3.zero;
	
	void Start()
	{
		if (target == null)
		{
			target = transform;
		}
	}
	
	void Update()
	{
		// The fraction of the current fixed step that has passed. At 0 the target sits one step's
		// movement back, and at 1 it is at its local origin.
		target.localPosition = Vector3.Lerp(localPositionBlend, Vector3.zero, (Time.time - Time.fixedTime) / Time.fixedDeltaTime);
	}
	
	void FixedUpdate()
	{
		localPositionBlend = target.worldToLocalMatrix.MultiplyVector(-rigidbodyNode.velocity) * Time.fixedDeltaTime;
	}
}
