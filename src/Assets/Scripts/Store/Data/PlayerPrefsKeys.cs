/*
 * Holds the string keys under which settings and saved data live in PlayerPrefs, so every reader
 * and writer uses one spelling. Most saved sections pair a data key with a companion key ending in
 * _CRC. PlayerPrefs finds entries by exact string, so changing any value here leaves data saved
 * under the old key unreachable.
 */
using UnityEngine;

public class PlayerPrefsKeys
{
	//Save keys
	public const string REVIEW_APP_SAVE = "REVIEW";
	public const string SHOW_ONCE_POPUPS_SAVE = "SHOW_ONCE";
	
	//Store and wallet
	public const string STORE_AND_WALLET_SAVE = "STORE";
	/// <summary>
	/// Each _CRC key is a separate entry, so renaming a data key without its companion breaks the
	/// pairing.
	/// </summary>
	public const string STORE_AND_WALLET_SAVE_CRC = "STORE_CRC";
	
	//Wallet only
	public const string WALLET_SAVE = "WALLETE";
	public const string WALLET_SAVE_CRC = "WALLET_CRC";
	
	//Achievements
	public const string ACHIEVEMENT_SAVE = "ACHIEVEMENT";
	public const string ACHIEVEMENT_SAVE_CRC = "ACHIEVEMENT_CRC";
	
	//Mini Goals
	public const string MINI_GOAL_SAVE = "MINI_GOAL_SAVE";
	public const string MINI_GOAL_SAVE_CRC = "MINI_GOAL_SAVE_CRC";
	
	//STATISTICS
	public const string STATISTICS_SAVE = "STATISTICS";
	public const string STATISTICS_SAVE_CRC = "STATISTICS_CRC";
	
	public const string LEVEL_SCORES_SAVE = "LEVEL";
	public const string LEVEL_SCORES_SAVE_CRC = "LEVEL_CRC";
	
	public const string LEVEL_UNLOCKED_SAVE = "UNLOCKED";
	public const string LEVEL_UNLOCKED_SAVE_CRC = "UNLOCKED_CRC";
	
	/// <summary>
	/// Unlike its neighbours, this key has no _CRC companion.
	/// </summary>
	public const string LEVEL_SAVE_VERSION = "SAVE_VERSION";
	
	//LEGACY FILES PRESENT
	public const string LEGACY_FILES_DETECTED = "LEGACY";
	public const string LEGACY_FILES_DETECTED_CRC = "LEGACY_CRC";
	
	public const string ANDROID_HALF_RES = "HALF_RES";
	public const string ANDROID_NATIVE_RES_WIDTH = "NATIVE_RES_WIDTH";
	public const string ANDROID_NATIVE_RES_HEIGHT = "NATIVE_RES_HEIGHT";
	public const string ANDROID_FRAME_RATE_PROMPTED = "FRAME_RATE_PROMPTED";
	
	//Custom cursor and anti-aliasing - can't use the more centralized settings in xml due to specific needs
	public const string CUSTOM_CURSOR = "CURSOR";
	public const string ANTI_ALIASING = "ANTI_ALIASING";


	/// <summary>
	/// These values use mixed case, unlike the rest; PlayerPrefs keys are case-sensitive.
	/// </summary>
	public const string MUTE_MUSIC = "MuteMusic";
	public const string MUTE_ALL_SOUND = "MuteAllSound";
	public const string VOLUME = "Volume";
	
	public const string LAST_GAME_CENTER_PLAYER_IDENTIFIER = "loggedInPlayer";
}
