/*
 * Holds the settings and the live pooled objects for one ballistic shot. SpawnShell creates a
 * shell held kinematic under a spawn point, SpawnTrajectoryLine can add a line for it, Update
 * works out the launch velocity toward worldTarget, and FireShell hands the shell to physics.
 * Firing or DestroyShell clears the instance fields, so each shot needs a new SpawnShell.
 */
using UnityEngine;

[System.Serializable]
public class BallisticShellParameters {
	private const float DefaultFlightTime = 3.0f;
	private const float DefaultLaunchDelay = 1.0f;
	
	public GameObject shell;
	public GameObject trajectoryLine;
	private GameObject shellInstance;
	private GameObject trajectoryLineInstance;
	private bool fired;
	
	public float flightTime = DefaultFlightTime;
	public float launchDelay = DefaultLaunchDelay;
	
	public Vector3 launchVelocity = Vector3.zero;
	public Vector3 worldTarget = Vector3.zero;
	
	public GameObject ShellInstance {
		get {
			return this.shellInstance;
		}
	}
	
	void OnDisable() {
		if(this.trajectoryLineInstance != null) {
			TrajectoryLine trajectoryLineComponent = trajectoryLineInstance.GetComponent<TrajectoryLine>();
			trajectoryLineComponent.StopFade();
			ObjectPoolManager.DestroyPooled(trajectoryLineInstance);
			trajectoryLineInstance = null;
		}
	}

	public void SpawnShell(Transform spawnPoint) {
		if(shellInstance != null) {
			Debug.LogWarning("shellInstance will not be pooled");
		}
		
		shellInstance = ObjectPoolManager.InstantiatePooled(shell, spawnPoint.position, spawnPoint.rotation);
		ShellInstance.transform.parent = spawnPoint;
		// Kinematic keeps the shell fixed to its spawn point while parented, until FireShell turns
		// physics back on.
		shellInstance.rigidbody.isKinematic = true;	
	}
	
	public void SpawnTrajectoryLine(Transform spawnPoint) {
		// The line is spawned at the shell's position and rotation and given these parameters to
		// read, so a shell must exist first.
		if(trajectoryLine != null && shellInstance != null) {
			if(trajectoryLineInstance != null) {
				Debug.LogWarning("trajectoryLineInstance will not be pooled");
			}
		
			trajectoryLineInstance = ObjectPoolManager.InstantiatePooled(trajectoryLine, shellInstance.transform.position, shellInstance.transform.rotation);
			
			TrajectoryLine trajectoryLineComponent = trajectoryLineInstance.GetComponent<TrajectoryLine>();
			trajectoryLineComponent.SetShellParameters(this);
			
			trajectoryLineInstance.transform.parent = spawnPoint;	
		}
	}
	
	public void FireShellInstant(Vector3 target, Transform spawnPoint, Transform dynamicBin) {
		worldTarget = target;
		SpawnShell(spawnPoint);
		
		// Computes launchVelocity from the new shell's position before FireShell applies it.
		Update();	
		FireShell(dynamicBin);	
	}

	public void FireShell(Transform dynamicBin) {
		// With no bin, both objects are unparented so they stop following the spawn point.
		if(dynamicBin) {
			shellInstance.transform.parent = dynamicBin;
			if(trajectoryLineInstance != null) {
				trajectoryLineInstance.transform.parent = dynamicBin;
			}
		} else {
			shellInstance.transform.parent = null;
			if(trajectoryLineInstance != null) {
				trajectoryLineInstance.transform.parent = null;
			}
		}
		
		shellInstance.rigidbody.isKinematic = false;
		shellInstance.rigidbody.velocity = launchVelocity;
		
		if(this.trajectoryLineInstance != null) {
			// Dropping the reference after starting the fade means DestroyShell and OnDisable
			// leave the fired line alone.
			this.trajectoryLineInstance.SendMessage("StartFade", SendMessageOptions.DontRequireReceiver);
			this.trajectoryLineInstance = null;
		}
		
		shellInstance.SendMessage("OnFire");
		// After this, DestroyShell no longer reclaims the fired shell.
		shellInstance = null;
	}
	
	public void Update() {
		if(shellInstance != null) {
			// Recomputed from the shell's current position, so a moving spawn point still gives a
			// path that reaches worldTarget after flightTime seconds.
			launchVelocity = TrajectoryCalculator.GetLaunchVelocity(shellInstance.transform.position, worldTarget, flightTime);
		}
	}
	
	public void DestroyShell() {
		if(shellInstance != null) {
			ObjectPoolManager.DestroyPooled(shellInstance);
			shellInstance = null;
		
		}
		
		if(this.trajectoryLineInstance != null) {
			ObjectPoolManager.DestroyPooled(trajectoryLineInstance);
			trajectoryLineInstance = null;
		}
			
		shellInstance = null;
	}
}
