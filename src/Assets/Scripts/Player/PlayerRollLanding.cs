/*
 * Plays a roll animation and reports an achievement when the player hits ground with enough upward
 * impact force, except while in cover.
 */
using UnityEngine;

public class PlayerRollLanding : MonoBehaviour
{
	public float rollImpactForceThreshold = 1.0f;
	
	GameObject heroObject;
	PlayerAnimation playerAnimation;
	PlayerShooting playerShooting;
	PlayerMovement playerMovement;
	
	void
	Awake()
	{
		// Components come from the object tagged Player, which need not be this object.
		heroObject = CachedUniqueTagObjectMap.GetObject("Player");
		playerAnimation = heroObject.GetComponent<PlayerAnimation>();
		playerMovement = heroObject.GetComponent<PlayerMovement>();
	}
	
	void
	OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.GetComponent<Ground>() == null) return;
		if (playerMovement.State == PlayerMovement.MovementState.Cover) return;
		
		// Unity still sends collision messages to disabled scripts, so enabled is tested here.
		if (collision.impactForceSum.y > rollImpactForceThreshold && enabled)
		{
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Roll, false);
			InGameAchievementManager.ReportAchievement("rolly_poley", 1);
		}
	}
}
