using UnityEngine;

// The level scenes' bosses, set pieces, tutorials, sounds and music cues, and the effects that no other part holds.
// The first level has the hints: a help pop-up shown once, a "tap me" over the first enemy. The second opens on a boulder
// chase (the HUD is pause-only while it runs) and has a swinging blade, a slow-time zone ahead and the jungle's animals.
// The third has the boss: his clip cues his music and holds each phase until its enemies are dead, two guards and then
// a tank; when the tank dies the elevator opens.
public static partial class LevelScene
{
	static void BuildSetPieces(int sceneIndex)
	{
		if(sceneIndex == 2)
		{
			BuildHints();
		}
		else if(sceneIndex == 3)
		{
			BuildBoulderChase();
			BuildRiverSide();
		}
		else if(sceneIndex == 4)
		{
			BuildBoss();
		}
	}

	// A help pop-up slides on in front of the UI camera a second into the level, the first time only; the first enemy
	// wears a "tap me" until he dies.
	static void BuildHints()
	{
		GameObject help = new GameObject("ShootHelp");
		help.transform.position = new Vector3(0f, 1f, 0f);
		ShowOncePopupSpawner spawner = help.AddComponent<ShowOncePopupSpawner>();
		spawner.spawnObject = help.AddComponent<SpawnObject>();
		spawner.popupPrefab = EngineHost.Prefab(ShootHelpPopup);
		spawner.showWhen = ShowOncePopupSpawner.ShowEvent.OnStart;
		spawner.delay = 1f;

		HelpTapMe tapMe = GameObject.Find("Charlie").AddComponent<HelpTapMe>();
		tapMe.helpAssetPrefab = EngineHost.Prefab(() =>
		{
			GameObject hint = new GameObject("TapMeHint");
			FirstScene.Text(hint, "Text").text = "TAP ME";
			return hint;
		});
		tapMe.showWhen = HelpTapMe.DisplayEvents.Start;
		tapMe.hideWhen = HelpTapMe.DisplayEvents.OnKill;
		tapMe.offset = new Vector3(0f, 1.5f, 0f);
	}

	// Dismissed by any tap once it has been on long enough to read.
	static GameObject ShootHelpPopup()
	{
		GameObject popup = new GameObject("ShootHelpPopup");
		FirstScene.Text(popup, "Text").text = "TAP THE ENEMIES TO SHOOT THEM";
		Animation animation = popup.AddComponent<Animation>();
		SlideOnOff slide = popup.AddComponent<SlideOnOff>();
		slide.slideOn = FirstScene.Clip(animation, "HelpPopupOn", 0.5f, WrapMode.ClampForever);
		slide.slideOff = FirstScene.Clip(animation, "HelpPopupOff", 0.5f);
		slide.automaticSlideOff = false;
		HelpPopup helpPopup = popup.AddComponent<HelpPopup>();
		helpPopup.slideOnOff = slide;
		// The layer its colliders take while it is on: Default, which the UI camera's taps test.
		helpPopup.collisionLayer = 1 << 0;
		return popup;
	}

	// Behind the hero: the chase's clip shoves the boulder; it thuds as hard as it hits.
	static void BuildBoulderChase()
	{
		GameObject chase = new GameObject("BoulderChase");
		chase.transform.position = HeroPosition + new Vector3(-4f, 1f, 0f);
		Animation animation = chase.AddComponent<Animation>();
		animation.clip = FirstScene.Clip(animation, "BoulderChase", 5f);
		CutSceneHudController hud = chase.AddComponent<CutSceneHudController>();
		hud.useTimout = true;
		hud.timeout = animation.clip.length;

		GameObject boulder = Box("Boulder", chase.transform.position, new Vector3(3f, 3f, 3f), false);
		boulder.transform.parent = chase.transform;
		boulder.AddComponent<Rigidbody>();
		boulder.AddComponent<AudioSource>().clip = FirstScene.Sound("BoulderRumble", 2f);
		boulder.AddComponent<BoulderRoll>();
		ImpactSound impact = boulder.AddComponent<ImpactSound>();
		impact.impactSound = FirstScene.Sound("BoulderImpact", 1f);
		impact.minVolumeImpactForce = 2f;
		impact.maxVolumeImpactForce = 10f;
		chase.AddComponent<BoulderChaseSetPiece>().boulder = boulder;
	}

	// A blade swinging at its own pace, a slow-time zone ahead, a toucan that calls when it comes into view and a monkey
	// that chatters now and then while he is seen.
	static void BuildRiverSide()
	{
		GameObject blade = new GameObject("SwingBlade");
		blade.transform.position = new Vector3(1f, -3f, 10f);
		Animation swing = blade.AddComponent<Animation>();
		swing.clip = FirstScene.Clip(swing, "BladeSwing", 2f, WrapMode.Loop);
		SwingBlade swingBlade = blade.AddComponent<SwingBlade>();
		swingBlade.animationSpeed = 1.5f;
		swingBlade.animationOffset = 0.5f;

		Box("SlowTimeZone", HeroPosition + new Vector3(40f, 1f, 0f), new Vector3(1f, 4f, 4f), true).AddComponent<SlowTimeZone>();

		GameObject toucan = new GameObject("Toucan");
		toucan.transform.position = new Vector3(-12f, 8f, 14f);
		toucan.AddComponent<Renderer>();
		AudioSource call = toucan.AddComponent<AudioSource>();
		call.clip = FirstScene.Sound("ToucanCall", 1f);
		call.playOnAwake = false;
		toucan.AddComponent<PlaySoundWhenVisible>();

		GameObject monkey = new GameObject("Monkey");
		monkey.transform.position = new Vector3(12f, 9f, 14f);
		monkey.AddComponent<AudioSource>();
		PlaySoundsRandomly chatter = monkey.AddComponent<PlaySoundsRandomly>();
		chatter.randomSounds = new AudioClip[] { FirstScene.Sound("MonkeyChatter1", 0.5f), FirstScene.Sound("MonkeyChatter2", 0.7f) };
		chatter.minWait = 2f;
		chatter.MaxWait = 5f;
		chatter.mainRenderer = FirstScene.Child<Renderer>(monkey, "MonkeyMesh");
	}

	// The boss starts with the level. His clip cues his music, then starts each phase and holds until its enemies are
	// dead; after the last it plays out into his end loop. The tank's tracks run with its body's speed.
	static void BuildBoss()
	{
		GameObject arena = new GameObject("BossArena");
		GameObject boss = new GameObject("Boss");
		boss.transform.parent = arena.transform;
		boss.AddComponent<Animation>();
		MultiPhaseBossController controller = boss.AddComponent<MultiPhaseBossController>();
		controller.mainAnimation = new AnimationClip { name = "BossFight", length = 4f };
		controller.mainAnimation.AddEvent(new AnimationEvent { functionName = "TriggerMusicCue", time = 0.5f });
		controller.mainAnimation.AddEvent(new AnimationEvent { functionName = "StartPhase", intParameter = 0, time = 1f });
		controller.mainAnimation.AddEvent(new AnimationEvent { functionName = "EndPhase", time = 1.5f });
		controller.mainAnimation.AddEvent(new AnimationEvent { functionName = "StartPhase", intParameter = 1, time = 2f });
		controller.endLoopingAnimation = new AnimationClip { name = "BossDefeated", length = 2f, wrapMode = WrapMode.Loop };
		MusicCue cue = boss.AddComponent<MusicCue>();
		cue.musicIntro = FirstScene.Sound("BossIntro", 4f);
		cue.musicLoop = FirstScene.Sound("BossTheme", 60f);

		Health tank = BuildEnemy("Tank", arena.transform, new Vector3(1f, -2f, 10f));
		tank.gameObject.AddComponent<TankTracks>().tracksAnimation = FirstScene.Clip(tank.animation, "TankTracks", 1f, WrapMode.Loop);
		Node(tank.gameObject, "CharlieRigidbody", Vector3.zero).gameObject.AddComponent<Rigidbody>();
		controller.phases = new BossPhase[]
		{
			Phase(boss, "GuardsPhase", BuildEnemy("BossGuard1", arena.transform, new Vector3(-6f, -1f, 10f)), BuildEnemy("BossGuard2", arena.transform, new Vector3(-3f, -3f, 10f))),
			Phase(boss, "TankPhase", tank)
		};

		// The way out opens when the tank dies.
		GameObject lift = new GameObject("Elevator");
		lift.transform.position = new Vector3(-13f, -4f, 12f);
		AudioSource ding = lift.AddComponent<AudioSource>();
		ding.clip = FirstScene.Sound("ElevatorDing", 1f);
		ding.playOnAwake = false;
		Elevator elevator = lift.AddComponent<Elevator>();
		elevator.delay = 1f;
		Animation door = FirstScene.Child<Animation>(lift, "Door");
		door.playAutomatically = false;
		door.clip = FirstScene.Clip(door, "ElevatorDoorOpen", 1f);
		elevator.doorAnimations = new Animation[] { door };
		controller.phases[1].onPhaseComplete = FirstScene.MetaInvoker(controller.phases[1].gameObject, "OnPhaseComplete", FirstScene.Call(elevator, "OpenElevator"));

		arena.AddComponent<InvokeOnStart>().startInvoker = FirstScene.MetaInvoker(arena, "StartBoss", FirstScene.Call(controller, "StartSpawn"));
	}

	// A boss phase: its enemies wait inactive in the scene until it spawns them, and it is complete when they are dead.
	static BossPhase Phase(GameObject boss, string name, params Health[] enemies)
	{
		BossPhase phase = FirstScene.Child<BossPhase>(boss, name);
		phase.phaseKillGoals = enemies;
		phase.animatedPhaseComponents = new CharlieAnimation[enemies.Length];
		for(int i = 0; i < enemies.Length; i++)
		{
			phase.animatedPhaseComponents[i] = enemies[i].GetComponent<CharlieAnimation>();
			enemies[i].gameObject.SetActive(false);
		}
		return phase;
	}
}
