/*
 * Shows a mini goal popup in the same way as the achievement popup, but with up to three
 * description lines, a grey icon and a background that changes when the medal stamp sound plays.
 * SetDescriptionPositions moves the description lines to fit how many of them hold text. Update
 * runs the two delayed sound timers, and the medal timer also switches the background to the
 * achievement's completed texture.
 */
using UnityEngine;

public class InGameMiniGoalNotificationUI : MonoBehaviour
{
	public TextMesh uiAchievementDescription1;
	public TextMesh uiAchievementDescription2;
	public TextMesh uiAchievementDescription3;
	public TextMesh uiAchievementCoins;
	public TextMesh uiAchievementCoinsReward;

	public Renderer uiAchievementIcon;
	public Renderer uiAchievementGreyIcon;
	public Renderer uiAchievementBackground;
	public Animation animationNode;
	public AudioClip coinRewardSound;
	public AudioClip medalStampSound;
	public AudioClip awardSound;
	public float coinRewardTime;
	public float medalStampTime;
	public Texture defaultBackground;
	private Texture completedBackground;
	private int defaultLayer;
	private int disabledLayer;
	private string animationName = string.Empty;
	private bool playCoinSound = false;
	private bool playMedalSound = false;
	private float coinSoundTimer = 0f;
	private float medalStampSoundTimer = 0f;
	private Vector3 originalDescription1Position = Vector3.zero;
	private Vector3 originalDescription2Position = Vector3.zero;
	private Vector3 originalDescription3Position = Vector3.zero;

	private void Awake()
	{
		defaultLayer = uiAchievementCoins.gameObject.layer;

		animationName = animationNode.clip.name;

		// The positions placed in the editor are stored once here so each popup can lay out its
		// lines from the same starting points.
		originalDescription1Position = uiAchievementDescription1.transform.localPosition;
		originalDescription2Position = uiAchievementDescription2.transform.localPosition;
		originalDescription3Position = uiAchievementDescription3.transform.localPosition;
	}

	//Position logic in contrast to the normal achievements
	private void SetDescriptionPositions()
	{
		// Lines go back to their stored positions first, so a shift made for an earlier popup does
		// not carry over into this one.
		uiAchievementDescription1.transform.localPosition = originalDescription1Position;
		uiAchievementDescription2.transform.localPosition = originalDescription2Position;
		uiAchievementDescription3.transform.localPosition = originalDescription3Position;

		// When line two is empty, line one moves to line two's height and keeps its own x and z.
		// This case is used even if line three has text.
		if (uiAchievementDescription2.text == string.Empty)
		{
			Vector3 newPosition = originalDescription1Position;
			newPosition.y = originalDescription2Position.y;
			uiAchievementDescription1.transform.localPosition = newPosition;
		}
		else
			if (uiAchievementDescription3.text == string.Empty)
			{
				// When exactly two lines have text, both move by half the gap between lines one
				// and two. For example, with line one at y 0 and line two at y -1, the gap is -1,
				// so the lines end up at -0.5 and -1.5.
				Vector3 description_difference = originalDescription2Position - originalDescription1Position;

				uiAchievementDescription1.transform.localPosition = originalDescription1Position + 0.5f * description_difference;
				uiAchievementDescription2.transform.localPosition = originalDescription2Position + 0.5f * description_difference;
			}
	}

	//Get time duration left of achievement on screen
	public float GetDisplayTimeLeft(int countLeft)
	{
		float timeLeft = 0f;

		AnimationState animationState = animationNode[animationName];

		if (animationState == null)
		{
			return 0f;
		}

		if (animationNode.isPlaying)
		{
			timeLeft += animationState.length - animationState.time;
		}

		// Each waiting popup counts as one full clip length, on top of what is left of the popup
		// now playing.
		timeLeft += countLeft * (animationState.length);

		return timeLeft;
	}

	public void ShowAchievementPopup(InGameAchievement achievement)
	{
		uiAchievementDescription1.text = achievement.description1;
		uiAchievementDescription2.text = achievement.description2;
		uiAchievementDescription3.text = achievement.description3;

		// The layout is run after all three texts are set, because it checks which lines are
		// empty.
		SetDescriptionPositions();

		// The completed background is only stored here. The popup opens with defaultBackground,
		// and Update swaps the texture in when the medal stamp sound plays.
		completedBackground = achievement.BackgroundTexture;
		uiAchievementGreyIcon.sharedMaterial.SetTexture("_MainTex", achievement.GreyIconTexture);
		uiAchievementIcon.sharedMaterial.SetTexture("_MainTex", achievement.IconTexture);
		uiAchievementBackground.sharedMaterial.SetTexture("_MainTex", defaultBackground);

		playMedalSound = true;
		medalStampSoundTimer = medalStampTime;

		//Only add the coin reward string if it wasn't awarded yet
		int coins = achievement.Coins;
		// Clearing the flag makes sure a coin reward is shown only once. Otherwise both coin texts
		// are moved to disabledLayer and no coin sound is scheduled.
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
				// The background change is tied to the stamp sound, so the goal looks completed at
				// the moment the stamp is heard.
				uiAchievementBackground.sharedMaterial.SetTexture("_MainTex", completedBackground);
			}
		}
	}
}
