using UnityEngine;

// The trigger at the end of a level where the chopper picks the hero up. Once he reaches it the level has ended:
// he stops (PlayerMovement.OnChopperTriggerEnter) and pickups no longer collect themselves at the screen edge.
public class ChopperReached : MonoBehaviour
{
	public static bool levelEnded = false;

	void Awake()
	{
		// a new level has begun
		levelEnded = false;
	}

	void OnTriggerEnter(Collider collider)
	{
		if (levelEnded || collider.attachedRigidbody == null)
		{
			return;
		}

		GameObject hero = collider.attachedRigidbody.gameObject;
		if (hero.tag != "Player")
		{
			return;
		}

		levelEnded = true;
		hero.SendMessage("OnChopperTriggerEnter");
	}
}
