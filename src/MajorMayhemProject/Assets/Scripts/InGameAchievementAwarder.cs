/*
 * Turns game events into InGameAchievementManager calls for one achievement ID. The inspector
 * picks which event activates it, which awards it and which resets (breaks the chain of) it. The
 * private On handlers are not called inside this class; each one checks the settings in the same
 * order: activate, then award, then reset. Start handles the Start choice and schedules OnElapsed
 * for Periodicly. Awards can be gated on hero time being active, while activations and resets
 * never are.
 */
using UnityEngine;

public class InGameAchievementAwarder : MonoBehaviour
{
	/// <summary>
	/// Custom has no handler here, so it fires only through direct calls. This enum also drives
	/// activateAchievement, but OnPurchased is only checked for awarding.
	/// </summary>
	public enum AwardWhen
	{
		Custom,
		Start,
		OnKill,
		OnRescue,
		OnAddMultiplier,
		OnPickedUp,
		OnPurchased,
		OnEquip,
		OnDequip,
		OnDamaged,
		OnShot,
		OnAddCombo,
		Periodicly,
	};

	/// <summary>
	/// Never and Custom match no handler, so with either one the achievement resets only through
	/// direct ResetAchievement calls.
	/// </summary>
	public enum BreakChainWhen
	{
		Never,
		Custom,
		Start,
		OnKill,
		OnRescue,
		OnAddMultiplier,
		OnPickedUp,
		OnEquip,
		OnDequip,
		OnDamaged,
		OnShot,
		OnAddCombo,
		Periodicly,
	};

	public AwardWhen		awardWhen;
	public BreakChainWhen	breakChainWhen;
	public string			achievementID				= string.Empty;
	public int				achievementValue			= 1;
	public AwardWhen		activateAchievement;
	public bool				requiresHeroTimeActive;
	/// <summary>
	/// Seconds used as both the first delay and the repeat rate for OnElapsed. It must be above 0
	/// whenever any setting is Periodicly.
	/// </summary>
	public int				periodicInterval;

	/// <summary>
	/// Fetched in Start only when requiresHeroTimeActive is set, and stays null otherwise.
	/// </summary>
	private HeroTime		heroTime;
	
	/// <summary>
	/// Passes when hero time is not required, or when it is required and the instance exists and is
	/// active. A null instance fails the check rather than throwing.
	/// </summary>
	private bool			CheckHeroTimeConditionOk()
	{
		return (this.requiresHeroTimeActive == false ||
				(this.requiresHeroTimeActive == true &&
				this.heroTime != null &&
				this.heroTime.Active() == true));
	}

	public void				AwardAchievement()
	{
		if (this.CheckHeroTimeConditionOk() == false)
		{
			return;
		}

		// Reports achievementValue, which is 1 unless it is changed in the inspector.
		InGameAchievementManager.ReportAchievement(this.achievementID, this.achievementValue);
	}
	
	public void				AwardAchievement(int customValue)
	{
		if (this.CheckHeroTimeConditionOk() == false)
		{
			return;
		}

		InGameAchievementManager.ReportAchievement(this.achievementID, customValue);
	}

	public void				AwardAchievement(string customAchievementID, int customValue)
	{
		if (this.CheckHeroTimeConditionOk() == false)
		{
			return;
		}

		InGameAchievementManager.ReportAchievement(customAchievementID, customValue);
	}

	public void				AwardAchievement(string customAchievementID)
	{
		if (this.CheckHeroTimeConditionOk() == false)
		{
			return;
		}

		InGameAchievementManager.ReportAchievement(customAchievementID, this.achievementValue);
	}

	/// <summary>
	/// Unlike every AwardAchievement overload, activation and reset skip the hero time gate.
	/// </summary>
	public void				ActivateAchievement()
	{
		InGameAchievementManager.ActivateAchievement(this.achievementID);
	}
	
	public void				ActivateAchievement(string customAchievementID)
	{
		InGameAchievementManager.ActivateAchievement(customAchievementID);
	}

	public void				ResetAchievement()
	{
		InGameAchievementManager.ResetAchievement(this.achievementID);
	}

	public void				ResetAchievement(string customAchievementID)
	{
		InGameAchievementManager.ResetAchievement(customAchievementID);
	}

	private void			Start()
	{
		if (this.requiresHeroTimeActive == true)
		{
			// If hero time is required but GetInstance gives null, every award is skipped.
			this.heroTime = HeroTime.GetInstance();
		}

		if (this.activateAchievement == AwardWhen.Start)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.Start)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.Start)
		{
			this.ResetAchievement();
		}

		// One InvokeRepeating covers all three Periodicly settings, because OnElapsed checks each
		// one. For example, interval 5 calls OnElapsed at 5 s, 10 s, 15 s and so on.
		if (this.awardWhen == AwardWhen.Periodicly || this.activateAchievement == AwardWhen.Periodicly || this.breakChainWhen == BreakChainWhen.Periodicly)
		{
			if (this.periodicInterval > 0)
			{
				this.InvokeRepeating("OnElapsed", this.periodicInterval, this.periodicInterval);
			}
			else
			{
				// Nothing is scheduled, so Periodicly settings never fire.
				Debug.LogError("InGameAchievementAwarder.Start() periodicInterval must be greater than 0.");
			}
		}
	}

	private void			OnElapsed()
	{
		if (this.activateAchievement == AwardWhen.Periodicly)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.Periodicly)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.Periodicly)
		{
			this.ResetAchievement();
		}
	}
	
	private void			OnRescued()
	{
		if (this.activateAchievement == AwardWhen.OnRescue)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnRescue)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.OnRescue)
		{
			this.ResetAchievement();
		}
	}

	private void			OnShot(Shootable.OnShotParameters parmeters)
	{
		if (this.activateAchievement == AwardWhen.OnShot)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnShot)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.OnShot)
		{
			this.ResetAchievement();
		}
	}

	private void			OnDamaged(Health.OnDamagedParameters parmeters)
	{
		if (this.activateAchievement == AwardWhen.OnDamaged)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnDamaged)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.OnDamaged)
		{
			this.ResetAchievement();
		}
	}

	private void			OnKill(bool gameOver)
	{
		if (this.activateAchievement == AwardWhen.OnKill)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnKill)
		{
			this.AwardAchievement();
		}
	
		if (this.breakChainWhen == BreakChainWhen.OnKill)
		{
			this.ResetAchievement();
		}
	}

	private void			OnAddCombo(int comboCount)
	{
		if (this.activateAchievement == AwardWhen.OnAddCombo)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnAddCombo)
		{
			// The combo count is reported in place of achievementValue: comboCount 3 reports 3.
			this.AwardAchievement(comboCount);
		}

		if (this.breakChainWhen == BreakChainWhen.OnAddCombo)
		{
			this.ResetAchievement();
		}
	}

	private void OnAddMultiplier(int multiplierCount)
	{
		if (this.activateAchievement == AwardWhen.OnAddMultiplier)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnAddMultiplier)
		{
			// The multiplier count is reported in place of achievementValue.
			this.AwardAchievement(multiplierCount);
		}

		if (this.breakChainWhen == BreakChainWhen.OnAddMultiplier)
		{
			this.ResetAchievement();
		}
	}

	private void OnPickedUp()
	{
		if (this.activateAchievement == AwardWhen.OnPickedUp)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnPickedUp)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.OnPickedUp)
		{
			this.ResetAchievement();
		}
	}

	/// <summary>
	/// Purchases can only award, because activation and chain reset have no purchase case.
	/// </summary>
	private void			OnStoreItemPurchased(StoreItem item)
	{
		if (this.awardWhen == AwardWhen.OnPurchased)
		{
			this.AwardAchievement();
		}
	}

	private void			OnEquip(Equipment equipment)
	{
		if (this.activateAchievement == AwardWhen.OnEquip)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnEquip)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.OnEquip)
		{
			this.ResetAchievement();
		}
	}

	private void			OnDequip(Equipment equipment)
	{
		if (this.activateAchievement == AwardWhen.OnDequip)
		{
			this.ActivateAchievement();
		}

		if (this.awardWhen == AwardWhen.OnDequip)
		{
			this.AwardAchievement();
		}

		if (this.breakChainWhen == BreakChainWhen.OnDequip)
		{
			this.ResetAchievement();
		}
	}
}
