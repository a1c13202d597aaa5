using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (Rigidbody))]
public class PlayerMovement : MonoBehaviour
{    
	public AnimationCurve stopCurve;
	public AnimationCurve speedCurve;
	public LayerMask coverLayer = -1;
	
	public float jumpVelocity = 0f;
	public float jumpPitch = 1.0f;
	public AudioClip jumpSound;
	public AnimationClip[] jumpBlockingAnimations;
	public AudioClip	coverSound;
	public Transform	charlieAimNode;
		
	public PlayerAnimation	playerAnimation;	
	public PlayerAnimationSet runAnimations;
	private PlayerAnimationSet coverAnimations;
	
	public AnimationClip spawnCameraAnimation;
	public Vector3 spawnLocation;
	private FollowXYZ cameraFollow;
	private AnimationPlayer cameraMovement;
	public AnimationClip cameraDefaultPosition;
	public string continueMenu = "ContinueMenu";
	
	// for kicking Charlie into a cover animation
	public float coverBoredAnimationTime = 5.0f;
	private float coverBoredActivateTime = 0;
	
	//State Info
	[HideInInspector]
	public UnityEvent stateChanged = new UnityEvent("State Changed Event", true, new System.Type[]{typeof(MovementState)});
	public enum MovementState {Cover, Run, Static};
	private float speedModifier = 1.0f;
	private MovementState state = MovementState.Run;
	private Health health;
	private float runTime = 0;
	private float coverTime = 0;
	/// <summary>
	/// Counts overlapping ground contacts rather than a flag, so leaving one collider while
	/// touching another still counts as grounded.
	/// </summary>
	private int grounded = 0;
	private Vector3 charlieAimNodeOffset = Vector3.zero;
	private Vector3 lastCharlieAimNodePosition = Vector3.zero;
	private bool	hitCover = false;
	private bool	willJump = false;
	private bool	willRun = false;
	private bool  	tempDeath = false;
	private bool	climbing = false;
	private Cover	currentCover = null;

	public MovementState State
	{
		get
		{
			return state;
		}
	}
	
	private Vector3 runStateStart = Vector3.zero;
	private float airTime = 0;
	private bool jumped = false;
	public bool Jumped
	{
		get
		{
			return jumped;
		}
	}

	// UI VO prompt variables
	public float actionButtonHelpThreshold = 5.0f;
	private UIElementEnabler uiEnablerZone;
	private float uiEnablerZoneTime;
	private bool showingUIEnablerHelp;

	private bool resetCameraFromRespawn;
	private bool waitingForFixedUpdateRespawn;

	void Awake()
	{
		// The aim node's height offset from the body is captured once here.
		charlieAimNodeOffset = charlieAimNode.position - transform.position;
		lastCharlieAimNodePosition = charlieAimNode.position;
		spawnLocation = transform.position;
		
		if (playerAnimation == null) {
			playerAnimation = gameObject.GetComponent<PlayerAnimation> ();
		}
		if (health == null)
		{
			health = gameObject.GetComponent<Health> ();
		}
		cameraFollow = CachedUniqueTagObjectMap.GetObject("CameraFollowPlayer").GetComponent<FollowXYZ>();
		cameraMovement = CachedUniqueTagObjectMap.GetObject("CameraMovement").GetComponent<AnimationPlayer>();
		spawnCameraAnimation = cameraDefaultPosition;
	}
	
	public void
	Start()
	{
		// Zero thresholds, with WakeUp each fixed step, stop the body from sleeping while standing
		// in cover.
		rigidbody.sleepVelocity = 0;
		rigidbody.sleepAngularVelocity = 0;
		runStateStart = rigidbody.position;
	}
	
	public bool
	CanJump()
	{
		// Coyote time: a jump is allowed for 0.1 s after the last ground contact ends, unless
		// already jumped. Leaving the ground at t = 2.00 still lets a press at t = 2.08 jump.
		return (grounded > 0 || ((Time.time - airTime) < .1f && !jumped));
	}
	
	public void
	ChangeState(MovementState newState)
	{
		// Runs against the old state before it is overwritten. Run distance is clamped at 0,
		// truncated to an int and reported on any change out of Run, including Run to Run.
		if (state == MovementState.Run) {
			int distance = (int)Mathf.Max(rigidbody.position.x - runStateStart.x, 0);
			InGameAchievementManager.ReportAchievement("running_man", distance);
		}
		// Leaving Static drops the invincibility that entering Static turned on.
		if (state == MovementState.Static) {
			SendMessage("Invincible", false);
		}
		state = newState;
		switch (newState)
		{
		case MovementState.Cover:
			playerAnimation.SetStateAnimations(coverAnimations);
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Idle, true);
			rigidbody.isKinematic = false;
			// runTime is read before it is reset below, so the cover sound plays only after more
			// than 3 s of running.
			if (runTime > 3f) {
				audio.PlayOneShot(coverSound);
			}
			
			// when landing on a new cover, reactivate the animation bored timer so he reloads for new cover.
			coverBoredActivateTime = Mathf.Max(coverBoredActivateTime, Time.time + coverBoredAnimationTime);
			break;
		case MovementState.Run:
			playerAnimation.SetStateAnimations(runAnimations);
			playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.Idle, true);
			rigidbody.isKinematic = false;
			runStateStart = rigidbody.position;
			break;
		case MovementState.Static:
			SendMessage("Invincible", true);
			rigidbody.isKinematic = true;
			break;
		}
		// Both curves are evaluated from zero in the new state.
		runTime = 0;
		coverTime = 0;
		hitCover = false;
		
		stateChanged.Fire(newState);
	}

	void
	Update()
	{
		// climbing animations will handle it
		if (climbing) {
			return;
		}

		// Check for 2 fingers on touch
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.Android) {

			List<InputData> inputData = InputManager.inputData;

			// count unprocessed inputs
			int numUnprocessed = 0;
			for (int i = 0; i < inputData.Count; i++) {
				if (!inputData [i].processed)
					numUnprocessed++;
			}
			// require two presses to jump
			if (numUnprocessed >= 2) {
				if (uiEnablerZone != null && uiEnablerZone.triggerWithGesture)
					uiEnablerZone.GestureTrigger ();
				else
					Jump ();
				
				// process all
				for (int i = 0; i < inputData.Count; i++) {
					inputData [i].processed = true;
				}
			}

		}

		// Check for jump on PC
		else if (Application.platform != RuntimePlatform.IPhonePlayer && 
				 Application.platform != RuntimePlatform.Android) {
			// Held input fires every frame. Jump ignores repeats while a request is pending.
			if (Input.GetAxis("Jump") > 0) {
				if (uiEnablerZone != null && uiEnablerZone.triggerWithGesture) {
					uiEnablerZone.GestureTrigger();
				}
				else
					Jump();
			}
		}

		if ((state == MovementState.Cover) && !tempDeath) {

			// if player taps the screen or clicks the mouse, then don't run cover bored timer
			if (InputManager.inputData.Count > 0) {
				coverBoredActivateTime = Mathf.Max(coverBoredActivateTime, Time.time + coverBoredAnimationTime);
			}

			// While on cover, we try to play a random cover bored animation if the user doesn't touch anything
			if (coverBoredActivateTime < Time.time) {

				// play the cover bored animation, get the length it will take, and reset the timer.
				float animationLength = playerAnimation.CrossFadeAnimation (PlayerAnimation.PlayerAnimationType.CoverBored, false);
				// Adds to the old deadline, not to Time.time. Expiring at 10 with a 2 s animation
				// and a 5 s wait gives 17.
				coverBoredActivateTime += animationLength + coverBoredAnimationTime;
			}
		}

		// Show UI enabler help since we're stuck, then hide it as soon as they
		// start running
		if (uiEnablerZone != null) {
			// Help appears after actionButtonHelpThreshold seconds nearly stopped inside the zone
			// and hides once moving.
			if (rigidbody.velocity.magnitude < 0.1) {
				uiEnablerZoneTime += Time.deltaTime;
				if (uiEnablerZoneTime > actionButtonHelpThreshold) {
					if (!showingUIEnablerHelp) {
						showingUIEnablerHelp = true;
						uiEnablerZone.ShowHelp();
					}
				}
			} else if (showingUIEnablerHelp) {
				uiEnablerZoneTime = 0;
				showingUIEnablerHelp = false;
				uiEnablerZone.HideHelp();
			}
		}
	}
	
	void
	FixedUpdate()
	{
		// the respawn falling actually does a small timestep back and forth while the
		// camera is animating in. We want to correct that for an exact comparison to the
		// origin spawn.
		if (tempDeath && waitingForFixedUpdateRespawn) {
			gameObject.rigidbody.position = spawnLocation;
			tempDeath = false;
			waitingForFixedUpdateRespawn = false;
			resetCameraFromRespawn = true;
			return;
		}
		
		// Camera might still be animating when this is invoked, we don't want the initial glitch
		if (resetCameraFromRespawn) {
			resetCameraFromRespawn = false;
			cameraFollow.UseOffset(true);
			cameraFollow.ResetPosition(true, true, false);
		}

		// climbing will handle velocity by itself
		if (climbing) {
			return;
		}

		// adjust the charlie aim position so that he doesn't get funky as he moves

		// first try to aim him based on the ground he is on (so if he's running up a slope)
		Vector3 newCharlieAimNodePosition = charlieAimNode.position;
		// On the ground the node's height follows the body. In the air it stays where it was.
		if (grounded > 0) {
			// update the node so it follows the normal
			newCharlieAimNodePosition.y = transform.position.y + charlieAimNodeOffset.y;
		} else {
			// special case for jumps. Keep the node where it was when we left the ground
			newCharlieAimNodePosition.y = lastCharlieAimNodePosition.y;
		}
		charlieAimNode.position = newCharlieAimNodePosition;
		lastCharlieAimNodePosition = newCharlieAimNodePosition;
		
		rigidbody.WakeUp();
		
		// set speed for current state
		switch (state)
		{
		case MovementState.Cover:
			if (willRun && AliveAndAble()) {
				hitCover = false;
				currentCover = null;
				ChangeState(MovementState.Run);
				willRun = false;
			}
			break;
			
		case MovementState.Run:
			// A run request made while already running is discarded.
			willRun = false;
			if (CanJump() && willJump)
			{
				// jump up
				Vector3 v = rigidbody.velocity;
				v.y = jumpVelocity;
				rigidbody.velocity = v;

				// sound
				if (audio != null && jumpSound != null && !jumped)
				{
					audio.pitch = jumpPitch;
					audio.PlayOneShot(jumpSound);
				}

				// animation
				playerAnimation.CrossFadeAnimation (PlayerAnimation.PlayerAnimationType.Jump, false);
				SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
				jumped = true;

				// achievement
				InGameAchievementManager.ReportAchievement("bunny_hop", 1);
			}
			if (hitCover)
			{
				hitCover = false;
				ChangeState(MovementState.Cover);
			}
			break;
		}
		
		// time in state
		switch (state)
		{
		case MovementState.Cover:
			coverTime += Time.deltaTime;
			break;
		case MovementState.Run:
			runTime += Time.deltaTime;
			break;
		}
				
		// Cleared every fixed step, so a jump request made in Cover or while unable to jump is
		// dropped, not queued.
		willJump = false;
		
		Vector3 velocity = rigidbody.velocity;
		switch (state)
		{
		case MovementState.Cover:
			velocity.x = stopCurve.Evaluate(coverTime) * speedModifier;
			break;
		case MovementState.Run:
			velocity.x = speedCurve.Evaluate (runTime) * speedModifier;
			break;
		case MovementState.Static:
			break;
		}
				
		// only update velocity if we're not in a static position
		if (state != MovementState.Static && !rigidbody.isKinematic) {
			rigidbody.velocity = velocity;
		}
	}
		
	public void
	OnRespawn(bool replenishHealth)
	{
		climbing = false;
		ChangeState(MovementState.Static);
		gameObject.rigidbody.position = spawnLocation;
		hitCover = false;
		speedModifier = 1.0f;

		// Animate the camera and restart charlie, syncing up the final positions
		cameraMovement.CrossFadeAnimation(spawnCameraAnimation, 0.02f);
		// Jumps straight to the end of the camera animation.
		cameraMovement.SetNormalizedTime(spawnCameraAnimation, 1.0f);
		waitingForFixedUpdateRespawn = true;
	}
	
	void
	OnRespawnAnimationOver()
	{
		// Resumes cover if the player respawned inside one.
		if (currentCover != null) {
			ChangeState(MovementState.Cover);
		} else {
			ChangeState(MovementState.Run);
		}
	}

	void
	OnSpawnEnter(Spawn.SpawnParameters spawnParameters)
	{
		StopCoroutine("SetSpawnLocationWhenOnGround");
		if (spawnParameters.usePlayerPosition) {
			spawnLocation = transform.position;
			// Airborne player position uses the spawn point's height instead.
			if (grounded <= 0) {
				spawnLocation.y = spawnParameters.spawnLocation.position.y;
			}
		}
		else {
			spawnLocation = spawnParameters.spawnLocation.position;
		}

		// Store the camera position used when the player dies
		spawnCameraAnimation = cameraMovement.LastPlayed;
	}
	
	void
	OnCoverDisabled(Cover cover)
	{
		if (currentCover != cover)
		{
			Debug.LogWarning("Current Cove is not the same as the cover that was just disabled. This shouldn't happen.");
		}
		currentCover = null;
		Run ();
	}
	
	private void
	OnCoverEnter(Cover cover)
	{
		hitCover = true;
		if (willRun) {
			Debug.LogWarning(GetType().Name + ".OnCoverEnter(): willRun is active at the same time as hitCover, bad things may happen.");
		}
		currentCover = cover;
		coverAnimations = cover.coverAnimations;
	}

	void
	OnCoverExit(Cover cover)
	{
		hitCover = false;
		currentCover = null;
	}
	
	void
	OnSpeedModifierEnter(SpeedModifier modifier)
	{
		speedModifier = modifier.speedModifier;
	}
	
	void
	OnGroundEnter(GameObject ground)
	{
		// OnGrounded fires and the jump flag clears only on the transition from airborne to
		// grounded.
		if (grounded <= 0)
		{
			SendMessage("OnGrounded", SendMessageOptions.DontRequireReceiver);
			jumped = false;
		}
		grounded++;
	}
	
	void
	OnGroundExit(GameObject ground)
	{
		grounded--;
		if (!CanJump())
		{
			// The grace window starts only here, and only if no earlier window is still open.
			// After the decrement, CanJump reads the old airTime.
			airTime = Time.time;
		}
	}
	
	void
	OnChopperTriggerEnter()
	{
		ChangeState(MovementState.Static);
	}
	
	void
	Jump()
	{
		// Only one jump request per fixed step.
		if (!enabled || willJump) return;
		
		if (!AliveAndAble())
			return;
		
		if (PlayingJumpBlockAnimation())
			return;
			
		willJump = true;
	}
	
	bool
	PlayingJumpBlockAnimation()
	{
		for (int i = 0; i < jumpBlockingAnimations.Length; i++)
			if (playerAnimation.animationNode[jumpBlockingAnimations[i].name].enabled)
				return true;
		
		return false;
	}
	
	public void
	Run()
	{
		if (!enabled) return;
		willRun = true;
	}
	
	public bool
	AliveAndAble()
	{
		return (health.Alive() && !tempDeath);
	}
	
	public void
	SetClimbing(bool _climbing)
	{
		climbing = _climbing;
	}
	
	public bool
	IsClimbing()
	{
		return climbing;
	}

	private void
	OnKill(bool gameOver)
	{
		// With a zero modifier, both curves give zero horizontal speed.
		speedModifier = 0;
		tempDeath = true;
	}

	// Dead: the continue screen, or its give up where the game mode allows no continues
	void
	OnDeath()
	{
		UIMenuManager menuManager = UIMenuManager.GetInstance();
		menuManager.TransitionToMenu(continueMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Clear, UIMenuManager.TransitionOptions.TransitionBoth);
		// GiveUp goes to the continue menu just made current.
		if (!GameModeManager.GetEnableContinues())
		{
			menuManager.GetCurrentMenu().SendMessage("GiveUp");
		}
	}

	public void
	OnUIEnablerZoneEnter(UIElementEnabler enabler)
	{
		if (uiEnablerZone != null) {
			Debug.LogError("PlayerMovement.OnUIEnablerZoneExit(): Enabler overlap");
		}
		if (enabler.triggerWithGesture || enabler.helpWhenStuck) {
			uiEnablerZoneTime = 0;
			uiEnablerZone = enabler;
		}
	}

	public void
	OnUIEnablerZoneExit(UIElementEnabler enabler)
	{
		// Exits of enablers that were never stored at enter are ignored.
		if (!enabler.triggerWithGesture && !enabler.helpWhenStuck && uiEnablerZone != enabler) {
			return;
		}
		if (uiEnablerZone == enabler) {
			uiEnablerZoneTime = 0;
			uiEnablerZone = null;
		} else {
			Debug.LogError("PlayerMovement.OnUIEnablerZoneExit(): Enabler mismatch");
		}
	}
}
