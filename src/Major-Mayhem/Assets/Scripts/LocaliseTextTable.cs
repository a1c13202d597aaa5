using UnityEngine;

// The table of localised texts that LeaderboardManager requires on its GameObject.
public class LocaliseTextTable : MonoBehaviour
{
}
