/*
 * Gives a rigidbody its starting linear velocity, spin and rotation, either in Start or when an
 * OnKill message arrives. Each axis of the linear velocity can be randomised within plus or minus
 * its configured value. On x and y it can also be pushed according to the object's position on
 * screen, and extra random velocity can be added. The result either replaces the body's velocity
 * or is added to it as a velocity change.
 */
using UnityEngine;

public class InitialVelocity : MonoBehaviour
{
	public enum SetVelocityWhen
	{
		Start,
		OnKill,
	}
	public SetVelocityWhen setVelocityWhen = SetVelocityWhen.Start;

	public Rigidbody rigidbodyNode;
	public Vector3 initialLinearVelocity = Vector3.zero;
	public Vector3 additionalRandomLinearVelocity = Vector3.zero;
	public Vector3 initialAngularVelocity = Vector3.zero;
	public bool additionalVelocity = false;

	public bool useInitialAngle = true;
	public Vector3 initialAngle = Vector3.zero;

	public Vector3 randomAxis = Vector3.zero;

	public bool skewRandomAxisIntoCenter = false;
	public Camera cam;

	void Start()
	{
		if (rigidbodyNode == null)
		{
			// Falls back to the rigidbody on this object. SetVelocity does nothing if neither is
			// set.
			rigidbodyNode = rigidbody;
		}

		if (skewRandomAxisIntoCenter)
		{
			// The camera is only looked up when screen-position skewing is turned on.
			cam =  CachedUniqueTagObjectMap.GetObject("MainCamera").GetComponent<Camera>();
		}

		if (setVelocityWhen == SetVelocityWhen.Start)
		{
			SetVelocity();
		}
	}
	
	public void SetVelocity()
	{
		if (rigidbodyNode == null)
		{
			return;
		}

		//Skewing code
		Vector3 skewAmount = initialLinearVelocity;
		if (skewRandomAxisIntoCenter && cam != null)
		{
			// The viewport position, from 0 to 1, is mapped to -1 to 1 and multiplied by the
			// velocity. For example, with x velocity 10 and the object at viewport x 0.75, skew x
			// is 10 * 0.25 * 2 = 5.
			Vector3 skewPoint = cam.WorldToViewportPoint(this.transform.position);
			skewAmount.x = (skewAmount.x * ((skewPoint.x) - 0.5f)) * 2;
			skewAmount.y = (skewAmount.y * ((skewPoint.y) - 0.5f)) * 2;
		}

		Vector3 linearVelocity = initialLinearVelocity;
		// An axis is randomised when its randomAxis component is 0.5 or more.
		if (randomAxis.x >= 0.5f)
		{
			linearVelocity.x = Random.Range(-linearVelocity.x, linearVelocity.x);
			if (skewRandomAxisIntoCenter)
			{
				// Continuing the example, a random x between -10 and 10 minus 5 gives a range of
				// -15 to 5, which pushes objects on the right side toward the left.
				linearVelocity.x -= skewAmount.x;
			}
		}

		if (randomAxis.y >= 0.5f)
		{
			linearVelocity.y = Random.Range(-linearVelocity.y, linearVelocity.y);
			if (skewRandomAxisIntoCenter)
			{
				linearVelocity.y -= skewAmount.y;
			}
		}

		if (randomAxis.z >= 0.5f)
		{
			// The z axis can be randomised but is never skewed.
			linearVelocity.z = Random.Range(-linearVelocity.z, linearVelocity.z);
		}

		// Extra random velocity is added only for components greater than zero.
		if (additionalRandomLinearVelocity.x > 0)
		{
			linearVelocity.x += Random.Range(-additionalRandomLinearVelocity.x, additionalRandomLinearVelocity.x);
		}
		if (additionalRandomLinearVelocity.y > 0)
		{
			linearVelocity.y += Random.Range(-additionalRandomLinearVelocity.y, additionalRandomLinearVelocity.y);
		}
		if (additionalRandomLinearVelocity.z > 0)
		{
			linearVelocity.z += Random.Range(-additionalRandomLinearVelocity.z, additionalRandomLinearVelocity.z);
		}

		// When additionalVelocity is false, the velocity and spin are set outright. Otherwise they
		// are added as velocity changes that ignore mass.
		if (!additionalVelocity)
		{
			rigidbodyNode.velocity = linearVelocity;
			rigidbodyNode.angularVelocity = initialAngularVelocity;
		}
		else
		{
			rigidbodyNode.AddForce(linearVelocity, ForceMode.VelocityChange);
			rigidbodyNode.AddTorque(initialAngularVelocity, ForceMode.VelocityChange);
		}

		if (useInitialAngle)
		{
			Quaternion _rotation = Quaternion.identity;
			_rotation.eulerAngles = initialAngle;
			// MoveRotation sets an absolute rotation from the Euler angles. It does not rotate
			// relative to the current rotation.
			rigidbodyNode.MoveRotation(_rotation);
		}
	}
	
	void OnKill(bool gameOver)
	{
		if (setVelocityWhen == SetVelocityWhen.OnKill)
		{
			SetVelocity();
		}
	}
}
