using UnityEngine;
using System.Collections;

// The rank bar on the mini goals menu: shows the player's rank and fills towards the next rank as mini goals add XP.
public class RankXPBar : MonoBehaviour
{
	public TextMesh rankText;
	// Its x scale follows the XP earned towards the next rank.
	public Transform fillBar;
	// How many ranks a second the bar fills.
	public float fillSpeed = 0.5f;

	// Set by InGameMiniGoalMenu when it makes the bar.
	[HideInInspector]
	public PromotionPopup promotionPopup;
	[HideInInspector]
	public RewardRoulette rewardRoulette;
	[HideInInspector]
	public Animation darkenAnimationNode;

	// The rank shown, with the fraction of the way to the next rank.
	private float displayedRank;
	private Vector3 fillBarScale;

	void Awake()
	{
		fillBarScale = fillBar.localScale;
	}

	void OnEnable()
	{
		displayedRank = GetRank();
		Display();
	}

	public IEnumerator FillBar()
	{
		float targetRank = GetRank();
		while (displayedRank < targetRank)
		{
			displayedRank = Mathf.MoveTowards(displayedRank, targetRank, fillSpeed * Time.deltaTime);
			Display();
			yield return null;
		}
	}

	private float GetRank()
	{
		int xp = 0;
		GameObject xpCounter = CachedUniqueTagObjectMap.GetObject("XPCounter");
		if (xpCounter != null)
		{
			xp = xpCounter.GetComponent<StatCounter>().Count;
		}

		return RankManager.GetCurrentRank() + (float)(xp % RankManager.xpPerRank) / RankManager.xpPerRank;
	}

	private void Display()
	{
		int rank = Mathf.FloorToInt(displayedRank);
		rankText.text = rank.ToString();

		Vector3 scale = fillBarScale;
		scale.x *= displayedRank - rank;
		fillBar.localScale = scale;
	}
}
