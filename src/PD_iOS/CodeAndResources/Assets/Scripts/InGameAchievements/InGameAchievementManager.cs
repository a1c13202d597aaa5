/*
 * Tracks the player's in-game achievements and mini goals from a single scene instance, found
 * through static methods that quietly do nothing or return null or defaults when no instance
 * exists. Game code queues reports and activations from anywhere, and Update applies them once
 * achievement data is valid, awarding coins, posting notifications and telling listeners. Start
 * collects the child achievements, sorts them by name, builds an id lookup and an event lookup,
 * and subscribes Save and Load to SaveGameManager events. Progress is written to and read from a
 * per-player cloud file as tagged records checked against a CRC, and PostLoad then rebuilds the
 * counters, XP and wallet awards from the loaded state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class InGameAchievementManager : MonoBehaviour
{
	/// <summary>
	/// The single live manager; only the first instance to wake claims it, and every static
	/// accessor reads through it.
	/// </summary>
	private static InGameAchievementManager inGameAchievementManageInstance = null;

	private static bool debugAchievements = false;
	
	public string achievementNotificationName = "Notifications";
	
	/// <summary>
	/// Category icon for an achievement, resolved by Resources path the first time it is asked for
	/// and cached after that.
	/// </summary>
	[Serializable]
	public class AchievementDisplayIcon
	{
		public InGameAchievement.AchievementCategory category;
		private Texture icon = null;
		private Material iconMaterial = null;
		public string iconAsset = string.Empty;
		
		public Texture Icon
		{
			get
			{
				// A failed load leaves the field null, so the next access tries the load again.
				if ( icon == null)
					icon = Resources.Load(iconAsset) as Texture;
				return icon;
			}
		}
		
		public Material IconMaterial
		{
			get
			{
				// The material path is the icon path with "Material" appended, so an iconAsset of
				// "Icons/Star" loads "Icons/StarMaterial".
				if ( iconMaterial == null)
					iconMaterial = Resources.Load(iconAsset + "Material") as Material;
				return iconMaterial;
			}
		}
	}
	
	/// <summary>
	/// Reward and display values for one difficulty tier, handed to every achievement of that
	/// difficulty in Start.
	/// </summary>
	[Serializable]
	public class AchievementDifficultySettings
	{
		public InGameAchievement.AchievementDifficulty difficulty;
		public AchievementDisplayIcon[] displayIcons;
		public AchievementDisplayIcon[] greyDisplayIcons;
		public int coins;
		public int miniCoins;
		public int miniGoalXP;
		public Texture backgroundTexture;

		public AchievementDifficultySettings( AchievementDisplayIcon[] _greyDisplayIcons, AchievementDisplayIcon[] _displayIcons, InGameAchievement.AchievementDifficulty _difficulty, int _coins, int _miniCoins, int _miniGoalXP, Texture _backgroundTexture )
		{
			greyDisplayIcons = _greyDisplayIcons;
			displayIcons = _displayIcons;
			difficulty = _difficulty;
			coins = _coins;
			miniCoins = _miniCoins;
			miniGoalXP = _miniGoalXP;
			backgroundTexture = _backgroundTexture;
		}
	}
	
	/// <summary>
	/// Queue of pending reports and activations, filled by the static methods and drained each
	/// frame by Update once data is valid.
	/// </summary>
	private List<AchievementReport> achievementReports = new List<AchievementReport>( 8 );
	private InGameAchievement[] achievements;
	/// <summary>
	/// Lookup by achievementID; when two achievements share an id, only the first in sorted order
	/// is stored.
	/// </summary>
	private Dictionary<string, InGameAchievement> achievementsMap;
	/// <summary>
	/// Lookup by event id: each achievement is listed under its own id and under the id of each of
	/// its piggyback achievements, so one report can drive several achievements.
	/// </summary>
	private Dictionary<string, List<InGameAchievement>> achievementsEventIDMap;
	
	private bool validAchievementData = false;
	public bool clearAchievementData = false;
	
	public AchievementDifficultySettings[] achievementDifficultySettings;
	
	/// <summary>
	/// Fallback used when there is no instance or no tier matches: Bronze, zero rewards and null
	/// icons and background.
	/// </summary>
	private static AchievementDifficultySettings defaultAchievementDifficultySettings = new AchievementDifficultySettings( null, null, InGameAchievement.AchievementDifficulty.Bronze, 0, 0, 0, null );
	
	/// <summary>
	/// Returns the first configured tier whose difficulty matches, or the Bronze default.
	/// </summary>
	private static AchievementDifficultySettings GetAchievementDifficultySettings( InGameAchievement.AchievementDifficulty _difficulty ) 
	{
		if ( inGameAchievementManageInstance == null )
			return defaultAchievementDifficultySettings;
			
		for ( int i = 0; i < inGameAchievementManageInstance.achievementDifficultySettings.Length; ++i )
		{
			if ( inGameAchievementManageInstance.achievementDifficultySettings[i].difficulty == _difficulty )
			{
				return inGameAchievementManageInstance.achievementDifficultySettings[i];
			}
		}
		return defaultAchievementDifficultySettings;
	}

	public static bool InstanceExists()
	{
		return inGameAchievementManageInstance != null;
	}

	public static InGameAchievementManager GetInstance()
	{
		return inGameAchievementManageInstance;
	}
	
	void AddToEventMap( string eventID, InGameAchievement achievement )
	{
		if ( !achievementsEventIDMap.ContainsKey( eventID ) )
		{
			achievementsEventIDMap.Add( eventID, new List<InGameAchievement>() );
		}
		achievementsEventIDMap[eventID].Add( achievement );
	}
	
	/// <summary>
	/// A second manager leaves the static reference alone and does not look up a notification
	/// manager.
	/// </summary>
	void Awake()
	{
		if ( inGameAchievementManageInstance == null )
		{
			inGameAchievementManageInstance = this;
			notificationManager = CachedUniqueTagObjectMap.GetObject( achievementNotificationName ).GetComponent<NotificationManager>();
			
			if ( debugAchievements && notificationManager == null )
				Debug.LogError("InGameAchievementManager: notificationManager == null");
		}
	}
	
	public void Start()
	{
		//Sort achievements. was getting occassional out of order achievements in the UI.
		achievements = GetComponentsInChildren<InGameAchievement>();
		List<InGameAchievement> sortedAchievements = new List<InGameAchievement>();
		sortedAchievements.AddRange( achievements );
		sortedAchievements.Sort( delegate( InGameAchievement achievement1, InGameAchievement achievement2 ) { return achievement1.name.CompareTo( achievement2.name ); } );
		achievements = sortedAchievements.ToArray();
		achievementsMap = new Dictionary<string, InGameAchievement>( sortedAchievements.Count );
		for ( int i = 0; i < achievements.Length; ++i )
		{
			// A duplicate id is logged and gets neither a map entry nor difficulty settings,
			// though it is still added to the event lookup below.
			if ( achievementsMap.ContainsKey( achievements[i].achievementID ) )
			{
				Debug.LogError("InGameAchievementManager: Two achievements have the same achievementID " + achievements[i].achievementID );
			}
			else
			{
				achievementsMap.Add( achievements[i].achievementID, achievements[i] );
				achievements[i].SetSettings( GetAchievementDifficultySettings( achievements[i].difficulty ) );
			}
		}
		
		achievementsEventIDMap = new Dictionary<string, List<InGameAchievement>>( sortedAchievements.Count );
		for ( int i = 0; i < achievements.Length; ++i )
		{
			// Iterates the sorted array, so achievements sharing an event id keep name order in
			// each event list.
			AddToEventMap( achievements[i].achievementID, achievements[i] );
			if ( achievements[i].piggybackAchievements != null )
			{
				for ( int j = 0; j < achievements[i].piggybackAchievements.Length; ++j )
				{
					AddToEventMap( achievements[i].piggybackAchievements[j].achievementID, achievements[i] );
				}
			}
		}
		
		// The mini goal manager is set up with the same sorted array that Save writes and PostLoad
		// walks.
		miniGoalManager.Initialise( achievements );

		// Changing the player picks the save file name, an authentication change triggers a load,
		// and ending a level, gaining rank or completing an achievement triggers a save.
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onPlayerIDChangedEvent, PlayerIDChanged );
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onAuthenticationChangedEvent, Load );
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onLevelEndedEvent, Save );
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onRankIncreasedEvent, Save );
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onAchievementCompletedEvent, Save );
	}
	
	void OnEnable()
	{
		PersistantGameCenterListener.AddListener( gameObject );
	}
	
	void OnDisable()
	{
		PersistantGameCenterListener.RemoveListener( gameObject );
	}
	
	private NotificationManager notificationManager = null;

	private GameObject[] achievementDataLoadedListeners = null;
	
	/// <summary>
	/// Replaces the whole set of extra objects that receive achievement data and completion
	/// messages; null disables them.
	/// </summary>
	public static void SetAchievementdataLoadedListeners( GameObject[] newListeners )
	{
		if ( inGameAchievementManageInstance == null )
			return;
		
		inGameAchievementManageInstance.achievementDataLoadedListeners = newListeners;
	}

	public static GameObject[] GetAchievementDataLoadedListeners()
	{
		if ( inGameAchievementManageInstance == null )
			return null;
		
		return inGameAchievementManageInstance.achievementDataLoadedListeners;
	}
	
	public InGameAchievementMiniGoalManager miniGoalManager;

	/// <summary>
	/// Calls Reset with the given type on every achievement not yet complete; completed ones are
	/// left untouched.
	/// </summary>
	public static void ResetType( InGameAchievement.CompletionType type )
	{
		if ( inGameAchievementManageInstance != null && inGameAchievementManageInstance.achievements != null )
		{
			for ( int i = 0; i < inGameAchievementManageInstance.achievements.Length; ++i )
			{
				InGameAchievement achievement = inGameAchievementManageInstance.achievements[i];
				if ( !achievement.IsComplete() )
				{
					achievement.Reset( type );
				}
			}
		}	
	}
	
	/// <summary>
	/// Looks the id up in the event lookup, so an incomplete achievement piggybacking on this id is
	/// reset along with the one that owns it.
	/// </summary>
	public static void ResetAchievement( string achievementID )
	{
		if ( inGameAchievementManageInstance == null || inGameAchievementManageInstance.achievementsEventIDMap == null )
			return;
		if ( inGameAchievementManageInstance.achievementsEventIDMap.ContainsKey( achievementID ) )
		{
			List<InGameAchievement> achievements = inGameAchievementManageInstance.achievementsEventIDMap[achievementID];
			for ( int i = 0; i < achievements.Count; ++i )
			{
				InGameAchievement achievement = achievements[i];
				if ( !achievement.IsComplete() )
				{
					achievement.Reset( true, false ); 
				}
			}
		}
			
	}
	
	private bool debugSave = false;
	
	/// <summary>
	/// Resets the in-memory achievements first, then has SaveGameManager run DeleteSaveData to
	/// remove the cloud file.
	/// </summary>
	public static void ResetAllClearSaveData()
	{
		if ( inGameAchievementManageInstance == null )
			return;
		
		inGameAchievementManageInstance.ClearAchievementData();
		
		SaveGameManager.Trigger( inGameAchievementManageInstance.DeleteSaveData, false );
	}
	
	/// <summary>
	/// Sets the reported flag on one achievement by id; unknown ids are ignored apart from debug
	/// logging.
	/// </summary>
	public static void SetAchievementReportSuccess( string id, bool success )
	{
		if ( debugAchievements )
			Debug.LogError( "InGameAchievementManager.SetAchievementReportSuccess(): id = " + id + " success = " + success );
			
		if ( inGameAchievementManageInstance == null ) 
		{
			if ( debugAchievements )
				Debug.LogError( "InGameAchievementManager.SetAchievementReportSuccess(): inGameAchievementManageInstance == null" );
			
			return;
		}
		if ( inGameAchievementManageInstance.achievementsMap.ContainsKey( id ) )
		{
			InGameAchievement achievement = inGameAchievementManageInstance.achievementsMap[id];
			achievement.HasBeenReported = success;
		}
		else
		{
			if ( debugAchievements )
				Debug.LogError( "InGameAchievementManager.SetAchievementReportSuccess(): achievementsMap does not contain key " + id );
		}
	}
	
	/// <summary>
	/// Only big achievements take progress here; for mini goals the call does nothing.
	/// </summary>
	public static void SetAchievementProgress( string id, float progression, bool completed )
	{
		if ( debugAchievements )
			Debug.LogError( "InGameAchievementManager.SetAchievementProgress(): id = " + id + " progression = " + progression + " completed = " + completed );
			
		if ( inGameAchievementManageInstance == null ) 
		{
			if ( debugAchievements )
				Debug.LogError( "InGameAchievementManager.SetAchievementProgress(): inGameAchievementManageInstance == null");
			
			return;
		}
		if ( inGameAchievementManageInstance.achievementsMap.ContainsKey( id ) )
		{
			InGameAchievement achievement = inGameAchievementManageInstance.achievementsMap[id];
			if ( achievement.achievementType == InGameAchievement.AchievementType.BigAchievement )
			{
				achievement.SetProgress( progression, completed );
			}
		}
		else
		{
			if ( debugAchievements )
				Debug.LogError( "InGameAchievementManager.SetAchievementProgress(): achievementsMap does not contain key " + id );
		}
	}
	
	public static void ReportAchievement( string id, int value )
	{
		ReportAchievement( id, (float)value );
	}
	
	/// <summary>
	/// Reports are only queued; they take effect in the next Update once achievement data is valid,
	/// so the effect is never immediate.
	/// </summary>
	public static void ReportAchievement( string id, float value )
	{
		if ( inGameAchievementManageInstance == null )
		{
			if ( debugAchievements )
				Debug.LogError( "InGameAchievementManager.ReportAchievement(): inGameAchievementManageInstance == null" );
			
			return;
		}
		if ( debugAchievements )
			Debug.Log( "InGameAchievementManager.ReportAchievement(): reporting id: " + id );
		
		inGameAchievementManageInstance.achievementReports.Add( new AchievementReport( AchievementReport.Type.Report, id, value ) );
	}
	
	public static void ActivateAchievement( string id )
	{
		if ( inGameAchievementManageInstance == null )
		{
			if ( debugAchievements )
				Debug.LogError( "InGameAchievementManager.ReportAchievement(): inGameAchievementManageInstance == null" );
			
			return;
		}
		
		// Activations go through the same queue so they run in order with reports queued before
		// and after them.
		inGameAchievementManageInstance.achievementReports.Add( new AchievementReport( AchievementReport.Type.Activate, id, 0f ) );
	}
	
	/// <summary>
	/// Applied from Update; an id missing from the map is ignored.
	/// </summary>
	public static void ProcessActivateAchievement( string id )
	{
		if ( inGameAchievementManageInstance == null ) 
		{
			return;
		}
		if ( inGameAchievementManageInstance.achievementsMap.ContainsKey( id ) )
		{
			InGameAchievement achievement = inGameAchievementManageInstance.achievementsMap[id];
			achievement.Activate();
		}
	}
	
	public static InGameAchievement SwapMiniGoal( InGameAchievement achievement )
	{
		if ( inGameAchievementManageInstance == null ) 
		{
			return null;
		}
		
		return inGameAchievementManageInstance.miniGoalManager.SwapGoal( achievement );
	}
	
	public static InGameAchievement[] GetActiveMiniGoals()
	{
		if ( inGameAchievementManageInstance == null ) 
		{
			return null;
		}
		
		return inGameAchievementManageInstance.miniGoalManager.GetActiveMiniGoals();
	}
	
	/// <summary>
	/// Running counts of completed big achievements and mini goals, rebuilt by PostLoad and fed to
	/// the "completionist" and "accomplished" reports.
	/// </summary>
	private int bigCompleted = 0;
	private int miniCompleted = 0;
	
	/// <summary>
	/// Applies one reported value to every achievement listed under the event id and returns true
	/// only if at least one became complete on this call.
	/// </summary>
	private bool ProcessAchievementReport( string eventID, float value )
	{
		bool reportedNotification = false;
		
		if ( debugAchievements )
			Debug.Log( "InGameAchievementManager.ProcessAchievementReport(): eventID = " + eventID + " value = " + value );
			
		if ( inGameAchievementManageInstance.achievementsEventIDMap.ContainsKey( eventID ) )
		{
			List<InGameAchievement> relatedAchievements = achievementsEventIDMap[ eventID ];
			for ( int i = 0; i < relatedAchievements.Count; ++i )
			{
				if ( debugAchievements )
					Debug.Log( "InGameAchievementManager.ProcessAchievementReport(): achievementsMap.ContainsKey( id )" );
				
				InGameAchievement achievement = relatedAchievements[i];
				string achievementID = achievement.achievementID;
				// Achievements that are already complete skip CheckComplete; a big one that has
				// not been reported is sent to the leaderboard again here.
				if ( achievement.IsComplete() )
				{
					if ( debugAchievements )
						Debug.Log( "InGameAchievementManager.ProcessAchievementReport(): achievement.IsComplete()" );
					
					if ( !achievement.HasBeenReported && achievement.achievementType == InGameAchievement.AchievementType.BigAchievement )
					{
						if ( debugAchievements )
							Debug.Log( "InGameAchievementManager.ProcessAchievementReport(): !achievement.HasBeenReported" );
						achievement.HasBeenReported = true;
						LeaderboardManager.ReportAchievement( achievementID, achievement.GetOnlineCompletionPercentage(), false );
					}
					continue;
				}
				
				bool complete = achievement.CheckComplete( value );
				if ( debugAchievements )
					Debug.Log( "InGameAchievementManager.ProcessAchievementReport(): complete = " + complete );
			
				if ( complete )
				{
					reportedNotification = true;
					achievement.HasBeenReported = true;
					if ( achievement.achievementType == InGameAchievement.AchievementType.BigAchievement )
					{
						// After a load with three big achievements complete, the next new
						// completion raises the count to 4 and queues a completionist report of 4.
						++bigCompleted;

						LeaderboardManager.ReportAchievement( achievementID, achievement.GetOnlineCompletionPercentage(), false );
					
						// Special case: Completionist tracking.
						ReportAchievement( "completionist", bigCompleted );
						AnalyticsManager.OnEventWithCustomParameter("Game_Event", string.Empty, "Achievement Complete", achievementID);
					}
					else
					{
						++miniCompleted;
						// Special case: Accomplished tracking.
						ReportAchievement( "accomplished", miniCompleted );
						AnalyticsManager.OnEventWithCustomParameter("Game_Event", string.Empty, "Objective Complete", achievementID);
					}
	
					// Wallet.ClaimedAward keyed on the achievement id keeps coins from being paid
					// twice for the same achievement.
					if ( !Wallet.ClaimedAward( achievementID ) )
					{
						Wallet.AwardCoins( achievementID, achievement.Coins );
						achievement.CoinsAwarded();
					}
					
					notificationManager.ShowNotification( achievement );
				}
			}
		}
		else
		{
			if ( debugAchievements )
				Debug.LogError("InGameAchievementManager.ProcessAchievementReport(): !achievementsEventIDMap.ContainsKey( id ). id: " + eventID );
		}
		
		return reportedNotification;
	}
	
	/// <summary>
	/// Has the same three parameters as Save and Load so it can be handed to
	/// SaveGameManager.Trigger; it deletes nothing unless the player is authenticated and a file
	/// name is set.
	/// </summary>
	public void DeleteSaveData( string playerID, string deviceID, bool playerIDAuthenticed )
	{
		if ( playerIDAuthenticed && authenticatedFileName != string.Empty )
		{
			P31CloudFile.delete( authenticatedFileName );
		}
	}
	
	/// <summary>
	/// Resets every achievement, then runs the same post-load steps as a real load so the counters,
	/// XP and mini goals match the cleared state.
	/// </summary>
	public void ClearAchievementData()
	{
		if ( achievements != null )
		{
			for ( int ii = 0; ii < achievements.Length; ++ii )
			{
				achievements[ii].Reset( true, true );
			}
			PostLoad();
			miniGoalManager.PostLoad( achievements );
			SendDataListenerMessage( "OnAchievementsReset" );
		}
	}
	
	public static InGameAchievement GetAchievement( string achievementID )
	{
		if ( inGameAchievementManageInstance == null )
			return null;
		
		if ( inGameAchievementManageInstance.achievementsMap.ContainsKey( achievementID ) )
		{
			return inGameAchievementManageInstance.achievementsMap[achievementID];
		}
		return null;
	}
	
	public static InGameAchievement[] GetAchievements()
	{
		if ( inGameAchievementManageInstance == null )
			return null;
		
		return inGameAchievementManageInstance.achievements;
	}
	
	/// <summary>
	/// Tags written before each record in the save file; Load reads a tag and then decides how to
	/// read what follows.
	/// </summary>
	private const string ID_ACHIEVEMENT_ID = "ID_ACHIEVEMENT_ID";
	private const string ID_MINI_GOAL_MANAGER = "ID_MINI_GOAL_MANAGER";
	private const string ID_ACHIEVEMENT_MANAGER_END = "ID_ACHIEVEMENT_MANAGER_END";
	
	private string saveFileNamePostFix = "achievements.save";
	private string authenticatedFileName = string.Empty;

	public void PlayerIDChanged( string newPlayerID, string oldPlayerID )
	{
		string oldFile = authenticatedFileName;
		// The file name is the player id plus the suffix, so a player id of "p1" gives
		// "p1achievements.save".
		authenticatedFileName = newPlayerID + saveFileNamePostFix;
		
		// Load is moved from the old file's cloud sync event to the new file's, so only the
		// current player's file triggers loads.
		if ( oldFile != string.Empty && SaveGameManager.onCloudSyncDocumentEvent.ContainsKey( oldFile ) )
		{
			SaveGameManager.onCloudSyncDocumentEvent[oldFile] -= Load;
		}
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onCloudSyncDocumentEvent, authenticatedFileName, Load );
	}
	
	void OnDestroy()
	{
		SaveGameManager.onPlayerIDChangedEvent -= PlayerIDChanged;
		SaveGameManager.onAuthenticationChangedEvent -= Load;
			
		if ( authenticatedFileName != string.Empty && SaveGameManager.onCloudSyncDocumentEvent.ContainsKey( authenticatedFileName ) )
		{
			SaveGameManager.onCloudSyncDocumentEvent[authenticatedFileName] -= Load;
		}
		
		SaveGameManager.onLevelEndedEvent -= Save;
		SaveGameManager.onRankIncreasedEvent -= Save;
		SaveGameManager.onAchievementCompletedEvent -= Save;
	}
	
	/// <summary>
	/// Writes the mini goal manager block, then for each achievement a tag, its id and its data,
	/// then the end tag. The bytes go through the CRC helper before being written to the cloud
	/// file.
	/// </summary>
	public void Save( string playerID, string deviceID, bool playerIDAuthenticed )
	{
		if ( !playerIDAuthenticed || authenticatedFileName == string.Empty )
			return;
	
		MemoryStream dataStream = new MemoryStream();
		BinaryWriter dataWriter = new BinaryWriter( dataStream );
		
		dataWriter.Write( ID_MINI_GOAL_MANAGER );
		miniGoalManager.Write( ref dataWriter );
		
		for ( int i = 0; i < achievements.Length; ++ i )
		{
			dataWriter.Write( ID_ACHIEVEMENT_ID );
			
			dataWriter.Write( achievements[i].achievementID );
			achievements[i].Write( ref dataWriter );
		}

		dataWriter.Write( ID_ACHIEVEMENT_MANAGER_END );
		
		byte[] toWrite = dataStream.GetBuffer();
		
		// Takes loadedCRC by reference; Load compares each file's CRC against that same field.
		byte[] hackPrevent = CRCCheckManager.CRCData( toWrite, ref loadedCRC );
		
		if ( debugSave )
			Debug.Log( "InGameAchievementManager.Save(): saving achievements data to " + authenticatedFileName );
		
		try
		{
			P31CloudFile.writeAllBytes( authenticatedFileName, hackPrevent);
		}
		catch ( System.Exception ex )
		{
			Debug.LogError( this.GetType().ToString() + ".Save(): Error saving achievements. " + ex.Message );
		}
	}
	
	private ulong loadedCRC = 0;
	
	/// <summary>
	/// Returns at once unless the player is authenticated and has a file name. Without a readable
	/// local file it either waits for a cloud download or marks the data valid, so queued reports
	/// can run against empty progress.
	/// </summary>
	public void Load( string playerID, string deviceID, bool playerIDAuthenticed )
	{
		if ( !playerIDAuthenticed || authenticatedFileName == string.Empty )
			return;
	
		if ( debugSave )
			Debug.Log( "InGameAchievementManager.Load(): Attempting achievements load." );
		
		bool fileExists = P31CloudFileHelper.FileReadyToRead( authenticatedFileName, debugSave );
		
		if ( fileExists )
		{
			// Marked valid before reading, so queued reports are processed even if the read below
			// fails.
			validAchievementData = true;
			
			try
			{
				if ( debugSave )
					Debug.Log( "InGameAchievementManager.Load(): Loading data..." );
	
				byte[] bytes = P31CloudFile.readAllBytes( authenticatedFileName );
	
				MemoryStream dataStream = new MemoryStream( bytes );
				BinaryReader dataReader = new BinaryReader( dataStream );
				
				ulong crc = 0;
				bool readCRCValid = CRCCheckManager.CheckCRCValid( ref dataReader, bytes, ref crc );
					
				// Data is applied only when the CRC is valid and differs from the last one seen,
				// so the same contents delivered twice are read only once.
				bool loadData = readCRCValid && loadedCRC != crc;
				
				if ( loadData )
				{
					loadedCRC = crc;
#region READ
		bool completed = false;
		while ( !completed )
		{
			// Records are read until the end tag or an empty string; a tag outside the switch
			// falls through and the loop reads another string.
			string readID = dataReader.ReadString();
			
			switch( readID )
			{
				case ID_MINI_GOAL_MANAGER:
					miniGoalManager.Read( ref dataReader );
					break;
					
				case ID_ACHIEVEMENT_ID:
					string achievementID = dataReader.ReadString();
					if ( achievementsMap.ContainsKey( achievementID ) )
					{
						InGameAchievement.Read( achievementsMap[ achievementID ], ref dataReader );
					}
					else
					{
						// Unknown ids still reach Read, with null as the target, rather than
						// skipping the call, since the loop expects the next string it reads to be
						// a tag.
						InGameAchievement.Read( null, ref dataReader );
					}
					break;
					
				case ID_ACHIEVEMENT_MANAGER_END:
				case "":
					completed = true;
					break;
			}
		}
#endregion
					// Counters, XP and wallet awards come from the newly loaded state before the
					// mini goals and online achievements are refreshed.
					PostLoad();
					miniGoalManager.PostLoad( achievements );
					LeaderboardManager.RetrieveOnlineAchievementsForPlayer();
					if ( debugSave )
						Debug.Log( "InGameAchievementManager.Load(): Data Read Successfully!" );
				}
				else
				{
					if ( loadedCRC == crc && debugSave )
						Debug.Log( "InGameAchievementManager.Load(): Hack crc check match. Data already loaded." );
					else if ( debugSave )
						Debug.Log( "InGameAchievementManager.Load(): CRC invalid for achievements data." );
				}
			}
			catch ( IOException e )
			{
				Debug.Log( "InGameAchievementManager.Load(): Something went wrong reading achievements data! " + e.Message );
			}
			// Listeners hear OnAchievementDataLoaded whenever a file was present, even when the
			// CRC check skipped the data or an IOException stopped the read.
			SendDataLoadedMessage();
		}
		else
		{
			// validAchievementData stays false while the file is still downloading, so reports
			// wait in the queue until the sync event calls Load again.
			if ( iCloudBinding.isiCloudAvailable() && iCloudBinding.documentStoreAvailable() && iCloudBinding.isFileInCloud( authenticatedFileName ) )
			{
				Debug.Log( "InGameAchievementManager.Load(): wait for file to download." );
			}
			else
			{
				if ( debugSave )
					Debug.Log( "InGameAchievementManager.Load(): No achevement data to load." );
				
				validAchievementData = true;
			}
			return;
		}
	}
	
	/// <summary>
	/// Recomputes the state derived from completed achievements without resetting any of them. The
	/// XP counter is set to the sum of XPGain over completed mini goals.
	/// </summary>
	public void PostLoad()
	{
		if ( achievements == null )
			return;
		
		GameObject xpCounter = CachedUniqueTagObjectMap.GetObject("XPCounter");
		
		StatCounter xp = null;
		
		if ( xpCounter != null )
		{
			xp = xpCounter.GetComponent<StatCounter>();
			xp.Count = 0;
		}
		
		// Counters start at zero and rise by one per completed achievement, queueing a report at
		// each step, so three completed mini goals queue accomplished 1, 2 and 3.
		miniCompleted = 0;
		bigCompleted = 0;
		
		//Do not reset. Save reset will handle resets, or reset all will be hit. We need to be able to load in locked (but once complete) achievements.
    	for ( int i = 0; i < achievements.Length; ++i )
     	{
			bool saveWallet = false;
			if ( achievements[i].IsComplete() )
			{
				if ( achievements[i].achievementType == InGameAchievement.AchievementType.MiniGoal )
				{
					++miniCompleted;
					ReportAchievement( "accomplished", miniCompleted );
					
					if ( xp != null )
						xp.Count += achievements[i].XPGain;
				}
				// Special case: Completionist tracking.
				else
				{
					++bigCompleted;
					ReportAchievement( "completionist", bigCompleted );
				}
				
				// Coins for a completed achievement whose award was never claimed are paid here
				// without the default save, and the wallet is saved straight after each such
				// award.
				if ( !Wallet.ClaimedAward( achievements[i].achievementID ) )
				{
					saveWallet = true;
					Wallet.AwardCoins( achievements[i].achievementID, achievements[i].Coins, false );
				}
			}
			if ( saveWallet )
			{
				Wallet.SaveWallet();
			}
		}
	}
	
	public void SendDataLoadedMessage()
	{
		SendDataListenerMessage( "OnAchievementDataLoaded" );
	}
	
	
	/// <summary>
	/// The message goes to this object's own components first, then to each registered listener
	/// that is non-null and active; none of them has to handle it.
	/// </summary>
	private void SendDataListenerMessage( string message )
	{
		SendMessage( message, SendMessageOptions.DontRequireReceiver );
		
		if ( achievementDataLoadedListeners != null )
		{
			for ( int i = 0; i < achievementDataLoadedListeners.Length; ++i )
			{
				GameObject listener = achievementDataLoadedListeners[i];
				if ( listener != null && listener.active )
				{
					listener.SendMessage( message, SendMessageOptions.DontRequireReceiver );
				}
			}
		}
	}
	
	/// <summary>
	/// One queued request: an id, a value for reports, and the kind of action to take.
	/// </summary>
	private struct AchievementReport
	{
		public enum Type
		{
			Report,
			Activate,
			Reset,
		}
		
		public string id;
		public float value;
		public Type type;
		
		public AchievementReport( Type _type, string newId, float newValue )
		{
			id = newId;
			value = newValue;
			type = _type;
		}
	}
	
	void Update ()
	{
		// Setting the inspector flag in the editor clears progress and the save file once, then
		// resets the flag.
		if ( clearAchievementData && Application.isEditor )
		{
			ClearAchievementData();

			SaveGameManager.Trigger( DeleteSaveData, false );
			clearAchievementData = false;
		}

		// Until a load succeeds or finds no file, reports keep piling up in the queue rather than
		// being dropped.
		if ( validAchievementData )
		{
			bool someAchievementReportedNotification = false;
		
			for ( int i = 0; i < achievementReports.Count; ++i )
			{
				if ( debugAchievements )
					Debug.Log( "ProcessAchievementReport: " + achievementReports[i].id );
			
				switch( achievementReports[i].type )
				{
					case AchievementReport.Type.Report:
						bool reportedNotification = ProcessAchievementReport( achievementReports[i].id, achievementReports[i].value );
			
						// We want to know if ANY achievement reported a notification so we can save all the completed ones.
						if ( reportedNotification )
							someAchievementReportedNotification = reportedNotification;
						break;
					
					case AchievementReport.Type.Activate:
						ProcessActivateAchievement( achievementReports[i].id );
						break;
				}
			}
			
			// Everything queued this frame, including reports added while the loop ran, is handled
			// before the queue is cleared.
			achievementReports.Clear();
		
			if ( someAchievementReportedNotification )
			{
				// A single save and a single OnAchievementCompleted message cover every completion
				// in the frame.
				SaveGameManager.Trigger( SaveGameManager.onAchievementCompletedEvent, false );
				SendDataListenerMessage( "OnAchievementCompleted" );
			}
		}
	}
	
	/// <summary>
	/// Message handler that reruns PostLoad so wallet awards and counters are applied again once
	/// store data has loaded.
	/// </summary>
	public void OnStoreDataLoaded()
	{
		PostLoad();
	}
}
