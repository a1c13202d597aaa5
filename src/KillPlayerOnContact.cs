/*
 * Kills the player when the player's rigidbody touches this hazard through a trigger or a
 * collision. It stops collisions between the player and the hazard's colliders, plays the death
 * animation and deals one point of damage. It then reports an achievement chosen by damage type,
 * and if the player is still alive after the damage, it fakes a death followed by a respawn. A
 * static flag blocks a second kill while one is under way. A coroutine waits until the player can
 * move again, then restores collisions and clears the flag.
 */
using System.Collections;
using UnityEngine;

public class KillPlayerOnContact : MonoBehaviour
{
	public PlayerAnimationSet deathAnimation;

	public GameObject collisionEffect;
	public Health.DamageType damageType;

	public Collider ownCollider;
	public Collider[] otherOwnColliders;

	public float collisionResetAdditionalDelay = 0.2f;

	Health.OnDamagedParameters parameters = new Health.OnDamagedParameters();

	/// <summary>
	/// Static, so it is shared by every hazard. Each hazard's Awake resets it to false.
	/// </summary>
	private static bool playerBeingKilled = false;

	void Awake()
	{
		playerBeingKilled = false;

		if (ownCollider == null)
		{
			ownCollider = collider;
		}
	}

	void KillPlayer(Vector3 collisionPoint, GameObject hero, Collider heroCollider)
	{
		Health heroHealth = hero.GetComponent<Health>();
		PlayerMovement movement = hero.GetComponent<PlayerMovement>();

		// Collisions are turned off before the checks, so further contacts during the death do not
		// call this method again. ContactDeathOver turns them back on.
		Physics.IgnoreCollision(heroCollider, ownCollider);
		for (int i = 0; i < otherOwnColliders.Length; i++)
		{
			Physics.IgnoreCollision(heroCollider, otherOwnColliders[i]);
		}

		// If the player is already dying or cannot move, this hazard only schedules restoring its
		// collisions.
		if (!movement.AliveAndAble() || playerBeingKilled)
		{
			StartCoroutine(ContactDeathOver(movement, heroCollider));
			return;
		}

		if (collisionEffect != null)
		{
			ObjectPoolManager.InstantiatePooled(collisionEffect, collisionPoint, new Quaternion());
		}

		playerBeingKilled = true;

		hero.GetComponent<PlayerRollLanding>().enabled = false;

		PlayerAnimation heroAnimation = hero.GetComponent<PlayerAnimation>();
		heroAnimation.SetStateAnimations(deathAnimation);

		parameters.damage = 1f;
		parameters.invulnerable = false;
		parameters.damageType = damageType;
		parameters.point = collisionPoint;
		heroHealth.DamageHealth(parameters);

		//Report achievements
		string achievementToReport = string.Empty;
		// Damage types with no case leave the string empty, so nothing is reported.
		switch (damageType)
		{
			case (Health.DamageType.Spikes):
				achievementToReport = "impale";
				break;
			case (Health.DamageType.MummyTouch):
				achievementToReport = "mummy_touch";
				break;
			case (Health.DamageType.Boulder):
				achievementToReport = "boulder_kill";
				break;
			case (Health.DamageType.Blade):
				achievementToReport = "blade_death";
				break;
			case (Health.DamageType.Fall):
				achievementToReport = "fall_death";
				break;
		}

		if (string.Empty != achievementToReport)
		{
			InGameAchievementManager.ReportAchievement(achievementToReport, 1);
		}

		// If the player survived the damage, OnKill is sent by hand, and the respawn is delayed
		// until the death animation has finished.
		if (hero.GetComponent<Health>().Alive())
		{
			hero.SendMessage("OnKill", false);
			StartCoroutine(FakePlayerRespawn(hero, heroAnimation.GetAnimationPlayTimeLeft(PlayerAnimation.PlayerAnimationType.Death)));
		}

		StartCoroutine(ContactDeathOver(movement, heroCollider));
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider.attachedRigidbody == null)
		{
			return;
		}

		GameObject hero = collider.attachedRigidbody.gameObject;
		// The tag is checked on the rigidbody's object, so child colliders of the player also
		// count.
		if (hero.tag != "Player")
		{
			return;
		}
		KillPlayer(hero.transform.position, hero, collider);
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.attachedRigidbody == null)
		{
			return;
		}

		GameObject hero = collision.collider.attachedRigidbody.gameObject;
		if (hero.tag != "Player")
		{
			return;
		}
		// Uses the first contact point as the place for the effect and the damage.
		KillPlayer(collision.contacts[0].point, hero, collision.collider);
	}

	IEnumerator FakePlayerRespawn(GameObject hero, float delay)
	{
		yield return new WaitForSeconds(delay);
		hero.SendMessage("OnRespawn", false);
		hero.SendMessage("OnRespawnLate", false);
		hero.GetComponent<PlayerRollLanding>().enabled = true;
	}

	IEnumerator ContactDeathOver(PlayerMovement playerMovement, Collider heroCollider)
	{
		// Checks once per frame until the player is alive and able again.
		while (!playerMovement.AliveAndAble())
		{
			yield return null;
		}

		Physics.IgnoreCollision(heroCollider, ownCollider, false);
		for (int i = 0; i < otherOwnColliders.Length; i++)
		{
			Physics.IgnoreCollision(heroCollider, otherOwnColliders[i], false);
		}

		playerBeingKilled = false;
	}
}
