/*
 * Forwards each collision this object receives to every object in listeners as an OnCollisionEnter
 * message.
 */
using UnityEngine;

public class PassOnCollisionMessage : MonoBehaviour
{
	public GameObject[] listeners;

	void OnCollisionEnter(Collision collision) {
		for (int i = 0; i < listeners.Length; i++) {
			// DontRequireReceiver lets listeners without an OnCollisionEnter handler be skipped
			// without an error.
			listeners[i].SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
		}
	}
}
