using UnityEngine;

// The reward roulette of a promotion on the mini goals menu; InGameMiniGoalMenu hands it to the RankXPBar.
public class RewardRoulette : MonoBehaviour
{
}
