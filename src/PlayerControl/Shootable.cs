/*
 * Turns a hit on this object into effects, score tallies and damage for the Health found in its
 * parents. Shot drops power shots when immune and explosions beyond explosiveDamageMaxDistance,
 * scales non-explosion damage, spawns a pooled hit effect and sound for non-explosions, and
 * tallies combo and accuracy. It then sends OnShot upwards and damages the parent Health, after
 * explosionDamageDelay for barrel explosions. Initialise runs lazily from Start or the first Shot,
 * and each enable can park the object on a delayed layer for shootableDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class Shootable : MonoBehaviour 
{
	public enum VictomType
	{
		Generic,
		Head,
		Hat
	}

	#region public variables

	/// <summary>
	/// Distance the hit effect is pulled back along the shot direction, read through
	/// HitEffectForwardOffset.
	/// </summary>
	private float hitEffectFowardOffset = 0.1f;
	public GameObject hitEffect = null;
	public GameObject screenHitEffect = null;
	public GameObject aliveScreenHitEffect = null;
	public AudioClip hitSound = null;

	public float damageMultiplier = 1.0f;
	// Pressure sensitive pasters apply full damage if players within a certain distance
	public float explosiveDamageMaxDistance = float.MaxValue;

	public bool countInCombo = false;
	public bool countTowardsAccuracy = false;
	
	public bool useBulletForce = true;
	public float additionComboTime = 0.0f;
	public float explosionDamageDelay = 0.0f;
	public float shootableDelay = 0.0f;
	
			public Shootable.VictomType victomType = Shootable.VictomType.Generic;
		   
	public Rigidbody rigidbodyNode = null;
	
	public bool predictPositionOnShoot = false;
	
	public bool seekable = false;
	
	public LayerMask delayedLayer = 0;
	/// <summary>
	/// Index from the first entry of the delayedLayer mask; stays 0 when the mask is empty.
	/// </summary>
	private int shootableDelayedLayer = 0;
	private int defaultLayer = 0;
	public bool immuneToPowerShots = false;
	
	#endregion

	public float HitEffectForwardOffset
	{
		get{ return hitEffectFowardOffset; }
	}
	
	#region private variables

	/// <summary>
	/// Reused across shots, but a delayed send keeps the instance and a fresh one replaces it, so
	/// later shots cannot alter queued values.
	/// </summary>
	private Health.OnDamagedParameters damageParameters = new Health.OnDamagedParameters();
	
	private Health cachedHealth = null;
	
	protected ComboCounter comboCounter = null;
	protected AccuracyCounter accuracyCounter = null;
	private Health parentHealth = null;
	/// <summary>
	/// False when the collider belongs to a rigidbody; set in Initialise.
	/// </summary>
	private bool solidObject = true;

	protected bool initialised = false;
	
	private bool firstEnable = true;
	#endregion
	
	public Health Health
	{
		get
		{
			return cachedHealth;
		}
	}
	
	public bool IsSolidObject()
	{
		return solidObject;
	}

	public class OnShotParameters
	{
		public Vector3 point = Vector3.zero;
		public Vector3 direction = Vector3.zero;
		public float damage = 1.0f;
		public float disatance = 0.0f;
		public bool countAccuracy = true;
		public bool countedAccuracy = false;
		public int sprayID = -1;
		public Health.DamageType damageType = Health.DamageType.Bullet;
		public PlayerGun.WeaponType weaponType = PlayerGun.WeaponType.None;
		public int shotPower = 1;
		public bool chainReaction = false;
		public bool autoPickupCoins = false;
		public bool jumping = false;
		public bool running = false;
		public bool bonusBulletsActive = false;
	};

	/// <summary>
	/// Runs once; the flag makes repeat calls from Start and Shot no-ops.
	/// </summary>
	public virtual void Initialise()
	{
		if (initialised)
		{
			return;
		}
		
		initialised = true;

		GameObject comboObject = CachedUniqueTagObjectMap.GetObject("ComboCounter");
		
		if (comboObject != null)
		{
			comboCounter = comboObject.GetComponent<ComboCounter>();
		}
		
		GameObject accuracyObject = CachedUniqueTagObjectMap.GetObject("AccuracyCounter");
		
		if (accuracyObject != null)
		{
			accuracyCounter = accuracyObject.GetComponent<AccuracyCounter>();
		}
		
		parentHealth = this.gameObject.GetComponentInParents<Health>();

		if (this.collider != null && this.collider.attachedRigidbody != null)
		{ 
				solidObject = false;
		}
		
		cachedHealth = this.gameObject.GetComponentInParents<Health>();
	}
	
	public GameObject GetScreenHitEffect()
	{
		// The alive variant is used only when assigned and the cached Health is alive; otherwise
		// screenHitEffect is returned, which may be null.
		if(aliveScreenHitEffect && cachedHealth && cachedHealth.Alive())
		{
			return aliveScreenHitEffect;
		}
		else
		{
			return screenHitEffect;
		}
	}
	
	private void Start ()
	{
		Initialise();
	}

	private void OnEnable()
	{
		// The default layer is captured on the first enable only, before any delay changes it, so
		// later enables restore to the same layer.
		if(firstEnable)
		{
			firstEnable = false;

			defaultLayer = this.gameObject.layer;

			int[] indicies = LayerMaskUtility.MaskToIndcies(delayedLayer);
			
			if(indicies != null && indicies.Length > 0)
			{
				shootableDelayedLayer = LayerMaskUtility.MaskToIndcies(delayedLayer)[0];
			}
		}
		
		// Delays of 0.001 seconds or less count as none.
		if (shootableDelay > 0.001f)
		{
			this.gameObject.layer = shootableDelayedLayer;
			Invoke("SetDefaultLayer", shootableDelay);
		}
	}

	private void SetDefaultLayer()
	{
		this.gameObject.layer = defaultLayer;
	}
	
	public void TallyCombo(float damage)
	{
		// No combo for zero damage or for a parent Health that is invincible or disabled.
		if (damage == 0.0f)
		{
			return;
		}
		
		if (this.parentHealth != null)
		{
			if (parentHealth.invincible > 0.0f || !parentHealth.enabled)
			{
				return; 
			}
		}
	
		if (comboCounter != null && countInCombo)
		{
			comboCounter.AddCombo(damage);
		}
	
	}

	public bool TallyAccuracy()
	{

		if (countTowardsAccuracy)
		{	
			if (accuracyCounter != null)
			{
				accuracyCounter.AddHit();
			}

			// True whenever the object counts toward accuracy, even if no AccuracyCounter was
			// found.
			return true;
		}
	
		return false;
	
	}	 
	
	public virtual void Shot(OnShotParameters parameters)
	{
		if (!initialised)
		{
			Initialise();
		}
		
		if (immuneToPowerShots)
		{
			// Power above 1 is ignored entirely: no effect, sound, tally or damage.
			if (parameters.shotPower > 1)
			{
			 	return;
			}
		}

		if (parameters.damageType == Health.DamageType.Explosion)
		{
			if (parameters.disatance > explosiveDamageMaxDistance)
			{
				return;
			}
		}

		damageParameters.damage = parameters.damage;

		if (parameters.damageType != Health.DamageType.Explosion)
		{
			// Scales every non-head part, head parts while the parent Health is alive, and parts
			// with no parent Health when the multiplier differs from 1; a head with a dead parent,
			// multiplier 2 and damage 10 stays at 10.
			if (damageMultiplier != 1.0f && parentHealth == null || (victomType == Shootable.VictomType.Head && parentHealth != null && parentHealth.Alive() || victomType != Shootable.VictomType.Head))
			{
				damageParameters.damage *= damageMultiplier;
			}
		}
	
		damageParameters.damageType = parameters.damageType;
		damageParameters.invulnerable = true;
		damageParameters.sprayId = parameters.sprayID;
		damageParameters.chainReaction = parameters.chainReaction;
		damageParameters.point = parameters.point;
		damageParameters.weaponType = parameters.weaponType;
		damageParameters.shotPower = parameters.shotPower;			
		damageParameters.victomType = victomType;
		damageParameters.autoPickupCoins = parameters.autoPickupCoins;
		damageParameters.playerJumping = parameters.jumping;
		damageParameters.bonusBulletsActive = parameters.bonusBulletsActive;
			
		if (hitEffect != null && parameters.damageType != Health.DamageType.Explosion)
		{
			// Point (0,0,5) with direction (0,0,1) gives (0,0,4.9), toward the shooter.
			Vector3 forwardOffset = parameters.point + parameters.direction * -hitEffectFowardOffset;
			ObjectPoolManager.InstantiatePooled(hitEffect, forwardOffset, new Quaternion());
		}
	
		if (audio != null && hitSound != null && parameters.damageType != Health.DamageType.Explosion)
		{
			audio.pitch = Random.Range(1.0f, 1.5f);
			audio.PlayOneShot(hitSound);
		}

		if (parentHealth != null && parentHealth.Alive())
		{
			// Scaled damage is tallied only while the parent is alive; otherwise the unscaled
			// damage is.
			TallyCombo(damageParameters.damage);
		}
		else
		{
			TallyCombo(parameters.damage);
		}

		if (parameters.countAccuracy)
		{
			// Once countedAccuracy is true, TallyAccuracy is not called again for the same
			// parameters object.
			parameters.countedAccuracy = parameters.countedAccuracy || TallyAccuracy();
		}

		if (parameters.damageType == Health.DamageType.Explosion && 
		    parameters.weaponType == PlayerGun.WeaponType.Barrel &&
		    explosionDamageDelay > 0.0f)
		{
			// Only barrel explosions with a positive delay are deferred.
			StartCoroutine(DelaySendDamageMessage(damageParameters, parameters));
			damageParameters = new Health.OnDamagedParameters();
		}
		else
		{
			SendDamageMessage(damageParameters, parameters);
		}
	}

	IEnumerator DelaySendDamageMessage(Health.OnDamagedParameters parameters, OnShotParameters shotParameters)
	{
		yield return new WaitForSeconds(explosionDamageDelay);

		SendDamageMessage(parameters, shotParameters);

	}
	
	private void SendDamageMessage(Health.OnDamagedParameters parameters, OnShotParameters shotParameters)
	{
		// OnShot reaches this object and its ancestors before the Health is damaged; no receiver
		// is required.
		this.SendMessageUpwards("OnShot", shotParameters, SendMessageOptions.DontRequireReceiver);

		if (parentHealth != null)
		{
			parentHealth.DamageHealth(parameters);
		}
	}
}
