using UnityEngine;

// The levels' gameplay parts, spread over the three levels. Jungle Drop: a cover point with the zone that enables the
// HUD's run button, and bamboo that bends under the hero. River Run: a barrel that blows up, sandbags that stop its
// blast, an enemy on a bike, the river and a falling log. Temple Siege: a cover point with a grenade crate, enemies
// that drop a bazooka, coins, armour or a power-up, a crate of bonus coins, and an enemy in a hat.
public static partial class LevelScene
{
	static void BuildGameplay(int sceneIndex)
	{
		switch(sceneIndex)
		{
			case 2:
				BuildCover();
				BuildBamboo();
				break;
			case 3:
				BuildBarrel();
				BuildBike();
				BuildRiver();
				break;
			case 4:
				BuildCover();
				Pickup<PickupGrenade>("GrenadeCrate", new Vector3(-8f, 0f, 10f)).pickupMessage = "Grenade";
				BuildLoot();
				BuildHattedEnemy();
				break;
		}
	}

	// A cover point the hero stops at; while he is in its zone the HUD's run button, or the jump gesture, sends him on.
	static void BuildCover()
	{
		Vector3 position = HeroPosition + new Vector3(5f, 1f, 0f);
		Cover cover = Box("Cover", position, new Vector3(1f, 4f, 4f), true).AddComponent<Cover>();
		cover.coverAnimations = new PlayerAnimationSet();
		cover.coverAnimations.idle = "HeroCoverIdle";
		cover.coverAnimations.coverBored = new string[] { "HeroCoverBored" };
		UIElementEnabler zone = Box("RunButtonZone", position, new Vector3(2f, 4f, 4f), true).AddComponent<UIElementEnabler>();
		zone.elementTag = "RunButton";
		zone.triggerWithGesture = true;
	}

	// Bamboo the hero runs over: it bends under his feet and springs back when he has left it.
	static void BuildBamboo()
	{
		GameObject bamboo = Box("Bamboo", HeroPosition + new Vector3(10f, 0f, 0f), new Vector3(4f, 0.5f, 4f), false);
		BambooFlex flex = bamboo.AddComponent<BambooFlex>();
		flex.animationNode = bamboo.AddComponent<Animation>();
		flex.collisionEnterAnimation = FirstScene.Clip(flex.animationNode, "BambooBend", 0.5f);
		flex.CollisionExitAnimation = FirstScene.Clip(flex.animationNode, "BambooRelax", 1f);
	}

	// A barrel, asleep until it is hit, that blows up when shot: its blast kills the enemy beside it, and the sandbags
	// shelter the enemy behind them.
	static void BuildBarrel()
	{
		GameObject barrel = Box("Barrel", new Vector3(0f, -2f, 10f), new Vector3(1f, 1.4f, 1f), false);
		barrel.layer = ShootableLayer;
		barrel.AddComponent<Rigidbody>();
		barrel.AddComponent<SleepOnStart>();
		barrel.AddComponent<Shootable>();
		Health health = barrel.AddComponent<Health>();
		health.deathEffect = ExplosionPrefab("BarrelExplosion", 5f, 5, PlayerGun.WeaponType.Barrel);
		health.deathOption = Health.DeathOptions.Deactivate;
		BarrelAwards awards = barrel.AddComponent<BarrelAwards>();
		awards.chainReaction = EngineHost.Prefab(() => Callout("Chain Reaction"));
		awards.awardSpawnOffset = new Vector3(0f, 2f, 0f);

		BuildEnemy("BarrelGuard", null, new Vector3(1.5f, -2f, 10f));
		GameObject sandbags = Box("Sandbags", new Vector3(-3.3f, -2f, 10f), new Vector3(0.6f, 2f, 1f), false);
		sandbags.layer = ShootableLayer;
		sandbags.AddComponent<ExplosionBlocker>();
		BuildEnemy("ShelteredCharlie", null, new Vector3(-5f, -2f, 10f));
	}

	// An enemy on a bike: the bike follows him; when he dies it flies off, when it is shot it stops following.
	static void BuildBike()
	{
		Health rider = BuildEnemy("Biker", null, new Vector3(-10f, 4f, 10f));
		GameObject bike = Box("Bike", rider.transform.position + new Vector3(0f, -1.5f, 0f), new Vector3(2f, 1f, 1f), false);
		bike.layer = ShootableLayer;
		bike.AddComponent<Rigidbody>().isKinematic = true;
		bike.AddComponent<Shootable>();
		bike.AddComponent<Health>().deathOption = Health.DeathOptions.Deactivate;
		FollowXYZ followPosition = bike.AddComponent<FollowXYZ>();
		followPosition.target = rider.transform;
		followPosition.Offset = new Vector3(0f, -1.5f, 0f);
		FollowRotationXYZ followRotation = bike.AddComponent<FollowRotationXYZ>();
		followRotation.target = rider.transform;
		bike.AddComponent<BikeDeath>().disableBehaviours = new MonoBehaviour[] { followPosition, followRotation };
		BikeRider bikeRider = bike.AddComponent<BikeRider>();
		bikeRider.rider = rider.gameObject;
		bikeRider.followPosition = followPosition;
		bikeRider.followRotation = followRotation;
		bikeRider.disableBehaviours = new MonoBehaviour[] { followPosition, followRotation };
		bikeRider.rigidbodyNode = bike.rigidbody;
	}

	// The river that slows what falls in and splashes, and a log over it that kills the hero who runs into it (its
	// collider passes the collision on to the hazard).
	static void BuildRiver()
	{
		WaterSplashOnContact water = Box("River", HeroPosition + new Vector3(40f, 0f, 0f), new Vector3(6f, 1f, 4f), true).AddComponent<WaterSplashOnContact>();
		water.splashEffect = EngineHost.Prefab(() => Effect("WaterSplash", 1f, null));
		water.rippleEffect = EngineHost.Prefab(() => Effect("WaterRipple", 1f, null));

		GameObject log = new GameObject("FallingLog");
		KillPlayerOnContact kill = log.AddComponent<KillPlayerOnContact>();
		kill.damageType = Health.DamageType.Boulder;
		kill.deathAnimation = new PlayerAnimationSet();
		kill.deathAnimation.death = "HeroDeath";
		GameObject logCollider = Box("LogCollider", HeroPosition + new Vector3(50f, 1f, 0f), new Vector3(1f, 2f, 4f), false);
		logCollider.transform.parent = log.transform;
		logCollider.AddComponent<PassOnCollisionMessage>().listeners = new GameObject[] { log };
		kill.ownCollider = logCollider.collider;
	}

	// Enemies that drop loot: a bazooka; a gun in the modes with weapon drops, else a coin; armour while the hero's is
	// not full, else a hero-time crate; coins, which fly to the wallet while the coin magnet is owned and else wait to be
	// shot. And a crate of bonus coins that fly to the wallet.
	static void BuildLoot()
	{
		GameObject bazooka = EngineHost.Prefab(() => Gun("Bazooka", PlayerGun.WeaponType.Bazooka, 1f, 1, 0f));
		PlayerGun bazookaGun = bazooka.GetComponent<PlayerGun>();
		bazookaGun.projectile = EngineHost.Prefab(RocketPrefab);
		bazookaGun.pickUp = Loot<PickupGun>("BazookaPickup", "Bazooka", pickup => pickup.weapon = bazooka);
		GameObject coinEffect = EngineHost.Prefab(() => new GameObject("CoinPickedUpEffect", typeof(CoinPickedUp)));
		GameObject coin = Loot<PickupBonusCoinSingle>("Coin", string.Empty, pickup =>
		{
			pickup.coinValue = 10;
			pickup.pickupEffect = coinEffect;
			pickup.autoPickup = true;
		});

		Drop<DropItem>("Gunner", new Vector3(-8f, 4f, 10f)).dropObjects = new GameObject[] { bazookaGun.pickUp };
		DropGun gun = Drop<DropGun>("Paymaster", new Vector3(-4f, 4f, 10f));
		gun.definateWeaponPickup = bazookaGun.pickUp;
		gun.dropCoin = coin;
		DropArmour armour = Drop<DropArmour>("Quartermaster", new Vector3(0f, 4f, 10f));
		armour.dropObjects = new GameObject[] { Loot<PickupArmour>("ArmourDrop", "Kevlar", null) };
		armour.powerupDrop = armour.gameObject.AddComponent<DropPowerUp>();
		DropPowerUp.PowerUpDropChance heroTime = new DropPowerUp.PowerUpDropChance();
		heroTime.powerUp = EngineHost.Prefab(() => PowerUpCrate("HeroTimeCrate", Vector3.zero, "Hero Time", "HeroTimeButton").gameObject);
		heroTime.chance = 1f;
		armour.powerupDrop.powerUps = new DropPowerUp.PowerUpDropChance[] { heroTime };
		armour.powerupDrop.coin = coin;
		DropPowerUp purse = Drop<DropPowerUp>("Purser", new Vector3(4f, 4f, 10f));
		DropPowerUp.PowerUpDropChance coins = new DropPowerUp.PowerUpDropChance();
		coins.powerUp = coin;
		coins.chance = 1f;
		purse.powerUps = new DropPowerUp.PowerUpDropChance[] { coins };
		purse.coin = coin;

		PickupBonusCoins bonus = Pickup<PickupBonusCoins>("BonusCoinsCrate", new Vector3(-10f, 8f, 10f));
		bonus.pickupMessage = "Bonus Coins";
		bonus.coins = 20;
		bonus.pickupEffect = EngineHost.Prefab(FirstScene.CoinsBonusPrefab);
	}

	// An enemy who drops loot when he dies.
	static T Drop<T>(string name, Vector3 position) where T : DropItem
	{
		T drop = BuildEnemy(name, null, position).gameObject.AddComponent<T>();
		drop.dropOnDeath = true;
		return drop;
	}

	// Loot: a pickup that pops up out of the enemy who drops it.
	static GameObject Loot<T>(string name, string message, System.Action<T> setUp) where T : PickupItem
	{
		return EngineHost.Prefab(() =>
		{
			T pickup = Pickup<T>(name, Vector3.zero);
			pickup.pickupMessage = message;
			pickup.gameObject.AddComponent<Rigidbody>();
			pickup.gameObject.AddComponent<InitialVelocity>().initialLinearVelocity = new Vector3(0f, 4f, 0f);
			if(setUp != null) setUp(pickup);
			return pickup.gameObject;
		});
	}

	// The bazooka's rocket: it flies to the point tapped and blows up there; it leaves the hero's layer once clear of him.
	static GameObject RocketPrefab()
	{
		GameObject rocket = new GameObject("Rocket");
		rocket.layer = HeroLayer;
		rocket.AddComponent<Rigidbody>();
		rocket.AddComponent<SphereCollider>();
		Rocket flight = rocket.AddComponent<Rocket>();
		flight.speed = 30f;
		flight.explodeOnTarget = true;
		flight.rocketLaunchLayer = 1 << HeroLayer;
		flight.rocketFullCollisionLayer = 1 << LevelLayer;
		flight.explosionEffect = ExplosionPrefab("RocketExplosion", 3f, 3, PlayerGun.WeaponType.Bazooka);
		rocket.AddComponent<MissileLayerChanger>().changeToLayer = 1 << LevelLayer;
		return rocket;
	}

	// An enemy in a hat: a shot or a blast knocks the hat off his head; the shot does him no harm.
	static void BuildHattedEnemy()
	{
		Health enemy = BuildEnemy("HattedCharlie", null, new Vector3(4f, -2f, 10f));
		GameObject hat = HelmetOf("CharlieHat");
		hat.layer = ShootableLayer;
		hat.transform.parent = enemy.transform;
		hat.transform.localPosition = new Vector3(0f, 1.5f, 0f);
		hat.rigidbody.isKinematic = true;
		hat.AddComponent<BoxCollider>().size = new Vector3(1f, 0.6f, 1f);
		CharlieHatShot shot = hat.AddComponent<CharlieHatShot>();
		shot.victomType = Shootable.VictomType.Hat;
		shot.damageMultiplier = 0f;
	}
}
