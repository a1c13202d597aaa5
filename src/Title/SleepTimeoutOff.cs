/*
 * Lengthens the screen sleep timeout when a menu transitions on and shortens it when one
 * transitions off, never below the value read in Awake. For example, a default of 30 gives 600,
 * then 120.
 */
using UnityEngine;

public class SleepTimeoutOff : MonoBehaviour 
{
	private const int minDimTime = 120;
	private const int playingSleepTimeMin = 600;

	private int defaultSleepTimout = 0;
	
	private void Awake()
	{
		defaultSleepTimout = Screen.sleepTimeout;
	}
	
	private void OnTransitionOn(UIMenuManager.TransitionType direction)
	{
		Screen.sleepTimeout = Mathf.Max(defaultSleepTimout, playingSleepTimeMin);
	}
	
	private void OnTransitionOff(UIMenuManager.TransitionType direction)
	{
		Screen.sleepTimeout = Mathf.Max(defaultSleepTimout, minDimTime);
	}
}
