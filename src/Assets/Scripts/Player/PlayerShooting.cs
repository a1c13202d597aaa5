/*
 * Turns the player's new touches into gunfire each frame, after other scripts have had the chance
 * to mark inputs as processed. LateUpdate counts the refire timer down, claims every new touch,
 * and passes a touch to Fire only when the timer has run out. Fire then either casts one ray per
 * bullet or hands the aim to LaunchProjectile. Other scripts switch the bonus bullets and hero
 * time flags through the public methods, and these flags change the damage and how fast the timer
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;

// The hero's shooting (on the object tagged "Player"). A touch or click that nothing else has taken is a shot:
// a ray from the main camera through it against the gun's hit layers, and the Shootable it hits is Shot.
// Guns with a projectile launch it (Ballistic) at the point instead. Each shot plays the crosshair cursor's shoot clip.
public class PlayerShooting : MonoBehaviour
{
	public GameObject defaultGun;
	public Transform gunNode;
	
	public float bonusBulletsDamageMultiplier = 2.0f;
	public int bonusBulletsShotPower = 1;

	private PlayerGun currentGun;
	private PlayerMovement playerMovement;
	private PlayerAnimation playerAnimation;
	private AccuracyCounter accuracyCounter;
	private PCCustomCursor cursor;
	/// <summary>
	/// One object is refilled and reused for every bullet hit, so SetShotParameters must rewrite
	/// each field that Shot relies on before each call.
	/// </summary>
	private Shootable.OnShotParameters shotParameters = new Shootable.OnShotParameters();

	private bool bonusBulletsActive = false;
	private bool heroTimeActive = false;
	private float refireTimer = 0.0f;
	/// <summary>
	/// Static, so every PlayerShooting shares the count. Each Fire bumps it once, so all the
	/// pellets or the projectile of one trigger pull carry the same id.
	/// </summary>
	private static int sprayId = 0;

	public PlayerGun CurrentGun
	{
		get
		{
			return currentGun;
		}
	}

	void Awake()
	{
		playerMovement = GetComponent<PlayerMovement>();
		playerAnimation = GetComponent<PlayerAnimation>();
	}

	void Start()
	{
		GameObject accuracyObject = CachedUniqueTagObjectMap.GetObject("AccuracyCounter");
		if (accuracyObject != null)
		{
			accuracyCounter = accuracyObject.GetComponent<AccuracyCounter>();
		}
		cursor = (PCCustomCursor)FindObjectOfType(typeof(PCCustomCursor));

		if (currentGun == null)
		{
			// the gun chosen in the armory, else the hero's own
			GameObject gunPrefab = Equipment.GetEquippedPrefab(Equipment.EquipmentType.Weapon);
			if (gunPrefab == null)
			{
				gunPrefab = defaultGun;
			}
			InitialiseGun(gunPrefab);
		}
	}

	void OnEnable()
	{
		// back from holding a grenade
		if (currentGun != null)
		{
			currentGun.gameObject.SetActiveRecursivelyNoAlloc(true);
		}
	}

	public void InitialiseGun(GameObject gunPrefab)
	{
		if (currentGun != null)
		{
			// Only one gun lives under gunNode at a time; the old one is destroyed before the new
			// one is made.
			Destroy(currentGun.gameObject);
		}

		GameObject gunObject = Instantiate(gunPrefab, gunNode.position, gunNode.rotation) as GameObject;
		gunObject.transform.parent = gunNode;
		currentGun = gunObject.GetComponent<PlayerGun>();
		// A new gun can fire at once, whatever was left of the old gun's refire time.
		refireTimer = 0.0f;

		// While this component is disabled the new gun stays hidden, and OnEnable shows it again.
		if (!enabled)
		{
			gunObject.SetActiveRecursivelyNoAlloc(false);
		}
	}

	public void HideGun()
	{
		// Assumes a gun exists; before Start or InitialiseGun, currentGun is null here.
		currentGun.gameObject.SetActiveRecursivelyNoAlloc(false);
	}

	public void ActivateBonusBullets()
	{
		bonusBulletsActive = true;
	}

	public void DeactivateBonusBullets()
	{
		bonusBulletsActive = false;
	}

	public bool BonusBulletsActive()
	{
		return bonusBulletsActive;
	}

	public void ActivateHeroTime()
	{
		heroTimeActive = true;
	}

	public void DeactivateHeroTime()
	{
		heroTimeActive = false;
	}

	public bool HeroTimeActive()
	{
		return heroTimeActive;
	}

	// After the UI and the jump (two fingers) have taken their input
	void LateUpdate()
	{
		// in hero time the gun keeps its real-time rate of fire
		if (heroTimeActive)
		{
			refireTimer -= DeltaRealtime.deltaRealtimeCapped;
		}
		else
		{
			refireTimer -= Time.deltaTime;
		}

		// The timer keeps counting down while the hero is dead or unable, so the gun is ready when
		// he is. A value far below zero still only means ready.
		if (currentGun == null || !playerMovement.AliveAndAble())
		{
			return;
		}

		List<InputData> inputData = InputManager.inputData;
		for (int i = 0; i < inputData.Count; i++)
		{
			InputData input = inputData[i];
			if (input.processed || input.phase != TouchPhase.Began)
			{
				continue;
			}
			// Every new touch is claimed, even one that comes too soon to fire, so taps during the
			// refire wait are dropped rather than queued. For example, with refireTime 0.2 and two
			// taps in one frame while the timer is at zero, the first tap fires and sets the timer
			// to 0.2, and the second is only consumed.
			input.processed = true;

			if (refireTimer <= 0.0f)
			{
				refireTimer = currentGun.refireTime;
				Fire(input.position);
			}
		}
	}

	private void Fire(Vector3 screenPosition)
	{
		sprayId++;
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);

		currentGun.SendMessage("OnFire");
		if (cursor != null)
		{
			cursor.Shoot();
		}
		if (!playerAnimation.Blocking)
		{
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Shoot, false);
		}

		if (accuracyCounter != null)
		{
			accuracyCounter.AddShot();
		}

		// The projectile path returns here, so it skips the pellet loop and the ace reset below.
		if (currentGun.projectile != null)
		{
			LaunchProjectile(ray);
			return;
		}

		bool countedAccuracy = false;
		for (int i = 0; i < currentGun.bulletsPerShot; i++)
		{
			Ray bulletRay = ray;
			if (currentGun.spread > 0.0f)
			{
				// The Ray constructor normalizes the direction, so a random offset of up to spread
				// in length only tilts the pellet; a spread of 0.1 bends it by at most about 6
				// degrees.
				bulletRay = new Ray(ray.origin, ray.direction + Random.insideUnitSphere * currentGun.spread);
			}

			Vector3 end = bulletRay.GetPoint(currentGun.range);
			RaycastHit hit;
			if (Physics.Raycast(bulletRay, out hit, currentGun.range, currentGun.hitLayers))
			{
				end = hit.point;
				Shootable shootable = hit.collider.GetComponent<Shootable>();
				if (shootable != null)
				{
					SetShotParameters(hit.point, bulletRay.direction, hit.distance);
					// one blast of pellets is one shot unless accuracy may go over 100%
					shotParameters.countAccuracy = !countedAccuracy || (accuracyCounter != null && accuracyCounter.enableOver100PercentAccuracy);
					shootable.Shot(shotParameters);
					// Once one pellet's hit has been counted, this stays true for the rest of the
					// blast.
					countedAccuracy = countedAccuracy || shotParameters.countedAccuracy;
				}
			}

			if (currentGun.bulletTracer != null)
			{
				currentGun.bulletTracer.SpawnTracer(currentGun.Muzzle.position, end, 0.0f);
			}
		}

		// A shot in which no bullet's hit was counted for accuracy resets the "ace" achievement.
		if (!countedAccuracy)
		{
			InGameAchievementManager.ResetAchievement("ace");
		}
	}

	private void LaunchProjectile(Ray ray)
	{
		// Aims at the first hit within range; on a miss it aims at the point at full range and
		// passes no Shootable.
		Vector3 target = ray.GetPoint(currentGun.range);
		Shootable shootable = null;
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, currentGun.range, currentGun.hitLayers))
		{
			target = hit.point;
			shootable = hit.collider.GetComponent<Shootable>();
		}

		GameObject projectileInstance = ObjectPoolManager.InstantiatePooled(currentGun.projectile, currentGun.Muzzle.position, currentGun.Muzzle.rotation);
		Ballistic ballistic = projectileInstance.GetComponent<Ballistic>();
		ballistic.Launch(target, shootable, sprayId, currentGun.weaponType, this, 0.0f, AutoPickupCoins(), playerMovement.Jumped);
	}

	private void SetShotParameters(Vector3 point, Vector3 direction, float distance)
	{
		shotParameters.point = point;
		shotParameters.direction = direction;
		shotParameters.disatance = distance;
		shotParameters.damage = currentGun.damage;
		shotParameters.shotPower = currentGun.shotPower;
		if (bonusBulletsActive)
		{
			// For example, damage 1 with multiplier 2 and bonus power 1 gives damage 2 and shot
			// power 2.
			shotParameters.damage *= bonusBulletsDamageMultiplier;
			shotParameters.shotPower += bonusBulletsShotPower;
		}
		// Cleared so that Shot can report whether it counted this hit; Fire reads the value back
		// afterwards.
		shotParameters.countedAccuracy = false;
		shotParameters.sprayID = sprayId;
		shotParameters.damageType = Health.DamageType.Bullet;
		shotParameters.weaponType = currentGun.weaponType;
		shotParameters.chainReaction = false;
		shotParameters.autoPickupCoins = AutoPickupCoins();
		shotParameters.jumping = playerMovement.Jumped;
		shotParameters.running = playerMovement.State == PlayerMovement.MovementState.Run;
		shotParameters.bonusBulletsActive = bonusBulletsActive;
	}

	// Coins dropped by what he kills fly to him when an equipped item collects them (EquipmentAutoCoinCollector)
	private bool AutoPickupCoins()
	{
		// Only the weapon, helmet and kevlar slots are checked. The first equipped item whose
		// collector auto collects makes this true.
		Equipment.EquipmentType[] types = { Equipment.EquipmentType.Weapon, Equipment.EquipmentType.Helmet, Equipment.EquipmentType.Kevlar };
		for (int i = 0; i < types.Length; i++)
		{
			Equipment equipment = Equipment.GetEquippedEquipment(types[i]);
			if (equipment != null)
			{
				EquipmentAutoCoinCollector collector = equipment.GetComponent<EquipmentAutoCoinCollector>();
				if (collector != null && collector.AutoCollects())
				{
					return true;
				}
			}
		}
		return false;
	}
}
