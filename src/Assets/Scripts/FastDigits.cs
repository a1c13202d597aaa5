/*
 * Shows an integer on a row of FastDigit displays, one per decimal place, with index 0 as the ones
 * place. Setting Count stores the value and redraws through SetDigits. Right alignment writes each
 * place to its own digit and hides leading zeros unless they are wanted. Left alignment packs the
 * significant digits from the highest index downward. Initialise builds the place list lazily and
 * disables the component when no digits are assigned. Count resets to 0 at Start and, if
 * resetOnLevelLoad is set, on each level load.
 */
using UnityEngine;
using System.Collections.Generic;

public class FastDigits : MonoBehaviour{
	public enum DigitAlignment
	{
		Left,
		Right
	}

	public FastDigit[] digits;
	public DigitAlignment alignment = DigitAlignment.Right;
	public bool displayLeadingZeros = false;
	public bool resetOnLevelLoad = true;

	private List<int> places;

	private int count = 0;
	private bool initialised = false;

	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
			SetDigits(count);
		}
	}

	void OnLevelWasLoaded(int levelIndex)
	{
		if(resetOnLevelLoad)
		{
			Count = 0;
		}
	}

	private void Initialise()
	{
		if(initialised)
		{
			return;
		}
		initialised = true;
		if(digits == null || digits.Length == 0)
		{
			enabled = false;
			return;
		}
		places = new List<int>(digits.Length);
		for(int i = 0; i < digits.Length; ++i)
		{
			places.Add(0);
		}
		Count = 0;
	}

	private void Awake()
	{
		Initialise();
	}
	
	// Use this for initialization
	void Start () {
		Count = 0;
	}
	
	public void SetDigits(int displayTotal)
	{
		// SetDigits initialises itself, so Count can be set before Awake has run.
		Initialise();
		int currentDisplay = displayTotal;
		for(int i = 0; i < places.Count; ++i)
		{
			// Places are filled from the least significant digit up. With three digits, 407 gives
			// places 7, 0, 4, and any higher digits are dropped, so 1234 shows as 234.
			places[i] = currentDisplay % 10;
			currentDisplay /= 10;
		}
		if(alignment == DigitAlignment.Right)
		{
			bool firstDigitDisplayed = false;
			for(int i = places.Count-1; i >= 0; --i)
			{
				if(displayLeadingZeros)
				{
					firstDigitDisplayed = true;
				}
				
				// The ones place is always shown, so a value of 0 displays as 0 rather than blank.
				if(i == 0)
				{
					firstDigitDisplayed = true;
				}
				if(places[i] > 0)
				{
					firstDigitDisplayed = true;
				}
	
	
				if(firstDigitDisplayed)
				{
					digits[i].DisplayNumber = places[i];
				}
				else if(!displayLeadingZeros)
				{
					digits[i].Hide();
				}
			}
		}
		else
		{
			// All digits are hidden first because the packed number may not overwrite every slot.
			for(int i = places.Count-1; i >= 0; --i)
			{
				if(!displayLeadingZeros)
				{
					digits[i].Hide();
				}
			}
			// Here the flag means the loop is still skipping leading zeros.
			bool firstDigitDisplayed = true;
			int currentDisplayIndex = places.Count - 1;
			for(int i = places.Count-1; i >= 0; --i)
			{
				if(places[i] == 0 && firstDigitDisplayed && !displayLeadingZeros)
				{
					continue;
				}
				firstDigitDisplayed = false;
				// For example, 52 on four digits has places 2, 5, 0, 0. Indices 3 and 2 are
				// skipped, then 5 goes to digits[3] and 2 to digits[2].
				digits[currentDisplayIndex].DisplayNumber = places[i];
				currentDisplayIndex --;
			}
			// A value of 0 writes nothing in the loop, so a single 0 is placed at the highest
			// index.
			if(firstDigitDisplayed)
			{
				digits[currentDisplayIndex].DisplayNumber = 0;
			}
		}
	}
}
