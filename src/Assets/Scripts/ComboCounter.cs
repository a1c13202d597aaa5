using UnityEngine;

// Counts a combo of hits (tag "ComboCounter"): each hit adds its damage and sends OnAddCombo(count) on this object;
// the combo ends when no hit comes within timeOut seconds (real time, times the time-out speed that hero time lowers),
// or when a Health finishes or kills it.
public class ComboCounter : MonoBehaviour
{
	public float timeOut = 1.0f;

	private float combo = 0.0f;
	private float timer = 0.0f;
	private float timeOutSpeed = 1.0f;

	public void AddCombo(float damage)
	{
		combo += damage;
		timer = timeOut;
		SendMessage("OnAddCombo", (int)combo, SendMessageOptions.DontRequireReceiver);
	}

	public void SetTimeOutSpeed(float speed)
	{
		timeOutSpeed = speed;
	}

	// The combo ends where it is
	public void FinishCombo()
	{
		combo = 0.0f;
		timer = 0.0f;
	}

	// The combo is lost (the one whose death kills it died)
	public void KillCombo()
	{
		FinishCombo();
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
