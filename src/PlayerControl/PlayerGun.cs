using UnityEngine;

// A gun the hero holds (on the gun prefab). PlayerShooting reads how it fires; the gun shows its own shot (OnFire).
// A thrown shell (the hand grenade of PlayersGrenade) carries one too, so that it answers OnFire when thrown.
public class PlayerGun : MonoBehaviour
{
	public enum WeaponType
	{
		None,
		Pistol,
		Silenced,
		SMG,
		Rifle,
		MachineGun,
		Shotgun,
		Sniper,
		Bazooka,
		GrenadeLauncher,
		Grenade,
		Barrel,
		AirStrikeBomb
	}

	public WeaponType weaponType = WeaponType.Pistol;
	
	// Place of this gun in its kind's drop list (DropGun) and the pickup that gives it
	public int level = 0;
	public GameObject pickUp;

	public float damage = 1.0f;
	public int shotPower = 1;
	public float refireTime = 0.2f;
	public int bulletsPerShot = 1;
	public float spread = 0.0f;
	public float range = 1000.0f;
	public LayerMask hitLayers = -1;
	
	// A Ballistic prefab (rocket, grenade) launched instead of bullets
	public GameObject projectile;

	public Transform muzzle;
	public GameObject muzzleFlash;
	public AudioClip fireSound;
	public BulletTracer bulletTracer;

	public Transform Muzzle
	{
		get
		{
			if (muzzle != null)
			{
				return muzzle;
			}
			return transform;
		}
	}

	void OnFire()
	{
		if (audio != null && fireSound != null)
		{
			audio.PlayOneShot(fireSound);
		}

		if (muzzleFlash != null)
		{
			GameObject flash = ObjectPoolManager.InstantiatePooled(muzzleFlash, Muzzle.position, Muzzle.rotation);
			flash.transform.parent = Muzzle;
		}
	}
}
