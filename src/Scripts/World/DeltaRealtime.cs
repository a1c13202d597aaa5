using UnityEngine;

public static class DeltaRealtime
{
	// Real time since the last frame, unaffected by Time.timeScale (written by DeltaRealtimeUpdater)
	public static float deltaRealtime;

	// deltaRealtime capped at 30fps (written by DeltaRealtimeUpdater)
	public static float deltaRealtimeCapped;

	// Follows Time.fixedDeltaTime, which slow motion and PhysicsUpdate change
	public static float inverseFixedDeltaTime
	{
		get
		{
			return 1.0f / Time.fixedDeltaTime;
		}
	}
}
