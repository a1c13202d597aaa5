/*
 * Decides when to ask the player to rate the game and keeps that decision's state across runs in a
 * cloud save file. Awake registers Load for the "REVIEW" cloud sync event and runs Initialise,
 * which loads, counts the run and resets the rating state when the version changes.
 * CheckShouldPrompt gates the prompt on platform, state, elapsed hours, run count and levels
 * completed. The button handlers RateItNow, Rated, RemindMeLater and NeverPromptRateAgain update
 * rateState and save. Load and Save share a format of string tags, each followed by one value and
 * guarded by a CRC. The loaded flag blocks prompting, and Initialise's save, until the data is
 * known.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ReviewApp : MonoBehaviour
{
	private enum RateState
	{
		VersionNotYetRated,
		RatedThisVersion,
		RemindMeLater,
		NeverRemindMe
	}

	/// <summary>
	/// These are the record tags written before each value in the save file; Load matches tags by
	/// these exact strings, so changing one stops existing saves from matching.
	/// </summary>
	private const string ID_LAST_VERSION = "ID_LAST_VERSION";
	private const string ID_RATED_VERSIONS = "ID_RATED_VERSIONS";
	private const string ID_RATE_STATE = "ID_RATE_STATE";
	private const string ID_RATE_FIRST_HOUR = "ID_RATE_FIRST_HOUR";
	private const string ID_RATE_LAST_PROMPTED_HOUR = "ID_RATE_LAST_PROMPTED_HOUR";
	private const string ID_RATE_TOTAL_RUNS = "ID_RATE_TOTAL_RUNS";
	private const string ID_RATE_LEVELS_COMPLETED = "ID_RATE_LEVELS_COMPLETED";
	private const string ID_REVIEW_APP_END = "ID_REVIEW_APP_END";
	private const string saveFileName = "review.save";

	public UIMenu rateItMenu;
	private string lastVersion = "notSet";
	private List<string> ratedVersions = new List<string>( 10 );
	public UIMenuManager uiManager;
	public int minRunsToPrompt = 5;
	public float minHoursToPrompt = 71f;
	public int levelsPlayedThreshold = 30;
	public float hoursBetweenRatingReminder = 23f;

	private RateState rateState;
	/// <summary>
	/// Hours are counted from this fixed launchDate, so firstRanHour and lastPromptedHour hold
	/// hours since it, and 0 for firstRanHour means not yet recorded.
	/// </summary>
	private System.DateTime launchDate = new System.DateTime( 2011, 11, 11 );
	private float firstRanHour = 0f;
	private float lastPromptedHour = 0f;
	private int levelsCompletedSincePrompt = 0;
	private int totalRuns = 0;
	private bool testRate = false;

	private UIMenu returnMenu;

	private bool debugSave = false;
	private ulong loadedCRC = 0;
	/// <summary>
	/// Load sets this once data is read or known to be absent, and leaves it false while a cloud
	/// copy is still downloading.
	/// </summary>
	private bool loaded = false;

	void Awake() 
	{
		SaveGameManager.RegistrationHelper( ref SaveGameManager.onCloudSyncKeyValueEvent, "REVIEW", Load );

		Initialise();
	}

	void OnDestroy()
	{
		SaveGameManager.onCloudSyncKeyValueEvent[ "REVIEW" ] -= Load;
	}

	void Initialise() 
	{
		SaveGameManager.Trigger( Load, false );

		++totalRuns;

		// Only the first run sets this; later runs keep the loaded value.
		if( firstRanHour == 0f )
			firstRanHour = GetCurrentHour();
		
		string version = GetVersion();
		
		// A new version restarts the reminder clock and clears RemindMeLater or RatedThisVersion,
		// unless that version is already in ratedVersions; NeverRemindMe survives version changes.
		if( lastVersion != version ) {
			lastVersion = version;
			lastPromptedHour = GetCurrentHour();
			if( ratedVersions.Contains( version ) ) {
				rateState = RateState.RatedThisVersion;
			} else if( rateState == RateState.RemindMeLater || rateState == RateState.RatedThisVersion ) {
				rateState = RateState.VersionNotYetRated;
			}
		}
		// Saving waits until Load has run, so an unread cloud file is not replaced by these fresh
		// defaults.
		if( loaded )
			SaveGameManager.Trigger( Save, false );

		// testRate replaces all four thresholds with much smaller values.
		if( testRate ) {
			minRunsToPrompt = 3;
			levelsPlayedThreshold = 5;
			minHoursToPrompt = 0.05f;
			hoursBetweenRatingReminder = 0.05f;
		}
	}
	
	public void LevelCompleted() 
	{
		levelsCompletedSincePrompt++;
	}
	
	private float GetCurrentHour()
	{
		return ( float )( System.DateTime.Now - launchDate ).TotalHours;
	}
	
	private string GetVersion()
	{
		string version = string.Empty;
		if( Contents.content == Content.GreenLightBundle ) version = "1.0.0";
		return version;
	}
	
	private string GetRateURL()
	{
		string rateURL = string.Empty;
		if( Contents.content == Content.GreenLightBundle ) rateURL = "http://steamcommunity.com/sharedfiles/filedetails/?id=92569681";
		return rateURL;
	}

	public bool CheckShouldPrompt() 
	{
		if( !loaded )
			return false;
		if( Platforms.platform == Platform.Android || Platforms.platform == Platform.iOS || Contents.content == Content.GreenLightBundle ) {
			if( rateState == RateState.RatedThisVersion ) 
				return false;
			if( rateState == RateState.NeverRemindMe ) 
				return false;
			
			float time = GetCurrentHour();
			
			// The prompt is blocked if either too few hours have passed since the first run or
			// there have been too few runs, unless levels completed since the last prompt reach
			// levelsPlayedThreshold. Example with the defaults: after 10 hours and 8 runs, 12
			// levels returns false, while 30 levels continues.
			if( ( time - firstRanHour ) < minHoursToPrompt || totalRuns < minRunsToPrompt ) {
				if( ( levelsCompletedSincePrompt < levelsPlayedThreshold )  ) {
					return false;
				}
			}
			
			// After RemindMeLater, the prompt waits hoursBetweenRatingReminder since the last
			// prompt, and reaching the level threshold again bypasses the wait.
			if( rateState == RateState.RemindMeLater ) {
				if( ( time - lastPromptedHour ) < hoursBetweenRatingReminder && ( levelsCompletedSincePrompt < levelsPlayedThreshold ) ) {
					return false;
				}
			}
			
			// ShowRateItPrompt also resets lastPromptedHour and levelsCompletedSincePrompt,
			// restarting both counters.
			ShowRateItPrompt();
			
			return true;
		} else {
			return false;
		}
	}

	public void NeverPromptRateAgain()
	{
		rateState = RateState.NeverRemindMe;
		TriggerAnalyticsEvent( "Click", "Rate Never" );

		SaveGameManager.Trigger( Save, false );
	}
	
	public void Rated() 
	{
		rateState = RateState.RatedThisVersion;
		string version = GetVersion();
		if( !ratedVersions.Contains( version ) ) 
			ratedVersions.Add( version );

		SaveGameManager.Trigger( Save, false );
	}

	private void TriggerAnalyticsEvent( string eventName , string eventDetail )
	{
		string analyticsDetailString = string.Empty;

		// While a prompt is open, the detail reads "return menu - rate menu"; otherwise it is the
		// current menu's string.
		if( returnMenu != null && rateItMenu != null ) {
			analyticsDetailString = returnMenu.analyticsEventDetailString + " - " + rateItMenu.analyticsEventDetailString;
		} else {
			UIMenuManager uimm = UIMenuManager.GetInstance();
			if( uimm != null ) {
				UIMenu m = uimm.GetCurrentMenu();
				if( m != null ) {
					analyticsDetailString = m.analyticsEventDetailString;
				}
			}
		}

		AnalyticsManager.OnEventWithCustomParameter( eventName , string.Empty , eventDetail , analyticsDetailString );
	}
	
	public void RemindMeLater() 
	{
		lastPromptedHour = GetCurrentHour();
		rateState = RateState.RemindMeLater;
		TriggerAnalyticsEvent( "Click" , "Rate Remind" );

		SaveGameManager.Trigger( Save, false );
	}
	
	public void ShowRateItPrompt() 
	{
		if( Platforms.platform == Platform.Android || Platforms.platform == Platform.iOS || Contents.content == Content.GreenLightBundle ) {
			// The current menu is remembered so ReturnToMenu can go back to it after the player
			// answers.
			returnMenu = uiManager.GetCurrentMenu();
			lastPromptedHour = GetCurrentHour();
			levelsCompletedSincePrompt = 0;
			uiManager.TransitionToMenu( rateItMenu , UIMenuManager.TransitionType.Forward , UIMenuManager.StackOptions.Pop , UIMenuManager.TransitionOptions.TransitionBoth );
		}
	}

	public void ReturnToMenu()
	{
		if( returnMenu == null )
			return;

		uiManager.TransitionToMenu( returnMenu , UIMenuManager.TransitionType.Forward , UIMenuManager.StackOptions.Pop , UIMenuManager.TransitionOptions.TransitionBoth );
		// This is cleared so a second call does nothing.
		returnMenu = null;
	}
	
	public void RateItNow() 
	{
		string versionCached = GetVersion();
		string rateURLCached = GetRateURL();
		
		rateState = RateState.RatedThisVersion;

		// Other content has no URL or version, so nothing is opened or recorded, although the
		// state still becomes RatedThisVersion.
		if( !string.IsNullOrEmpty( rateURLCached ) ) {
			Application.OpenURL( rateURLCached );
		}

		if( !string.IsNullOrEmpty( versionCached ) ) {
			if( !ratedVersions.Contains( versionCached ) ) 
				ratedVersions.Add( versionCached );
		}

		TriggerAnalyticsEvent( "Click" , "Rate Now" );
		SaveGameManager.Trigger( Save, false );
	}
	
	public void Load( string playerID , string deviceID , bool playerIDAuthenticed ) 
	{
		if( debugSave )
			Debug.Log( "ReviewApp.Load(): Attempting Store load." );

		if( P31CloudFileHelper.FileReadyToRead( saveFileName , debugSave ) ) {
			try {
				loaded = true;

				if( debugSave )
					Debug.Log( "ReviewApp.Load(): Loading data..." );

				byte[] data = P31CloudFile.readAllBytes( saveFileName );
				MemoryStream ms = new MemoryStream( data );
				BinaryReader iStream = new BinaryReader( ms );

				ulong checkCRC = 0;
				// Parsing only happens when the CRC is valid and differs from loadedCRC, so a file
				// identical to the one last loaded is not reapplied.
				bool success = CRCCheckManager.CheckCRCValid( ref iStream , data , ref checkCRC );
				bool eof = false;

				if( success == true && loadedCRC != checkCRC ) {
					// ratedVersions is rebuilt from the file's repeated ID_RATED_VERSIONS records.
					ratedVersions.Clear();
					loadedCRC = checkCRC;

					while( !eof ) {
						string id = iStream.ReadString();

						switch( id ) {
							case ID_LAST_VERSION:
								lastVersion = iStream.ReadString();
								break;

							case ID_RATED_VERSIONS:
								ratedVersions.Add( iStream.ReadString() );
								break;

							case ID_RATE_STATE:
								string rateState = iStream.ReadString();
								this.rateState = ( RateState )System.Enum.Parse( typeof( RateState ) , rateState );
								break;

							case ID_RATE_FIRST_HOUR:
								firstRanHour = iStream.ReadSingle();
								break;

							case ID_RATE_LAST_PROMPTED_HOUR:
								lastPromptedHour = iStream.ReadSingle();
								break;

							case ID_RATE_TOTAL_RUNS:
								totalRuns = iStream.ReadInt32();
								break;

							case ID_RATE_LEVELS_COMPLETED:
								levelsCompletedSincePrompt = iStream.ReadInt32();
								break;

							case ID_REVIEW_APP_END:
							// Reading stops at the end tag or at an empty tag string.
							case "":
								eof = true;
								break;
						}
					}
				}
			} catch( System.Exception ) {
				// Any read error, including a rate state name that Enum.Parse rejects, is logged
				// and the REVIEW PlayerPrefs key is deleted; loaded stays true.
				Debug.Log( "failed to load, deleting key REVIEW" );
				PlayerPrefs.DeleteKey( "REVIEW" );
			}
		} else {
			// A file that exists only in the cloud leaves loaded false, so CheckShouldPrompt
			// returns false until Load runs again and finds the file ready.
			if( iCloudBinding.isiCloudAvailable() && iCloudBinding.documentStoreAvailable() && iCloudBinding.isFileInCloud( saveFileName ) ) {
				Debug.Log( "ReviewApp.Load(): wait for file to download." );
				// we are waiting for a cloud update.
				loaded = false;
			} else {
				if( debugSave )
					Debug.Log( "ReviewApp.Load(): No achevement data to load." );

				loaded = true;
			}
		}
    }
	
	public void Save( string playerID , string deviceID , bool playerIDAuthenticed ) 
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter oStream = new BinaryWriter( ms );

		// Each field is written as a tag followed by its value, and each rated version gets its
		// own tag; Load accepts the tags in any order.
		oStream.Write( ID_LAST_VERSION );
		oStream.Write( lastVersion );

		for( int iter = 0; iter < ratedVersions.Count; ++iter ) {
			oStream.Write( ID_RATED_VERSIONS );
			oStream.Write( ratedVersions[ iter ] );
		}

		oStream.Write( ID_RATE_STATE );
		oStream.Write( rateState.ToString() );

		oStream.Write( ID_RATE_FIRST_HOUR );
		oStream.Write( firstRanHour );

		oStream.Write( ID_RATE_LAST_PROMPTED_HOUR );
		oStream.Write( lastPromptedHour );

		oStream.Write( ID_RATE_TOTAL_RUNS );
		oStream.Write( totalRuns );

		oStream.Write( ID_RATE_LEVELS_COMPLETED );
		oStream.Write( levelsCompletedSincePrompt );

		oStream.Write( ID_REVIEW_APP_END );
		oStream.Write( levelsCompletedSincePrompt );

		byte[] data = ms.GetBuffer();
		// CRCData takes loadedCRC by reference, and Load compares later files against that value.
		byte[] mydata = CRCCheckManager.CRCData( data , ref loadedCRC );

		if( debugSave )
			Debug.Log( "ReviewApp.Save(): saving review app data to " + saveFileName );
		
		try {
			P31CloudFile.writeAllBytes( saveFileName , mydata );
		} catch( System.Exception e ) {
			Debug.LogError( this.GetType().ToString() + ".Save(): Error saving review app. " + e.Message );
		}
    }

	public void DeleteSaveData( string playerID , string deviceID , bool playerIDAuthenticed )
	{
		P31CloudFile.delete( saveFileName );
	}
}
