using UnityEngine;

// The level scenes' bosses, set pieces, tutorials, sounds and music cues, and the effects that no other part holds.
public static partial class LevelScene
{
	static void BuildSetPieces(int sceneIndex)
	{
	}
}
