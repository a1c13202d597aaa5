/*
 * Shows a popup that slides on, either at once or after spawnDelay, and is removed by its button,
 * by any input when it has no button, by an auto-dismiss timer, or by a level load. While waiting
 * or being dismissed it sits on the "Disabled" layer. When shown, it returns to its original layer
 * and moves child colliders to the collision layer. Dismissal becomes possible only after the
 * slide time plus additionalReadTime.
 */
using UnityEngine;

public class HelpPopup : MonoBehaviour {
    public SlideOnOff slideOnOff;
    public UIButton button;
    public float additionalReadTime = 1.0f;
    public float autoDismissTime = 2.0f;
    public float spawnDelay = 0.0f;
    public bool autoDismiss;
    private bool dismissable;
    private bool dismiss;
    private int layer;
    private int disabledLayer;
    public LayerMask collisionLayer;
    public Collider[] colliders;
    private int collisionLayerIndex = 0;

    void Awake () {
        layer = gameObject.layer;
        disabledLayer = LayerMask.NameToLayer("Disabled");
        // Only the first layer index derived from the mask is used.
        collisionLayerIndex = collisionLayer.MaskToIndcies()[0];
        colliders = GetComponentsInChildren<Collider>();
	}
	
	void Start () {
        if (button != null)
        {
            button.enabled = false;
        }

        slideOnOff.ResetAtStartOfOn();

	    // A delayed popup stays on the Disabled layer until SpawnSlideOnPopup restores its layers.
	    if(spawnDelay > 0.001f)
        {
            gameObject.SetLayerRecursively(disabledLayer);
            Invoke("SpawnSlideOnPopup", spawnDelay);
        }
        else
        {
            SetActiveLayer();
            SpawnSlideOnPopup();
        }
	}

    void SetActiveLayer()
    {
        gameObject.SetLayerRecursively(layer);
        if(colliders != null)
        {
            for(int i = 0; i < colliders.Length; i++)
            {
                colliders[i].gameObject.layer = collisionLayerIndex;
            }
        }
    }

    void SpawnSlideOnPopup () {
        float slideTime = slideOnOff.SlideOn();
        Invoke("EnableButton", slideTime + additionalReadTime);
        if(autoDismiss)
        {
            Invoke( "Dismiss", slideTime + additionalReadTime + autoDismissTime );
        }
        if(spawnDelay > 0.001f)
        {
            SetActiveLayer();
        }
	}

    void OnLevelWasLoaded (int levelIndex) {
        DismissImediatly();
    }

    void EnableButton () {
        dismissable = true;
        if (button != null)
        {
            button.enabled = true;
        }
    }

    /// <summary>
    /// Cancels every pending invoke, including a pending spawn or auto-dismiss, hides the popup at
    /// once and deactivates it after 0.1 s.
    /// </summary>
    void DismissImediatly () {
        //clear invokes.
        CancelInvoke();
        gameObject.SetLayerRecursively(disabledLayer);
        slideOnOff.ResetAtEndOfOff();

        if (button != null)
        {
            button.enabled = false;
        }
        Invoke("KillMe", 0.1f);
        dismissable = false;
    }

    void Dismiss () {
        CancelInvoke("Dismiss");
        float slideTime = slideOnOff.SlideOff();
        if (button != null)
        {
            button.enabled = false;
        }
        Invoke( "KillMe", slideTime );
        dismissable = false;
    }

    void KillMe () {
        gameObject.SetActiveRecursivelyNoAlloc(false);
        transform.parent = null;
    }

    /// <summary>
    /// Without a button, any input counts as a request to dismiss. The dismiss flag remembers input
    /// that arrives before EnableButton, so the popup closes on the first frame it becomes
    /// dismissable.
    /// </summary>
    void Update () {
        if (button == null)
        {
            if(InputManager.inputData.Count > 0 || dismiss)
            {
                dismiss = true;
                if(dismissable)
                {
                    Dismiss();
                }
            }
        }
    }

    /// <summary>
    /// Cancelling invokes keeps scheduled methods from running on the instance after it returns to
    /// the pool.
    /// </summary>
    public void OnEndOfLevelAutoPool()
    {
        CancelInvoke();
        ObjectPoolManager.DestroyPooled(gameObject);
    }
}
