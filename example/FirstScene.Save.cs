using UnityEngine;

public static partial class FirstScene
{
	static void BuildSaveSystem()
	{
	}
}
