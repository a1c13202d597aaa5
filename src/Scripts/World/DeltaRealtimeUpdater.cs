/*
 * Publishes each frame's unscaled time delta into the shared DeltaRealtime fields, both raw and
 * capped at cappedRealtDeltaMax. After enabling or a level load, the next frame reports zero
 * instead of the long gap.
 */
using UnityEngine;

public class DeltaRealtimeUpdater : MonoBehaviour 
{
	#region Fields

	// Cap real time delta at 30fps
	private const float cappedRealtDeltaMax = 0.0333f;
	private float lastTime;
	private bool wasLongFrame;

	#endregion

	private void Start() 
	{
		this.wasLongFrame = false;
		this.lastTime = Time.realtimeSinceStartup;
		DeltaRealtime.deltaRealtime = 0;
	}

	private void OnLevelWasLoaded(int levelIndex)
	{
		this.wasLongFrame = true;
		DeltaRealtime.deltaRealtime = 0;
	}
	
	private void OnEnable()
	{
		this.wasLongFrame = true;
		DeltaRealtime.deltaRealtime = 0;
	}

	private void OnDisable()
	{
		DeltaRealtime.deltaRealtime = 0;
		DeltaRealtime.deltaRealtimeCapped = 0;
	}

	// Update is called once per frame
	private void Update() 
	{
		if (this.wasLongFrame) 
		{
			this.wasLongFrame = false;
			DeltaRealtime.deltaRealtime = 0;
			DeltaRealtime.deltaRealtimeCapped = 0;
		}
		else
		{
			DeltaRealtime.deltaRealtime = Time.realtimeSinceStartup - this.lastTime;
			// For example, a 0.05s frame gives 0.05 raw and 0.0333 capped.
			DeltaRealtime.deltaRealtimeCapped = Mathf.Min(DeltaRealtime.deltaRealtime, cappedRealtDeltaMax);
		}
		
		// This is recorded every frame, even a zeroed one, so the next delta is measured from
		// here.
		this.lastTime = Time.realtimeSinceStartup;
	}
}
