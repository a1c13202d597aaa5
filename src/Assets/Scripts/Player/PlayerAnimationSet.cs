using UnityEngine;

// The clip names the hero plays in one state (run, cover, a death by some hazard...).
// A name left empty is taken from PlayerAnimation's default set.
[System.Serializable]
public class PlayerAnimationSet
{
	public string idle = string.Empty;
	public string shoot = string.Empty;
	public string[] coverBored = new string[0];
	public string jump = string.Empty;
	public string roll = string.Empty;
	public string newWeapon = string.Empty;
	public string death = string.Empty;

	public string GetAnimationName(PlayerAnimation.PlayerAnimationType type)
	{
		switch (type)
		{
		case PlayerAnimation.PlayerAnimationType.Idle:
			return idle;
		case PlayerAnimation.PlayerAnimationType.Shoot:
			return shoot;
		case PlayerAnimation.PlayerAnimationType.CoverBored:
			// one of the bored animations at random
			if (coverBored == null || coverBored.Length == 0)
			{
				return string.Empty;
			}
			return coverBored[Random.Range(0, coverBored.Length)];
		case PlayerAnimation.PlayerAnimationType.Jump:
			return jump;
		case PlayerAnimation.PlayerAnimationType.Roll:
			return roll;
		case PlayerAnimation.PlayerAnimationType.NewWeapon:
			return newWeapon;
		case PlayerAnimation.PlayerAnimationType.Death:
			return death;
		}
		return string.Empty;
	}
}
