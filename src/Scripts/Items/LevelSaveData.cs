/*
 * Keeps one level's unlock flag and a high score per game mode, and reads and writes them as
 * tagged records. The score arrays are sized by GameModeManager.GameModesCount and indexed by the
 * GameModes value cast to int. Each write ends with ID_LEVEL_END so that Read knows where the
 * level's data stops.
 */
using System;
using System.IO;
using UnityEngine;

// The player's save data of one level: unlocked (kept in unlocked.save) and a high score per game mode (kept in <playerID>scores.save).
public class LevelSaveData
{
	private const string ID_UNLOCKED = "ID_UNLOCKED";
	private const string ID_HIGHSCORE = "ID_HIGHSCORE";
	private const string ID_LEVEL_END = "ID_LEVEL_END";

	public int sceneIndex;
	public string levelID = string.Empty;
	public bool unlocked;

	private int[] highscores = new int[GameModeManager.GameModesCount];
	/// <summary>
	/// Tells a stored score of 0 apart from no score at all; WriteScores writes only the modes
	/// marked here.
	/// </summary>
	private bool[] highscoresSet = new bool[GameModeManager.GameModesCount];

	public void Initialise(int sceneIndex, string levelID, bool unlocked)
	{
		this.sceneIndex = sceneIndex;
		this.levelID = levelID;
		this.unlocked = unlocked;

		// Clears the scores so that a reused object keeps none from another level.
		for (int i = 0; i < highscores.Length; i++)
		{
			highscores[i] = 0;
			highscoresSet[i] = false;
		}
	}

	public int GetHighscore(GameModes gameMode)
	{
		return highscores[(int)gameMode];
	}

	public bool GetHighscoreSet(GameModes gameMode)
	{
		return highscoresSet[(int)gameMode];
	}

	public void SetHighscore(int score, GameModes gameMode)
	{
		highscores[(int)gameMode] = score;
		highscoresSet[(int)gameMode] = true;
	}

	public void WriteUnlocked(ref BinaryWriter writer)
	{
		writer.Write(ID_UNLOCKED);
		writer.Write(unlocked);
		writer.Write(ID_LEVEL_END);
	}

	public void WriteScores(ref BinaryWriter writer)
	{
		for (int i = 0; i < highscores.Length; i++)
		{
			if (highscoresSet[i])
			{
				writer.Write(ID_HIGHSCORE);
				// The mode is stored by name and read back with Enum.Parse, so reordering
				// GameModes does not shift old saves.
				writer.Write(((GameModes)i).ToString());
				writer.Write(highscores[i]);
			}
		}
		writer.Write(ID_LEVEL_END);
	}

	// Reads what WriteUnlocked or WriteScores wrote, up to and including ID_LEVEL_END.
	public static void Read(LevelSaveData levelSaveData, ref BinaryReader reader)
	{
		while (true)
		{
			string readID = reader.ReadString();
			switch (readID)
			{
			case ID_UNLOCKED:
				bool unlocked = reader.ReadBoolean();
				// With a null target the values are still read, so the record is skipped and the
				// reader stays in step.
				if (levelSaveData != null)
				{
					levelSaveData.unlocked = unlocked;
				}
				break;
			case ID_HIGHSCORE:
				GameModes gameMode = (GameModes)Enum.Parse(typeof(GameModes), reader.ReadString());
				int score = reader.ReadInt32();
				if (levelSaveData != null)
				{
					levelSaveData.SetHighscore(score, gameMode);
				}
				break;
			case ID_LEVEL_END:
			case "":
				return;
			}
		}
	}
}
