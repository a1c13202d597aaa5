/*
 * Holds a float stat with an infinity flag and mirrors it to an optional TextMesh and FastDigits
 * display. The Value, Count and Infinity setters, and the increment helpers, all refresh the
 * display through SetHudText. SetCountIgnoreText changes the number without redrawing, and a level
 * load can zero it.
 */
using UnityEngine;

public class StatCounterFloat : MonoBehaviour 
{
	public TextMesh hudElement;
	public FastDigits fastDigits;
	
	private bool infinity = false;
	private float floatValue;
	
	public string statName = string.Empty;
	
	public bool resetOnLevelLoad = true;
	
	// Use this for initialization
	void Awake () 
	{
		SetHudText();
	}
	
	void OnLevelWasLoaded(int levelIndex)
	{
		if (resetOnLevelLoad == true)
		{
			floatValue = 0;
			SetHudText();
		}
	}
	
	private void SetHudText()
	{
		if (hudElement != null)
		{
			if (infinity == true)
				hudElement.text = "inf";
			else
				hudElement.text = floatValue.ToString();
		}
		// FastDigits only gets the rounded-up Count, and is left alone while infinity is set, so
		// it keeps showing the last finite digits.
		if (fastDigits && infinity == false)
			fastDigits.SetDigits(Count);
	}
	
	public void SetCountIgnoreText(float value)
	{
		floatValue = value;
	}
	
	public bool Infinity
	{
		get{return infinity;}
		set{infinity = value; SetHudText();}
	}
	
	public float Value
	{
		get
		{
			if (infinity == true)
			{
				return float.MaxValue;	
			}
			
			return floatValue;
		}
		set
		{
			floatValue = value;
			SetHudText();
		}
	}
	
	public int Count
	{
		get
		{
			if (infinity == true)
			{
				return int.MaxValue;	
			}
			
			// Rounds up, so 2.1 counts as 3 and -0.5 as 0.
			return Mathf.CeilToInt(floatValue);
		}
		set
		{
			floatValue = value;
			SetHudText();
		}
	}
	
	public void Increment() 
	{
		Value = floatValue + 1f;
	}
		
	public void Decrement() 
	{
		Value = floatValue - 1f;
	}
		
	public void AddCount (float addition) 
	{
		Value = floatValue + addition;
	}
}
