using UnityEngine;

// The level's accuracy (tag "AccuracyCounter", with the StatCounter ScoreTally reads in accuracy scoring):
// hits per shot in percent. PlayerShooting counts the shots; Shootable and Explosion count the hits. Unless
// enableOver100PercentAccuracy, a blast or a shotgun blast counts one hit at most and the percentage stops at 100.
// Each shot and hit also adds to the player's total shots and hits (the StatisticsManager's counters).
public class AccuracyCounter : MonoBehaviour, UISpawner.PostLoadMessage
{
	public bool enableOver100PercentAccuracy = false;
	public StatCounter accuracyCounter;
	public StatCounter totalShotsCounter;
	public StatCounter totalHitsCounter;

	private int shots = 0;
	private int hits = 0;

	void Awake()
	{
		if (accuracyCounter == null)
		{
			accuracyCounter = GetComponent<StatCounter>();
		}
		UISpawner.RegisterPostLoadMessageObject(this);
	}

	void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}

	// A new level starts counting again
	public void OnPostLoad()
	{
		shots = 0;
		hits = 0;
		UpdateAccuracy();
	}

	public void AddShot()
	{
		shots++;
		totalShotsCounter.Count++;
		UpdateAccuracy();
	}

	public void AddHit()
	{
		hits++;
		totalHitsCounter.Count++;
		UpdateAccuracy();
	}

	private void UpdateAccuracy()
	{
		int accuracy = 0;
		if (shots > 0)
		{
			accuracy = (hits * 100) / shots;
		}
		if (!enableOver100PercentAccuracy)
		{
			accuracy = Mathf.Min(accuracy, 100);
		}
		accuracyCounter.Count = accuracy;
	}
}
