using UnityEngine;

// The popup that announces a new rank on the mini goals menu; InGameMiniGoalMenu hands it to the RankXPBar.
public class PromotionPopup : MonoBehaviour
{
}
