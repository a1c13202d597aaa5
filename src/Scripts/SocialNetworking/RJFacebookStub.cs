// The game's stand-in for Facebook: the player is logged in at once, and a post is written to the Debug log and published.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Implements RJFacebookPlatform by answering every call synchronously. Login sets the flag before
/// returning, so the manager's wait loop sees a valid session at once and forwards in the same
/// frame.
/// </summary>
public class RJFacebookStub : RJFacebookPlatform
{
	private RJFacebookManager facebookManager = null;
    private bool loggedIn = false;
    /// <summary>
    /// Incremented before use, so the first post id is 1 and each later post gets a new one.
    /// </summary>
    private int postCount = 0;

	public RJFacebookStub(RJFacebookManager _manager, string appID)
    {
        this.facebookManager = _manager;
    }
	
	public void ShowLoginDialog()
    {
        this.loggedIn = true;
        facebookManager.OnFacebookLoggedIn();
    }

    public void ShowLoginDialog(string[] permissions)
    {
        this.loggedIn = true;
        facebookManager.OnFacebookLoggedIn();
    }

    public void ShowLoginDialog(string[] permissions, string url)
    {
        this.loggedIn = true;
        facebookManager.OnFacebookLoggedIn();
    }

    public bool IsSessionValid()
    {
        return loggedIn;
    }

    public string GetSessionToken()
    {
        return string.Empty;
    }
	
	public void ExtendAccessToken()
    {
		
	}

	public void Logout()
    {
        // Clearing the flag makes the next post request show the login dialog again, and the
        // manager's logged-out callback stops its pending coroutines.
        this.loggedIn = false;
        facebookManager.OnFacebookLoggedOut();
	}

	public void ShowPostMessageDialog()
    {
        // Fires only the parameterless completion callback, so no reward or achievement follows
        // from this path.
        facebookManager.OnFacebookPostCompleted();
    }
	
	public void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
    {
        facebookManager.OnFacebookPostCompleted();
        Debug.Log(GetType().Name + ": post \"" + caption + "\" " + link);
        // Reports a URL containing post_id=, which the manager treats as published.
        facebookManager.OnFacebookPostCompletedWithURL("fbconnect://success?post_id=" + (++postCount));
    }
	
    public void ShowDialog(string dialogType, Dictionary<string,string> parameters)
    {
        this.facebookManager.OnFacebookPostCompleted();
    }

    public void RestRequest(string restMethod, string httpMethod, Dictionary<string, string> parametersDic)
    {
        
    }

    public void OnEnable()
    {
        
    }

    public void OnDisable()
    {
        
    }
}
