/*
 * Checks the state that outlives scenes and the CRC wrapper used for save data, then drives the
 * developer scene. The core object tagged SceneTransferData, its singletons and its shared effects
 * must survive a level load, while the first scene's camera must be destroyed. Bytes written
 * through CRCData must pass CheckCRCValid, and one flipped bit must make them fail. The asset
 * viewer and the orbit camera are driven through simulated key and axis input.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PersistentCoreTests : GameTest
{
	[Fact]
	public void PersistentCoreSurvivesALevelLoad()
	{
		StartGame();
		GameObject core = CachedUniqueTagObjectMap.GetObject("SceneTransferData");
		Assert.NotNull(core);
		GameObject camera = GameObject.FindWithTag("MainCamera");

		LoadLevel(2);

		Assert.Equal(2, Application.loadedLevel);
		// Unity's overloaded null check reports a destroyed object as null, so this proves the
		// core was not destroyed by the load.
		Assert.True(core != null && core.activeInHierarchy);
		Assert.Same(core.GetComponent<PersistantDataSingleton>(), PersistantDataSingleton.GetInstance());
		Assert.True(AudioControllerSingleton.InstanceExists());
		Assert.NotNull(SharedParticles.GetSharedEffect("ParticlesExplosionEmber"));
		// Here the same check shows that the first scene's camera was destroyed by the load.
		Assert.True(camera == null);
	}

	[Fact]
	public void CrcCheckAcceptsWhatItWroteAndRefusesChangedBytes()
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		writer.Write("ID_WALLET");
		writer.Write(1500);
		ulong crc = 0;
		// CRCData returns the data with its CRC and hands the CRC back through the ref argument,
		// so the reader below can compare against it.
		byte[] saved = CRCCheckManager.CRCData(stream.ToArray(), ref crc);

		BinaryReader reader = new BinaryReader(new MemoryStream(saved));
		ulong readCrc = 0;
		Assert.True(CRCCheckManager.CheckCRCValid(ref reader, saved, ref readCrc));
		Assert.Equal(crc, readCrc);

		// Flipping the lowest bit of the final byte is enough to make the check fail.
		saved[saved.Length - 1] ^= 1;
		reader = new BinaryReader(new MemoryStream(saved));
		Assert.False(CRCCheckManager.CheckCRCValid(ref reader, saved, ref readCrc));
	}

	// J38: the start's developer scene, loaded by name: the asset viewer shows one model at a time and steps through
	// them with the arrow keys; the scene's name label shows only in debug builds.
	[Fact]
	public void TheAssetViewerStepsThroughItsModelsWithTheArrowKeys()
	{
		LoadDevScene();
		Transform viewer = GameObject.Find("AssetViewer").transform;
		GameObject[] models = { viewer.GetChild(0).gameObject, viewer.GetChild(1).gameObject, viewer.GetChild(2).gameObject };
		Assert.Equal(new bool[] { true, false, false }, System.Array.ConvertAll(models, m => m.activeSelf));
		Assert.False(GameObject.Find("LevelName").transform.Find("Text").renderer.enabled);

		Press(KeyCode.RightArrow);
		Assert.Equal(new bool[] { false, true, false }, System.Array.ConvertAll(models, m => m.activeSelf));
		// Two presses go from model 1 to model 0 and then wrap round to model 2, the last.
		Press(KeyCode.LeftArrow);
		Press(KeyCode.LeftArrow);
		Assert.Equal(new bool[] { false, false, true }, System.Array.ConvertAll(models, m => m.activeSelf));
	}

	// J38: the developer scene's camera orbits the models, at the same distance, under a right-drag; a plain move does not turn it.
	[Fact]
	public void TheOrbitCameraTurnsUnderARightDrag()
	{
		LoadDevScene();
		Transform camera = Camera.main.transform;
		Vector3 start = camera.position;
		Input.SetAxis("Mouse X", 30f);
		EngineHost.RunFrames(1);
		// A mouse move alone, with the right button up, leaves the camera where it was.
		Assert.Equal(start, camera.position);

		Input.SetKey(KeyCode.Mouse1, true);
		EngineHost.RunFrames(1);
		Assert.NotEqual(start.x, camera.position.x, 2);
		// The camera's distance from the origin stays the same to three places, so the drag turns
		// it around the origin instead of moving it along a line.
		Assert.Equal(start.magnitude, camera.position.magnitude, 3);
	}

	void LoadDevScene()
	{
		StartGame();
		Application.LoadLevel(DevScene.Name);
		// The two frames let the load complete and the scene start before any lookup is made in
		// it.
		EngineHost.RunFrames(2);
	}

	static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineHost.RunFrames(1);
		Input.SetKey(key, false);
		// Releasing the key and running two frames means the next Press registers as a fresh
		// key-down.
		EngineHost.RunFrames(2);
	}
}
