using UnityEngine;

/// <summary>
/// Ballistic trajectories under Physics.gravity.
/// </summary>
public static class TrajectoryCalculator {
	/// <summary>
	/// The velocity to launch at from 'from' so that gravity brings the shell to 'to' after 'time' seconds.
	/// </summary>
	public static Vector3 GetLaunchVelocity(Vector3 from, Vector3 to, float time) {
		// to = from + v * t + 0.5 * g * t^2
		return (to - from) / time - Physics.gravity * (0.5f * time);
	}
}
