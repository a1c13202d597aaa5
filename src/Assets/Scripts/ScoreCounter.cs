using UnityEngine;

// The HUD score counter (tag "ScoreCounter"). The score itself is counted by a StatCounter.
public class ScoreCounter : MonoBehaviour
{
	public StatCounter scoreCounter;

	void Awake()
	{
		if (scoreCounter == null)
		{
			scoreCounter = GetComponent<StatCounter>();
		}
	}

	public void ResetScore()
	{
		scoreCounter.Count = 0;
	}
}
