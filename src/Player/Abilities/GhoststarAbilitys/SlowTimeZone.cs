/*
 * Trigger volume that asks the shared SlowTimeController for a slower time scale on entry and
 * releases that request on exit, blending over the given durations.
 */
using System;
using System.Xml.Serialization;
using Object = UnityEngine.Object;

using UnityEngine;

public class SlowTimeZone : MonoBehaviour {

	public SlowTimeController slowTimeController;
	public float timeScale = 0.2f;
	public float slowDownTime = 0.3f;
	public float speedUpTime = 0.3f;

	void Awake()
	{
		slowTimeController = SlowTimeController.GetInstance();
	}

	void OnTriggerEnter()
	{
		slowTimeController.SetTargetTimeScale(timeScale, slowDownTime);
	}

	void OnTriggerExit()
	{
		slowTimeController.ReturnToDefaultTimeScale(speedUpTime, false);
	}
}
