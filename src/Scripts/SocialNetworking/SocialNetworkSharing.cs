/*
 * Both share paths build one caption with GetScoreMessage and pass the network's manager a flag
 * that is true while that network's reward is still unpaid. A tweet takes two calls:
 * BeginScoreTweet stores the text, and PostScoreTweet sends whatever was stored last, so Begin
 * must come first. The login toggles are refreshed at Start and whenever either Update method is
 * called.
 */
using UnityEngine;

// Lives on the UIMenuManager object: shares scores through RJFacebookManager and RJTwitterManager,
// pays each network's coin reward once per share session and keeps the login toggles up to date.
public class SocialNetworkSharing : MonoBehaviour
{
	public int facebookCoinReward = 10;
	public int twitterCoinReward = 10;

	// "{0}" is the score, "{1}" the level name, "{2}" the game mode name.
	public string scoreMessage = "I just scored {0} on {1} ({2}) in Major Mayhem!";

	public string facebookLink = "http://social.example/pages/game";
	public string facebookLinkName = "Major Mayhem";
	public string facebookLinkToImage = string.Empty;

	public UIMenu tweetMessageMenu;
	public TextMesh tweetMessageText;

	// State 0 shows logged in, state 1 logged out.
	public UIToggle[] facebookLoginToggles;
	public UIToggle[] twitterLoginToggles;

	private bool facebookCoinsAwarded = false;
	private bool twitterCoinsAwarded = false;
	private string tweetMessage = string.Empty;

	void Start()
	{
		UpdateFacebookLoginToggle();
		UpdateTwitterLoginToggle();
	}

	public void ResetCoinRewards()
	{
		facebookCoinsAwarded = false;
		twitterCoinsAwarded = false;
	}

	public void ShareScoreOnFacebook(int score, GameModes gameMode, int levelIndex)
	{
		string caption = GetScoreMessage(score, gameMode, levelIndex);
		// The last argument is true while facebookCoinsAwarded is false, so the manager is told
		// whether this share can still earn coins.
		RJFacebookManager.ShowPostMessageDialogWithOptions(facebookLink, facebookLinkName, facebookLinkToImage, caption, !facebookCoinsAwarded);
	}

	public void BeginScoreTweet(int score, GameModes gameMode, int levelIndex)
	{
		tweetMessage = GetScoreMessage(score, gameMode, levelIndex);
		if (tweetMessageText != null)
		{
			tweetMessageText.text = tweetMessage;
		}
		RJTwitterManager.BeginTweet(tweetMessageMenu, tweetMessage, string.Empty, !twitterCoinsAwarded);
	}

	// The send button of the tweet message menu.
	public void PostScoreTweet()
	{
		RJTwitterManager.PostUpdate(tweetMessage);
	}

	public void AwardFacebookCoins()
	{
		// Only the first award after ResetCoinRewards, or since the component started, adds the
		// coins and saves the wallet; later calls return here.
		if (facebookCoinsAwarded)
		{
			return;
		}
		facebookCoinsAwarded = true;
		Wallet.AddCoins(facebookCoinReward);
		Wallet.SaveWallet();
	}

	public void AwardTwitterCoins()
	{
		if (twitterCoinsAwarded)
		{
			return;
		}
		twitterCoinsAwarded = true;
		Wallet.AddCoins(twitterCoinReward);
		Wallet.SaveWallet();
	}

	public void UpdateFacebookLoginToggle()
	{
		SetToggleStates(facebookLoginToggles, RJFacebookManager.IsSessionValid());
	}

	public void UpdateTwitterLoginToggle()
	{
		SetToggleStates(twitterLoginToggles, RJTwitterManager.IsLoggedIn());
	}

	private void SetToggleStates(UIToggle[] toggles, bool loggedIn)
	{
		if (toggles == null)
		{
			return;
		}

		for (int i = 0; i < toggles.Length; i++)
		{
			toggles[i].QuietlySetToggleState(loggedIn ? 0 : 1);
		}
	}

	private string GetScoreMessage(int score, GameModes gameMode, int levelIndex)
	{
		string levelName = PersistantLevelDataManager.GetInstance().GetFullLevelName(levelIndex);
		return string.Format(scoreMessage, score, levelName, GameModeManager.GetModeName(gameMode));
	}
}
