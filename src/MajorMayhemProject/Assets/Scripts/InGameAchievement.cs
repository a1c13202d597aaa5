using UnityEngine;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class InGameAchievement : MonoBehaviour 
{
	private static bool debugAchievement = false;
	
	public	enum AchievementCategory
	{
		Weapon,
		GameMode,
		Armory,
		Objective,
		All
	}
	
	public	enum AchievementDifficulty
	{
		Gold,
		Silver,
		Bronze
	}

	public 	enum AchievementState
	{
		Dormant,
		Active,
		Complete
	}

	public enum AchievementType
	{
		MiniGoal,
		BigAchievement,
		All
	}

	public enum CompletionType
	{
		OnceOff,						//Value doesn't matter, once this is triggered you're complete.
		Counter,						//Once countLimit invocations this is triggered.
		CollectionUnique,				//Value is added to countLimit unique invocations.
		UnderLimit,						//Once the invocation value is under countLimit, complete.
		OverLimit,						//Once the invocation value is over countLimit, complete.
		LifeCounter,					//Counter resets after death
		LevelCounter,					//Counter resets after levelEnd
		ChainLimit,						//Once the countLimit is reached with a sequence of consecutive successful invocations, complete
		OverLimitRecordProgress,		//Complete if over countLimit, but record progress
		CounterNoProgress, 				//Completion never reports include progress
		CollectionUniqueNoProgress,		//Completion never reports include progress
		CollectionConsecutive,			//All the numbers from 1 to countLimit must be encountered in order.
		DamageCounter, 					//Counts the damage done by this player with this weapon. Select each gun. 
		LevelCollectionUnique,			//Collects unique values, but resets on level end
		CollectionConsecutiveRecordProgress,
		DamageCounterRecordProgress		//Damage counter that records progress
	}

	private const string	ID_ACHIEVEMENT_ID		= "ID_ACHIEVEMENT_ID";
	private const string	ID_STATE				= "ID_STATE";
	private const string	ID_COUNTER				= "ID_COUNTER";
	private const string	ID_COLLECTED			= "ID_COLLECTED";
	private const string	ID_ACHIEVEMENT_END		= "ID_ACHIEVEMENT_END";

	private int				xpGain;
	private int				coins;

	private Material		iconMaterial;
	private Material		greyIconMaterial;
	private Texture			iconTexture;
	private Texture			backgroundTexture;
	private Texture			greyIconTexture;

	public 	AchievementDifficulty	difficulty;
	public 	AchievementCategory		category;

	public	string					achievementID;
	public	InGameAchievement[]		piggybackAchievements;			//Many weapons track another statistic, they are used to notify.

	public	int						miniGoalOrder;				//In what order do they appear in the menu
	
	public	string					displayTitle;
	public	string					description1;
	public	string					description2;
	public	string					description3;
	
	public 	AchievementType			achievementType;
	public 	AchievementState		defaultState			= AchievementState.Active;	//Can be Dormant
	
	private	AchievementState		state;
	
	public	CompletionType			completionType;
	public	int						countLimit;

	public	bool					submitOnlineProgress	= true;

	public	GameModes[]				specificMode;			//Activate these achievements only when in this game mode.

	private float					counter;
	private List<float>				collected;
	private bool					dirty;

	public	bool					coinsJustAwarded;

	private bool					debugSave		= false;
	
	public 							InGameAchievement()
	{
	}

	public int						XPGain
	{
		get { return this.xpGain; }
	}

	public int						Coins
	{
		get { return this.coins; }
	}

	public Material					IconMaterial
	{
		get { return this.iconMaterial; }
	}

	public Material					GreyIconMaterial
	{
		get { return this.greyIconMaterial; }
	}

	public Texture					IconTexture
	{
		get { return this.iconTexture; }
	}

	public Texture					BackgroundTexture
	{
		get { return this.backgroundTexture; }
	}

	public Texture					GreyIconTexture
	{
		get { return this.greyIconTexture; }
	}

	public void						CoinsAwarded()
	{
		this.coinsJustAwarded = true;
	}

	public void						SetSettings(InGameAchievementManager.AchievementDifficultySettings newSettings)
	{
		// Big achievements leave xpGain unchanged and take only coins.
		if (this.achievementType == AchievementType.BigAchievement)
		{
			this.coins = newSettings.coins;
		}
		else
		{
			this.coins = newSettings.miniCoins;
			this.xpGain = newSettings.miniGoalXP;
		}

		// Each icon array is indexed by the category's ordinal, so it needs an entry for every
		// AchievementCategory, including All.
		this.iconMaterial = newSettings.displayIcons[(int)this.category].IconMaterial;
		this.iconTexture = newSettings.displayIcons[(int)this.category].Icon;

		this.greyIconMaterial = newSettings.greyDisplayIcons[(int)this.category].IconMaterial;
		this.greyIconTexture = newSettings.greyDisplayIcons[(int)this.category].Icon;

		this.backgroundTexture = newSettings.backgroundTexture;
	}

	private void					InitialiseCollectedList()
	{
		// Only creates the list when it is missing, so repeated calls keep its contents. Unique
		// collections get countLimit capacity up front.
		if (this.collected == null)
		{
			int		initialSize = 0;

			if (this.countLimit > 0)
			{
				if (this.completionType == CompletionType.CollectionUnique ||
				    this.completionType == CompletionType.CollectionUniqueNoProgress ||
				    this.completionType == CompletionType.LevelCollectionUnique)
				{
					initialSize = this.countLimit;
				}
			}

			this.collected = new List<float>(initialSize);
		}
	}

	private void						Awake()
	{
		// The list must exist before Reset so that Reset and later checks find it.
		this.InitialiseCollectedList();
		this.Reset(true, false);
	}

	private bool					IsActiveInMode(GameModes mode)
	{
		if (this.specificMode == null || this.specificMode.Length == 0)
		{
			return true;
		}

		for (int i = 0; i < this.specificMode.Length; ++i)
		{
			if (this.specificMode[i] == mode)
			{
				return true;
			}
		}

		return false;
	}
	
	public bool						CheckComplete()
	{
		if (this.state == AchievementState.Dormant)
		{
			return false;
		}

		if (this.state != InGameAchievement.AchievementState.Complete)
		{
			if (this.completionType == CompletionType.OnceOff)
			{
				this.state = InGameAchievement.AchievementState.Complete;
				this.dirty = true;
			}
		}

		return this.state == InGameAchievement.AchievementState.Complete;
	}

	public bool						CheckComplete(float value)
	{
		if (this.state == AchievementState.Dormant)
		{
			return false;
		}

		// The mode check comes before the Complete check, so a completed achievement reports false
		// while in a mode outside specificMode.
		if (this.IsActiveInMode(GameModeManager.GetGameMode()) == false)
		{
			return false;
		}

		if (this.state == InGameAchievement.AchievementState.Complete)
		{
			return true;
		}

		switch (this.completionType)
		{
			case CompletionType.OnceOff:	//Value doesn't matter, once this is triggered you're complete.
				this.state = InGameAchievement.AchievementState.Complete;
				this.dirty = true;
				break;
			case CompletionType.CollectionUnique:	//Value is added to countLimit unique invocations.
			case CompletionType.CollectionUniqueNoProgress:
			case CompletionType.LevelCollectionUnique:
				if (this.collected != null)
				{
					//Count unique invocations (using value)
					if (this.collected.Contains(value) == false)
					{
						this.dirty = true;
						this.collected.Add(value);
					}

					if (this.collected.Count >= this.countLimit)
					{
						this.state = InGameAchievement.AchievementState.Complete;
					}
				}
				break;
			case CompletionType.Counter:	//Once countLimit invocations this is triggered.
			case CompletionType.LifeCounter:
			case CompletionType.LevelCounter:
			case CompletionType.CounterNoProgress:
			case CompletionType.DamageCounter:				//Counts the damage done by this player with this weapon. Select each gun. 
			case CompletionType.DamageCounterRecordProgress:
				this.dirty = true;
				this.counter += value;
				if (this.counter >= this.countLimit)
				{
					// The counter is clamped so progress never passes 100%. Example: countLimit
					// 10, counter 9, value 3 gives 12, which is clamped to 10.
					this.counter = this.countLimit;
					this.state = InGameAchievement.AchievementState.Complete;
				}

				break;
			case CompletionType.ChainLimit:	//Once the countLimit is reached with a sequence of consecutive successful invocations, complete
				// Any positive value adds exactly one link, whatever its size. Zero or a negative
				// value resets the chain. Dirty is set only on completion.
				if (value > 0.0f)
				{
					//Invocation successful, add to counter.
					this.counter++;
				}
				else
				{
					//Invocation failed, break the chain.
					this.counter = 0.0f;
				}
				if (this.counter >= this.countLimit)
				{
					this.dirty = true;
					this.counter = this.countLimit;
					this.state = InGameAchievement.AchievementState.Complete;
				}

				break;
			case CompletionType.OverLimit:	//Once the invocation value is over countLimit, complete.
				// The comparison is inclusive, so a value equal to countLimit completes.
				if (value >= this.countLimit)
				{
					this.dirty = true;
					this.state = InGameAchievement.AchievementState.Complete;
				}
				break;
			case CompletionType.OverLimitRecordProgress:
				if (value >= this.countLimit)
				{
					this.state = InGameAchievement.AchievementState.Complete;
				}

				this.dirty = true;
				// This overwrites rather than keeps the best value, so a lower later value lowers
				// progress. Example: countLimit 50 with value 30 gives 60%.
				this.counter = Mathf.Min(this.countLimit, value);
				break;
			case CompletionType.UnderLimit:	//Once the invocation value is under countLimit, complete.
				// The comparison is inclusive, so a value equal to countLimit completes.
				if (value <= this.countLimit)
				{
					this.dirty = true;
					this.state = InGameAchievement.AchievementState.Complete;
				}
				break;
			case CompletionType.CollectionConsecutive:	//All the numbers from 1 to countLimit must be encountered in order.
			case CompletionType.CollectionConsecutiveRecordProgress:
				if (this.collected != null)
				{
					//Don't count duplicates
					if (this.collected.Contains(value) == true)
					{
						break;
					}

					//Consecutive number, but not if the chain is empty
					if (this.collected.Count > 0)
					{
						// The chain can start at any value. Example: with [3,4], a 5 gives
						// [3,4,5], while a 7 clears the list and restarts it as [7].
						if (this.collected[this.collected.Count - 1] == value - 1)
						{
							this.collected.Add(value);
						}
						else
						{
							//Chain was broken, start again
							this.collected.Clear();
						}
					}

					//Start the chain with this value if it is empty.
					if (this.collected.Count == 0)
					{
						this.collected.Add(value);
					}

					//Requirement fulfilled?
					if (this.collected.Count >= this.countLimit)
					{
						this.state = InGameAchievement.AchievementState.Complete;
					}
				}
				break;
		}

		return this.state == InGameAchievement.AchievementState.Complete;
	}

	public bool						IsActive()
	{
		return this.state == AchievementState.Active;
	}

	public bool						IsComplete()
	{
		return this.state == AchievementState.Complete;
	}

	public void						Reset(bool bigAchievements, bool miniGoal)
	{
		// The counter and collected values are always cleared, whatever the flags. The state
		// changes only for the type whose flag is set.
		this.hasBeenReported = false;
		this.dirty = true;
		this.counter = 0;

		if (bigAchievements == true && this.achievementType == AchievementType.BigAchievement)
		{
			this.state = this.defaultState;
		}

		if (this.achievementType == AchievementType.MiniGoal && miniGoal == true)
		{
			this.state = AchievementState.Dormant;
		}

		if (this.collected != null)
		{
			this.collected.Clear();
		}
	}

	public void						Deactivate(bool includingCompleted)
	{
		// Without includingCompleted, only Active becomes Dormant, and a Complete achievement
		// stays Complete.
		if (includingCompleted == true || this.state == InGameAchievement.AchievementState.Active)
		{
			this.state = AchievementState.Dormant;
		}
	}

	public void						Activate()
	{
		// Only Dormant moves to Active, so Activate never undoes completion.
		if (this.state == AchievementState.Dormant)
		{
			this.state = AchievementState.Active;
		}
	}

	public void						Reset(CompletionType type)
	{
		if (this.completionType == type)
		{
			this.Reset(true, false);
		}
	}

	public float GetOnlineCompletionPercentage()
	{
		float	completion = this.GetCompletionPercentage();

		//Awards of less than 100% are not reported.
		if (this.submitOnlineProgress == false && completion < 100.0f)
		{
			completion = 0.0f;
		}

		return completion;
	}

	public float GetCompletionPercentage()
	{
		//A completed Achievement is always 100% completed.
		if (this.state == AchievementState.Complete)
		{
			return 100.0f;
		}

		switch (this.completionType)
		{
			case CompletionType.OnceOff:
			case CompletionType.UnderLimit:
			case CompletionType.OverLimit:
			case CompletionType.LifeCounter:
			case CompletionType.LevelCounter:
			case CompletionType.ChainLimit:
			case CompletionType.CounterNoProgress:
			case CompletionType.CollectionUniqueNoProgress:
			case CompletionType.CollectionConsecutive:
			case CompletionType.DamageCounter:
			case CompletionType.LevelCollectionUnique:
				//Unfinished Online achievements are 0% completed.
				return 0.0f;

			case CompletionType.Counter:
			case CompletionType.OverLimitRecordProgress:
			case CompletionType.DamageCounterRecordProgress:
				//Completed achievements are at 100%, uncompleted are relative to the count, between 0 to 100.
				return 100.0f * (this.counter / this.countLimit);
			case CompletionType.CollectionUnique:
			case CompletionType.CollectionConsecutiveRecordProgress:
				//Completed achievements are at 100%, uncompleted are relative to the count, between 0 to 100.
				if (this.collected != null)
				{
					float	percPerCollection = this.collected.Count;

					// Min caps the result at 100% even if more values were collected than
					// countLimit.
					return 100.0f * Mathf.Min(1.0f, percPerCollection / this.countLimit);
				}
				else
				{
					return 0.0f;
				}
		}

		return 0.0f;
	}

	public void						SetProgress(float completion, bool completed)
	{
		if (InGameAchievement.debugAchievement == true)
		{
			Debug.LogError("InGameAchievement.SetProgress()");
		}

		// Mini goals return before 'completed' is examined, so they are never marked Complete from
		// here.
		if (this.achievementType == InGameAchievement.AchievementType.MiniGoal)
		{
			//Mini goals' progress doesn't get set online seperately and are collated from the completion state of an achievement
			return;
		}

		if (completed == true)
		{
			this.hasBeenReported = true;

			if (InGameAchievement.debugAchievement == true)
			{
				Debug.LogError("InGameAchievement.SetProgress() completed == true, setting state to Completed");
			}
			this.state = InGameAchievement.AchievementState.Complete;
			return;
		}

		//Rescale completion to between 0 and 1
		completion /= 100.0f;

		switch (this.completionType)
		{
			case CompletionType.OnceOff:
			case CompletionType.UnderLimit:
			case CompletionType.OverLimit:
			case CompletionType.LifeCounter:
			case CompletionType.LevelCounter:
			case CompletionType.ChainLimit:
			case CompletionType.CounterNoProgress:
			case CompletionType.CollectionUniqueNoProgress:
			case CompletionType.CollectionConsecutive:
			case CompletionType.DamageCounter:
			case CompletionType.LevelCollectionUnique:
			case CompletionType.CollectionConsecutiveRecordProgress:
				//Completion achievements are handled by setting 'completed'
				break;

			case CompletionType.Counter:
			case CompletionType.OverLimitRecordProgress:
			case CompletionType.DamageCounterRecordProgress:
				// Completion arrives as 0 to 100, and the result is truncated to a whole count.
				// Example: 37.5% of 10 gives 3.75, stored as 3.
				this.counter = (int)(completion * this.countLimit);

				if (InGameAchievement.debugAchievement == true)
				{
					Debug.LogError("InGameAchievement.SetProgress() progress set to " + this.counter);
				}
				break;
			case CompletionType.CollectionUnique:
				break;
		}
	}

	private string					GetPlayerPrefsKey(string playerID)
	{
		// The parts are joined with no separator. Example: player "p1" and achievement "gun" give
		// "ACHIEVEMENTp1gun".
		return "ACHIEVEMENT" + playerID + this.achievementID;
	}

	private string					GetPlayerPrefsCRCKey(string playerID)
	{
		return "ACHIEVEMENT_CRC" + playerID + this.achievementID;
	}
	
	public void						DeleteSaveData(string playerID, string deviceID, bool playerIDAuthenticed)
	{
		if (this.debugSave == true)
		{
			Debug.LogError("InGameAchievement.DeleteSaveData(): deleting key " + this.GetPlayerPrefsKey(playerID) + " and crc key " + this.GetPlayerPrefsCRCKey(playerID));
		}

		PlayerPrefs.DeleteKey(this.GetPlayerPrefsKey(playerID));
		PlayerPrefs.DeleteKey(this.GetPlayerPrefsCRCKey(playerID));
	}

	public void						Write(ref BinaryWriter writer)
	{
		if (this.debugSave == true)
		{
			Debug.Log("InGameAchievement.Write(): save achievement " + this.achievementID);
		}

		//Header
		writer.Write(InGameAchievement.ID_ACHIEVEMENT_ID);
		writer.Write(this.achievementID);

		writer.Write(InGameAchievement.ID_STATE);
		// State is stored by enum name and parsed back by name in Read, so renaming an
		// AchievementState member makes older saves fail to parse.
		writer.Write(this.state.ToString());

		//ID_COUNTER
		writer.Write(InGameAchievement.ID_COUNTER);
		writer.Write(this.counter);

		//ID_COLLECTED
		writer.Write(InGameAchievement.ID_COLLECTED);
		// The count is written before the values so that Read knows how many floats follow.
		writer.Write(this.collected.Count);

		for (int i = 0; i < this.collected.Count; ++i)
		{
			writer.Write(this.collected[i]);
		}

		writer.Write(InGameAchievement.ID_ACHIEVEMENT_END);
		// Saved, so not dirty again until the next change.
		this.dirty = false;
	}

	public static void				Read(InGameAchievement achievement, ref BinaryReader reader)
	{
		// With a null achievement, the stream is still read through to the end tag and the values
		// are discarded, which keeps the reader positioned at the next record.
		if (achievement != null)
		{
			achievement.InitialiseCollectedList();
			// Resetting both kinds first means that big achievements start at defaultState and
			// mini goals start Dormant before the saved fields overwrite them.
			achievement.Reset(true, true);
		}

		bool		isLoading	= true;

		while (isLoading == true)
		{
			// The achievement-ID tag and the ID string after it are each read here as an
			// identifier and match no branch, so both are skipped. Only the end tag stops the
			// loop.
			string	identifier	= reader.ReadString();

			if (identifier == InGameAchievement.ID_STATE)
			{
				InGameAchievement.AchievementState	state		= (AchievementState)System.Enum.Parse(typeof(InGameAchievement.AchievementState), reader.ReadString());

				if (achievement != null)
				{
					//Reset achievements have the default state as Active, except Completed achievements.
					if (state == InGameAchievement.AchievementState.Complete)
					{
						achievement.state = state;
					}
					else
					{
						// A saved Active or Dormant state is not restored. Only Complete survives
						// loading, and anything else falls back to defaultState.
						achievement.state = achievement.defaultState;
					}
				}
			}
			else if (identifier == InGameAchievement.ID_COUNTER)
			{
				float	counter		= reader.ReadSingle();

				if (achievement != null)
				{
					achievement.counter = counter;
				}
			}
			else if (identifier == InGameAchievement.ID_COLLECTED)
			{
				int		count		= reader.ReadInt32();

				for (int i = 0; i < count; ++i)
				{
					float	value	= reader.ReadSingle();

					if (achievement != null)
					{
						achievement.collected.Add(value);
					}
				}
			}
			else if (identifier == InGameAchievement.ID_ACHIEVEMENT_END)
			{
				isLoading = false;
			}
		}

		if (achievement != null)
		{
			achievement.dirty = false;
		}
	}

	public bool						IsDirty()
	{
		return this.dirty;
	}

	private bool			hasBeenReported;

	public bool				HasBeenReported
	{
		get
		{
			return this.hasBeenReported;
		}
		set
		{
			this.hasBeenReported = value;
		}
	}

	private bool switcher = true;
	
	void OnEditorGUI()
	{
		if(Application.isEditor && !Application.isPlaying)
		{
			if (this.switcher)
			{
				this.transform.localPosition = Vector3.one;
			}
			else
			{
				this.transform.localPosition = Vector3.zero;
			}
			
			this.switcher = !this.switcher;	
		}
	}
}
