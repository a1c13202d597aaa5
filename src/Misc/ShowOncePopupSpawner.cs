/*
 * Spawns a popup prefab in response to one configured event (a non-fatal hit, optionally narrowed
 * by movement state or by one health point left, a pickup, or start) and records it in persistent
 * data so it can be shown once. Awake copies the prefab into spawnObject, and Start resolves where
 * to spawn, falling back to this transform. The private handlers OnDamaged and OnPickedUp route to
 * ShowMe. ShowMe checks the enabled state, the shared cooldown and the shown-once record, then
 * schedules Spawn after the delay.
 */
using UnityEngine;

public class ShowOncePopupSpawner : MonoBehaviour
{
	public enum ShowEvent
	{
		OnShot,
		OnShotInCover,
		OnShotRunning,
		PickedUp,
		LastHealthCover,
		LastHealthRunning,
		OnStart
	}
	
	public bool showOnce = true;
	/// <summary>
	/// All matches every incoming damage type in the checks below.
	/// </summary>
	public Health.DamageType damageType = Health.DamageType.All;
			public ShowEvent showWhen = ShowEvent.OnShot;
	public GameObject popupPrefab = null;
	public SpawnObject spawnObject;
	
	public string parentTransformName = null;
	public float delay = 0.0f;
	public bool sharedSpawn = false;
	public float sharedSpawnTimeOut = 5.0f;
	
	/// <summary>
	/// Static, so every spawner with sharedSpawn set shares it; it holds the game time before which
	/// those spawners stay silent.
	/// </summary>
	static float sharedSpawnLastTime = 0;
	
	private PersistentShowOncePopupData showOncePopupData;
	
	private PlayerMovement playerMovement;
	
	void Awake()
	{
		playerMovement = GetComponent<PlayerMovement>();
					
		// Requires the persistent singleton to exist with this component before Awake, since
		// ShowMe and Spawn use it directly.
		showOncePopupData = PersistantDataSingleton.GetInstance().GetComponent<PersistentShowOncePopupData>();

		SetPopupPrefab(popupPrefab);
	}
	
	void Start()
	{	
        // A spawnTransform already set on spawnObject wins over the name lookup.
        if (spawnObject.spawnTransform == null && !string.IsNullOrEmpty(parentTransformName))
		{
			SetSpawnTransform(parentTransformName);
		}
		
        if (spawnObject.spawnTransform == null)
		{
			spawnObject.spawnTransform = this.transform;
		}
		
		if (showWhen == ShowEvent.OnStart)
		{
			ShowMe();
		}
	}
	
	public void SetPopupPrefab(GameObject prefab)
	{
		popupPrefab = prefab;
		// The prefab's name is also the key for the shown-once record.
		spawnObject.spawnObject = prefab;
	}
	
	public void SetSpawnTransform(string parentNodeName)
	{
		parentTransformName = parentNodeName;
		spawnObject.spawnTransform = CachedUniqueTagObjectMap.GetObject(parentTransformName).transform;
	}

	private void OnDamaged(Health.OnDamagedParameters parameters)
	{
		// A killing hit never shows any damage popup.
		if (!parameters.killed) 
		{
			if (parameters.damageType == damageType || damageType == Health.DamageType.All) 
			{
				if (showWhen == ShowEvent.OnShot) 
				{
					ShowMe();
					return;
				}
			}
		}

		// The movement-state events can fire only when this object also has PlayerMovement.
		if (playerMovement != null)
		{
			PlayerMovement.MovementState state = playerMovement.State;
			
			if (!parameters.killed && parameters.healthLeft == 1)
			{
				if (parameters.damageType == damageType || damageType == Health.DamageType.All)
				{
								if (showWhen == ShowEvent.LastHealthCover && state == PlayerMovement.MovementState.Cover) 
					{
						ShowMe();
						return;
					}
				}
			}
			
			if (!parameters.killed && parameters.healthLeft == 1)
			{
				if (parameters.damageType == damageType || damageType == Health.DamageType.All)
				{
					if (showWhen == ShowEvent.LastHealthRunning && state == PlayerMovement.MovementState.Run) 
					{
						ShowMe();
						return;
					}
				}
			}	
			
			if (!parameters.killed) 
			{
				if (parameters.damageType == damageType || damageType == Health.DamageType.All) 
				{
					if (showWhen == ShowEvent.OnShotInCover && state == PlayerMovement.MovementState.Cover) 
					{
						ShowMe();
						return;
					}
				}
			}
			
			if (!parameters.killed) 
			{
				if (parameters.damageType == damageType || damageType == Health.DamageType.All) 
				{
					if (showWhen == ShowEvent.OnShotRunning && state == PlayerMovement.MovementState.Run) 
					{
						ShowMe();
						return;
					}
				}
			}		
		}

	}
	
	private void OnPickedUp()
	{
		if (showWhen == ShowEvent.PickedUp)
		{
			ShowMe();
		}
	}
		
	public void ShowMe()
	{
        if (!this.enabled)
        {
            return;
        }

		// For example, with delay 1 and timeout 5, a show at time 10 sets the value to 16, and any
		// shared spawner calling ShowMe before 16 returns here.
		if (sharedSpawn && sharedSpawnLastTime > Time.time)
		{
			return;
		}
		
		// Two calls within the delay both pass this check because the record is written in Spawn;
		// the CancelInvoke at the start of Spawn drops the extra pending call.
		if (showOnce && showOncePopupData.HasShownPopup(this.spawnObject.spawnObject.name))
		{
			return;
		}

		if (sharedSpawn)
		{
			sharedSpawnLastTime = Time.time + delay + sharedSpawnTimeOut;
		}
		
		// Spawn is invoked by its name string, so renaming that method silently stops popups.
		Invoke("Spawn", delay);
	}
	
	public GameObject Spawn()
	{
		CancelInvoke();

		// The flag is cleared for this call and then restored, so spawnOnce does not take effect
		// here; showing once is tracked by the persistent record instead.
		bool oldSpawnOnce = spawnObject.spawnOnce;
		
				spawnObject.spawnOnce = false;
		GameObject spawnedObject = spawnObject.Spawn();
		
		// The popup is marked even when showOnce is false, so spawners of the same prefab that do
		// check the record will skip it.
		showOncePopupData.MarkPopupAsShown(spawnObject.spawnObject.name);
		
		spawnObject.spawnOnce = oldSpawnOnce;
		
		return spawnedObject;
	}

}
