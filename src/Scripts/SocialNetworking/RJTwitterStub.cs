// The game's stand-in for Twitter: the player is logged in at once, and a tweet is written to the Debug log and posted.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements RJTwitterPlatform with immediate answers. Login and plain posting succeed
/// synchronously, and the other requests return without calling back.
/// </summary>
public class RJTwitterStub : RJTwitterPlatform {
	
	private RJTwitterManager twitterManager;
	bool loggedIn = false;
	
	public RJTwitterStub (RJTwitterManager _manager, string key1, string key2){
		this.twitterManager = _manager;
		// The manager is told of this platform from inside the constructor, before the caller
		// receives the object.
		this.twitterManager.OnInitialised(this);
	}
	
	public bool IsLoggedIn(){
		return loggedIn;
	}
	
	public void ShowLoginDialog(){
		loggedIn = true;
		// Reports "stub" as the name here, while GetUsername returns an empty string.
		this.twitterManager.OnTwitterLoggedIn("stub");
	}
	
	public void Logout(){
		loggedIn = false;
		this.twitterManager.OnTwitterLoggedOut();
	}
	
	public string GetUsername(){
		return string.Empty;
	}
	
	public void PostUpdate(string update){
		Debug.Log(GetType().Name + ": tweet \"" + update + "\"");
		// Success is reported straight after logging, whatever the login state.
		this.twitterManager.OnPostSuccessful();
	}
	public void PostUpdateWithImage(string update, byte[] image, string imagePath){}
	public void GetHomeTimeline(){}
	public void GetFollowers(){}
	
	public void PerformRequest(string methodType, string path,Dictionary<string,string> parameters){
	}

    /// <summary>
    /// Both checks report false, and ShowTweetComposer does nothing.
    /// </summary>
    public bool IsTweetSheetSupported()
    {
        return false;
    }

    public bool CanUserTweet()
    {
        return false;
    }

    public void ShowTweetComposer(string update, string imagePath)
    {
        
    }

    public void OnEnable()
    {
        
    }

    public void OnDisable()
    {
        
    }
}
