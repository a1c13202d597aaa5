/*
 * Gives static access to one RJTwitterPlatform owned by a single scene instance, which registers
 * itself in Awake. Static calls do nothing when no instance exists, and most requests also require
 * IsLoggedIn. In BeginTweet, a user who is not logged in has the menu, text, image path and reward
 * flag cached while the platform is initialised or the login dialog is shown. The platform's
 * OnInitialised or OnTwitterLoggedIn callback then replays BeginTweet with the cached data. Once
 * logged in, BeginTweet pushes the tweet message menu. On success, coins are granted once per
 * reward request and a "share" achievement is reported.
 */
using UnityEngine;
using System.Collections.Generic;

public class RJTwitterManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to run Awake. Later instances never replace it, so static calls
    /// always go to that first one.
    /// </summary>
    private static RJTwitterManager twitterManager = null;

    private RJTwitterPlatform twitterInstance = null;

    /// <summary>
    /// Reading this when no platform exists calls InitialiseTwitter, so any path that touches it
    /// creates the platform on demand.
    /// </summary>
    private RJTwitterPlatform Twitter
    {
        get
        {
            if (twitterInstance == null)
            {
                InitialiseTwitter();
            }
            return twitterInstance;
        }
    }

    private SocialNetworkSharing socialNetworSharing = null;
    private UIMenuManager uiMenuManager = null;

    private bool rewardOnComplete = false;
    private UIMenu tweetMessageMenu = null;
    /// <summary>
    /// Set while a tweet waits for login, so OnInitialised or OnTwitterLoggedIn can resume it.
    /// </summary>
    private bool beginTweetWhenLoggedIn = false;
    /// <summary>
    /// Only OnInitialised sets this. Creating a platform in InitialiseTwitter does not, so
    /// IsLoggedIn stays false until the platform reports back.
    /// </summary>
    private bool initialised = false;
    private bool debugLogging = false;

    private string tweetMessage = string.Empty;
    private string imagePath = string.Empty;

    public static void BeginTweet(UIMenu _tweetMessageMenu, string tweetMessage, string imagePath, bool coinsReward)
    {
        if (twitterManager == null)
        {
            return;
        }

        //Reset cached Tweet message data
        twitterManager.ResetTweetMessageCache();

        if (!RJTwitterManager.IsLoggedIn())
        {
            twitterManager.beginTweetWhenLoggedIn = true;

            //Cache tweet message data for after this log in session
            twitterManager.tweetMessageMenu = _tweetMessageMenu;
            twitterManager.tweetMessage = tweetMessage;
            twitterManager.imagePath = imagePath;
            twitterManager.rewardOnComplete = coinsReward;
            
            // Before initialisation, Initialise is called, and OnInitialised then shows the login
            // dialog because beginTweetWhenLoggedIn is set.
            if (!twitterManager.initialised)
            {
                RJTwitterManager.Initialise();
            }
            else
            {
                twitterManager.Twitter.ShowLoginDialog();
            }
        }
        else
        {
            // Once logged in, only the reward flag and menu are stored and the menu is shown at
            // once.
            twitterManager.rewardOnComplete = coinsReward;
            twitterManager.tweetMessageMenu = _tweetMessageMenu;
            twitterManager.ShowTweetMessageMenu();
        }
    }

	public static bool IsLoggedIn()
    {
		if (twitterManager == null)
        {
			return false;
		}

        // Checked before touching Twitter, whose getter would otherwise create a platform just to
        // answer this query.
        if (!twitterManager.initialised)
        {
            return false;
        }

		return twitterManager.Twitter.IsLoggedIn();
	}

	public static void ShowLoginDialog()
    {
        if (twitterManager == null)
        {
            return;
        }

        // There is no initialised check here, so this call can create the platform through the
        // Twitter getter.
        twitterManager.Twitter.ShowLoginDialog();
	}
	
	public static void Logout()
    {
        if (twitterManager == null)
        {
            return;
        }

        if (!twitterManager.initialised)
        {
            return;
        }

        twitterManager.Twitter.Logout();
	}

	public static string GetUsername()
    {
        if (twitterManager == null)
        {
            return string.Empty;
        }

		if (IsLoggedIn()) {
			return twitterManager.Twitter.GetUsername();
		} else {
			return string.Empty;
		}
	}
	
	public static void PostUpdate(string update)
    {
        if (twitterManager == null)
        {
            return;
        }

        if (IsLoggedIn())
        {
            twitterManager.Twitter.PostUpdate(update);
		}
	}
	
	public static void PostUpdateWithImage(string update, byte[] image)
    {
        if (twitterManager == null)
        {
            return;
        }

        if (IsLoggedIn())
        {
            // This wrapper always passes an empty string as the third argument.
            twitterManager.Twitter.PostUpdateWithImage(update, image, string.Empty);
		}
	}
	
	public static void GetHomeTimeline()
    {
        if (twitterManager == null)
        {
            return;
        }

        if (IsLoggedIn())
        {
            twitterManager.Twitter.GetHomeTimeline();
		}
	}
	
	public static void GetFollowers()
    {
        if (twitterManager == null)
        {
            return;
        }

        if (IsLoggedIn()) 
        {
            twitterManager.Twitter.GetFollowers();
		}
	}
	
	public static void PerformRequest(string methodType, string path, Dictionary<string,string> parameters)
    {
        if (twitterManager == null)
        {
            return;
        }

        if (IsLoggedIn())
        {
            twitterManager.Twitter.PerformRequest(methodType, path, parameters);	
		}
	}

    public static void Initialise()
    {
        if (twitterManager != null)
        {
            twitterManager.InitialiseTwitter();
        }
    }

	public void Awake()
    {
        if (twitterManager == null)
        {
		    twitterManager = this;
        }
	}

    public void Start()
    {
        uiMenuManager = UIMenuManager.GetInstance();
        socialNetworSharing = uiMenuManager.GetComponent<SocialNetworkSharing>();
    }

    public void OnEnable()
    {
		// Forwards enable and disable to the platform only after one exists.
		if (twitterInstance != null) {
			twitterInstance.OnEnable ();
		}
	}
	
	public void OnDisable()
    {
		if (twitterInstance != null) {
			twitterInstance.OnDisable ();
		}
	}

	public void InitialiseTwitter()
    {
        // In the editor, each call builds a new platform with empty keys and returns before
        // OnEnable. Outside the editor, an existing platform is kept and re-enabled.
        if (Application.isEditor)
        {
            this.twitterInstance = new RJTwitterStub(this, string.Empty, string.Empty);
            return;
        }

        string key1 = "YOUR_TWITTER_CONSUMER_KEY";
        string key2 = "YOUR_TWITTER_CONSUMER_SECRET";
        if (twitterInstance == null)
        {
            this.twitterInstance = new RJTwitterStub(this, key1, key2);
        }
		twitterInstance.OnEnable ();
	}

	public void OnTwitterLoggedIn (string username)
    {
        socialNetworSharing.UpdateTwitterLoginToggle();

        // The cached values are passed as arguments before BeginTweet clears the cache, so they
        // survive the reset.
        if (beginTweetWhenLoggedIn)
        {
            beginTweetWhenLoggedIn = false;
            RJTwitterManager.BeginTweet(this.tweetMessageMenu, tweetMessage, imagePath, rewardOnComplete);
        }
	}
	
	public void OnTwitterLoggedOut ()
    {
        socialNetworSharing.UpdateTwitterLoginToggle();
	}
	
	public void OnLoginFailed (string error)
    {
        if (debugLogging)
        {
		    Debug.Log ("TwitterManager.LoginFailed " + error);
        }
        // Drops the waiting tweet so a later login does not open the menu for it.
        ResetTweetMessageCache();
	}
	
	private void ResetTweetMessageCache()
    {
        rewardOnComplete = false;
        beginTweetWhenLoggedIn = false;
        tweetMessageMenu = null;
        tweetMessage = string.Empty;
        imagePath = string.Empty;
    }
	
	public void OnPostSuccessful ()
    {
        // Coins are granted once, and clearing the flag means a second success grants nothing
        // more. The achievement is reported on every success.
        if(rewardOnComplete)
        {
            socialNetworSharing.AwardTwitterCoins();
            rewardOnComplete = false;
        }

        InGameAchievementManager.ReportAchievement("share", 1);
    }
	
	public void OnPostFailed ()
    {
        if (debugLogging)
        {
		    Debug.Log ("TwitterManager.OnPostFailed ");
        }
        // Clearing the reward means a later success does not pay for this failed post.
        rewardOnComplete = false;
	}
	
	public void OnRequestSucceeded (object response)
    {
        // Generic requests get the same reward handling as OnPostSuccessful.
        if(rewardOnComplete)
        {
            socialNetworSharing.AwardTwitterCoins();
            rewardOnComplete = false;
        }
        InGameAchievementManager.ReportAchievement("share", 1);
	}
	
	public void OnRequestFailed (string error)
    {
        if (debugLogging)
        {
		    Debug.Log ("TwitterManager.RequestFailedEvent " + error);
        }
	}

    public void OnInitialised(RJTwitterPlatform _twitterInstance)
    {
        // Replaces whatever InitialiseTwitter created with the platform passed in.
        this.twitterInstance = _twitterInstance;
		initialised = true;

		if (beginTweetWhenLoggedIn)
        {
			// If login is still needed, the flag stays set so that OnTwitterLoggedIn resumes the
			// tweet.
			if (!RJTwitterManager.IsLoggedIn())
            {
				twitterManager.Twitter.ShowLoginDialog();
			}
            else
            {
				beginTweetWhenLoggedIn = false;
				RJTwitterManager.BeginTweet(this.tweetMessageMenu, tweetMessage, imagePath, rewardOnComplete);
			}
		}
    }

    private void ShowTweetMessageMenu()
    {
        uiMenuManager.TransitionToMenu(tweetMessageMenu, UIMenuManager.TransitionType.Forward, 
                                        UIMenuManager.StackOptions.Push, UIMenuManager.TransitionOptions.TransitionBoth);
        // Cleared after the transition, so a later BeginTweet must supply its menu again.
        this.tweetMessageMenu = null;
    }
}
