/*
 * Builds the custom parameter dictionaries sent with analytics calls and reports mission events.
 * Both dictionaries are static and filled lazily on first use. Each getter overwrites its keys and
 * returns the same shared instance, so a later call changes a dictionary returned earlier.
 * ReportMissionEvent turns a condition into an event name and detail, builds the mission name, and
 * sends them with mode and equipment parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsHelper {

	public enum Condition { Start, Restart, Retry, Failed, Continued, Accomplished };
	
	static Dictionary<string, string> customParameters = new Dictionary<string, string>(4);

	static Dictionary<string, string> storeItemParameters = new Dictionary<string, string>(3);

	/// <summary>
	/// Set once InitialiseParameters has run, so the keys are added only once.
	/// </summary>
	static bool initialised = false;

	static void InitialiseParameters(){
		if (initialised){
			return;
		}
		
		initialised = true;
		
		customParameters.Add("bgo_custom3", string.Empty);
		customParameters.Add("bgo_custom4", string.Empty);
		customParameters.Add("bgo_custom5", string.Empty);
		customParameters.Add("bgo_custom6", string.Empty);
		customParameters.Add("bgo_custom7", string.Empty);
		
		storeItemParameters.Add("bgo_costcur", string.Empty);
		storeItemParameters.Add("bgo_section", string.Empty);
		storeItemParameters.Add("bgo_campaign", string.Empty);
	}

	public static string GetFullMissionName(int sceneIndex, GameModes gameMode) {
		PersistantLevelDataManager levelManager = PersistantLevelDataManager.GetInstance();
		if (levelManager == null) {
			return string.Empty;
		}

		if (sceneIndex < levelManager.firstLevelSceneIndex){
			// Scenes before the first level report the enum name with its underscore, unlike
			// AnalyticsGamePhase strings.
			return AnalyticsGamePhase.GamePhase.Main_Screens.ToString();
		}

		string chapterName = levelManager.GetChapterNameByLevelIndex(sceneIndex);
		
		string levelName = levelManager.GetFullLevelName(sceneIndex);
		
		string fullMissionName = chapterName + " " + levelName;
		
		// Timebomb drops the chapter name, so the mission name is the level name alone.
		if (gameMode == GameModes.Timebomb){
			fullMissionName = levelName;
		}

		if (gameMode == GameModes.Arcade) {
			// The level index is incremented for arcade mode at the end of the level.
			// We need to add one to get the actual level index of the arcade level being displayed.
			fullMissionName = "Level " + (GameModeManager.GetLevelCount() + 1).ToString();
		}
		
		return fullMissionName;
	}

	public static void ReportMissionEvent(int sceneIndex, Condition condition){

		GameModes gameMode = GameModeManager.GetGameMode();
		string modeName = GameModeManager.GetModeName(gameMode);
		string eventValue = string.Empty;
		// For example, Failed gives "Mission Failed".
		string eventDetail = "Mission " + condition.ToString();
		string eventName = "Error: Event Name Not Set";
		
		// Start, Restart and Retry share Game_Start, Failed and Accomplished share Game_Complete,
		// and Continued gives Game_Event.
		switch (condition){
			case Condition.Start:
			case Condition.Restart:
			case Condition.Retry:	
				eventName = "Game_Start";
				break;
			case Condition.Failed:
			case Condition.Accomplished:
				eventName = "Game_Complete";
				break;
			case Condition.Continued:
				eventName = "Game_Event";
				break;
		}

		
		string missionName = GetFullMissionName(sceneIndex, gameMode);

		
		// Clearing does not lose keys, because GetCustomParameters writes all five back through
		// the indexer.
		customParameters.Clear();
		customParameters = GetCustomParameters(modeName, missionName, true);
		
		AnalyticsManager.OnEventWithCustomParameters(eventName, eventValue, eventDetail, customParameters);
	}
	
	public static Dictionary<string, string> GetCustomParameters(string customParameter1, string customParameter2, bool includeEquippedItems){
		if(!initialised){
			InitialiseParameters();
		}
		
		if (customParameter1 != string.Empty){
			customParameters["bgo_custom3"] = customParameter1;
		}
		else{
			customParameters["bgo_custom3"] = string.Empty;
		}
		
		if (customParameter2 != string.Empty){
			customParameters["bgo_custom4"] = customParameter2;
		}
		else{
			customParameters["bgo_custom4"] = string.Empty;
		}
		
		if (includeEquippedItems){
			// Assumes an item is equipped in each of the three slots, since each result is
			// dereferenced.
			customParameters["bgo_custom5"] = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Weapon).GetAnalyticsEventDetailString();
			customParameters["bgo_custom6"] = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Helmet).GetAnalyticsEventDetailString();
			customParameters["bgo_custom7"] = Equipment.GetEquippedEquipment(Equipment.EquipmentType.Kevlar).GetAnalyticsEventDetailString();
		}
		else{
			customParameters["bgo_custom5"] = string.Empty;
			customParameters["bgo_custom6"] = string.Empty;
			customParameters["bgo_custom7"] = string.Empty;
		}
		
		return customParameters;
	}
	
	/// <summary>
	/// Same as the three-argument form with includeEquippedItems false: the equipment slots are
	/// always blanked.
	/// </summary>
	public static Dictionary<string, string> GetCustomParameters(string customParameter1, string customParameter2){
		if(!initialised){
			InitialiseParameters();
		}
		
		if (customParameter1 != string.Empty){
			customParameters["bgo_custom3"] = customParameter1;
		}
		else{
			customParameters["bgo_custom3"] = string.Empty;
		}
		
		if (customParameter2 != string.Empty){
			customParameters["bgo_custom4"] = customParameter2;
		}
		else{
			customParameters["bgo_custom4"] = string.Empty;
		}
		
		customParameters["bgo_custom5"] = string.Empty;
		customParameters["bgo_custom6"] = string.Empty;
		customParameters["bgo_custom7"] = string.Empty;
		
		return customParameters;
	}
	
	//Store Item Custom Parameters
	public static Dictionary<string, string> GetCustomStoreItemParameters (string currency, string category, string section){
		if(!initialised){
			InitialiseParameters();
		}
		
		// Note the mapping: category goes to bgo_campaign and section goes to bgo_section.
		storeItemParameters["bgo_costcur"] = currency;
		
		storeItemParameters["bgo_campaign"] = category;
		
		storeItemParameters["bgo_section"] = section;
		
		
		return storeItemParameters;
	}
}
