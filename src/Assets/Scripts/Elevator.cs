/*
 * Opens the elevator after a delay by playing the attached audio, if any, and every door
 * animation.
 */
using UnityEngine;

public class Elevator : MonoBehaviour
{
	public float delay;
	public Animation[] doorAnimations;

	private void OpenElevator()
	{
		Invoke("DelayedOpen", delay);
	}
	
	private void DelayedOpen()
	{
		if(audio != null)
		{
			audio.Play();
		}
		for(int i = 0; i < doorAnimations.Length; ++i)
		{
			doorAnimations[i].Play();
		}
	}
	
}
