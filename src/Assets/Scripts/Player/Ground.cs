using UnityEngine;

// Marks a collider as ground: the hero lands and rolls on it (PlayerRollLanding) and it tells him when he stands on it
// or leaves it (PlayerMovement.OnGroundEnter/OnGroundExit), so he knows when he can jump.
public class Ground : MonoBehaviour
{
	void OnCollisionEnter(Collision collision)
	{
		GameObject hero = GetHero(collision);
		if (hero != null)
		{
			hero.SendMessage("OnGroundEnter", gameObject);
		}
	}

	void OnCollisionExit(Collision collision)
	{
		GameObject hero = GetHero(collision);
		if (hero != null)
		{
			hero.SendMessage("OnGroundExit", gameObject);
		}
	}

	private GameObject GetHero(Collision collision)
	{
		if (collision.collider.attachedRigidbody == null)
		{
			return null;
		}

		GameObject hero = collision.collider.attachedRigidbody.gameObject;
		if (hero.tag != "Player")
		{
			return null;
		}
		return hero;
	}
}
