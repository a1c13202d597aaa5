/*
 * Shows at most one TextMesh from digits, chosen by DisplayNumber; hidden ones have their renderer
 * disabled and sit on the "Disabled" layer.
 */
using UnityEngine;

public class FastDigit : MonoBehaviour
{
	public TextMesh[] digits;
	
	private int disabledLayer = 0;
	private int displayNumber = 0;

	public int DisplayNumber
	{
		get
		{
			return displayNumber;
		}
		// Hides the current entry before showing the new one; an index past the array, such as 10
		// with ten digits, shows nothing.
		set
		{
			if(digits.Length > displayNumber)
			{
				digits[displayNumber].gameObject.layer = disabledLayer;
				digits[displayNumber].renderer.enabled = false;
			}
			if(digits.Length > value)
			{
				digits[value].renderer.enabled = true;
				digits[value].gameObject.layer = gameObject.layer;
			}
			displayNumber = value;
		}
	}

	private void Awake()
	{
		disabledLayer = LayerMask.NameToLayer("Disabled");
		
		foreach(TextMesh digit in digits)
		{
			digit.gameObject.layer = disabledLayer;
			digit.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Leaves displayNumber unchanged, so setting the same value again shows it.
	/// </summary>
	public void Hide()
	{
		if(digits.Length > displayNumber)
		{
			digits[displayNumber].gameObject.layer = disabledLayer;
			digits[displayNumber].renderer.enabled = false;
		}
	}
}
