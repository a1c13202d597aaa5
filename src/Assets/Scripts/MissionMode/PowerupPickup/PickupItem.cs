/*
 * Handles a pickup that is collected when it is shot, after a countdown started by AutoPickup, or
 * when it nears the screen edge. Awake caches components and registers for the post-load callback,
 * in which the player's Health and, when needed, the main camera are found. PickedUp spawns pooled
 * effects and shows the message. Unless infinitePickups is set, it also hides the renderers,
 * disables the colliders and sets pickedUp, so later calls return early. Subclasses add behaviour
 * through OnPostLoadSpecific and PickedUpSpecific, and Disable deactivates the object only once it
 * has been picked up.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour, UISpawner.PostLoadMessage
{	
	public string pickupMessage = string.Empty;
	public GameObject pickupEffect;
    public GameObject pickupEffect2;
	
	public GameObject auoPickupEffect; 
	
	public bool infinitePickups;
	
	public bool PickupOnlyIfAlive = true;
	
	InfoMessage infoMessage;
	
	Health playerHealth;
	
	bool pickedUp = false;
	public Renderer[] renderers;
    
    public Transform[] fakeScaleLayers;

    public float scaleFrom;
	
	public LookAtXYZ lookAt;
	
	public bool autoScreenEdgePickup = false;
	
	public bool autoPickup = false;
	public float autoPickupDelay = 0.2f;
	public float additionalAutoPickupDelay = 0.1f;
	
	public Transform effectSpawn;
	
	public BlinkerParameters blinkerParameters;

    private Camera cam;

    private Collider[] colliders;

    private PauseGameControl pauseGameControl;

	private float pickupTime = 0;
	private bool autoPickupActive = false;
	
	public virtual void Awake()
    {
		infoMessage = InfoMessage.GetInstance();
		
        pauseGameControl = UIMenuManager.GetInstance().GetComponent<PauseGameControl>();
        
        // Passing true includes colliders on inactive children, so every collider can be toggled.
        colliders = GetComponentsInChildren<Collider>(true);
		if(effectSpawn == null)
			effectSpawn = transform;
		
		//For safety opt in to post load messaging rather than every
        //object receiving the message.
        UISpawner.RegisterPostLoadMessageObject(this);
	}

    void OnDestroy()
    {
        UISpawner.UnregisterPostLoadMessageObject(this);
    }
	
	public void OnPostLoad()
	{
		OnPostLoadSpecific();
	}

	protected virtual void OnPostLoadSpecific()
    {
		//We can't assume the Player is immediately available
		//after loading any scene, so retrieve it on load.
		playerHealth = CachedUniqueTagObjectMap.GetObject ("Player").GetComponent<Health> ();
		
		if(autoScreenEdgePickup)
			cam = CachedUniqueTagObjectMap.GetObject("MainCamera").GetComponent<Camera>();
	}
	
	void Start ()
    {		
		pickedUp = false;
		if(lookAt != null)
			lookAt.LookAt();

        // Only depth beyond scaleFrom counts, and it is halved and negated. For example, z = 30
        // with scaleFrom = 10 puts each layer at local z -10, while any z at or below scaleFrom
        // gives 0.
        float distanceFromGuns = -Mathf.Max(0, transform.position.z - scaleFrom) * 0.5f;
        for( int i = 0; i < fakeScaleLayers.Length; i ++ )
        {
            Transform currentLayer = fakeScaleLayers[ i ];
            Vector3 newPosition = currentLayer.localPosition;
            newPosition.z = distanceFromGuns;
            currentLayer.localPosition = newPosition;
        }

        // Start clears pickedUp and re-enables the colliders that an earlier pickup or AutoPickup
        // turned off.
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }

		if(blinkerParameters != null)
        {
			blinkerParameters.spawnBlinkOverEffect = true;
		}
	}

	void Update()
	{
		if(autoScreenEdgePickup && cam != null && !ChopperReached.levelEnded)
		{
			Vector3 viewportEdgePosition = cam.WorldToViewportPoint(transform.position);
			// Viewport coordinates run from 0 to 1, so this fires within 5% of any edge; x = 0.97,
			// for example, triggers it. Once the level has ended, the check stops.
			if(viewportEdgePosition.x <= 0.05f || viewportEdgePosition.x >= 0.95f
			 || viewportEdgePosition.y <= 0.05f || viewportEdgePosition.y >= 0.95f)
			{
                GameObject effectToSpawn = pickupEffect;

                // The edge pickup uses auoPickupEffect in place of pickupEffect when one is set.
                if (auoPickupEffect != null)
                {
                    effectToSpawn = auoPickupEffect;
                }

                PickedUp ( effectToSpawn, pickupEffect2 );
            }
		}
		
		// The countdown set by AutoPickup only advances while the game is not paused.
		if(autoPickupActive && !pauseGameControl.Paused)
		{
			pickupTime -= DeltaRealtime.deltaRealtime;
			if(pickupTime < 0)
			{            
				PickedUp();
			}
		}
	}

	public virtual void PickedUp()
	{
        PickedUp ( pickupEffect, pickupEffect2 );
    }

    public virtual void PickedUp( GameObject effect1, GameObject effect2 )
    {
        // While the player is dead and PickupOnlyIfAlive is set, or once the item is already
        // picked up, nothing happens.
        if ((!playerHealth.Alive() && PickupOnlyIfAlive) || pickedUp)
            return;

        // Any pending invoke of PickedUp is cancelled, so a scheduled call cannot collect the item
        // a second time.
        if (IsInvoking("PickedUp"))
        {
            CancelInvoke("PickedUp");
        }

        GameObject effect1Instance = null;
        GameObject effect2Instance = null;
        if (effect1 != null)
        {
            effect1Instance = ObjectPoolManager.InstantiatePooled(effect1, effectSpawn.position, Quaternion.identity);
        }

        if (effect2 != null)
        {
            effect2Instance = ObjectPoolManager.InstantiatePooled(effect2, effectSpawn.position, Quaternion.identity);
        }

        if (infoMessage != null && pickupMessage != string.Empty)
        {
            infoMessage.Display(pickupMessage, true, false);
        }

        // With infinitePickups set, the item stays visible and collectable and pickedUp stays
        // false.
        if (!infinitePickups)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer r = renderers[i];
                if (r != null)
                {
                    r.gameObject.active = false;
                }
            }

            pickedUp = true;

            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }

            if (blinkerParameters != null)
            {
                blinkerParameters.spawnBlinkOverEffect = false;
            }
        }

        // The spawned effect instances are passed on, and either one is null when its prefab was
        // not set.
        PickedUpSpecific(effect1Instance, effect2Instance);

        // Other components on this GameObject can react through an OnPickedUp method; none is
        // required.
        SendMessage("OnPickedUp", SendMessageOptions.DontRequireReceiver);
    }

	protected virtual void PickedUpSpecific(GameObject effect1Instance, GameObject effect2Instance)
    {
		
	}
	
	public virtual void Disable()
    {
        if (pickedUp)
            gameObject.SetActiveRecursivelyNoAlloc(false);
	}
	
	public void OnShot (Shootable.OnShotParameters shotParameters)
    {
		PickedUp();
	}
	
	public void AutoPickup(int dropIndex)
    {
		if(!pickedUp && autoPickup)
        {
            // Colliders are disabled at once, so the item cannot be shot or touched while it waits
            // to be collected.
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }

            autoPickupActive = true;
			// The delay grows with the drop index to stagger several drops. For example, 0.2 + 3 ×
			// 0.1 gives 0.5 seconds for the fourth drop.
			pickupTime = autoPickupDelay + dropIndex * additionalAutoPickupDelay;
		}
	}
}
