/*
 * In the editor only, turns this object to face away from the target and records its distance;
 * ticking setNow moves it once to setDistance along that line.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FaceMe : MonoBehaviour
{
	public Transform target;
	public bool setNow = false;
	public float distance = 50.0f;
	public float setDistance = 50.0f;
	
	void Update()
	{
		if(!Application.isPlaying && target != null)
		{
			FaceTarget(setNow);
			setNow = false;
		}
	}

	public void FaceTarget(bool setDistanceNow)
	{
		Vector3 dir = transform.position - target.position;
		// Within 0.1 units of the target nothing changes, so rotation and distance keep their last
		// values.
		if(dir.magnitude > 0.1f)
		{
			transform.LookAt(transform.position + dir);
			if(setDistanceNow)
			{
				setDistanceNow = false;
				transform.position = target.position + dir.normalized * setDistance;
			}
			distance = Vector3.Distance(transform.position, target.position);
		}
	}
}
