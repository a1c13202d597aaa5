using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the start does, on a fresh engine and a fresh data folder.
public abstract class GameTest : IDisposable
{
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "majormayhem-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		EngineHost.Reset();
		EngineHost.DataPath = dataFolder;
		FirstScene.Install();
	}

	protected void StartGame()
	{
		EngineHost.BuildScene(() => FirstScene.Build(0));
		EngineHost.RunFrames(2);
	}

	protected void LoadLevel(int index)
	{
		Application.LoadLevel(index);
		EngineHost.RunFrames(2);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if(Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}
}
