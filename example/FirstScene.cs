using UnityEngine;

// The objects the game's first scene holds, with the field values the editor would set (Unity keeps them in the scene file).
public static class FirstScene
{
	public static readonly string[] SceneNames = { "Title", "BaseCamp", "Level01", "Level02", "Level03" };

	// Points the stand-in at the game's scenes; the start and the tests call this before building the first scene.
	public static void Install()
	{
		EngineHost.SceneNames = SceneNames;
		EngineHost.SceneBuilder = Build;
	}

	public static void Build(int sceneIndex)
	{
		if(sceneIndex == 0) BuildPersistentCore();
	}

	static void BuildPersistentCore()
	{
		GameObject sceneTransferData = new GameObject("SceneTransferData");
		sceneTransferData.AddComponent<PersistantDataSingleton>();

		GameObject audioController = new GameObject("AudioController");
		audioController.AddComponent<AudioControllerSingleton>();

		GameObject sharedParticles = new GameObject("SharedParticles");
		sharedParticles.AddComponent<SharedParticles>();
		GameObject ember = new GameObject("ParticlesExplosionEmber");
		ember.AddComponent<ParticleEmitter>();
		ember.transform.parent = sharedParticles.transform;

		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<PhysicsUpdate>();
	}
}
