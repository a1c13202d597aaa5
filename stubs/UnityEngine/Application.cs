// Stand-in for UnityEngine's Application and Debug: scene loading goes through EngineHost, the log goes to the console.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// This is fixed at LinuxPlayer on any machine, unlike Unity, which reports the platform it
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get { return loadedLevel < EngineHost.SceneNames.Length ? EngineHost.SceneNames[loadedLevel] : ""; } }
		public static int levelCount { get { return EngineHost.SceneNames.Length; } }
		public static string persistentDataPath { get { return EngineHost.DataPath; } }
		public static string dataPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

		public static void LoadLevel(int index)
		{
			if(index < 0 || index >= levelCount) { Debug.LogError("Level " + index + " couldn't be loaded: it is not in the build settings."); return; }
			EngineHost.RequestLevel(index);
		}
		public static void LoadLevel(string name)
		{
			int index = Array.IndexOf(EngineHost.SceneNames, name);
			if(index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded: it is not in the build settings.");
			else EngineHost.RequestLevel(index);
		}
		/// <summary>
		/// This only logs the address; Unity would open it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { EngineHost.RequestQuit(); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message)
		{
			// Each error is also kept in EngineHost.Errors, which Unity's LogError does not do.
			EngineHost.Errors.Add(Convert.ToString(message));
			Console.WriteLine("Error: " + message);
		}
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { LogError(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void Break() { }
	}
}
