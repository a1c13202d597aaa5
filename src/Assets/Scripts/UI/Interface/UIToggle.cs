/*
 * Cycles a UI control through a list of serialized states: the active state's object sits on its
 * original layer and the others are moved to a deactivated layer. Awake finds an AudioSource and
 * passes it to each state's Inisitalise, which records the layers and parks that state's object on
 * the deactivated layer. Awake then quietly re-enables the starting state. Input-up advances to
 * the next state with wraparound, firing each state's invoker events and sounds. The Quiet
 * variants only swap layers.
 */
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    [System.Serializable]
    public class ToggleState
    {
        /// <summary>
        /// Only used to identify the state in error logs.
        /// </summary>
        public string name = "newState";
        public GameObject toggleStateObject;
        public LayerMask deactivatedLayerMask;
        public AudioClip toggleStateActiveSound;
        AudioSource audioNode;
        int deactivatedLayer;
        int originalLayer;
        public InvokerComponent onActivatedEvent;
        public InvokerComponent onDeactivatedEvent;
        bool initialisedLayers = false;

        /// <summary>
        /// An audio node already held is kept. Since this parks the object on the deactivated
        /// layer, the starting state has to be re-activated afterwards, as Awake does.
        /// </summary>
        public void Inisitalise(AudioSource audioNode)
        {
            if (this.audioNode == null)
            {
                this.audioNode = audioNode;
            }
            SetLayerVariables();
            if (toggleStateObject != null)
                toggleStateObject.SetLayerRecursively(deactivatedLayer);
        }

        void SetLayerVariables()
        {
            // The flag makes the layers get recorded once. A second read would capture the
            // deactivated layer as the original after Inisitalise has moved the object.
            if (initialisedLayers)
                return;

            initialisedLayers = true;
            // Only the first entry returned by MaskToIndcies is used as the deactivated layer.
            deactivatedLayer = deactivatedLayerMask.MaskToIndcies()[0];
            if (toggleStateObject != null)
                originalLayer = toggleStateObject.layer;
        }

        /// <summary>
        /// Unlike Activate, this fires no invoker event and plays no sound. A missing object is
        /// logged instead of dereferenced.
        /// </summary>
        public void QuietActivate()
        {
            if (!initialisedLayers)
            {
                SetLayerVariables();
            }

            if (toggleStateObject != null)
            {
                toggleStateObject.SetLayerRecursively(originalLayer);
            }
            else
            {
                Debug.LogError("UIToggle.QuietActivate(): toggleStateObject == null gameObject: " + name);
            }
        }

        /// <summary>
        /// The activated event fires before the layer is restored. The state's sound then plays
        /// through the audio node shared from Awake.
        /// </summary>
        public void Activate()
        {
            if (!initialisedLayers)
            {
                SetLayerVariables();
            }

            if (onActivatedEvent != null)
            {
                onActivatedEvent.Fire();
            }
            toggleStateObject.SetLayerRecursively(originalLayer);
            if (audioNode != null && toggleStateActiveSound != null)
            {
                audioNode.PlayOneShot(toggleStateActiveSound);
            }
        }

        /// <summary>
        /// Layer swap only, without the deactivated event, logging when the object is missing.
        /// </summary>
        public void QuietDeactivate()
        {
            if (!initialisedLayers)
            {
                SetLayerVariables();
            }

            if (toggleStateObject != null)
            {
                toggleStateObject.SetLayerRecursively(deactivatedLayer);
            }
            else
            {
                Debug.LogError("UIToggle.QuietDeactivate(): toggleStateObject == null gameObject: " + name);
            }

        }

        /// <summary>
        /// Fires the deactivated event, then moves the object back to the deactivated layer. No
        /// sound is played on deactivation.
        /// </summary>
        public void Deactivate()
        {
            if (!initialisedLayers)
            {
                SetLayerVariables();
            }

            if (onDeactivatedEvent != null)
            {
                onDeactivatedEvent.Fire();
            }
            toggleStateObject.SetLayerRecursively(deactivatedLayer);
        }
    }

    public bool debugEvents;
    public AudioSource audioNode;
    public AudioClip onUpSound;

    public ToggleState[] toggleStates;
    public int currentToggleStateIndex;

    public int CurrentToggleStateIndex
    {
        get
        {
            return currentToggleStateIndex;
        }
    }

    // Use this for initialization
    void Awake()
    {

        // Fallback order is the serialized field, then this object's own audio component, then the
        // nearest AudioSource among the parents.
        if (audioNode == null)
        {
            audioNode = audio;
        }

        if (audioNode == null)
        {
            audioNode = gameObject.GetComponentInParents<AudioSource>();
        }

        foreach (ToggleState state in toggleStates)
        {
            state.Inisitalise(audioNode);
        }


        // Wraps a serialized start index into range, e.g. 5 with 3 states becomes 2.
        currentToggleStateIndex = currentToggleStateIndex % toggleStates.Length;

        toggleStates[currentToggleStateIndex].QuietActivate();
    }

    /// <summary>
    /// When debugEvents is set, logs the invoker's name before firing and passes the flag on to
    /// Fire.
    /// </summary>
    void FireEvent(Invoker unityEvent)
    {
        if (debugEvents)
            Debug.Log(GetType().ToString() + " " + gameObject.name + ": Triggering UnityEvent " + unityEvent.name + ".");
        unityEvent.Fire(debugEvents);
    }

    public void ChangeToggleState()
    {
        if (toggleStates == null)
        {
            Debug.LogError(GetType().Name + ".ChangeToggleState(): There are no states defined on GameObject "+gameObject.name+".");
            return;
        }
        // The old state is deactivated before the index moves. With 3 states, index 2 becomes 3
        // and then wraps to 0.
        toggleStates[currentToggleStateIndex].Deactivate();
        ++currentToggleStateIndex;
        currentToggleStateIndex = currentToggleStateIndex % toggleStates.Length;
        toggleStates[currentToggleStateIndex].Activate();
    }

    /// <summary>
    /// Plays onUpSound after the state change. Because both use PlayOneShot, it can overlap the new
    /// state's own activation sound.
    /// </summary>
    public void OnInputUp(InputData inputData)
    {
        ChangeToggleState();

        if (audioNode != null && onUpSound != null)
        {
            audioNode.PlayOneShot(onUpSound);
        }
    }

    public void QuietlySetToggleState(int stateIndex)
    {
        if (stateIndex < 0 || stateIndex >= toggleStates.Length)
        {
            Debug.LogWarning(gameObject.name + " " + GetType().Name + ".SetToggleState(): state index our of range. stateIndex = " + stateIndex + ".");
            return;
        }

        // The current index is checked separately because it is a public serialized field. An
        // invalid one is logged, but the new state is still applied.
        if (currentToggleStateIndex >= 0 && currentToggleStateIndex < toggleStates.Length && toggleStates[currentToggleStateIndex] != null)
        {
            toggleStates[currentToggleStateIndex].QuietDeactivate();
        }
        else
        {
            Debug.LogError("UIToggle.QuietlySetToggleState() default state is null.");
        }
        currentToggleStateIndex = stateIndex;

        toggleStates[currentToggleStateIndex].QuietActivate();
    }

    /// <summary>
    /// Same flow as QuietlySetToggleState, but it uses Deactivate and Activate, so events and
    /// sounds fire.
    /// </summary>
    void SetToggleState(int stateIndex)
    {
        if (stateIndex < 0 || stateIndex >= toggleStates.Length)
        {
            Debug.LogWarning(gameObject.name + " " + GetType().Name + ".SetToggleState(): state index our of range. stateIndex = " + stateIndex + ".");
            return;
        }

        toggleStates[currentToggleStateIndex].Deactivate();
        currentToggleStateIndex = stateIndex;

        toggleStates[currentToggleStateIndex].Activate();
    }

}
