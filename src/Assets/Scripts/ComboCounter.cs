using UnityEngine;

// Counts a combo of hits (tag "ComboCounter"): each hit adds its damage and sends OnAddCombo(count) on this object;
// the combo ends when no hit comes within timeOut seconds (real time, times the time-out speed that hero time lowers),
// or when a Health finishes or kills it.
// Each hit scores pointsPerHit per point of damage; every comboPerMultiplier of combo raises the multiplier (OnAddMultiplier).
// A finished combo's points, times its multiplier, go into the score (the StatCounter tagged "ScoreCounter"); a killed one is lost.
public class ComboCounter : MonoBehaviour
{
	public float timeOut = 1.0f;
	public int pointsPerHit = 100;
	public int comboPerMultiplier = 5;

	private float combo = 0.0f;
	private float timer = 0.0f;
	private float timeOutSpeed = 1.0f;
	private float points = 0.0f;
	private int multiplier = 1;

	public void AddCombo(float damage)
	{
		combo += damage;
		points += damage * pointsPerHit;
		timer = timeOut;
		SendMessage("OnAddCombo", (int)combo, SendMessageOptions.DontRequireReceiver);

		int newMultiplier = 1 + (int)combo / comboPerMultiplier;
		if (newMultiplier > multiplier)
		{
			multiplier = newMultiplier;
			SendMessage("OnAddMultiplier", multiplier, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetTimeOutSpeed(float speed)
	{
		timeOutSpeed = speed;
	}

	// The combo ends where it is and its points are scored
	public void FinishCombo()
	{
		GameObject score = CachedUniqueTagObjectMap.GetObject("ScoreCounter");
		if (score != null)
		{
			score.GetComponent<StatCounter>().Count += (int)points * multiplier;
		}
		KillCombo();
	}

	// The combo is lost (the one whose death kills it died)
	public void KillCombo()
	{
		combo = 0.0f;
		timer = 0.0f;
		points = 0.0f;
		multiplier = 1;
	}

	void Update()
	{
		// not while paused
		if (combo <= 0.0f || Time.timeScale <= 0.0f)
		{
			return;
		}

		timer -= DeltaRealtime.deltaRealtimeCapped * timeOutSpeed;
		if (timer <= 0.0f)
		{
			FinishCombo();
		}
	}
}
