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
		Assert.True(core != null && core.activeInHierarchy);
		Assert.Same(core.GetComponent<PersistantDataSingleton>(), PersistantDataSingleton.GetInstance());
		Assert.True(AudioControllerSingleton.InstanceExists());
		Assert.NotNull(SharedParticles.GetSharedEffect("ParticlesExplosionEmber"));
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
		byte[] saved = CRCCheckManager.CRCData(stream.ToArray(), ref crc);

		BinaryReader reader = new BinaryReader(new MemoryStream(saved));
		ulong readCrc = 0;
		Assert.True(CRCCheckManager.CheckCRCValid(ref reader, saved, ref readCrc));
		Assert.Equal(crc, readCrc);

		saved[saved.Length - 1] ^= 1;
		reader = new BinaryReader(new MemoryStream(saved));
		Assert.False(CRCCheckManager.CheckCRCValid(ref reader, saved, ref readCrc));
	}

	// J38: the developer's asset viewer shows one model at a time and steps through them with the arrow keys.
	[Fact]
	public void TheAssetViewerStepsThroughItsModelsWithTheArrowKeys()
	{
		GameObject[] models = new GameObject[3];
		EngineHost.BuildScene(() =>
		{
			GameObject viewer = new GameObject("AssetViewer", typeof(AssetViewer));
			for(int i = 0; i < models.Length; i++)
			{
				models[i] = FirstScene.Child<Transform>(viewer, "Model" + i).gameObject;
				models[i].SetActive(i == 1);
			}
		});
		EngineHost.RunFrames(1);
		Assert.Equal(new bool[] { false, true, false }, System.Array.ConvertAll(models, m => m.activeSelf));

		Press(KeyCode.RightArrow);
		Assert.Equal(new bool[] { false, false, true }, System.Array.ConvertAll(models, m => m.activeSelf));
		Press(KeyCode.RightArrow);
		Press(KeyCode.LeftArrow);
		Press(KeyCode.LeftArrow);
		Assert.Equal(new bool[] { false, true, false }, System.Array.ConvertAll(models, m => m.activeSelf));
	}

	static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineHost.RunFrames(1);
		Input.SetKey(key, false);
		EngineHost.RunFrames(2);
	}
}
