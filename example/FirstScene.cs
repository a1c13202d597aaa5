using UnityEngine;

// The objects the game's first scene holds, with the field values the editor would set (Unity keeps them in the scene file).
public static partial class FirstScene
{
	public static readonly string[] SceneNames = { "Title", "BaseCamp", "Level01", "Level02", "Level03", DevScene.Name };

	// Points the stand-in at the game's scenes; the start and the tests call this before building the first scene.
	public static void Install()
	{
		EngineHost.SceneNames = SceneNames;
		EngineHost.SceneBuilder = Build;
	}

	public static void Build(int sceneIndex)
	{
		if(sceneIndex == 0)
		{
			BuildPersistentCore();
			BuildMenus();
			LevelScene.RegisterEquipment();
			BuildSaveSystem();
			BuildMetaMenus();
		}
		else if(SceneNames[sceneIndex] == DevScene.Name)
		{
			DevScene.Build();
		}
		else
		{
			LevelScene.Build(sceneIndex);
		}
	}

	static void BuildPersistentCore()
	{
		GameObject sceneTransferData = new GameObject("SceneTransferData");
		sceneTransferData.AddComponent<PersistantDataSingleton>();

		// Persistent objects in a DontDestroyOnLoad container, which goes when its children have gone.
		GameObject persistent = new GameObject("Persistent");
		persistent.AddComponent<DontDestroyOnLoad>();
		Child<DeltaRealtimeUpdater>(persistent, "DeltaRealtimeUpdater");
		Child<DynamicBin>(persistent, "DynamicBin").tag = "DynamicBin";

		GameObject audioController = new GameObject("AudioController");
		audioController.AddComponent<AudioControllerSingleton>();

		GameObject sharedParticles = new GameObject("SharedParticles");
		sharedParticles.AddComponent<SharedParticles>();
		GameObject ember = new GameObject("ParticlesExplosionEmber");
		ember.AddComponent<ParticleEmitter>();
		ember.transform.parent = sharedParticles.transform;
		// The bullet tracers every gun draws (BulletTracer finds it by name).
		SharedBulletTracer tracer = Child<SharedBulletTracer>(sharedParticles, "SharedBulletTracer");
		tracer.scrollCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		tracer.fadeCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);

		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<PhysicsUpdate>();
	}

	// An animation clip as the editor would hold it (no art: only its name and length).
	public static AnimationClip Clip(Animation animation, string name, float length, WrapMode wrapMode = WrapMode.Default)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length, wrapMode = wrapMode };
		animation.AddClip(clip, name);
		return clip;
	}

	// A sound as the editor would hold it (no audio: its name and length).
	public static AudioClip Sound(string name, float length)
	{
		return new AudioClip { name = name, length = length };
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.GetComponent<T>() ?? child.AddComponent<T>();
	}

	public static T[] Append<T>(T[] items, params T[] more)
	{
		T[] all = new T[items.Length + more.Length];
		items.CopyTo(all, 0);
		more.CopyTo(all, items.Length);
		return all;
	}
}
