using UnityEngine;

// The hero's armour (on the object tagged "Player", with Health and EquipmentKevlar). Kevlar and a helmet each add one
// hit point to his Health and the hits he takes knock them off again, the helmet first. Robo kevlar makes him invincible.
// Looks come from the armory: the equipped kevlar's EquipmentKevlar and the equipped helmet prefab (a Helmet).
public class PlayerArmourController : MonoBehaviour
{
	// Put on the armour bought in the armory (Equipment.FreeArmour) at the start; PersistantHeroData turns it off
	// when it brings the armour over from the last level.
	public bool useStartingArmour = true;
	public GameObject defaultHelmet;
	public Renderer[] kevlarRenderers;
	public Transform kevlarParticlesSpawn;
	public Transform helmetParticlesSpawn;

	private Health health;
	private EquipmentKevlar kevlarLooks;
	private GameObject helmetPrefab;
	private Helmet helmet;
	private bool hasHelmet = false;
	private bool hasKevlar = false;
	private bool roboKevlarActive = false;
	private bool startingHelmet = false;
	private bool startingKevlar = false;
	private bool initialised = false;

	public Transform KevlarParticlesSpawn
	{
		get
		{
			return kevlarParticlesSpawn;
		}
	}

	public Transform HelmetParticlesSpawn
	{
		get
		{
			return helmetParticlesSpawn;
		}
	}

	public void Initialise()
	{
		// Repeated calls do nothing, so callers may initialise before Start.
		if (initialised)
		{
			return;
		}
		initialised = true;

		health = GetComponent<Health>();
		kevlarLooks = GetComponent<EquipmentKevlar>();

		GameObject kevlarPrefab = Equipment.GetEquippedPrefab(Equipment.EquipmentType.Kevlar);
		if (kevlarPrefab != null)
		{
			// The look is taken from the equipped kevlar prefab; otherwise this object's own
			// EquipmentKevlar values stay.
			kevlarLooks.Copy(kevlarPrefab.GetComponent<EquipmentKevlar>());
		}

		helmetPrefab = Equipment.GetEquippedPrefab(Equipment.EquipmentType.Helmet);
		if (helmetPrefab == null)
		{
			// Without an equipped helmet, defaultHelmet is what gets worn.
			helmetPrefab = defaultHelmet;
		}

		UpdateKevlarLook();
	}

	void Start()
	{
		Initialise();

		if (useStartingArmour)
		{
			Equipment kevlar = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Kevlar);
			if (kevlar != null && kevlar.FreeArmour)
			{
				PutOnKevlar();
				// Heal raises current health. Raising startingHealth as well makes respawn refills
				// include the piece.
				health.startingHealth++;
			}
			Equipment helmetEquipment = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Helmet);
			if (helmetEquipment != null && helmetEquipment.FreeArmour)
			{
				PutOnHelmet();
				health.startingHealth++;
			}
		}

		// what a respawn with full health gives back
		startingHelmet = hasHelmet;
		startingKevlar = hasKevlar;
	}

	public bool HasHelmet()
	{
		return hasHelmet;
	}

	public bool HasKevlar()
	{
		return hasKevlar;
	}

	public bool FullArmour()
	{
		return hasHelmet && hasKevlar;
	}

	public bool RoboKevlarActive()
	{
		return roboKevlarActive;
	}

	public void PutOnKevlar()
	{
		hasKevlar = true;
		health.Heal(1);
		UpdateKevlarLook();
	}

	public void PutOnHelmet()
	{
		hasHelmet = true;
		health.Heal(1);
		AttachHelmet();
	}

	public void ActivateRoboKevlar()
	{
		roboKevlarActive = true;
		health.Invincible(true);
		UpdateKevlarLook();
	}

	public void DeactiveRoboKevlar()
	{
		roboKevlarActive = false;
		health.Invincible(false);
		UpdateKevlarLook();
	}

	private int ArmourCount()
	{
		int count = 0;
		if (hasHelmet)
		{
			count++;
		}
		if (hasKevlar)
		{
			count++;
		}
		return count;
	}

	// Health has taken the hit: the armour pieces above his bare health come off, the helmet first
	void OnDamaged(Health.OnDamagedParameters parameters)
	{
		if (parameters.damage <= 0.0f)
		{
			return;
		}

		// ArmourCount is recomputed after the helmet comes off. With both pieces on and 2 health
		// left, only the helmet goes. With 1 left, both go.
		if (hasHelmet && ArmourCount() >= parameters.healthLeft)
		{
			hasHelmet = false;
			if (helmet != null)
			{
				helmet.FlyOff();
				// Cleared so a later respawn does not destroy the helmet that flew off.
				helmet = null;
			}
		}

		if (hasKevlar && ArmourCount() >= parameters.healthLeft)
		{
			hasKevlar = false;
			if (kevlarLooks.flyOffEffect != null)
			{
				ObjectPoolManager.InstantiatePooled(kevlarLooks.flyOffEffect, kevlarParticlesSpawn.position, kevlarParticlesSpawn.rotation);
			}
			UpdateKevlarLook();
		}
	}

	// Health.OnRespawn has refilled his health to startingHealth, which counts the armour he began the level with
	void OnRespawnLate(bool replenishHealth)
	{
		if (!replenishHealth)
		{
			return;
		}

		// No Heal here, because Health already refilled to a startingHealth that includes this
		// armour.
		hasKevlar = startingKevlar;
		UpdateKevlarLook();

		// A helmet is created only if one is missing, and removed if he started without one.
		if (startingHelmet && !hasHelmet)
		{
			hasHelmet = true;
			AttachHelmet();
		}
		else if (!startingHelmet && hasHelmet)
		{
			hasHelmet = false;
			if (helmet != null)
			{
				Destroy(helmet.gameObject);
				helmet = null;
			}
		}
	}

	private void AttachHelmet()
	{
		if (helmetPrefab == null)
		{
			return;
		}

		GameObject helmetObject = Instantiate(helmetPrefab);
		helmet = helmetObject.GetComponent<Helmet>();
		// Hung on the child named by the helmet and snapped to its origin.
		helmetObject.transform.parent = transform.FindChildRecursive(helmet.attachNodeName);
		helmetObject.transform.localPosition = Vector3.zero;
		helmetObject.transform.localRotation = Quaternion.identity;
		helmet.PutOn();
	}

	private void UpdateKevlarLook()
	{
		// The robo look overrides dressed and naked.
		PlayerKevlar look = kevlarLooks.naked;
		if (roboKevlarActive)
		{
			look = kevlarLooks.roboKevlar;
		}
		else if (hasKevlar)
		{
			look = kevlarLooks.dressed;
		}

		for (int i = 0; i < kevlarRenderers.Length; i++)
		{
			kevlarRenderers[i].sharedMaterial = look.material;
		}
	}
}
