using UnityEngine;

// A trigger that scales the hero's running speed from here on (PlayerMovement.OnSpeedModifierEnter).
public class SpeedModifier : MonoBehaviour
{
	public float speedModifier = 1.0f;

	void OnTriggerEnter(Collider collider)
	{
		if (collider.attachedRigidbody == null)
		{
			return;
		}

		GameObject hero = collider.attachedRigidbody.gameObject;
		if (hero.tag != "Player")
		{
			return;
		}
		hero.SendMessage("OnSpeedModifierEnter", this);
	}
}
