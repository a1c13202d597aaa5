/*
 * Applies an explosion's damage, accuracy tally and physics impulse to nearby objects. Colliders
 * inside definateExplosionRadius are always hit. Colliders out to explosionRadius are hit unless a
 * ray toward them first meets an ExplosionBlocker or a collider with no rigidbody. Hit Shootables
 * are split into hat shots and others, and each Health takes damage through just one Shootable,
 * the one with the highest damageMultiplier. Every Shootable is then shot using one shared
 * parameters object, each distinct rigidbody gets one impulse, and accuracy and the "ace"
 * achievement are updated. InitiateExplosion resets per-explosion state and schedules Explode.
 */
using UnityEngine;
using System.Collections.Generic;

public class Explosion : MonoBehaviour
{
	public enum ExplosionAccuracyTallyType
	{
		None,
		Once,
		All
	}

	
	public float explosionRadius;
	public float definateExplosionRadius;
	public float explosionForce;
	public float upwardsModifier;
	public int damage;
	public LayerMask hitLayers;
	public ExplosionAccuracyTallyType accuracyTallyType = ExplosionAccuracyTallyType.Once;

	public ComboCounter comboCounter;
	public bool autoPickupCoins = false;
	public bool jumping;
	public bool bonusBulletsActive = false;
	public int sprayId = -1;

	/// <summary>
	/// Maps each Health to the single Shootable that deals damage to it in this explosion.
	/// </summary>
	private Dictionary<Health, Shootable> shotObjects = new Dictionary<Health, Shootable>(8);
	private List<Shootable> shootables = new List<Shootable>(8);
	private List<CharlieHatShot> hatsShot = new List<CharlieHatShot>(8);
	private List<Rigidbody> expodedRigidbody = new List<Rigidbody>(8);
	/// <summary>
	/// One parameters object is reused for every Shot call. Shot's countedAccuracy result is read
	/// back from it after each call.
	/// </summary>
	private Shootable.OnShotParameters parameters = new Shootable.OnShotParameters();
	private List<Collider> colliders = new List<Collider>(16);
	public bool defaultCountTowardsAccuracy = false;
	private bool countTowardAccuracy = false;
	private Health.DamageType damageType = Health.DamageType.Explosion;
	private AccuracyCounter accuracyCounter;
	public PlayerGun.WeaponType weaponType = PlayerGun.WeaponType.None;
	private PlayerGun.WeaponType defaultWeaponType = PlayerGun.WeaponType.None;

	/// <summary>
	/// Set by SpawnedFromDeath, passed to every Shot in the next Explode, then cleared at the end
	/// of that Explode.
	/// </summary>
	private bool chainReaction;

	public bool CountTowardsAccuracy
	{
		set
		{
			countTowardAccuracy = value;
		}
	}

	private void Awake()
	{
		// The inspector weapon type is kept so that each InitiateExplosion can restore it after
		// callers change weaponType.
		defaultWeaponType = weaponType;
		comboCounter = CachedUniqueTagObjectMap.GetObject("ComboCounter").GetComponent<ComboCounter>();
		GameObject accuracyCounterObject = CachedUniqueTagObjectMap.GetObject("AccuracyCounter");
		if(accuracyCounterObject != null)
		{
			accuracyCounter = accuracyCounterObject.GetComponent<AccuracyCounter>();
		}
	}

	private void Start()
	{
		InitiateExplosion(0.01f);
	}
	
	public void InitiateExplosion(float delay)
	{
		// Cancelling any pending Explode means a re-initiated explosion goes off only once.
		CancelInvoke();
		weaponType = defaultWeaponType;
		countTowardAccuracy = defaultCountTowardsAccuracy;
		jumping = false;
		bonusBulletsActive = false;
		if(delay > 0.0f)
		{
			Invoke("Explode", delay);
		}
		else
		{
			Explode();
		}
	}

	private void SpawnedFromDeath()
	{
		this.chainReaction = true;
	}

	public void Explode()
	{
		colliders.Clear();
		// Everything inside the inner radius is hit without a line-of-sight check.
		colliders.AddRange(Physics.OverlapSphere(transform.position, definateExplosionRadius, hitLayers));
		Collider[] allColliders = Physics.OverlapSphere(transform.position, explosionRadius, hitLayers);
		foreach(Collider collider in allColliders)
		{
			if(colliders.Contains(collider))
			{
				continue;
			}
			bool containsExplosionBlocker = false;
			Vector3 distanceVector = collider.bounds.center - transform.position;
			// The ray starts on the surface of the inner radius and points toward the centre of
			// the collider's bounds.
			RaycastHit[] hits = Physics.RaycastAll(transform.position + distanceVector.normalized * definateExplosionRadius, distanceVector.normalized, distanceVector.magnitude, hitLayers);
			// RaycastAll does not return hits in order, so they are sorted by distance to check
			// the nearest obstacle first.
			System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
			foreach(RaycastHit hit in hits)
			{
				// Reaching the target adds it. Setting the flag stops the add after the loop from
				// adding it a second time.
				if(hit.collider == collider)
				{
					colliders.Add(collider);
					containsExplosionBlocker = true;
					break;
				}
				if(hit.collider.GetComponent<ExplosionBlocker>() != null)
				{
					containsExplosionBlocker = true;
					break;
				}
				// Any collider without a rigidbody in the way blocks the blast.
				if(hit.collider.attachedRigidbody == null)
				{
					containsExplosionBlocker = true;
					break;
				}
			}
			if(!containsExplosionBlocker)
			{
				colliders.Add(collider);
			}
		}
	
		shotObjects.Clear();
		shootables.Clear();
		hatsShot.Clear();
		int objectCount = 0;
		int hitCount = 0;
		bool anyObjectCountTowardsAccuracy = false;
		bool shotCountedAnAccurateShot = false;
		// The list is walked backwards so removing out-of-range colliders does not skip any
		// entries.
		for(int i = colliders.Count - 1; i >= 0; --i)
		{
			Collider collider = colliders[i];
			Health health = collider.gameObject.GetComponentInParents<Health>();
			Shootable shootable = collider.gameObject.GetComponent<Shootable>();
			CharlieHatShot hatShot = shootable as CharlieHatShot;
			if(shootable != null)
			{
				Vector3 distanceVec = shootable.transform.position - transform.position;
				// Squared distances are compared. With a max distance of 3 and an object 4 units
				// away, 9 < 16, so it is dropped and gets neither a Shot nor a push.
				if(shootable.explosiveDamageMaxDistance * shootable.explosiveDamageMaxDistance < distanceVec.sqrMagnitude)
				{
					colliders.Remove(colliders[i]);
				}
				else
				{
					if(shootable.countTowardsAccuracy && accuracyCounter != null && !accuracyCounter.enableOver100PercentAccuracy)
					{
						anyObjectCountTowardsAccuracy = true;
					}
					if(hatShot != null)
					{
						hatsShot.Add(hatShot);
					}
					else
					{
						shootables.Add(shootable);
						// The first Shootable found for a Health claims it, and a later one
						// replaces it only if its damageMultiplier is higher. objectCount counts
						// only Healths that are still alive.
						if(health != null && !shotObjects.ContainsKey(health))
						{
							shotObjects.Add(health, shootable);
							if(health.Alive())
							{
								objectCount ++;
							}
						}
						else if(health != null && shotObjects.ContainsKey(health) && shotObjects[health].damageMultiplier < shootable.damageMultiplier)
						{
							shotObjects[health] = shootable;
						}
					}
				}
			}
		}
		for(int i = 0; i < shootables.Count; ++i)
		{
			Shootable shootable = shootables[i];
			Vector3 distanceVec = shootable.transform.position - transform.position;
			parameters.damage = damage;
			// A Shootable takes damage only if it is the chosen entry for its Health. Ones without
			// a Health, or outranked on the same Health, are still shot but with zero damage.
			if(!shotObjects.ContainsValue(shootable))
			{
				parameters.damage = 0.0f;
			}
			parameters.direction = distanceVec.normalized;
			parameters.disatance = distanceVec.magnitude;
			parameters.point = shootable.transform.position;
			// Each Shot counts toward accuracy only in All mode. Once mode adds a single hit after
			// the loops.
			parameters.countAccuracy = countTowardAccuracy && accuracyTallyType == ExplosionAccuracyTallyType.All;
			parameters.damageType = this.damageType;
			parameters.sprayID = this.sprayId;
			parameters.chainReaction = chainReaction;
			parameters.weaponType = this.weaponType;
			parameters.autoPickupCoins = this.autoPickupCoins;
			parameters.jumping = this.jumping;
			parameters.bonusBulletsActive = this.bonusBulletsActive;
	
			shootable.Shot(parameters);
			if(parameters.countedAccuracy)
			{
				shotCountedAnAccurateShot = true;
			}
		}
	
		// Hat shots bypass the per-Health selection and always receive full damage.
		for(int i = 0; i < hatsShot.Count; ++i)
		{
			CharlieHatShot shootable = hatsShot[i];
			Vector3 distanceVec = shootable.transform.position - transform.position;
			parameters.damage = damage;
			parameters.direction = distanceVec.normalized;
			parameters.disatance = distanceVec.magnitude;
			parameters.point = shootable.transform.position;
			parameters.countAccuracy = countTowardAccuracy && accuracyTallyType == ExplosionAccuracyTallyType.All;
			parameters.damageType = this.damageType;
			parameters.chainReaction = chainReaction;
			parameters.weaponType = this.weaponType;
			parameters.jumping = this.jumping;
			parameters.bonusBulletsActive = this.bonusBulletsActive;
	
			shootable.Shot(parameters);
			if(parameters.countedAccuracy)
			{
				shotCountedAnAccurateShot = true;
			}
		}
	
		expodedRigidbody.Clear();
		// Each rigidbody gets one impulse, even when several of its colliders were hit.
		for(int i = 0; i < colliders.Count; ++i)
		{
			Collider collider = colliders[i];
			if(collider.attachedRigidbody != null && !expodedRigidbody.Contains(collider.attachedRigidbody))
			{
				expodedRigidbody.Add(collider.attachedRigidbody);
				collider.attachedRigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius, upwardsModifier, ForceMode.Impulse);
			}
		}
	
		// In Once mode the whole explosion adds one hit, and only if some hit Shootable counts
		// toward accuracy.
		if(accuracyCounter != null && anyObjectCountTowardsAccuracy && countTowardAccuracy && accuracyTallyType == ExplosionAccuracyTallyType.Once)
		{
			accuracyCounter.AddHit();
			shotCountedAnAccurateShot = true;
		}
	
		// An explosion that should count but registered no accurate hit resets the "ace"
		// achievement.
		if(countTowardAccuracy && !shotCountedAnAccurateShot)
		{
			InGameAchievementManager.ResetAchievement("ace");
		}

		chainReaction = false;

		foreach(KeyValuePair<Health, Shootable> pair in shotObjects)
		{
			if(pair.Key.Alive())
			{
				hitCount ++;
			}
		}
	}
}
