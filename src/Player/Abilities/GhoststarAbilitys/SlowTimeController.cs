/*
 * Blends Unity's global time scale toward a requested value over a span of game time, and back to
 * the scale recorded at Start. Callers raise a reference count with SetTargetTimeScale and lower
 * it with ReturnToDefaultTimeScale. The scale heads back to the default only when that count
 * reaches zero. Each frame, Update lerps from the scale at the start of the blend and scales
 * Time.fixedDeltaTime with the target. While PauseGameControl reports paused, new scales go to it
 * instead of Time.timeScale and the blend is frozen.
 */
using System;
using System.Xml.Serialization;
using Object = UnityEngine.Object;

using UnityEngine;

public class SlowTimeController : MonoBehaviour {

	/// <summary>
	/// Set by every Awake, so GetInstance returns the last controller to wake.
	/// </summary>
	static SlowTimeController instance;
	/// <summary>
	/// Number of open slow requests; it is never left below zero.
	/// </summary>
	int referenceCount;

	public bool updateFixedDelta = true;

	/// <summary>
	/// Target of the current or last blend, not the live scale.
	/// </summary>
	float timeScale = 0.2f;
	float initalTimeScale = 1.0f;
	float latestTime;
	float defaultTimeScale;

	/// <summary>
	/// Starts as SlowDown, so the DefaultFixedDeltaTime setter only stores its value until Start
	/// sets None.
	/// </summary>
	Phase phase = Phase.SlowDown;
	float inverseBlendTime = 0.1f;

	PauseGameControl pauseController;
	
	static float originalFixedDeltaTime = 0.016f;
	static float defaultFixedDeltaTime = 0.016f;
	public static float OriginalFixedDeltaTime
	{
		get { return originalFixedDeltaTime; }
	}
	
	public static float DefaultFixedDeltaTime
	{
		set 
		{ 
			// During a blend the new value is only stored; Update applies it multiplied by the
			// target scale.
			if (instance != null && instance.phase == Phase.None) 
			{
				Time.fixedDeltaTime = value;
			}
			defaultFixedDeltaTime = value; 
		}
	}


	public static SlowTimeController GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
		Time.fixedDeltaTime = defaultFixedDeltaTime;	
		pauseController = GetComponent<PauseGameControl>();
	}

	bool initialised = false;

	void Start()
	{
		defaultTimeScale = Time.timeScale;
		phase = Phase.None;
		originalFixedDeltaTime = defaultFixedDeltaTime = Time.fixedDeltaTime;
		initialised = true;
	}

	public void OnLevelWasLoaded(int level)
	{
		if (initialised)
		{
			ReturnToDefaultTimeScale(0, true);
		}
	}

	public void ReturnToDefaultTimeScale(float blendTime, bool clearReferenceCount)
	{
		if (clearReferenceCount)
		{
			referenceCount = 0;
		}
		else
		{
			referenceCount --;
		}
		
		// Example: entering two zones gives a count of 2, and leaving one keeps time slowed at a
		// count of 1. Leaving the second drops the count to 0 and blends back to the default
		// without counting a reference.
		if (referenceCount <= 0)
		{
			referenceCount = 0;
			SetTargetTimeScale(defaultTimeScale, blendTime, false);
		}
	}

	public void SlowTimeDefault()
	{
		SetTargetTimeScale(0.2f,0.2f);
	}

	public void SpeedTimeDefault()
	{
		ReturnToDefaultTimeScale(1.5f, false);
	}

	public void SetTargetTimeScale(float target, float blendTime)
	{
		SetTargetTimeScale(target, blendTime, true);
	}

	void SetTargetTimeScale(float target, float blendTime, bool countReference)
	{
		if (countReference)
		{
			referenceCount ++;
		}
		
		// With a count of 1, a lower target, or any target while paused, goes through SlowTime.
		// Later requests only move toward a target above the current one. From 0.2, a request for
		// 0.5 speeds up to 0.5, while a request for 0.1 is ignored.
		if ((target < Time.timeScale) || pauseController.Paused)
		{
			if (referenceCount == 1)
			{
				SlowTime(target, blendTime);
				return;
			}
		}
		
		if (target > timeScale && target < Time.timeScale)
		{
			SlowTime(target, blendTime);
		}
		else if (target > timeScale && target > Time.timeScale)
		{
			SpeedTime(target, blendTime);
		}
	}

	void SlowTime(float target, float blendTime)
	{
		// A zero or negative blend time sets the scale immediately and ends any running blend.
		if (blendTime <= 0)
		{
			timeScale = target;
			SetTimeScale(timeScale);
			phase = Phase.None;
			return;
		}
		
		timeScale = target;
		phase = Phase.SlowDown;
		initalTimeScale = Time.timeScale;
		latestTime = Time.time;
		// Example: a blendTime of 0.2 gives 5, so the blend completes after 0.2 s of scaled
		// Time.time.
		inverseBlendTime = 1 / blendTime;
	}

	void SetTimeScale(float newTimeScale)
	{
		if (pauseController.Paused)
		{
			pauseController.SetTimeScaleWhenPaused(newTimeScale);
		}
		else
		{
			Time.timeScale = newTimeScale;
		}
	}

	void SpeedTime(float target, float blendTime)
	{
		if (blendTime <= 0)
		{
			timeScale = target;
			SetTimeScale(timeScale);
			phase = Phase.None;
			return;
		}
		
		timeScale = target;
		phase = Phase.SpeedUp;
		initalTimeScale = Time.timeScale;
		latestTime = Time.time;
		inverseBlendTime = 1 / blendTime;
	}

	void Update()
	{
		// While paused, the blend does not advance.
		if (pauseController.Paused)
		{
			return;
		}
		
		if (phase != Phase.None)
		{
			//progress proportional to fake time
			var progress = (Time.time - latestTime) * inverseBlendTime;
			// Mathf.Lerp clamps progress to 0..1. Going from 1.0 toward 0.2 with inverseBlendTime
			// 5, 0.1 s gives 0.6, and anything past 0.2 s gives exactly 0.2, which the phase
			// checks below then catch.
			SetTimeScale(Mathf.Lerp(initalTimeScale, timeScale, progress));
			
			if (updateFixedDelta)
			{
				// Uses the target rather than the blended scale, for example 0.016 × 0.2 = 0.0032,
				// so physics steps stay as frequent in real time as at scale 1.
				Time.fixedDeltaTime = defaultFixedDeltaTime * timeScale;
			}
		}

		if (phase == Phase.SlowDown) 
		{
			if (Time.timeScale <= timeScale)
			{
				SetTimeScale(timeScale);
				phase = Phase.None;
				if (updateFixedDelta)
				{
					Time.fixedDeltaTime = defaultFixedDeltaTime * timeScale;
				}
			}
		}

		if (phase == Phase.SpeedUp) 
		{
			if (Time.timeScale >= timeScale)
			{
				SetTimeScale(timeScale);
				phase = Phase.None;
				if (updateFixedDelta)
				{
					Time.fixedDeltaTime = defaultFixedDeltaTime * timeScale;
				}
			}
		}
	}

	private enum Phase
	{
		None,
		SlowDown,
		SpeedUp
	}
}
