/*
 * Moves a UI element through four ordered states in response to input callbacks, and plays the
 * animation clips set in the inspector for each state change. Each input method stores a copy of
 * the event data, calls ChangeState and forwards the event to other components with SendMessage.
 * ChangeState only records a pending request, merging all changes made in one frame into one
 * from/to pair. LateUpdate then plays that pair as a chain of adjacent-state transitions.
 * Disabling and ignoring input move the GameObject to another layer and keep the old layer in
 * originalUILayer, which Enable and RecieveInput restore.
 */
using UnityEngine;

public class UIElement : MonoBehaviour {

    /// <summary>
    /// One configured edge between two states; all its clips play when that exact from/to pair is
    /// triggered.
    /// </summary>
    [System.Serializable]
    public class UIElementTransition
    {
        public UIElementState fromState;
        public UIElementState toState;
        public AnimationClip[] animations;
        public bool inspectorFoldout;

        public UIElementTransition(UIElementState newFromState, UIElementState newToState, AnimationClip[] newAnimations)
        {
            fromState = newFromState;
            toState = newToState;
            animations = newAnimations;
            inspectorFoldout = false;
        }
        /// <summary>
        /// Plays each clip by name on target. A null clip, or one whose name has no state on
        /// target, only logs a warning, and the remaining clips still play. With instantTrasition,
        /// each clip is moved to its end (normalizedTime 1) and Sample applies that pose at once,
        /// so the element shows the final look without animating.
        /// </summary>
        public void Trigger(Animation target, bool instantTrasition, bool debug)
        {
            if (animations != null)
            {
                foreach (AnimationClip anim in animations)
                {
                    bool animSetSuccess = false;
                    if (anim == null)
                    {
                        Debug.LogWarning(target.gameObject.GetType().Name + " " + target.gameObject.name + " transition from " + fromState + " to " + toState + ": an animation is null.");
                    }
                    else
                    {
                        // The lookup is by clip name, so the clip must already be added to the
                        // Animation component.
                        animSetSuccess = target[anim.name] != null;
                        if (!animSetSuccess)
                        {
                            Debug.LogWarning(target.gameObject.GetType().Name + " " + target.gameObject.name + " transition from " + fromState + " to " + toState + " failed to set animation " + anim.name + ".");
                        }
                        else
                        {
                            if (debug)
                            {
                                Debug.Log(GetType().Name + ".Trigger(): playing state transition animation " + anim.name + ".");
                            }
                            target.Play(anim.name);
                            if (instantTrasition)
                            {
                                target[anim.name].normalizedTime = 1.0f;
                                target.Sample();
                            }
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// The numeric order matters: LateUpdate steps through these values one at a time, so a change
    /// passes through every state in between.
    /// </summary>
    public enum UIElementState
    {
        Disabled = 0,
        Normal = 1,
        Hover = 2,
        Active = 3
    }

    public bool activateChildrenWhileActive = false;
    public bool debugState = false;
    public Animation animationComponent;
    [HideInInspector]
    public UIElementTransition[] transitions;
    public bool startDisabled = false;

    /// <summary>
    /// While this is true, TriggerTransition does nothing; Start clears it after handling
    /// startDisabled.
    /// </summary>
    bool suspendTransitions = true;

    UIElementInputData lastUIElementInputData = new UIElementInputData();

    /// <summary>
    /// Layer to restore in Enable or RecieveInput; Disable(int, bool) and IgnoreInput(int) write it
    /// just before they switch layers.
    /// </summary>
    int originalUILayer;

    public UIElementInputData LastUIElementInputData
    {
        get
        {
            return lastUIElementInputData;
        }
    }

    /// <summary>
    /// Starts at Normal, so a first request to change to Normal is ignored.
    /// </summary>
    UIElementState state = UIElementState.Normal;
    public UIElementState State
    {
        get
        {
            return state;
        }
    }

    void Awake()
    {
        if (animationComponent == null)
        {
            // Falls back to the Animation component on this GameObject when none was assigned.
            animationComponent = animation;
        }
    }

    void Start()
    {
        if (startDisabled)
        {
            Disable();
        }
		suspendTransitions = false;
    }

    /// <summary>
    /// Every configured transition whose pair matches exactly is played, so duplicates all play and
    /// a pair with no entry plays nothing.
    /// </summary>
    void TriggerTransition(UIElementState fromState, UIElementState toState, bool instantTransition)
    {
        if (suspendTransitions)
        {
            return;
        }

        for (int i = 0; i < transitions.Length; ++i)
        {
            UIElementTransition transition = transitions[i];
            if (transition.fromState == fromState && transition.toState == toState)
            {
                if (debugState)
                {
                    Debug.Log(GetType().Name + ".TriggerTransition(): Transitioning from state: " + fromState.ToString() + " to state " + toState.ToString() + ".");
                }
                transition.Trigger(animationComponent, instantTransition, debugState);
            }
        }
    }

    class TransitionRequest
    {
        public UIElementState stateFrom = UIElementState.Normal;
        public UIElementState stateTo = UIElementState.Normal;
        public bool instantTransition;

        public TransitionRequest(UIElementState _from, UIElementState _to, bool _instantTansition)
        {
            stateFrom = _from;
            stateTo = _to;
            instantTransition = _instantTansition;
        }
    }

    /// <summary>
    /// Null when no change is waiting for LateUpdate.
    /// </summary>
    TransitionRequest pendingTransition;

    void ChangeState(UIElementState newState)
    {
        ChangeState(newState, false);
    }

    /// <summary>
    /// Updates state at once but defers the animation. The first change in a frame records the old
    /// state as stateFrom; later changes only overwrite stateTo and the instant flag. For example,
    /// Normal→Hover→Active in one frame leaves Normal→Active, and Normal→Hover→Normal leaves
    /// Normal→Normal, which plays nothing.
    /// </summary>
    void ChangeState(UIElementState newState, bool instantTransition)
    {
        if(state == newState)
            return;

        if (debugState)
        {
            Debug.Log(GetType().ToString() + " " + gameObject.name +" state Changed to " + newState.ToString());
        }

        if (pendingTransition == null)
        {
            pendingTransition = new TransitionRequest(state, newState, instantTransition);
        }
        else
        {
            pendingTransition.stateTo = newState;
            pendingTransition.instantTransition = instantTransition;
        }

        state = newState;
    }

	public void LateUpdate()
	{
		// This is where the transitions are run.
		// They are run here otherwies they will be immedately overwitten by the normal animations in the editor.
		if (pendingTransition != null)
		{

			int fromStateIndex = (int)pendingTransition.stateFrom;
			int toStateIndex = (int)pendingTransition.stateTo;

			// So by this logic.
			// if from = normal, to = hover
			// normal,hover is a transition. and runs.
			// if from = normal, to = active
			// normal,hover runs. then hover,active runs. 
			// if from = hover, to = active
			// hover,active transition runs.
			// etc.
			// Basically all transitions are run going through hover if you hover moved to the end state from here.

			int iterator = 1;
			// Going down, for example from Active to Normal, the walk steps backwards.
			if(fromStateIndex > toStateIndex)
			{
				iterator = -1;
			}

			// The loop stops once stateIndex has gone one step past toStateIndex. Trace from
			// Active(3) to Disabled(0): iterator is -1, so it triggers 3→2, 2→1 and 1→0; at
			// stateIndex -1, 0-(-1)=1 equals -iterator and the loop ends. When from equals to, the
			// first stateIndex is already one step past, so nothing runs.
			for (int stateIndex = fromStateIndex + iterator; toStateIndex - stateIndex != - iterator; stateIndex += iterator)
			{
				TriggerTransition((UIElementState)fromStateIndex, (UIElementState)stateIndex, pendingTransition.instantTransition);
				fromStateIndex = stateIndex;
			}

			// Cleared so each request plays only once.
			pendingTransition = null;
		}
	}

    public void InputDown(UIElementInputData inputData)
    {
        // Keeps its own copy rather than the caller's object.
        lastUIElementInputData = new UIElementInputData(inputData);
        ChangeState(UIElementState.Active);
        // DontRequireReceiver lets the element take the event without an error when no component
        // handles OnInputDown.
        SendMessage("OnInputDown", inputData, SendMessageOptions.DontRequireReceiver);
    }

    public void InputUp(UIElementInputData inputData)
    {
        lastUIElementInputData = new UIElementInputData(inputData);
        // On release the state goes back to Hover, so LateUpdate plays Active→Hover.
        ChangeState(UIElementState.Hover);
        SendMessage("OnInputUp", inputData, SendMessageOptions.DontRequireReceiver);
    }

    public void InputCancel(UIElementInputData inputData)
    {
        lastUIElementInputData = new UIElementInputData(inputData);
        ChangeState(UIElementState.Normal);
        SendMessage("OnInputCanceled", inputData, SendMessageOptions.DontRequireReceiver);
    }

    public void InputHoverBegin(UIElementInputData inputData)
    {
        lastUIElementInputData = new UIElementInputData(inputData);
        ChangeState(UIElementState.Hover);
        SendMessage("OnInputHoverBegin", inputData, SendMessageOptions.DontRequireReceiver);
    }
    public void InputHoverBegin(UIElement childElement)
    {
        // A child hover carries no input data, so the stored data is marked invalid instead of
        // being replaced.
        lastUIElementInputData.valid = false;
        ChangeState(UIElementState.Hover);
        SendMessage("OnInputHoverBegin", childElement, SendMessageOptions.DontRequireReceiver);
    }

    public void InputHoverEnd(UIElementInputData inputData)
    {
        // Ending a hover also marks the stored data invalid instead of copying inputData.
        lastUIElementInputData.valid = false;
        ChangeState(UIElementState.Normal);
        SendMessage("OnInputHoverEnd", inputData, SendMessageOptions.DontRequireReceiver);
    }

    public void InputMoved(UIElementInputData inputData)
    {
        lastUIElementInputData = new UIElementInputData(inputData);
        SendMessage("OnInputMoved", inputData, SendMessageOptions.DontRequireReceiver);
    }

    public void InputStationary(UIElementInputData inputData)
    {
        lastUIElementInputData = new UIElementInputData(inputData);
        SendMessage("OnInputStationary", inputData, SendMessageOptions.DontRequireReceiver);
    }

    public void InputTapped(UIElementInputData inputData)
    {
        lastUIElementInputData = new UIElementInputData(inputData);
        SendMessage("OnInputTapped", inputData, SendMessageOptions.DontRequireReceiver);
    }
	
	public void Enable()
	{
		Enable (false);
	}
	
	public void Enable(bool instantTransition)
	{
        // Only a Disabled element can be enabled; in any other state this returns and warns only
        // when debugState is set.
        if (state != UIElementState.Disabled)
        {
            if (debugState)
                Debug.LogWarning("Enabling already enabled UIElement " + gameObject.name + ".");
            return;
        }
        // Restores the layer that was saved when the element was disabled.
        gameObject.layer = originalUILayer;
        ChangeState(UIElementState.Normal, instantTransition);
    }

	public void Disable()
	{
		Disable (false);
	}

    public void Disable(bool instantTransition)
    {
        if(state == UIElementState.Disabled)
        {
            if (debugState)
                Debug.LogWarning("Disabling already disabled UIElement " + gameObject.name + ".");
            return;
        }
        // Changes neither state nor layer here; it only passes the element to
        // UIElementManager.DisableUIElement.
        UIElementManager.DisableUIElement(this, instantTransition);
    }

    public void Disable(int disabledUILayer, bool instantTransition)
    {
        if (state == UIElementState.Disabled)
        {
            if (debugState)
                Debug.LogWarning("Disabling already disabled UIElement " + gameObject.name + ".");
            return;
        }
        // Saves the current layer before the swap so Enable can restore it.
        originalUILayer = gameObject.layer;
        
        gameObject.layer = disabledUILayer;
        ChangeState(UIElementState.Disabled, instantTransition);
        // The manager is called after the state is already Disabled.
        UIElementManager.DisableUIElement(this, instantTransition);
    }

    public void IgnoreInput(UIElementInputData input)
    {
        UIElementManager.IgnoreUIElement(this, input);
    }

    public void IgnoreInput(int disabledUILayer)
    {
        if (state == UIElementState.Disabled)
        {
            if (debugState)
                Debug.LogWarning("Ignoring Input already disabled UIElement " + gameObject.name + ".");
            return;
        }
        if (debugState)
            Debug.LogWarning("Ignoring Input UIElement " + gameObject.name + ".");
        originalUILayer = gameObject.layer;
        gameObject.layer = disabledUILayer;
        // State drops to Normal, not Disabled, so the guard in Enable rejects this element;
        // RecieveInput is the way back.
        ChangeState(UIElementState.Normal);
    }

    public void RecieveInput()
    {
        if (state == UIElementState.Disabled)
        {
            if (debugState)
                Debug.LogWarning("Telling a disabled object to receive input " + gameObject.name + ".");
            return;
        }
        if (debugState)
            Debug.LogWarning("Reveicing Input UIElement " + gameObject.name + ".");
        // Puts back the layer that IgnoreInput saved and leaves the state unchanged.
        gameObject.layer = originalUILayer;
    }
}
