using UnityEngine;

public class SleepOnStart : MonoBehaviour
{
	void Start ()
	{
		if (rigidbody != null)
		{
			rigidbody.Sleep();
			enabled = false;	// We dont need to run the script anymore
		}
	}
}
