using UnityEngine;

// A whole-number statistic (score, body count, rank XP, shots, hits) shown on a HUD TextMesh or FastDigits.
// StatisticsManager saves the counters given a statID in statistics.save.
public class StatCounter : MonoBehaviour 
{
	public TextMesh hudElement;
	public FastDigits fastDigits;
	
	public string statName = string.Empty;
	public StatisticsManager.StatID statID = StatisticsManager.StatID.None;
	
	private int count;
	
	void Awake () 
	{
		SetHudText();
	}
	
	private void SetHudText()
	{
		if (hudElement != null)
			hudElement.text = count.ToString();
		if (fastDigits)
			fastDigits.SetDigits(count);
	}
	
	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
			SetHudText();
		}
	}
}
