/*
 * Shows one achievement popup: it fills in the title and icon and, when the achievement still has
 * a coin reward waiting to be shown, the coin text, then plays the award sound and the popup
 * animation. Update then counts down two timers so the medal stamp sound and the coin sound play
 * at set delays after the popup starts. GetDisplayTimeLeft lets a caller estimate how long the
 * current popup and any waiting ones will stay on screen, using the clip length.
 */
using UnityEngine;

public class InGameAchievementNotificationUI : MonoBehaviour
{
	public TextMesh uiAchievementTitle;
	public TextMesh uiAchievementCoins;
	public TextMesh uiAchievementCoinsReward;
	public Renderer uiAchievementIcon;
	public Animation animationNode;
	public AudioClip coinRewardSound;
	public AudioClip medalStampSound;
	public AudioClip awardSound;
	public float coinRewardTime;
	public float medalStampTime;
	private int defaultLayer;
	private int disabledLayer;
	private string animationName = string.Empty;
	private bool playCoinSound = false;
	private bool playMedalSound = false;
	private float coinSoundTimer = 0f;
	private float medalStampSoundTimer = 0f;

	private void Awake()
	{
		// The coin text's starting layer is kept so a later popup that shows coins can move both
		// coin texts back onto it.
		defaultLayer = uiAchievementCoins.gameObject.layer;

		// The name of the node's default clip is cached so GetDisplayTimeLeft can look up that
		// clip's state.
		animationName = animationNode.clip.name;
	}

	//Get time duration left of achievement on screen
	public float GetDisplayTimeLeft(int countLeft)
	{
		float timeLeft = 0f;

		AnimationState animationState = animationNode[animationName];

		// With no state for the cached clip name there is no length to work from, so no time is
		// reported.
		if (animationState == null)
		{
			return 0f;
		}

		if (animationNode.isPlaying)
		{
			// Adds what is left of the popup now playing. For example, a 2s clip at 0.5s with
			// countLeft 3 gives 1.5 + 3 * 2 = 7.5s.
			timeLeft += animationState.length - animationState.time;
		}

		timeLeft += countLeft * (animationState.length);

		return timeLeft;
	}

	public void ShowAchievementPopup(InGameAchievement achievement)
	{
		uiAchievementTitle.text = achievement.displayTitle;

		// Setting the texture on sharedMaterial changes it for every renderer that uses that
		// material, not just this icon.
		uiAchievementIcon.sharedMaterial.SetTexture("_MainTex", achievement.IconTexture);

		playMedalSound = true;
		medalStampSoundTimer = medalStampTime;

		//Only add the coin reward string if it wasn't awarded yet
		int coins = achievement.Coins;
		// Clearing coinsJustAwarded means the coin line appears only once for a reward, even if
		// the same achievement is shown again.
		if (achievement.coinsJustAwarded && coins > 0)
		{
			//Consume coin
			achievement.coinsJustAwarded = false;

			uiAchievementCoins.text = "r" + coins;
			uiAchievementCoins.gameObject.layer = defaultLayer;
			uiAchievementCoinsReward.gameObject.layer = defaultLayer;

			playCoinSound = true;
			coinSoundTimer = coinRewardTime;
		}
		else
		{
			uiAchievementCoins.gameObject.layer = disabledLayer;
			uiAchievementCoinsReward.gameObject.layer = disabledLayer;
			playCoinSound = false;
		}
		audio.PlayOneShot(awardSound);
		animationNode.Play();
	}

	private void Update()
	{
		if (playCoinSound)
		{
			// The timers are reduced by DeltaRealtime.deltaRealtime, and each sound plays once on
			// the first frame its timer reaches zero or below.
			coinSoundTimer -= DeltaRealtime.deltaRealtime;
			if (coinSoundTimer <= 0)
			{
				audio.PlayOneShot(coinRewardSound);
				playCoinSound = false;
			}
		}
		if (playMedalSound)
		{
			medalStampSoundTimer -= DeltaRealtime.deltaRealtime;
			if (medalStampSoundTimer <= 0)
			{
				audio.PlayOneShot(medalStampSound);
				playMedalSound = false;
			}
		}
	}
}
