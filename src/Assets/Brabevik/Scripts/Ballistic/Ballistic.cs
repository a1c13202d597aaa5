using UnityEngine;

/// <summary>
/// Ballistic base class, provides by default a straight trajectory to the target and explosion on impact.
/// </summary>
public class Ballistic : MonoBehaviour {
	protected Vector3 launchPosition = Vector3.zero;
	protected float launchTime;
	protected float flightTime;
	
	protected int launchFrame;	
	
	protected bool launched;
	protected bool fullCollisionOn;
	
	public float fullCollisionBufferTime = 0.1f;
	public LayerMask rocketLaunchLayer;
	public LayerMask rocketFullCollisionLayer;
	
	protected Vector3 velocity;
	protected int launchCollisionLayer;
	protected int fullCollisionLayer;
	
	protected bool canExplode;
	
	public int sprayId = -1;
	public PlayerGun.WeaponType weaponType = PlayerGun.WeaponType.GrenadeLauncher;
	
	protected Vector3 target;
	protected Vector3 travelVector;
	protected Shootable shootableTarget;
	
	protected bool bonusBulletsActive;
	protected bool autoPickupCoins;
	protected bool jumped;
	
	public float speed;
	public GameObject explosionEffect;
	protected float inverseSpeedDefault = 1.0f;
	protected float inverseSpeed = 1.0f;
	
	protected float inverseFlightTime = 1.0f;
	
	protected void Awake() {
		// Only the lowest layer set in each mask is used; an empty mask leaves layer 0.
		int[] indices = LayerMaskUtility.MaskToIndcies(rocketLaunchLayer);
		if(indices != null && indices.Length > 0) {
			launchCollisionLayer = indices[0];
		}
		indices = LayerMaskUtility.MaskToIndcies(rocketFullCollisionLayer);
		if(indices != null && indices.Length > 0) {
			fullCollisionLayer = indices[0];
		}
		
		// Cached so Launch can multiply instead of divide; speed must be non-zero.
		this.inverseSpeedDefault = 1.0f / speed;
	}
	
	public void Launch(Vector3 target, Shootable shootable, int newSprayId, PlayerGun.WeaponType newWeaponType, PlayerShooting playerShooting, float timeSinceLaunch, bool newAutoPickupCoins, bool isJumping) {
		this.bonusBulletsActive = playerShooting.BonusBulletsActive();
		this.jumped = isJumping;
		
		this.weaponType = newWeaponType;
		
		this.sprayId = newSprayId;
		gameObject.layer = launchCollisionLayer;
		fullCollisionOn = false;
		canExplode = true;
	
		rigidbody.drag = 0.0f;
		
		shootableTarget = shootable;
		
		autoPickupCoins = newAutoPickupCoins;	

		this.inverseSpeed = this.inverseSpeedDefault;
		if(playerShooting.HeroTimeActive()) {
			// Hero time scales flight time by 0.75, so projectiles arrive 25% sooner.
			this.inverseSpeed *= 0.75f;
		}
		
		// Firing info
		launchPosition = transform.position;
		launched = true;
		// Backdating by timeSinceLaunch places a late-spawned projectile where it would already be
		// along its path.
		launchTime = Time.time - timeSinceLaunch;
		launchFrame = Time.frameCount;

		this.target = target;
		
		this.travelVector = this.target - launchPosition;

		flightTime = travelVector.magnitude * this.inverseSpeed;
		// Long flights are compressed: past four seconds only half of the extra time is kept.
		flightTime += Mathf.Min(0.0f, 2.0f - (flightTime * 0.5f));
		
		// Worked: a raw 10 s flight becomes 10 + (2 - 5) = 7 s, while 3 s stays 3 s.
		this.inverseFlightTime = 1.0f / flightTime;
		this.velocity = travelVector * this.inverseFlightTime;
		
		if(shootable != null && shootable.predictPositionOnShoot == true && shootable.rigidbodyNode != null) {
			// Flight time is re-solved so the projectile's z closes on a target moving along z.
			// For example, 10 apart with z speeds 5 and 1 gives 10 / (5 - 1) = 2.5 s.
			flightTime = travelVector.z / (velocity.z - shootable.rigidbodyNode.velocity.z);
			this.inverseFlightTime = 1.0f / flightTime;
			Vector3 predictedPositionShift = shootable.rigidbodyNode.velocity * flightTime;

			this.target += predictedPositionShift;
			// We need to recalculate the travel vector and velocity as well
			this.travelVector = this.target - launchPosition;
			this.velocity = travelVector * this.inverseFlightTime;
		} else if(playerShooting.rigidbody.velocity.x > 0 && shootable != null && shootable.rigidbodyNode != null) {
			// Player is moving forward so predict the target's horizontal travel
			
			// Just consider the horizontal (x) part of velocity for forward velocity adjustment
			float predictedDistance = shootable.rigidbodyNode.velocity.x * flightTime;
			
			// Add predicted travel distance to target or the projectile won't be quite where the player expects
			this.target.x += predictedDistance;
			// We need to recalculate the travel vector and velocity as well
			this.travelVector = this.target - launchPosition;
			// Flight time stays the same here, so velocity grows or shrinks to cover the shifted
			// distance.
			this.velocity = travelVector * this.inverseFlightTime;
		}
			
		// Subclasses receive the target after any prediction shift.
		LaunchSpecific(this.target, newSprayId, newWeaponType);
		
		// Orientate to trajectory
		transform.LookAt(this.target);
	}
	
	protected virtual void LaunchSpecific(Vector3 target, int newSprayId, PlayerGun.WeaponType newWeaponType) {
	}
		
	void OnCollisionEnter(Collision collision) {
		// Contacts in the same frame as the launch are ignored.
		if(Time.frameCount > launchFrame) {
			this.Impact(collision);
		}
	}
	
	protected virtual void Impact(Collision collision) {
		Explode();
	}

	public Explosion Explode() {
		// canExplode makes this run once per launch; Launch sets it again when a pooled object is
		// reused.
		if(canExplode == false) {
			return null;
		}
		
		Explosion explosion = null;
		if(explosionEffect != null) {
			GameObject exp = ObjectPoolManager.InstantiatePooled(explosionEffect, transform.position, Quaternion.identity);
			explosion = exp.GetComponent<Explosion>();
			if(explosion != null) {
				explosion.sprayId = sprayId;
				explosion.weaponType = weaponType;
				explosion.autoPickupCoins = autoPickupCoins;
				explosion.jumping = jumped;
				explosion.bonusBulletsActive = this.bonusBulletsActive;
				
				// Bullets and projectiles are included in counters towards accuracy
				explosion.CountTowardsAccuracy = true;
			}
		}

		// Returned to the pool rather than destroyed; any later call returns null until the next
		// Launch.
		ObjectPoolManager.DestroyPooled(gameObject);
				
		canExplode = false;
		
		return explosion;
	}
}
