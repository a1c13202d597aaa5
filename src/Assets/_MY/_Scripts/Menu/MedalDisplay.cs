using UnityEngine;

public class MedalDisplay : MonoBehaviour
{
	// One entry per medal slot, left to right: the earned medal and the empty slot it sits in.
	public Renderer[] medals;
	public Renderer[] medalSlots;

	// How many medals a second the display fills while it moves towards its target.
	public float medalFillSpeed = 2.0f;

	private int maxVisibleMedals = 0;
	private float displayedMedals = 0;
	private float targetMedals = 0;
	private int actuallyDisplayed = -1;

	private Vector3[] medalScales;
	private bool initialised = false;

	private void Initialise()
	{
		if (initialised)
		{
			return;
		}
		initialised = true;

		medalScales = new Vector3[medals.Length];
		for (int i = 0; i < medals.Length; i++)
		{
			medalScales[i] = medals[i].transform.localScale;
		}
	}

	public void SetMaxVisibleMedals(int maxMedals)
	{
		maxVisibleMedals = maxMedals;
		actuallyDisplayed = -1;
		UpdateMedals();
	}

	// Shows the medals at once: medalCount whole medals, and the next one filled by percentage (0..1).
	public void DisplayMedals(int medalCount, float percentage)
	{
		displayedMedals = medalCount + Mathf.Clamp01(percentage);
		targetMedals = displayedMedals;
		UpdateMedals();
	}

	// The display fills towards medalCount whole medals and the next one filled by percentage (0..1).
	public void SetDisplayMedalsTarget(int medalCount, float percentage)
	{
		targetMedals = medalCount + Mathf.Clamp01(percentage);
	}

	// Forgets what is shown, so the next display sets every medal again.
	public void ResetActuallyDisplayed()
	{
		actuallyDisplayed = -1;
		displayedMedals = 0;
		targetMedals = 0;
	}

	void Update()
	{
		if (displayedMedals == targetMedals)
		{
			return;
		}

		displayedMedals = Mathf.MoveTowards(displayedMedals, targetMedals, medalFillSpeed * Time.deltaTime);
		UpdateMedals();
	}

	private void UpdateMedals()
	{
		Initialise();

		int medalCount = Mathf.FloorToInt(displayedMedals);
		float percentage = displayedMedals - medalCount;

		if (medalCount != actuallyDisplayed)
		{
			actuallyDisplayed = medalCount;

			for (int i = 0; i < medalSlots.Length; i++)
			{
				medalSlots[i].enabled = i < maxVisibleMedals;
			}

			for (int i = 0; i < medals.Length; i++)
			{
				medals[i].enabled = i < maxVisibleMedals && i <= medalCount;
				medals[i].transform.localScale = medalScales[i];
			}
		}

		// The medal being earned grows with its percentage.
		if (medalCount < medals.Length)
		{
			medals[medalCount].transform.localScale = medalScales[medalCount] * percentage;
		}
	}
}
