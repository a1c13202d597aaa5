/*
 * Gives the rest of the game static calls into one Facebook platform object, which the Facebook
 * property creates on first use. The first instance to Awake is stored statically, and every
 * static call returns early, false or an empty string when none exists. Posting, dialog and REST
 * calls stop any running coroutine, then start one that shows the login dialog if needed and waits
 * frame by frame for a valid session before forwarding. The platform calls back into the public
 * On… methods, which settle a pending share reward, report the share achievement and refresh the
 * login toggle on SocialNetworkSharing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Facebook manager is used to handle the different possible facebook login implementations (iOS/Android/WebPlayer)
/// </summary>
public class RJFacebookManager : MonoBehaviour {
	
    private RJFacebookPlatform facebookInstance = null;
    /// <summary>
    /// Set only by the first Awake; later instances leave it unchanged.
    /// </summary>
    private static RJFacebookManager facebookManager = null;
    private SocialNetworkSharing socialNetworSharing = null;
    /// <summary>
    /// Set just before a post with options is forwarded and cleared on every outcome, so a reward
    /// applies to that post only.
    /// </summary>
    private bool rewardOnComplete = false;

    /// <summary>
    /// Any access creates the platform on first use, so callers here never see it null.
    /// </summary>
    private RJFacebookPlatform Facebook
    {
        get {
            if (facebookInstance == null) {
                InitialiseFacebook ();
            }
            return facebookInstance;
        }
    }
    
	public static void ShowLoginDialog ()
    {
        if (facebookManager == null)
        {
            return;
        }
        facebookManager.Facebook.ShowLoginDialog();
    }

    public static void ShowLoginDialog(string[] permissions)
    {
        if (facebookManager == null)
        {
            return;
        }
        facebookManager.Facebook.ShowLoginDialog(permissions);
    }

    public static bool IsSessionValid()
    {
		
        if (facebookManager == null)
        {
            return false;
        }
        return facebookManager.Facebook.IsSessionValid();
    }
	
	public static string GetSessionToken()
    {
        if (facebookManager == null)
        {
            return string.Empty;
        }
        return facebookManager.Facebook.GetSessionToken();
    }
	
	public static void ExtendAccessToken(){
        if (facebookManager == null)
        {
            return;
        }
		facebookManager.Facebook.ExtendAccessToken();
	}

	public static void Logout ()
	{
        if (facebookManager == null)
        {
            return;
        }
		facebookManager.Facebook.Logout();
	}

	public static void ShowPostMessageDialog()
    {
        if (facebookManager == null)
        {
            return;
        }
        // Stopping all coroutines first means only the latest request is left waiting for login.
        facebookManager.StopAllCoroutines();
        facebookManager.StartCoroutine(facebookManager.ShowPostMessageDialogRoutine());
    }
	
	IEnumerator ShowPostMessageDialogRoutine ()
    {
		if (!this.Facebook.IsSessionValid ()) {
			this.Facebook.ShowLoginDialog ();
		}

		// Polls once per frame with no timeout; the login-failed and logged-out callbacks stop
		// this coroutine.
		while (!this.Facebook.IsSessionValid ()) {
			yield return null;
		}

        facebookManager.Facebook.ShowPostMessageDialog();
	}
	
	public static void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
    {
        RJFacebookManager.ShowPostMessageDialogWithOptions(link, linkName, linkToImage, caption, false);
    }

    public static void ShowPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption, bool reward)
    {
        if (facebookManager == null)
        {
            return;
        }
        facebookManager.StopAllCoroutines();
        facebookManager.StartCoroutine(facebookManager.ShowPostMessageDialogWithOptionsRoutine(link, linkName, linkToImage, caption, reward));
    }
	
	IEnumerator ShowPostMessageDialogWithOptionsRoutine (string link, string linkName, string linkToImage, string caption, bool reward) 
    {
		if (!this.Facebook.IsSessionValid ()) {
			this.Facebook.ShowLoginDialog ();
		}

		while (!this.Facebook.IsSessionValid ()) {
			yield return null;
		}

        // Recorded only after login succeeds, so a post abandoned at login carries no reward.
        facebookManager.rewardOnComplete = reward;
		facebookManager.Facebook.ShowPostMessageDialogWithOptions(link, linkName, linkToImage, caption);
	}
	
    public static void ShowDialog(string dialogType, Dictionary<string,string> parameters)
    {
        if (facebookManager == null)
        {
            return;
        }
        facebookManager.StopAllCoroutines();
        facebookManager.StartCoroutine(facebookManager.ShowDialogRoutine(dialogType, parameters));
    }

    IEnumerator ShowDialogRoutine(string dialogType, Dictionary<string, string> parameters)
    {
        if (!this.Facebook.IsSessionValid())
        {
            this.Facebook.ShowLoginDialog();
        }

        while (!this.Facebook.IsSessionValid())
        {
            yield return null;
        }

        facebookManager.Facebook.ShowDialog(dialogType, parameters);
    }

    public static void RestRequest(string restMethod, string httpMethod, Dictionary<string,string> parameters)
    {
        if (facebookManager == null)
        {
            return;
        }
        facebookManager.StopAllCoroutines();
        facebookManager.StartCoroutine(facebookManager.RestRequestRoutine(restMethod, httpMethod, parameters));
    }

    IEnumerator RestRequestRoutine(string restMethod, string httpMethod, Dictionary<string, string> parameters)
    {
        if (!this.Facebook.IsSessionValid())
        {
            this.Facebook.ShowLoginDialog();
        }

        while (!this.Facebook.IsSessionValid())
        {
            yield return null;
        }

        facebookManager.Facebook.RestRequest(restMethod, httpMethod, parameters);
    }

    public static void Initialise()
    {
        if (facebookManager != null)
        {
            facebookManager.InitialiseFacebook();
        }
    }

    void Awake ()
    {
        if (facebookManager == null)
        {
            facebookManager = this;
        }
    }

    void Start()
    {
        // Requires UIMenuManager to exist by Start; the callbacks below use this reference.
        socialNetworSharing = UIMenuManager.GetInstance().GetComponent<SocialNetworkSharing>();
    }
    
    public void OnEnable ()
    {
		// Forwards only when the platform already exists; it is not created here.
		if (facebookInstance != null) {
			facebookInstance.OnEnable ();
		}
	}

	public void OnDisable ()
    {
        if (facebookManager != null)
        {
            // Ends any coroutine still waiting for login.
            facebookManager.StopAllCoroutines();
        }
		
		if (facebookInstance != null) {
			facebookInstance.OnDisable ();
		}
	}
	
	void InitialiseFacebook ()
    {
        // In the editor, a new stub with an empty app id replaces any existing one, and its
        // OnEnable is not called.
        if (Application.isEditor)
        {
            facebookInstance = new RJFacebookStub(this,string.Empty);
            return;
        }

        string appId = "YOUR_FACEBOOK_APP_ID";
        // Outside the editor, an existing platform is kept and only re-enabled.
        if (facebookInstance == null)
        {
            facebookInstance = new RJFacebookStub(this, appId);
        }

        facebookInstance.OnEnable();
	}

    public void OnFacebookPostCompleted ()
    {
    }

    /// <summary>
    /// On platforms that support it, OnFacebookPostCompleted gives us a callback with the url that the
    /// message was posted to. Publishing the message will generate a post_id, others will be have a blank value;
    /// </summary>
    public void OnFacebookPostCompletedWithURL(string url)
    {
        bool published = url.Contains("post_id=");
        if (published)
        {
            PostPublished();
        }
        else
        {
            PostCanceled();
        }
    }

    void PostCanceled()
    {
        rewardOnComplete = false;
    }

    void PostPublished()
    {
        // Coins are awarded only when the pending post was requested with reward set, but the
        // share achievement is reported for every published post.
        if (rewardOnComplete)
        {
            socialNetworSharing.AwardFacebookCoins();
        }
        InGameAchievementManager.ReportAchievement("share", 1);
        rewardOnComplete = false;
    }

    public void OnFacebookPostNotCompleted ()
    {
		// Also abandons any request still waiting for login.
		facebookManager.StopAllCoroutines();
        rewardOnComplete = false;
	}
		
    public void OnFacebookLoggedIn ()
    {
        // Only refreshes the toggle; routines waiting for login notice the valid session by
        // polling.
        socialNetworSharing.UpdateFacebookLoginToggle();
	}
	
	public void OnFacebookLoggedFailed (string error)
    {
		facebookManager.StopAllCoroutines();
        socialNetworSharing.UpdateFacebookLoginToggle();
	}
	
	public void OnFacebookLoggedOut ()
    {
		facebookManager.StopAllCoroutines();
        socialNetworSharing.UpdateFacebookLoginToggle();
	}
}
