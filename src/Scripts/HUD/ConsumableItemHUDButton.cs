using UnityEngine;

public class ConsumableItemHUDButton : MonoBehaviour
{
	public string storeItemId;
	public TextMesh counterDisplay;
	public TextMesh timerDisplay;
	private const float timeInterval = 1;
	public Animation animationNode;
	public AnimationClip inUseAnimation;
	public AnimationClip notInUseAnimation;
	public AnimationClip zeroQuantityAnimation;
	
	private enum ConsumableState 
	{
		NoQuantity = 0,
		InUse,
		NotInUse,
		Disabled,
		NotSet,
	};
	
	private ConsumableState state;
	private string[] stateAnimationNames;
	
	public AudioSource audioSource;
	public AudioClip usePowerUp;
	public AudioClip powerupOver;
	public AudioClip timerTick;
	
	private int countSoundTickThreshold = 20;
	private int countSoundTickDoubleTimeThreshold = 4;
	private int countSoundTickTrippleTimeThreshold = 2;
	private int countSoundTickQuadTimeThreshold = 1;
	
	private StoreItem storeItem;
	
	private bool stateChanged;
	
	private int disableCount;
	
	private float soundLastPlayed;
	
	void Awake()
	{
		stateAnimationNames = new string[5];
		stateAnimationNames[(int)ConsumableState.NoQuantity] = zeroQuantityAnimation.name;
		stateAnimationNames[(int)ConsumableState.InUse] = inUseAnimation.name;
		stateAnimationNames[(int)ConsumableState.NotInUse] = notInUseAnimation.name;
		stateAnimationNames[(int)ConsumableState.Disabled] = zeroQuantityAnimation.name;
		stateAnimationNames[(int)ConsumableState.NotSet] = zeroQuantityAnimation.name;
		
		stateChanged = true;
	}
	
	// Call to reset the button (when the HUD comes back on screen for instance).
	public void ResetButton()
	{
		state = ConsumableState.NotSet;
		stateChanged = true;
		
		UpdateButton();
	}
	
	void UpdateStateAnimations()
	{
		if(animationNode[stateAnimationNames[(int) state]].enabled == false)
		{
			for(int i = 0; i < stateAnimationNames.Length; i++)
			{
				animationNode.Stop(stateAnimationNames[i]);	
			}
			
			animationNode.Play(stateAnimationNames[(int) state]);
		}
	}
	
	void Update()
	{
		if(stateChanged)
		{
			stateChanged = false;
			UpdateStateAnimations();
		}
		
		if(storeItem == null)
		{
			storeItem = Store.GetStoreItem(storeItemId);
			
			UpdateButton();
		}
	}
	
	void OnEnable()
	{
		if(storeItem != null)
		{
			stateChanged = true;
			UpdateButton();
		}
	}
	
	private void UpdateButton()
	{
		if(storeItem == null)
		{
			return;
		}
		
		int countInventory = storeItem.GetQuantity();
		
		counterDisplay.text = Mathf.Min(99, countInventory).ToString();
		
		if(state == ConsumableState.InUse)
		{
			stateChanged = true;
		
			counterDisplay.renderer.enabled = false;
			timerDisplay.renderer.enabled = true;
		
		}
		else if(disableCount > 0)
		{
			state = ConsumableState.Disabled;
			stateChanged = true;
			
			timerDisplay.renderer.enabled = false;
			
			if(countInventory > 0)
			{
				counterDisplay.renderer.enabled = true;
			}
			else
			{
				counterDisplay.renderer.enabled = false;
			}
		}
		else if(countInventory > 0)
		{
			state = ConsumableState.NotInUse;
			stateChanged = true;
			
			timerDisplay.renderer.enabled = false;
			counterDisplay.renderer.enabled = true;
		}
		else
		{
			state = ConsumableState.NoQuantity;
			stateChanged = true;
			
			timerDisplay.renderer.enabled = false;
			counterDisplay.renderer.enabled = false;
		}
		
	}
	
	// Call to use the item and update it's display.
	public void Consume()
	{
		// Check that we can use items, and that we have some available, and then try using an item.
		if(CanUseAirStrike() && storeItem.GetQuantity() > 0 && storeItem.UseItem())
		{
			// Sent a message to whatever we're connected to telling it we've used the item.
			// Animations, inventory item matching, those kind of things.
			UseItem();
			
			int countInventory = storeItem.GetQuantity();
			
			counterDisplay.text = Mathf.Min(99, countInventory).ToString();
		}
	}
	
	// This will use the item on the HUD (make it play the timer), send a message to whatever
	// it's connected to, and play the used power up sound.
	public void UseItem()
	{
		state = ConsumableState.InUse;
		stateChanged = true;
		
		soundLastPlayed = float.MaxValue;
		
		audioSource.PlayOneShot(usePowerUp);
		
		UpdateButton();
		
		// Send a message to whatever we're connected to.
		SendMessage("OnUseItem");
	}
	
	// This will finish the timer and update the inventory item button to reflect the new values.
	public void OnItemUseOver()
	{
		if(disableCount > 0)
		{
			state = ConsumableState.Disabled;
			stateChanged = true;
		}
		else
		{
			state = ConsumableState.NotSet;
		}
		
		UpdateButton();
		
		if(audioSource != null && powerupOver != null)
		{
			audioSource.PlayOneShot(powerupOver);
		}
	}
	
	// This will prevent the player using airstrikes, and callbacks in here to the Store will
	// require that the play is not *usingAirstrike*.
	public void Disable()
	{
		disableCount++;
		
		if(state != ConsumableState.InUse)
		{
			UpdateButton();
		}
	}

	public void Enable()
	{
		disableCount--;
		
		if(state != ConsumableState.InUse)
		{
			UpdateButton();
		}
	}
	
	public bool CanUseAirStrike()
	{
		return disableCount == 0;
	}
	
	public void SetTimer(float time)
	{
		if(audioSource != null && timerTick != null)
		{
			if(time < countSoundTickQuadTimeThreshold)
			{
				PlaySoundUnderThreshold(time, countSoundTickQuadTimeThreshold, 0.1f);
			}
			else if(time < countSoundTickTrippleTimeThreshold)
			{
				PlaySoundUnderThreshold(time, countSoundTickTrippleTimeThreshold, 0.2f);
			}
			else if(time < countSoundTickDoubleTimeThreshold)
			{
				PlaySoundUnderThreshold(time, countSoundTickDoubleTimeThreshold, 0.5f);
			}
			else if(time < countSoundTickThreshold)
			{
				PlaySoundUnderThreshold(time, countSoundTickThreshold, 1.0f);
			}
		}
		
		int countToDisplay = Mathf.CeilToInt(time);
		
		if(timerDisplay.text == countToDisplay.ToString())
		{
			return;
		}
		
		timerDisplay.text = countToDisplay.ToString();
	}
	
	private void PlaySoundUnderThreshold(float time, float threshold, float interval)
	{
		if(soundLastPlayed > threshold)
		{
			audioSource.PlayOneShot(timerTick);
			soundLastPlayed = threshold;
		}
		
		if(soundLastPlayed - interval >= time)
		{
			audioSource.PlayOneShot(timerTick);
			soundLastPlayed -= interval;
		}
	}
	
	// When this button is pressed on the HUD, we can test it's state for what
	// we should do it.
	public void Pressed()
	{
		if(state == ConsumableState.InUse 
			|| state == ConsumableState.Disabled
			|| state == ConsumableState.NotSet)
		{
			return;
		}
		else if(state == ConsumableState.NoQuantity)
		{
		}
		else if(state == ConsumableState.NotInUse)
		{
			Consume();
		}
	}
}
