using UnityEngine;

// The level scenes that Application.LoadLevel asks for: the hero (tag "Player") with his movement, animation, armour,
// gun and health; the level's camera rig; an enemy; a hostage held by two captors; an armour pickup and a super-ammo
// pickup; a spike hazard; ground, a checkpoint, a speed zone and the chopper at the end; and the in-level HUD: the combo
// counter, the target score, the four power-up buttons (tags AirStrikeButton, HeroTimeButton, RoboMayhemButton,
// SuperAmmoButton), the action button's label and the run button that a cover's zone enables; the effects: pooled death
// effects and award call-outs, day/night lighting, tilt-shift focus, the rescue's dramatic slow-mo camera, and the
// scenery (sun, clouds, parrot, chopper, background kept between levels).
// Each level's own gameplay parts are in LevelScene.Gameplay.cs, its set pieces, hints and sounds in LevelScene.SetPieces.cs.
// The HUD menu with its pause button, the score and accuracy counters live in the first scene (FirstScene.Menus/Meta).
// Level colliders are off the Default layer, which the UI camera's taps test; the power-up buttons are on it.
public static partial class LevelScene
{
	/// <summary>
	/// User layers start at 8 because Unity keeps 0–7 for its own layers. Every mask here is built
	/// as 1 &lt;&lt; one of these.
	/// </summary>
	public const int ShootableLayer = 8, HeroLayer = 9, LevelLayer = 10, CharlieTriggerLayer = 11;

	// Where things stand (the camera looks along +z from (0, 0, -10)); their screen points are clear of the first scene's buttons.
	public static readonly Vector3 HeroPosition = new Vector3(-10f, -6f, 10f);
	public static readonly Vector3 EnemyPosition = new Vector3(9f, 3.5f, 10f);
	/// <summary>
	/// The two pickups mirror each other across x = 0 at the same height.
	/// </summary>
	public static readonly Vector3 ArmourPickupPosition = new Vector3(3f, 7f, 10f);
	public static readonly Vector3 AmmoPickupPosition = new Vector3(-3f, 7f, 10f);
	public static readonly Vector3 HostageZonePosition = new Vector3(12f, -3.5f, 10f);

	// The consumable store items behind the HUD power-up buttons (the store's IDs, FirstScene.Save.cs).
	public const string AirStrikeItem = "air_strike", HeroTimeItem = "hero_time", RoboMayhemItem = "robo_mayhem", SuperAmmoItem = "super_ammo";

	// Made once a level: what every enemy spawns when he dies, and the call-outs for hits on a dead body (highest first).
	static GameObject enemyDeathEffect;
	static MultiHitCallout.MultiHitAwardMessage[] overkillAwards;

	public static void Build(int sceneIndex)
	{
		if(sceneIndex >= FirstScene.FirstLevelScene)
		{
			LayerMask.SetLayerName(ShootableLayer, "Shootable");
			LayerMask.SetLayerName(HeroLayer, "Hero");
			LayerMask.SetLayerName(LevelLayer, "Level");
			LayerMask.SetLayerName(CharlieTriggerLayer, "CharlieTrigger");
			// The camera is built before the hero because BuildHero finds the rig's
			// "CameraMovement" node by tag and reads its default clip.
			FollowXYZ cameraFollow = BuildCamera();
			cameraFollow.target = BuildHero().transform;
			// The HUD comes after the hero because BuildHUD finds him by the "Player" tag to wire
			// the action and run buttons.
			BuildHUD();
			// These two statics must be set before any BuildEnemy call, which copies them into
			// each enemy; BuildHostageZone builds enemies too.
			enemyDeathEffect = EngineHost.Prefab(() => Effect("EnemyDeathEffect", 1f, null));
			// Highest threshold first: two hits on a dead body give "Double Overkill", one gives
			// "Overkill".
			overkillAwards = new MultiHitCallout.MultiHitAwardMessage[] { Award("Double Overkill", 2), Award("Overkill", 1) };
			BuildEnemy("Charlie", null, EnemyPosition);
			BuildHostageZone();
			BuildPickups();
			BuildLevel();
			BuildScenery(cameraFollow);
			BuildSetPieces(sceneIndex);
			BuildGameplay(sceneIndex);
		}
		// Last, so that every object of the scene has registered for its post load message.
		new GameObject("UISpawner", typeof(UISpawner));
	}

	// The camera rig: the container follows the hero along x, the respawn animations move the camera within it.
	static FollowXYZ BuildCamera()
	{
		GameObject container = new GameObject("CameraContainer");
		container.tag = "CameraFollowPlayer";
		FollowXYZ follow = container.AddComponent<FollowXYZ>();
		follow.followY = false;
		follow.followZ = false;
		// This is +10, the negated x of HeroPosition, which offsets the hero's start x of -10.
		follow.Offset = new Vector3(-HeroPosition.x, 0f, 0f);

		GameObject movement = new GameObject("CameraMovement");
		movement.tag = "CameraMovement";
		movement.transform.parent = container.transform;
		// The container stays at z = 0 with followZ off, so the camera sits at z = -10, 20 in
		// front of the hero's z of 10.
		movement.transform.localPosition = new Vector3(0f, 0f, -10f);
		Animation animation = movement.AddComponent<Animation>();
		AnimationPlayer player = movement.AddComponent<AnimationPlayer>();
		player.addClips = true;
		// BuildHero reads this clip back as the hero's cameraDefaultPosition, so it is set here
		// first.
		player.defaultLastPlayed = FirstScene.Clip(animation, "CameraDefault", 1f);

		// A temporary focus (DramaticSlowTime) moves this node to frame a group, then blends it back.
		GameObject focus = new GameObject("CameraFocus");
		focus.tag = "TempFocus";
		focus.transform.parent = movement.transform;
		focus.transform.localPosition = Vector3.zero;
		focus.AddComponent<FollowXYZs>();
		focus.AddComponent<TempFocus>();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.parent = focus.transform;
		camera.transform.localPosition = Vector3.zero;
		camera.AddComponent<Camera>();
		camera.AddComponent<PhysicsUpdate>();
		// At a 4:3 screen (1.33) the field of view is 60°, at 16:9 (1.78) it is 50°. Wider screens
		// get a narrower vertical view.
		camera.AddComponent<AspectToFOV>().aspectToFOV = new AnimationCurve(new Keyframe(4f / 3f, 60f), new Keyframe(16f / 9f, 50f));
		camera.AddComponent<TiltShift>();
		DynamicTiltShiftFarFocus tiltFocus = camera.AddComponent<DynamicTiltShiftFarFocus>();
		tiltFocus.minFarFocus = 15f;
		tiltFocus.runningBlur = 0.5f;
		return follow;
	}

	static GameObject BuildHero()
	{
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.layer = HeroLayer;
		hero.transform.position = HeroPosition;
		hero.AddComponent<Rigidbody>();
		BoxCollider body = hero.AddComponent<BoxCollider>();
		body.center = new Vector3(0f, 1f, 0f);
		body.size = new Vector3(1f, 2f, 1f);
		hero.AddComponent<AudioSource>();
		// His trigger volume, which the zones he meets answer (HostageZone, BoulderRoll).
		GameObject charlieTrigger = Box("CharlieTrigger", HeroPosition + body.center, body.size, true);
		// Overrides the Level layer that Box gives it.
		charlieTrigger.layer = CharlieTriggerLayer;
		charlieTrigger.transform.parent = hero.transform;
		charlieTrigger.AddComponent<CharlieTrigger>();

		GameObject model = new GameObject("HeroModel");
		model.tag = "HeroModel";
		model.transform.parent = hero.transform;
		model.transform.localPosition = Vector3.zero;
		Animation animation = model.AddComponent<Animation>();
		FirstScene.Clip(animation, "HeroIdle", 1f);
		FirstScene.Clip(animation, "HeroShoot", 0.2f);
		FirstScene.Clip(animation, "HeroCoverIdle", 1f);
		FirstScene.Clip(animation, "HeroCoverBored", 2f);
		FirstScene.Clip(animation, "HeroJump", 0.6f);
		FirstScene.Clip(animation, "HeroRoll", 0.5f);
		FirstScene.Clip(animation, "HeroNewWeapon", 0.4f);
		FirstScene.Clip(animation, "HeroDeath", 1f);
		FirstScene.Clip(animation, "HeroSpikeDeath", 1f);
		Renderer bodyRenderer = FirstScene.Child<Renderer>(model, "Body");
		Transform head = FirstScene.Child<Transform>(model, "Head");
		head.localPosition = new Vector3(0f, 1.8f, 0f);
		Transform gunNode = FirstScene.Child<Transform>(model, "GunNode");
		gunNode.localPosition = new Vector3(0.5f, 1.2f, 0f);
		Transform aimNode = FirstScene.Child<Transform>(hero, "CharlieAimNode");
		aimNode.localPosition = new Vector3(0f, 1.5f, 0f);
		Node(model, "Hip", new Vector3(0f, 1f, 0f));
		RayCastShadow shadow = FirstScene.Child<RayCastShadow>(hero, "BlobShadow");
		shadow.shadowRenderer = shadow.gameObject.AddComponent<Renderer>();
		// The blob shadow's ray only lands on level geometry.
		shadow.shadowHitLayers = 1 << LevelLayer;

		Health health = hero.AddComponent<Health>();
		health.maxHealth = 3f;
		// He starts with 1 of his 3 health.
		health.startingHealth = 1f;
		health.deathOption = Health.DeathOptions.Nothing;
		health.deathDelayAddition = 1f;
		health.finishComboOnDamage = true;
		health.killComboOnDeath = true;

		EquipmentKevlar looks = hero.AddComponent<EquipmentKevlar>();
		looks.naked.material = Material("HeroNaked");
		looks.dressed.material = Material("HeroKevlar");
		looks.roboKevlar.material = Material("HeroRoboKevlar");

		PlayerArmourController armour = hero.AddComponent<PlayerArmourController>();
		armour.defaultHelmet = EngineHost.Prefab(HelmetPrefab);
		armour.kevlarRenderers = new Renderer[] { bodyRenderer };
		armour.kevlarParticlesSpawn = aimNode;
		armour.helmetParticlesSpawn = head;

		PlayerAnimation playerAnimation = hero.AddComponent<PlayerAnimation>();
		playerAnimation.animationNode = animation;
		playerAnimation.defaultAnimations = new PlayerAnimationSet();
		playerAnimation.defaultAnimations.idle = "HeroIdle";
		playerAnimation.defaultAnimations.shoot = "HeroShoot";
		playerAnimation.defaultAnimations.jump = "HeroJump";
		playerAnimation.defaultAnimations.roll = "HeroRoll";
		playerAnimation.defaultAnimations.newWeapon = "HeroNewWeapon";
		playerAnimation.defaultAnimations.death = "HeroDeath";

		PlayerMovement movement = hero.AddComponent<PlayerMovement>();
		movement.speedCurve = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(1f, 6f));
		movement.stopCurve = new AnimationCurve(new Keyframe(0f, 6f), new Keyframe(0.3f, 0f));
		movement.jumpVelocity = 8f;
		movement.jumpSound = FirstScene.Sound("Jump", 0.3f);
		movement.coverSound = FirstScene.Sound("Cover", 0.3f);
		movement.charlieAimNode = aimNode;
		movement.playerAnimation = playerAnimation;
		movement.runAnimations = new PlayerAnimationSet();
		movement.runAnimations.idle = "HeroIdle";
		// The camera's respawn clip ends on an event that tells the hero, through the camera's invoker, that he may move again.
		AnimationPlayer cameraMovement = GameObject.FindWithTag("CameraMovement").GetComponent<AnimationPlayer>();
		movement.cameraDefaultPosition = cameraMovement.defaultLastPlayed;
		InvokerComponent respawnOver = cameraMovement.gameObject.AddComponent<InvokerComponent>();
		// Assigning a new array drops any listeners the invoker already had.
		respawnOver.invoker.listeners = new Invoker.Listener[] { FirstScene.Call(movement, "OnRespawnAnimationOver") };
		// The event fires at the clip's last moment and calls "Fire" on a component of the same
		// GameObject as the Animation. That is why the InvokerComponent is added to the camera's
		// movement node rather than to the hero.
		movement.cameraDefaultPosition.AddEvent(new AnimationEvent { functionName = "Fire", time = movement.cameraDefaultPosition.length });

		PlayerShooting shooting = hero.AddComponent<PlayerShooting>();
		shooting.defaultGun = EngineHost.Prefab(PistolPrefab);
		shooting.gunNode = gunNode;

		// The hand grenade a grenade crate gives him: held in his hand, thrown on the arc its trajectory line shows.
		PlayersGrenade grenade = hero.AddComponent<PlayersGrenade>();
		grenade.grenadeSpawn = gunNode;
		grenade.targetLayers = 1 << ShootableLayer;
		grenade.grenade.shell = EngineHost.Prefab(() =>
		{
			GameObject shell = new GameObject("GrenadeShell");
			// On the Hero layer, not Shootable, so neither the guns nor any Explosion, which hit
			// only Shootable, ever hit the shell.
			shell.layer = HeroLayer;
			shell.AddComponent<Rigidbody>();
			shell.AddComponent<PlayerGun>().weaponType = PlayerGun.WeaponType.Grenade;
			return shell;
		});
		grenade.grenade.trajectoryLine = EngineHost.Prefab(() => new GameObject("GrenadeTrajectory", typeof(TrajectoryLine)));
		// A radius of 3 with a sure-hit radius of 1.5, and 3 damage, more than an enemy's 2.
		grenade.explosionEffect = ExplosionPrefab("GrenadeExplosion", 3f, 3, PlayerGun.WeaponType.Grenade);
		// Off until a grenade crate gives him a grenade.
		grenade.enabled = false;

		hero.AddComponent<PlayerRollLanding>();
		return hero;
	}

	// The armory's equipment as the Resources the equipped store items load by prefab name (Equipment.prefabName):
	// the hero takes the equipped gun, helmet and kevlar looks from them. Registered with the first scene, before the
	// store's items equip themselves.
	public static void RegisterEquipment()
	{
		// The same builder serves as the hero's default gun, so the default and the armory's
		// pistol match.
		Resources.Register("Pistol", EngineHost.Prefab(PistolPrefab));
		// Five pellets with 0.05 spread every 0.6 s. The machine gun below fires one bullet every
		// 0.08 s, about 12.5 a second.
		Resources.Register("Shotgun", EngineHost.Prefab(() => Gun("Shotgun", PlayerGun.WeaponType.Shotgun, 0.6f, 5, 0.05f)));
		Resources.Register("MachineGun", EngineHost.Prefab(() => Gun("MachineGun", PlayerGun.WeaponType.MachineGun, 0.08f, 1, 0.01f)));
		Resources.Register("Cap", EngineHost.Prefab(() => HelmetOf("Cap")));
		Resources.Register("Helmet", EngineHost.Prefab(() => HelmetOf("Helmet")));
		Resources.Register("TankTop", EngineHost.Prefab(() => KevlarOf("TankTop")));
		Resources.Register("Kevlar", EngineHost.Prefab(() => KevlarOf("Kevlar")));
	}

	static GameObject PistolPrefab()
	{
		return Gun("Pistol", PlayerGun.WeaponType.Pistol, 0.2f, 1, 0f);
	}

	static GameObject Gun(string name, PlayerGun.WeaponType type, float refireTime, int bulletsPerShot, float spread)
	{
		GameObject gun = new GameObject(name);
		gun.AddComponent<AudioSource>();
		PlayerGun playerGun = gun.AddComponent<PlayerGun>();
		playerGun.weaponType = type;
		playerGun.damage = 1f;
		playerGun.refireTime = refireTime;
		playerGun.bulletsPerShot = bulletsPerShot;
		playerGun.spread = spread;
		// Guns hit only the Shootable layer: level boxes, the hero and his grenade shell are
		// passed through.
		playerGun.hitLayers = 1 << ShootableLayer;
		playerGun.fireSound = FirstScene.Sound(name + "Shot", 0.2f);
		playerGun.muzzle = FirstScene.Child<Transform>(gun, "Muzzle");
		playerGun.bulletTracer = gun.AddComponent<BulletTracer>();
		playerGun.bulletTracer.sharedTracerName = "SharedBulletTracer";
		return gun;
	}

	// The looks of a kevlar from the armory: what the hero's body wears without it, with it and as robo kevlar.
	static GameObject KevlarOf(string name)
	{
		GameObject kevlar = new GameObject(name);
		EquipmentKevlar looks = kevlar.AddComponent<EquipmentKevlar>();
		looks.naked.material = Material("HeroNaked");
		looks.dressed.material = Material(name);
		looks.roboKevlar.material = Material("HeroRoboKevlar");
		return kevlar;
	}

	static GameObject HelmetPrefab()
	{
		return HelmetOf("Helmet");
	}

	// A helmet the hero wears; when a hit knocks it off it flies away and blinks out.
	static GameObject HelmetOf(string name)
	{
		GameObject helmet = new GameObject(name);
		FirstScene.Child<Renderer>(helmet, "HelmetMesh");
		helmet.AddComponent<Rigidbody>();
		helmet.AddComponent<Helmet>().attachNodeName = "Head";
		InitialVelocity velocity = helmet.AddComponent<InitialVelocity>();
		velocity.setVelocityWhen = InitialVelocity.SetVelocityWhen.OnKill;
		velocity.initialLinearVelocity = new Vector3(-2f, 6f, 0f);
		BlinkerParameters blink = helmet.AddComponent<BlinkerParameters>();
		// Collects the HelmetMesh renderer made above, so that child must exist before this line.
		blink.targets = helmet.GetComponentsInChildren<Renderer>();
		// The clip's name is also the key BlinkerPrefab adds it under.
		blink.animationClip = new AnimationClip { name = "HelmetBlink", length = 1f };
		blink.blinker = BlinkerPrefab(blink.animationClip);
		blink.recycleAfterBlink = true;
		blink.pooled = false;
		return helmet;
	}

	static GameObject BlinkerPrefab(AnimationClip clip)
	{
		return EngineHost.Prefab(() =>
		{
			GameObject go = new GameObject("Blinker", typeof(Blinker));
			go.AddComponent<Animation>().AddClip(clip, clip.name);
			return go;
		});
	}

	// An enemy: his Health on the root (tag "Charlie"), the shootable body on the Shootable layer.
	static Health BuildEnemy(string name, Transform parent, Vector3 position)
	{
		GameObject enemy = new GameObject(name);
		enemy.tag = "Charlie";
		// Parented before positioning, so the given position is in world space whatever the parent
		// is.
		enemy.transform.parent = parent;
		enemy.transform.position = position;
		Animation animation = enemy.AddComponent<Animation>();
		enemy.AddComponent<AudioSource>();
		CharlieAnimation charlie = enemy.AddComponent<CharlieAnimation>();
		charlie.animationNode = animation;
		charlie.spawnAnimation = FirstScene.Clip(animation, "CharlieSpawn", 0.5f);
		charlie.idleAnimation = FirstScene.Clip(animation, "CharlieIdle", 1f);
		Health health = enemy.AddComponent<Health>();
		// With the guns' damage of 1, two hits kill an enemy.
		health.maxHealth = 2f;
		health.startingHealth = 2f;
		health.deathAnimationNode = animation;
		health.deathAnimation = FirstScene.Clip(animation, "CharlieDeath", 0.5f);
		health.hurtAnimation = FirstScene.Clip(animation, "CharlieHurt", 0.2f);
		health.deathSound = FirstScene.Sound("CharlieScream", 0.5f);
		health.deathOption = Health.DeathOptions.Deactivate;
		health.deathDelayAddition = 0.4f;
		// Unlike the hero, an enemy's death leaves the combo running.
		health.killComboOnDeath = false;
		health.deathEffect = enemyDeathEffect;
		enemy.AddComponent<MultiHitCallout>().awardMessages = overkillAwards;

		GameObject body = new GameObject("Body");
		body.layer = ShootableLayer;
		body.transform.parent = enemy.transform;
		body.transform.localPosition = Vector3.zero;
		body.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
		Shootable shootable = body.AddComponent<Shootable>();
		shootable.countInCombo = true;
		shootable.countTowardsAccuracy = true;
		body.AddComponent<AudioSource>();
		body.AddComponent<PlaySingleRandomSound>().hitSounds = new AudioClip[] { FirstScene.Sound("BulletHit1", 0.2f), FirstScene.Sound("BulletHit2", 0.2f) };
		return health;
	}

	// A hostage held by two captors: when both die he is freed and the hero runs on. The hero who enters the zone is
	// told to rescue him.
	static void BuildHostageZone()
	{
		// The 8 × 8 trigger covers ±4 around the zone's centre: the captors at (-1.5, 0) and (0,
		// 3) and the hostage at (2, 0) all stand inside it.
		GameObject zone = Box("HostageZone", HostageZonePosition, new Vector3(8f, 8f, 4f), true);
		zone.AddComponent<HostageZone>();
		BuildEnemy("Captor1", zone.transform, HostageZonePosition + new Vector3(-1.5f, 0f, 0f));
		BuildEnemy("Captor2", zone.transform, HostageZonePosition + new Vector3(0f, 3f, 0f));

		GameObject hostage = new GameObject("Hostage");
		hostage.transform.parent = zone.transform;
		hostage.transform.position = HostageZonePosition + new Vector3(2f, 0f, 0f);
		Animation animation = hostage.AddComponent<Animation>();
		hostage.AddComponent<AudioSource>();
		CharlieAnimation charlie = hostage.AddComponent<CharlieAnimation>();
		charlie.animationNode = animation;
		charlie.idleAnimation = FirstScene.Clip(animation, "HostageIdle", 1f);
		hostage.AddComponent<Health>();
		HostageFree free = hostage.AddComponent<HostageFree>();
		free.freeAnimation = FirstScene.Clip(animation, "HostageFreed", 1.5f);
		free.freedSound = FirstScene.Sound("ThankYou", 1f);
		free.enableParticles = false;
		free.rescuedAwardMessage = EngineHost.Prefab(() => Callout("Rescued"));
		// When freed his ropes go and the camera turns to him in slow motion.
		free.hideObject = FirstScene.Child<Renderer>(hostage, "Ropes").gameObject;
		DramaticSlowTime drama = FirstScene.Child<DramaticSlowTime>(hostage, "RescueDrama");
		drama.focusObjects = new GameObject[] { hostage };
		// Inactive until the freed hostage shows it as his showObject.
		drama.gameObject.SetActive(false);
		free.showObject = drama.gameObject;
	}

	// An armour pickup (kevlar, then a helmet) and a super-ammo crate that uses the HUD's super ammo for free.
	static void BuildPickups()
	{
		Pickup<PickupArmour>("ArmourPickup", ArmourPickupPosition).pickupMessage = "Kevlar";
		PowerUpCrate("SuperAmmoPickup", AmmoPickupPosition, "Super Ammo", "SuperAmmoButton");
	}

	// A crate that uses one of the HUD's power-ups for free.
	static PickupItem PowerUpCrate(string name, Vector3 position, string message, string buttonTag)
	{
		PickupItem crate = Pickup<PickupItem>(name, position);
		crate.pickupMessage = message;
		// Must match the tag given to PowerUpButton, here "SuperAmmoButton", or the crate finds no
		// button.
		crate.gameObject.AddComponent<ConsumableItemTrigger>().childName = buttonTag;
		return crate;
	}

	static T Pickup<T>(string name, Vector3 position) where T : PickupItem
	{
		GameObject pickup = new GameObject(name);
		// On the Shootable layer so the guns' hit mask includes the crate.
		pickup.layer = ShootableLayer;
		pickup.transform.position = position;
		pickup.AddComponent<BoxCollider>();
		pickup.AddComponent<Shootable>();
		T item = pickup.AddComponent<T>();
		item.renderers = new Renderer[] { FirstScene.Child<Renderer>(pickup, "Crate") };
		return item;
	}

	// Ground under the hero, a checkpoint, a speed zone, the spikes and the chopper at the end.
	static void BuildLevel()
	{
		// The centre y of -6.5 and height 1 put the top at -6, the hero's feet, since his 2-high
		// body is centred 1 above his position. Its x of 40 ± 60 spans -20 to 100, covering the
		// checkpoint at 5, the speed zone at 15, the spikes at 20 and the chopper at 90.
		GameObject ground = Box("Ground", new Vector3(40f, HeroPosition.y - 0.5f, HeroPosition.z), new Vector3(120f, 1f, 4f), false);
		ground.AddComponent<Ground>();
		ground.AddComponent<Renderer>().sharedMaterial = DayNightMaterial();
		GameObject checkpoint = Box("Checkpoint", HeroPosition + new Vector3(15f, 1f, 0f), new Vector3(1f, 4f, 4f), true);
		checkpoint.AddComponent<Spawn>();
		checkpoint.AddComponent<PlaySoundOnEnter>().sound = FirstScene.Sound("CheckpointRadio", 1f);
		Box("SpeedZone", HeroPosition + new Vector3(25f, 1f, 0f), new Vector3(1f, 4f, 4f), true).AddComponent<SpeedModifier>().speedModifier = 1.5f;

		// Centred at the ground's top, y = -6, so the 1-high trigger spans -6.5 to -5.5.
		KillPlayerOnContact spikes = Box("Spikes", HeroPosition + new Vector3(30f, 0f, 0f), new Vector3(3f, 1f, 4f), true).AddComponent<KillPlayerOnContact>();
		spikes.damageType = Health.DamageType.Spikes;
		spikes.deathAnimation = new PlayerAnimationSet();
		spikes.deathAnimation.death = "HeroSpikeDeath";

		GameObject chopper = Box("Chopper", HeroPosition + new Vector3(100f, 1f, 0f), new Vector3(4f, 4f, 4f), true);
		chopper.AddComponent<ChopperReached>();
		// The chopper's model starts on one of its hover animations.
		GameObject model = new GameObject("DropOffChopper");
		model.tag = "DropOffChopper";
		model.transform.parent = chopper.transform;
		Animation hover = model.AddComponent<Animation>();
		PlayRandomAnimation startHover = chopper.AddComponent<PlayRandomAnimation>();
		startHover.targetTag = "DropOffChopper";
		startHover.startAnimations = new AnimationClip[] { FirstScene.Clip(hover, "ChopperHover1", 2f, WrapMode.Loop), FirstScene.Clip(hover, "ChopperHover2", 2f, WrapMode.Loop) };
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject box = new GameObject(name);
		box.layer = LevelLayer;
		box.transform.position = position;
		BoxCollider collider = box.AddComponent<BoxCollider>();
		collider.size = size;
		collider.isTrigger = trigger;
		return box;
	}

	// The in-level HUD, in front of the UI camera: the combo counter and the power-up buttons along the bottom.
	static void BuildHUD()
	{
		GameObject hud = new GameObject("LevelHUD");
		InvokerComponent showHud = hud.AddComponent<InvokerComponent>();
		// The HUD takes over from the loading menu, and the mission's banner goes.
		showHud.invoker.listeners = new Invoker.Listener[] { FirstScene.showHud, FirstScene.Call(InfoMessage.GetInstance(), "ForceHideMessage") };
		hud.AddComponent<InvokeOnStart>().startInvoker = showHud;
		ComboCounter combo = FirstScene.Child<ComboCounter>(hud, "ComboCounter");
		combo.tag = "ComboCounter";
		combo.pointsPerHit = 500;
		// The target score: this level's high score.
		StatCounter target = FirstScene.Child<StatCounter>(hud, "TargetScore");
		target.transform.localPosition = new Vector3(0f, 4f, 0f);
		target.hudElement = FirstScene.Text(target.gameObject, "TargetScoreText");
		target.gameObject.AddComponent<TargetScoreDisplay>();

		// The buttons sit 3 apart at x = -4.5, -1.5, 1.5 and 4.5. At 1.5 wide each, that leaves a
		// 1.5 gap between their colliders.
		GameObject airStrike = PowerUpButton(hud, "AirStrikeButton", AirStrikeItem, -4.5f);
		AirStrike strike = airStrike.AddComponent<AirStrike>();
		strike.hudButton = airStrike.GetComponent<ConsumableItemHUDButton>();
		strike.bombPrefab = EngineHost.Prefab(BombPrefab);
		// The AudioSource PowerUpButton added to the button.
		airStrike.audio.clip = FirstScene.Sound("AirStrikeJets", 3f);

		GameObject heroTime = PowerUpButton(hud, "HeroTimeButton", HeroTimeItem, -1.5f);
		HeroTime time = heroTime.AddComponent<HeroTime>();
		time.hudButton = heroTime.GetComponent<ConsumableItemHUDButton>();
		time.heroMusic = FirstScene.Sound("HeroTimeMusic", 20f);
		time.comboCounter = combo;

		GameObject robo = PowerUpButton(hud, "RoboMayhemButton", RoboMayhemItem, 1.5f);
		RoboInvicibility invincibility = robo.AddComponent<RoboInvicibility>();
		invincibility.hudButton = robo.GetComponent<ConsumableItemHUDButton>();
		invincibility.roboMusic = FirstScene.Sound("RoboMusic", 20f);
		invincibility.roboFlashOn = new AnimationClip { name = "RoboFlashOn", length = 1f };
		invincibility.roboFlashTimeout = new AnimationClip { name = "RoboFlashTimeout", length = 3f };
		BlinkerParameters blink = robo.AddComponent<BlinkerParameters>();
		blink.multiBlink = true;
		blink.pooled = false;
		blink.animationClip = invincibility.roboFlashOn;
		// The blinker must hold both flash clips under their own names.
		blink.blinker = EngineHost.Prefab(() =>
		{
			GameObject go = new GameObject("RoboBlinker", typeof(Blinker));
			Animation animation = go.AddComponent<Animation>();
			animation.AddClip(invincibility.roboFlashOn, invincibility.roboFlashOn.name);
			animation.AddClip(invincibility.roboFlashTimeout, invincibility.roboFlashTimeout.name);
			return go;
		});
		invincibility.invincibilityEffect = blink;

		GameObject superAmmo = PowerUpButton(hud, "SuperAmmoButton", SuperAmmoItem, 4.5f);
		superAmmo.AddComponent<BonusBullets>().hudButton = superAmmo.GetComponent<ConsumableItemHUDButton>();

		// The action button's label says what the hero's next action is; his movement tells it when his state changes.
		TextMesh action = FirstScene.Text(hud, "ActionButton");
		action.tag = "ActionButton";
		action.text = "Jump";
		action.transform.localPosition = new Vector3(7.5f, -4.4f, 0f);
		ActionButtonText label = action.gameObject.AddComponent<ActionButtonText>();
		PlayerMovement movement = GameObject.FindWithTag("Player").GetComponent<PlayerMovement>();
		// Replaces any listeners stateChanged already had.
		movement.stateChanged.invoker.listeners = new Invoker.Listener[] { FirstScene.Call(label, "OnPlayerMovementStateChange") };
		// The run button, off until a cover's zone enables it, sends him on from cover.
		GameObject run = FirstScene.Button(hud, "RunButton", new Vector3(5.5f, -3.2f, 0f), FirstScene.Call(movement, "Run"));
		run.tag = "RunButton";
		run.GetComponent<UIElement>().startDisabled = true;
	}

	// A HUD power-up button: its UIElement takes the tap, ConsumableItemHUDButton shows the count and uses an item.
	static GameObject PowerUpButton(GameObject hud, string tag, string storeItemId, float x)
	{
		UIElement element = FirstScene.Child<UIElement>(hud, tag);
		// The tag doubles as the child's name and as the prefix of its three clips, such as
		// "AirStrikeButtonInUse".
		element.tag = tag;
		element.transform.localPosition = new Vector3(x, -4.4f, 0f);
		// Left on the Default layer, which the UI camera's taps test.
		element.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.8f, 1f);
		element.gameObject.AddComponent<AudioSource>();
		Animation animation = element.gameObject.AddComponent<Animation>();
		element.gameObject.AddComponent<RealtimeAnimation>().realTimeOnlyWhenSlow = true;

		ConsumableItemHUDButton button = element.gameObject.AddComponent<ConsumableItemHUDButton>();
		button.storeItemId = storeItemId;
		button.counterDisplay = FirstScene.Text(element.gameObject, "Counter");
		button.timerDisplay = FirstScene.Text(element.gameObject, "Timer");
		button.animationNode = animation;
		button.inUseAnimation = FirstScene.Clip(animation, tag + "InUse", 0.5f);
		button.notInUseAnimation = FirstScene.Clip(animation, tag + "NotInUse", 0.5f);
		button.zeroQuantityAnimation = FirstScene.Clip(animation, tag + "ZeroQuantity", 0.5f);
		button.audioSource = element.audio;
		button.usePowerUp = FirstScene.Sound("PowerUpUse", 0.5f);
		button.powerupOver = FirstScene.Sound("PowerUpOver", 0.5f);
		button.timerTick = FirstScene.Sound("TimerTick", 0.1f);

		InvokerComponent pressed = element.gameObject.AddComponent<InvokerComponent>();
		pressed.invoker = new Invoker(tag, false);
		pressed.invoker.listeners = new Invoker.Listener[] { FirstScene.Call(button, "Pressed") };
		element.gameObject.AddComponent<UIButton>().onPressed = pressed;
		return element.gameObject;
	}

	// An air-strike bomb: it falls on the enemies and blows up where it lands.
	static GameObject BombPrefab()
	{
		GameObject bomb = new GameObject("Bomb");
		// On the Level layer, so explosions, which hit only Shootable, leave other bombs alone.
		bomb.layer = LevelLayer;
		bomb.AddComponent<Rigidbody>();
		bomb.AddComponent<SphereCollider>();
		// Blast radius 4, sure within 2, and 5 damage.
		bomb.AddComponent<Bomb>().explosionEffect = ExplosionPrefab("BombExplosion", 4f, 5, PlayerGun.WeaponType.None);
		InterpolateMovement smoothing = FirstScene.Child<InterpolateMovement>(bomb, "BombModel");
		smoothing.rigidbodyNode = bomb.rigidbody;
		return bomb;
	}

	// A blast that hurts the shootables in its radius: all of them within half of it, beyond that those it can see.
	static GameObject ExplosionPrefab(string name, float radius, int damage, PlayerGun.WeaponType weaponType)
	{
		return EngineHost.Prefab(() =>
		{
			GameObject go = new GameObject(name);
			Explosion blast = go.AddComponent<Explosion>();
			blast.explosionRadius = radius;
			// Half the radius: 1.5 for the grenade, 2 for the bomb.
			blast.definateExplosionRadius = radius / 2f;
			blast.explosionForce = 10f;
			blast.damage = damage;
			blast.hitLayers = 1 << ShootableLayer;
			blast.weaponType = weaponType;
			return go;
		});
	}

	// The level's look: day/night lighting, the sun, background battle effects, scrolling clouds kept between levels, a parrot.
	static void BuildScenery(FollowXYZ cameraFollow)
	{
		GameObject lighting = new GameObject("DayNightCycle");
		lighting.tag = "DayNightCycle";
		Animation lightingAnimation = lighting.AddComponent<Animation>();
		DayNightCycle cycle = lighting.AddComponent<DayNightCycle>();
		cycle.defaultLightingAnimation = FirstScene.Clip(lightingAnimation, "DayNightLighting", 1f, WrapMode.Loop);
		// A 120 s cycle started at 0.25 begins 30 s in.
		cycle.clycleLength = 120f;
		cycle.normalisedStartTime = 0.25f;
		cycle.fogColor = new Color(0.8f, 0.7f, 0.5f, 1f);
		cycle.ambientLightColor = new Color(0.9f, 0.8f, 0.6f, 1f);

		// The sun's flare, hidden behind level geometry, and its arc across the sky kept with the time of day.
		GameObject sun = new GameObject("Sun");
		sun.transform.position = new Vector3(30f, 40f, 150f);
		cycle.sunFlare = sun.AddComponent<LensFlare>();
		LensFlareFastFade fade = sun.AddComponent<LensFlareFastFade>();
		fade.lensFlareTransform = sun.transform;
		// Only level geometry hides the flare.
		fade.rayMask = 1 << LevelLayer;
		Animation arc = sun.AddComponent<Animation>();
		SyncAnimations sync = sun.AddComponent<SyncAnimations>();
		sync.leaderAnimation = lightingAnimation;
		sync.leaderAnimationClip = cycle.defaultLightingAnimation;
		SyncAnimations.FollowerAnimation follower = new SyncAnimations.FollowerAnimation();
		follower.animationNode = arc;
		follower.animationsToSync = new AnimationClip[] { FirstScene.Clip(arc, "SunArc", 1f, WrapMode.Loop) };
		sync.followerAnimations = new SyncAnimations.FollowerAnimation[] { follower };

		GameObject scenery = new GameObject("Scenery");
		scenery.AddComponent<StaticBatch>();
		scenery.AddComponent<WarmShaders>();
		// A time of 0 with a sound: Effect recycles it by its sound, not by timeout.
		GameObject distantExplosion = EngineHost.Prefab(() => Effect("DistantExplosion", 0f, FirstScene.Sound("DistantBoom", 2f)));
		EffectsChoreograph battle = scenery.AddComponent<EffectsChoreograph>();
		// One blast at x = 80 after 1 s and one at x = 60 after 4 s, both at z = 60. The x also
		// names each spawn node.
		battle.choreographedEffects = new EffectsChoreograph.ChoreographedEffect[] { Choreographed(scenery, 4f, distantExplosion, 60f), Choreographed(scenery, 1f, distantExplosion, 80f) };

		GameObject parrot = new GameObject("Parrot");
		parrot.transform.parent = scenery.transform;
		parrot.transform.position = new Vector3(-6f, 2f, 14f);
		Animation parrotAnimation = parrot.AddComponent<Animation>();
		parrotAnimation.clip = FirstScene.Clip(parrotAnimation, "ParrotIdle", 1f);
		PlayAnimationsRandomly squawks = parrot.AddComponent<PlayAnimationsRandomly>();
		squawks.randomAnimations = new AnimationClip[] { FirstScene.Clip(parrotAnimation, "ParrotSquawk", 0.8f), FirstScene.Clip(parrotAnimation, "ParrotPreen", 1.2f) };
		squawks.minWait = 2f;
		// Between 2 and 5 s pass between the parrot's random animations.
		squawks.MaxWait = 5f;
		squawks.mainRenderer = FirstScene.Child<Renderer>(parrot, "ParrotMesh");

		GameObject background = new GameObject("Background");
		background.AddComponent<BackgroundLevelTransition>().cameraFollow = cameraFollow;
		Renderer clouds = FirstScene.Child<Renderer>(background, "Clouds");
		clouds.sharedMaterial = Material("Clouds");
		DriveUVWithTime drift = clouds.gameObject.AddComponent<DriveUVWithTime>();
		// 0.02 a second along x only, so one full texture repeat takes 50 s.
		drift.xTimeScale = 0.02f;
		drift.yTimeScale = 0f;
	}

	// An empty child node.
	static Transform Node(GameObject parent, string name, Vector3 localPosition)
	{
		Transform node = FirstScene.Child<Transform>(parent, name);
		node.localPosition = localPosition;
		return node;
	}

	static EffectsChoreograph.ChoreographedEffect Choreographed(GameObject parent, float delay, GameObject effect, float x)
	{
		EffectsChoreograph.ChoreographedEffect choreographed = new EffectsChoreograph.ChoreographedEffect();
		choreographed.spawn = Node(parent, "BattleSpawn" + x, new Vector3(x, 0f, 60f));
		choreographed.delay = delay;
		choreographed.effect = effect;
		return choreographed;
	}

	// A pooled effect: a burst of the shared ember particles, back to the pool after its time or its sound.
	static GameObject Effect(string name, float time, AudioClip sound)
	{
		GameObject effect = new GameObject(name);
		EmitOnce emit = effect.AddComponent<EmitOnce>();
		emit.emitterTag = "ParticlesExplosionEmber";
		emit.emitOnStart = false;
		RecycleAfter recycle = effect.AddComponent<RecycleAfter>();
		// With a sound the timeout is not used. The enemy death effect has no sound and goes back
		// after 1 s.
		recycle.onTimeout = sound == null;
		recycle.timeout = time;
		if(sound != null) effect.AddComponent<AudioSource>().clip = sound;
		return effect;
	}

	// A pooled award call-out: upper-case text placed in front of the camera, back to the pool after a second and a half.
	static GameObject Callout(string text)
	{
		GameObject callout = new GameObject(text + "Callout");
		callout.AddComponent<TextMesh>().text = text.ToUpper();
		callout.AddComponent<Renderer>();
		callout.AddComponent<CalloutPlacement>().lookAtComponent = callout.AddComponent<LookAtXYZ>();
		RecycleAfter recycle = callout.AddComponent<RecycleAfter>();
		recycle.onTimeout = true;
		recycle.timeout = 1.5f;
		return callout;
	}

	static MultiHitCallout.MultiHitAwardMessage Award(string text, int hits)
	{
		MultiHitCallout.MultiHitAwardMessage award = new MultiHitCallout.MultiHitAwardMessage();
		award.awardMessage = EngineHost.Prefab(() => Callout(text));
		award.hitThreshold = hits;
		return award;
	}

	// The material the day/night cycle lights, as the editor keeps it in the Resources folders it loads from.
	static Material DayNightMaterial()
	{
		// Once a material is registered under this path, later calls load it. Every caller then
		// shares the one material instead of building another.
		Material lit = (Material)Resources.Load("DayNightDeluxeMaterials/LevelLit", typeof(Material));
		if(lit == null)
		{
			lit = Material("LevelLit");
			lit.declaredProperties.Add("_AmbientColour");
			lit.declaredProperties.Add("_GradeColour");
			Resources.Register("DayNightDeluxeMaterials/LevelLit", lit);
			// Registered under both folders so either path gets the same material.
			Resources.Register("DayNightMaterials/LevelLit", lit);
		}
		return lit;
	}

	static Material Material(string name)
	{
		// Each call makes a new material, so two calls with one name give two separate materials.
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		return material;
	}
}
