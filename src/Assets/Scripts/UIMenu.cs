using UnityEngine;

/// <summary>
/// A UI menu.
/// 
/// Menus can have NGUI, IMGUI or other representations. Since this is Unity3D you can do anything in code so the possibilities are endless. 
/// The main aim is to keep menus modular. You should be able plug any menu to do anything you want. For adding Modals you should be able to create menus that show/hide and do transitions.
/// This behaviour doesn't require a base class so users can just add whatever they want to the dictionary. (i.e. no inheritence required).
/// You can just add a Visible/Current boolean and activate/unactive functions, or put a script reference to App.
/// </summary>
public class UIMenu : MonoBehaviour
{
	[System.Serializable]
	public class UIMenuTransition
	{	
		public enum Direction {On, Off};

		public UIMenuManager.TransitionType transitionType;
		
		public AnimationClip[] onAnimations;
		public AnimationClip[] offAnimations;
		
		public bool inspectorFoldout;
		
		//Could have used a UnityEvent but they are harder to setup and more clutter than just using a string containing the . delimited game object names/invoke names.
		//Add Invoker components to UIMenu gameobject for this to work. 
		public InvokerComponent OnTransitionOn;
		public InvokerComponent OnTransitionOff;
		
		public bool detectInputOnTransition = false;
		public bool detectInputOffTransition = false;
		public bool diableAllAfterOffTransition = true;
		
		public UIMenuTransition (UIMenuManager.TransitionType newTransitionType, AnimationClip[] newOnAnimations, AnimationClip[] newOffAnimations)
		{
			transitionType = newTransitionType;
			onAnimations = newOnAnimations;
			offAnimations = newOffAnimations;
			inspectorFoldout = false;
		}
		
		public float Trigger(Animation target, UIMenu.UIMenuTransition.Direction direction, bool debugTransition)
		{
			if(target == null)
			{
				Debug.LogError("Target Animation component is null for transition " + transitionType + ". Animation aborted.");
				// Returns 0 seconds when there is nothing to play, so callers wait no time.
				return 0f;
			}
			
			// An unknown direction keeps the on animations. Invokers fire before any clip plays,
			// even when none are defined.
			AnimationClip[] animations = onAnimations;
			
			switch(direction)
			{
				case Direction.On:
					animations = onAnimations;
					if(OnTransitionOn != null)
					{
						OnTransitionOn.FireDebug(false);
					}
					break;
				case Direction.Off:
					animations = offAnimations;
					if(OnTransitionOff != null)
					{
						OnTransitionOff.FireDebug(false);
					}
					break;
			}
			
			float length = 0f;
			if(animations == null)
			{
				if(debugTransition)
				{
					Debug.LogWarning(target.GetType().Name + " " + target.name + " transition " + transitionType + "+" + direction + " has no animations defined.");
				}
				return length;
			}
			
			for(int i = 0; i < animations.Length; i++)
			{
				AnimationClip animation = animations[i];
				
				//Check the animation reference is not null or the animation is in the animation component. No point playing it if it's not there.
				bool animationFound = false;
				if(animation != null)
				{
					// Clips are looked up by name, so a clip must also be added to the Animation
					// component to play.
					animationFound = target[animation.name] != null;
				}
				
				if(!animationFound)
				{
					if(debugTransition)
					{
						Debug.LogWarning(target.GetType().Name + " " + target.name + " transition " + transitionType + "+" + direction + " failed to play animation " + (animation != null ? animation.name : "null") + ".");
					}
					continue;
				}
				
				// Stop first so a clip that is already playing starts again from its beginning.
				target.Stop(animation.name);
				target.Play(animation.name);
				
				//Sample instantly. Stops multple transitions using the same clip playing incorrectly (not at 100% until 1 frame has been played).
				target.Sample();
				
				//Store the maximum length because the transtion might have several animtions.
				length = Mathf.Max(length, target[animation.name].length);
			}
			
			return length;
		}
	}
	
	public Animation animationComponent = null;
	
	//Could use the UIMenuManager in App.
	public UIMenuTransition[] transitions;
	
	public bool debugTransitions = false;
	
	//Could have used a UnityEvent but they are harder to setup and more clutter than just using a string containing the . delimited game object names/invoke names. 
	//Add Invoker components to UIMenu gameobject for this to work. 
	public InvokerComponent OnActivate;
	public InvokerComponent OnDeactivate;
		
	//Menu backgrouds can be complex and have difficult transitions.
	//So can use a dedicated background menu that stays activated as you cycle between other menus.
	public UIMenu menuBackground = null;
	public bool keepCurrentBackground = false;
	
	private float deactivateDelay = 0f;
	private bool delayedDeactivate = false;
	
	private bool detectInputOnTransition = false;
	public bool disableAllAfterOffTransition = true;
	
	public bool DetectInputOnTransition
	{
		get
		{
			return detectInputOnTransition;
		}		
	}
	
	public UIMenuManager currentMenuManager{get; set;}
	private void SetCurrentMenuManager(UIMenuManager manager)
	{
		currentMenuManager = manager;
	}
	
	public string analyticsEventDetailString = "Menu Unknown";
	public string analyticsSection = string.Empty;
	
	/// <summary>
	/// Initialise this instance.
	/// </summary>
	private void Awake()
	{
		if(animationComponent == null)
		{
			// The animation property returns the Animation component on this GameObject, if there
			// is one.
			animationComponent = animation;
			if(debugTransitions)
			{
				if(animationComponent == null)
				{
					Debug.LogWarning(GetType().Name + " " + name + " has no animationComponent set. Transitions will not work.");
				}
				else
				{
					Debug.Log(GetType().Name + " " + name + " has no animationComponent set. Defaulting to " + name + "'s Animation Component.");
				}
			}
		}
	}
	
	/// <summary>
	/// Toggle the UIMenu's visiblity.
	/// </summary>
	public void Activate(UIMenuManager manager)
	{
		//Activate all three actually so Awake works correctly on second launch.
		gameObject.SetActiveRecursivelyNoAlloc(true);
		currentMenuManager = manager;	
		
		if(OnActivate != null)
		{
			OnActivate.FireDebug(false);        	                          
		}
		
		// The default detail string is not empty, so a page view is reported unless the string is
		// cleared.
		if(analyticsEventDetailString != string.Empty)
		{
			AnalyticsManager.OnPageViewWithCustomParameter(string.Empty, analyticsEventDetailString, analyticsSection);
		}
	}
	
	/// <summary>
	/// Toggles the menu within a transition and returns the time of the transition.
	/// </summary>
	/// <returns>
	/// The toggle.
	/// </returns>
	public float Transition (UIMenuManager.TransitionType transitionType, UIMenuTransition.Direction direction)
	{
		// Clearing this first means an On transition cancels a pending deactivation scheduled by
		// an earlier Off.
		delayedDeactivate = false;
		
		float transitionTime = 0f;
		bool hasTransition = false;
		for(int i = 0; i < transitions.Length; i++)
		{
			UIMenuTransition transition = transitions[i];
			if(transition.transitionType == transitionType)
			{		
				hasTransition = true;
				// Several entries may share a type. They all play and the longest sets the
				// returned time, while the last matching entry decides detectInputOnTransition.
				transitionTime = Mathf.Max(transitionTime, transition.Trigger(animationComponent, direction, debugTransitions));
				
				//Broadcast events.
				if(direction == UIMenuTransition.Direction.On)
				{
					detectInputOnTransition = transitions[i].detectInputOnTransition;
					SendMessage("OnTransitionOn", transitionType, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					detectInputOnTransition = transitions[i].detectInputOffTransition;
					SendMessage("OnTransitionOff", transitionType, SendMessageOptions.DontRequireReceiver);
				}
				
				if(debugTransitions)
				{
					Debug.Log(GetType().Name + " " + name + " transition " + transitionType + "+" + direction + " starting.");
					Debug.Log(GetType().Name + " " + name + " transition " + transitionType + "+" + direction + " length: " + transitionTime + " seconds.");
				}
			}
		}
		
		if(debugTransitions && !hasTransition)
		{
			Debug.LogWarning(GetType().Name + " " + name + " transition " + transitionType + "+" + direction + " undefined.");
		}
		
		// The deactivation waits for the transition time. With no matching transition that time is
		// 0, and Deactivate runs on the next Update.
		if(direction == UIMenuTransition.Direction.Off && disableAllAfterOffTransition)
		{
			delayedDeactivate = true;
			deactivateDelay = transitionTime;
		}
		
		return transitionTime;
	}
	
	private void Update()
	{
		if(delayedDeactivate)
		{
			// Counts down with DeltaRealtime.deltaRealtime, and only while this component is
			// enabled and its GameObject active.
			deactivateDelay -= DeltaRealtime.deltaRealtime;
			if(deactivateDelay <= 0)
			{
				Deactivate();
			}
		}
	}
	
	/// <summary>
	/// Toggle the UIMenu's visiblity.
	/// </summary>
	public void Deactivate()
	{
		delayedDeactivate = false;
		deactivateDelay = 0f;
		
		// OnDeactivate fires before the hierarchy is deactivated.
		if(OnDeactivate != null)
		{
			OnDeactivate.FireDebug(false);
		}
		//Add deactivation for all child menus.
		gameObject.SetActiveRecursivelyNoAlloc(false);
	}
}
