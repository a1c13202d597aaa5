using UnityEngine;

// The developer scene, which the start loads by name (`dotnet run --project example -- 300 DevScene`): the asset
// viewer with a few models (arrow keys step through them), a camera that orbits them under a right-drag, and a label
// that faces the camera and shows the scene's name in debug builds.
public static class DevScene
{
	public const string Name = "DevScene";

	public static void Build()
	{
		GameObject camera = new GameObject("Main Camera");
		// Tagged MainCamera so that Camera.main returns this camera.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 2f, -10f);
		camera.AddComponent<Camera>();
		CameraControlOrbit orbit = camera.AddComponent<CameraControlOrbit>();
		orbit.yaw.activate = true;
		orbit.pitch.activate = true;

		GameObject viewer = new GameObject("AssetViewer", typeof(AssetViewer));
		// Each model is a Renderer child of the viewer, in this order.
		foreach(string model in new string[] { "HeroModel", "CharlieModel", "ChopperModel" })
		{
			FirstScene.Child<Renderer>(viewer, model);
		}

		TextMesh label = FirstScene.Text(new GameObject("LevelName"), "Text");
		label.text = "SCENE: ";
		// ShowLevelName is handed this same TextMesh rather than finding one.
		label.gameObject.AddComponent<ShowLevelName>().textMesh = label;
		label.gameObject.AddComponent<FaceMe>().target = camera.transform;
		new GameObject("UISpawner", typeof(UISpawner));
	}
}
