using System;
using UnityEngine;

// The start: loads the first scene as Unity would, runs its frames, and quits (OnApplicationQuit).
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		FirstScene.Install();
		EngineHost.BuildScene(() => FirstScene.Build(0));
		Debug.Log("Major Mayhem: scene " + Application.loadedLevelName + " loaded, data in " + Application.persistentDataPath);
		if(args.Length > 1)
		{
			// A scene asked for by name (the developer scene), loaded as Application.LoadLevel(name) loads it.
			Application.LoadLevel(args[1]);
		}
		EngineHost.RunFrames(frames);
		Debug.Log("Major Mayhem: ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s of game time, in scene " + Application.loadedLevelName);
		EngineHost.Quit();
		return EngineHost.Errors.Count == 0 ? 0 : 1;
	}
}
