using UnityEngine;

// The hero's trigger volume, a child of his body on the "CharlieTrigger" layer: a zone it meets gets
// OnCharlieTriggerEnter (HostageZone shows its action message). The boulder checks the layer itself (BoulderRoll).
public class CharlieTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider collider)
	{
		collider.SendMessage("OnCharlieTriggerEnter", SendMessageOptions.DontRequireReceiver);
	}
}
