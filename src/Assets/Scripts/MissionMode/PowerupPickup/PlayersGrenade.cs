/*
 * SpawnGrenade puts a shell in hand and sets holdingGrenade. LateUpdate then takes a fresh touch
 * while the hero is alive and able. Throw aims from that touch, fires the shell under DynamicBin
 * and hands control back to PlayerShooting. ExplodeGrenade blows the shell up after flightTime and
 * pools it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The hand grenade the hero picks up (on the object tagged "Player", disabled until PickupGrenade enables it).
// He holds it in place of his gun; the next touch throws it on an arc to the point touched, where it explodes
// at the end of its flight, and he takes his gun again.
public class PlayersGrenade : MonoBehaviour
{
	public BallisticShellParameters grenade = new BallisticShellParameters();
	public Transform grenadeSpawn;
	public GameObject explosionEffect;
	public LayerMask targetLayers = -1;
	public float targetDistance = 100.0f;

	private PlayerShooting playerShooting;
	private PlayerMovement playerMovement;
	private PlayerAnimation playerAnimation;
	private AccuracyCounter accuracyCounter;
	private bool holdingGrenade = false;

	void Awake()
	{
		playerShooting = GetComponent<PlayerShooting>();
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
	}

	public bool IsHoldingGrenade()
	{
		return holdingGrenade;
	}

	public void SpawnGrenade()
	{
		grenade.SpawnShell(grenadeSpawn);
		holdingGrenade = true;
	}

	void LateUpdate()
	{
		if (!holdingGrenade || !playerMovement.AliveAndAble())
		{
			return;
		}

		List<InputData> inputData = InputManager.inputData;
		for (int i = 0; i < inputData.Count; i++)
		{
			InputData input = inputData[i];
			// Only a touch that just began and that no earlier consumer claimed is thrown at. The
			// first such touch is used, and the frame's other touches are left alone.
			if (input.processed || input.phase != TouchPhase.Began)
			{
				continue;
			}
			input.processed = true;
			Throw(input.position);
			break;
		}
	}

	private void Throw(Vector3 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		// This is the aim point when the ray hits nothing on targetLayers: targetDistance along
		// the ray, 100 units by default. A hit moves it to the surface.
		Vector3 target = ray.GetPoint(targetDistance);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, targetDistance, targetLayers))
		{
			target = hit.point;
		}

		// The shell is kept for the coroutine, which explodes it and frees it.
		GameObject shell = grenade.ShellInstance;
		grenade.worldTarget = target;
		grenade.SpawnTrajectoryLine(grenadeSpawn);
		grenade.Update();
		grenade.FireShell(DynamicBin.GetInstance().transform);
		holdingGrenade = false;

		if (!playerAnimation.Blocking)
		{
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Shoot, false);
		}
		if (accuracyCounter != null)
		{
			accuracyCounter.AddShot();
		}

		// The coroutine is started before this component is disabled. Disabling a MonoBehaviour
		// does not stop its coroutines, so the explosion still comes.
		StartCoroutine(ExplodeGrenade(shell));

		enabled = false;
		playerShooting.enabled = true;
	}

	IEnumerator ExplodeGrenade(GameObject shell)
	{
		yield return new WaitForSeconds(grenade.flightTime);

		if (explosionEffect != null)
		{
			GameObject explosionObject = ObjectPoolManager.InstantiatePooled(explosionEffect, shell.transform.position, Quaternion.identity);
			Explosion explosion = explosionObject.GetComponent<Explosion>();
			if (explosion != null)
			{
				// The explosion is credited as a grenade, counts toward accuracy and carries the
				// bonus bullets state at the moment it blows.
				explosion.weaponType = PlayerGun.WeaponType.Grenade;
				explosion.bonusBulletsActive = playerShooting.BonusBulletsActive();
				explosion.CountTowardsAccuracy = true;
			}
		}
		ObjectPoolManager.DestroyPooled(shell);
	}
}
