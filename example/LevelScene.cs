using UnityEngine;

// The level scenes that Application.LoadLevel asks for.
public static class LevelScene
{
	public static void Build(int sceneIndex)
	{
		new GameObject("UISpawner", typeof(UISpawner));
	}
}
