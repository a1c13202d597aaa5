using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the start does, as a new process would: fresh statics, a fresh engine, a fresh data folder.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A new folder for each test, so saved data never passes between tests. Dispose deletes it.
	/// </summary>
	protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "majormayhem-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		EngineHost.Reset();
		StaticState.Restore();
		// This comes after Restore, which puts static fields back. Its setter reloads PlayerPrefs,
		// so saved data is read from this test's folder.
		EngineHost.DataPath = dataFolder;
		FirstScene.Install();
	}

	protected void StartGame()
	{
		EngineHost.BuildScene(() => FirstScene.Build(0));
		// BuildScene runs Awake as it ends. These frames then run Start and the first Updates.
		EngineHost.RunFrames(2);
	}

	// Ends the run as the start does and starts the game again on the same data folder, as a second run of the program.
	protected void RestartGame()
	{
		EngineHost.Quit();
		EngineHost.Reset();
		StaticState.Restore();
		EngineHost.DataPath = dataFolder;
		FirstScene.Install();
		StartGame();
	}

	// The hero of the level last started.
	protected GameObject hero;

	// The game started and the level with that scene index loaded.
	protected void StartLevel(int index)
	{
		StartGame();
		LoadLevel(index);
		hero = GameObject.FindWithTag("Player");
	}

	// From now on each level is built by the start's scene code, then set up as the editor could set it, before any Awake.
	protected static void SetUpLevels(Action setUp)
	{
		// The set-up runs only for level scenes, and inside BuildScene, so before any Awake.
		EngineHost.SceneBuilder = index => { FirstScene.Build(index); if(index >= FirstScene.FirstLevelScene) setUp(); };
	}

	protected void LoadLevel(int index)
	{
		Application.LoadLevel(index);
		// The requested level is built at the end of the first frame. The second frame runs its
		// Start.
		EngineHost.RunFrames(2);
	}

	// A tap as the player makes it: pressed for a frame, then released.
	protected void Tap(Vector3 screenPosition)
	{
		Input.SetMouse(screenPosition, true);
		EngineHost.RunFrames(1);
		Input.SetMouse(screenPosition, false);
		// The release is held for two frames, so the game reads it and acts on it.
		EngineHost.RunFrames(2);
	}

	// A tap on the level's camera at a world point, as the player taps what he shoots.
	protected void Shoot(Vector3 worldPoint)
	{
		Tap(Camera.main.WorldToScreenPoint(worldPoint));
		// 15 frames is a quarter second at the default 1/60 s step.
		EngineHost.RunFrames(15);
	}

	// A tap on a button of an open menu once its transition is over (input waits for it), then time for the next.
	protected void TapButton(string parentName, string buttonName)
	{
		TapButton(GameObject.Find(parentName).transform.Find(buttonName).gameObject);
	}

	protected void TapButton(GameObject button)
	{
		EngineHost.RunSeconds(0.3f);
		Tap(FirstScene.ScreenPosition(button));
		EngineHost.RunSeconds(0.5f);
	}

	// From the title menu: Play, then the first level's button on level select; the hero of the level that loads.
	protected GameObject PlayFirstLevel()
	{
		TapButton("TitleMenu", "PlayButton");
		return LaunchFirstLevel();
	}

	protected GameObject LaunchFirstLevel()
	{
		Tap(FirstScene.ScreenPosition(GameObject.Find("LevelSelectMenu").GetComponentInChildren<LevelLauncher>().uiElement.gameObject));
		EngineHost.RunSeconds(3f);
		return GameObject.FindWithTag("Player");
	}

	// What physics sends when the hero's body enters a trigger.
	protected void Enter(string trigger)
	{
		GameObject.Find(trigger).SendMessage("OnTriggerEnter", GameObject.FindWithTag("Player").collider);
	}

	// The level played through: each enemy shot twice, then the chopper reached and time for what comes after.
	protected void ShootTheEnemiesAndReachTheChopper(float after = 8f)
	{
		foreach(string enemy in new string[] { "Charlie", "Captor1", "Captor2" })
		{
			Vector3 position = GameObject.Find(enemy).transform.position;
			Shoot(position);
			Shoot(position);
		}
		Enter("Chopper");
		EngineHost.RunSeconds(after);
	}

	// A tally button goes by way of the mini goals menu, whose Next carries on; then time for the scene to load.
	protected void TapTallyButton(string buttonName)
	{
		TapButton("ScoreTallyMenu", buttonName);
		EngineHost.RunSeconds(3f);
		TapButton("MiniGoalsMenu", "NextButton");
		EngineHost.RunSeconds(3f);
	}

	// What the game writes to the console (its Debug log) while the player does something.
	protected static string ConsoleOutputOf(Action play)
	{
		StringWriter console = new StringWriter();
		TextWriter previous = Console.Out;
		Console.SetOut(console);
		// Console.Out is put back even when play throws, so later output reaches the real console.
		try { play(); }
		finally { Console.SetOut(previous); }
		return console.ToString();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if(Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// The static fields of the game, the stand-ins and the start as a new process has them.
	static class StaticState
	{
		static List<KeyValuePair<FieldInfo, object>> initial;

		public static void Restore()
		{
			// The snapshot is taken once, on the first Restore in the process. Every later test
			// gets copies of those same values.
			if(initial == null)
			{
				initial = new List<KeyValuePair<FieldInfo, object>>();
				foreach(Assembly assembly in new Assembly[] { typeof(CRCCheckManager).Assembly, typeof(FirstScene).Assembly })
					foreach(Type type in assembly.GetTypes())
					{
						if(type.IsGenericTypeDefinition) continue;
						foreach(FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if(!field.IsLiteral && (!field.IsInitOnly || field.GetValue(null) is ICollection)) initial.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
					}
			}
			foreach(KeyValuePair<FieldInfo, object> pair in initial)
			{
				if(!pair.Key.IsInitOnly) pair.Key.SetValue(null, Copy(pair.Value));
				else if(!(pair.Value is Array))
				{
					// A readonly collection keeps its object: it is emptied and given back its first items.
					object current = pair.Key.GetValue(null);
					current.GetType().GetMethod("Clear").Invoke(current, null);
					Refill(current, pair.Value);
				}
			}
		}

		static object Copy(object value)
		{
			// This copy is shallow: the array or collection is new, but its items are the same
			// objects. Any other value, a non-generic collection included, is kept as the same
			// object.
			if(value is Array) return ((Array)value).Clone();
			if(value is ICollection && value.GetType().IsGenericType)
			{
				Type type = value.GetType();
				object copy = Activator.CreateInstance(type);
				Refill(copy, value);
				return copy;
			}
			return value;
		}

		static void Refill(object collection, object items)
		{
			Type type = collection.GetType();
			// Add is used first, then Enqueue for a queue, then Push for a stack.
			MethodInfo add = type.GetMethod("Add") ?? type.GetMethod("Enqueue") ?? type.GetMethod("Push");
			foreach(object item in (IEnumerable)items)
			{
				// Dictionary entries enumerate as KeyValuePair and go back in through Add(key,
				// value).
				if(item != null && item.GetType().IsGenericType && item.GetType().GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
					add.Invoke(collection, new object[] { item.GetType().GetProperty("Key").GetValue(item), item.GetType().GetProperty("Value").GetValue(item) });
				else add.Invoke(collection, new object[] { item });
			}
		}
	}
}
