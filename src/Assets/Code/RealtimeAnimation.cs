/*
 * Drives legacy Animation states from unscaled time so they keep playing while Time.timeScale is
 * slowed or zero. Start gathers the states once, either every state on animationNode or only those
 * named by specificAnimations. LateUpdate then runs each frame: SetTimeState picks real-time or
 * game-time mode, UseRealTime and UseGameTime change the states' speed, and the loop advances or
 * overwrites each state's time. The usingRealTime flag is shared by these methods and guards each
 * switch, so speeds are only rewritten when the mode actually changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RealtimeAnimation : MonoBehaviour
{
	public bool realTimeAnimation = true;
	public bool cappedRealtimeAnimation = false;
	public bool globalSync = false;

	/// <summary>
	/// When true, real-time mode is used only while Time.timeScale is below
	/// realTimeAnimationTimeScaleThreshold; when false, real-time mode is entered on the first
	/// frame and kept.
	/// </summary>
	public bool realTimeOnlyWhenSlow = false;

	public float realTimeAnimationTimeScaleThreshold = 1;

	public Animation animationNode;

	public AnimationClip[] specificAnimations;

	private AnimationState[] animationStates;

	private bool usingRealTime = false;

	private List<AnimationState> animationStateList = new List<AnimationState>( 8 );

	void Start()
	{
		if( animationNode == null ) {
			animationNode = animation;
		}
		
		// Loop through the Animation components and store the animation states
		animationStateList.Clear();
		if( specificAnimations == null || specificAnimations.Length <= 0 ) {
			foreach( AnimationState state in animationNode ) {
				animationStateList.Add( state );
			}
		} else {
			for( int i = 0 , imax = specificAnimations.Length; i < imax; i++ ) {
				// Null entries stored here are skipped by every loop below.
				AnimationState state = animationNode[specificAnimations[i].name];
				animationStateList.Add( state );
			}
		}
		animationStates = animationStateList.ToArray();

		// Set the correct time for all animations
		LateUpdate();
	}

	void SetTimeState()
	{
		if( realTimeOnlyWhenSlow ) {
			// Example: with threshold 1, timeScale 0.5 switches to real time; when timeScale
			// returns to 1, the >= test switches back to game time.
			if( usingRealTime && Time.timeScale >= realTimeAnimationTimeScaleThreshold ) {
				UseGameTime();
			} else if( !usingRealTime && Time.timeScale < realTimeAnimationTimeScaleThreshold ) {
				UseRealTime();
			}
		} else {
			if( !usingRealTime ) {
				UseRealTime();
			}
		}
	}

	void UseRealTime()
	{
		if( animationStates == null ) {
			Debug.LogError( "RealtimeAnimation.UseRealTime(): animationStates == null on object " + gameObject.name );
			return;
		}
		
		if( usingRealTime )
			return;

		usingRealTime = true;

		// Speed 0 stops the Animation component from advancing these states, so only LateUpdate
		// moves their time while in real-time mode.
		for( int i = 0; i < animationStates.Length; ++i ) {
			AnimationState state = animationStates[i];
			if( state != null ) {
				state.speed = 0;	// Disable the animation
			}
		}
	}

	void UseGameTime()
	{
		if( animationStates == null ) {
			Debug.LogError( "RealtimeAnimation.UseGameTime(): animationStates == null on object " + gameObject.name );
			return;
		}
		
		if( !usingRealTime ) // Already using game time animation
			return;

		usingRealTime = false;

		for( int i = 0; i < animationStates.Length; ++i ) {
			AnimationState state = animationStates[i];
			if( state != null ) {
				state.speed = 1;	// Re-enable the animation
			}
		}
	}

	void LateUpdate()
	{
		if( animationStates == null ) {
			Debug.LogError( "RealtimeAnimation.LateUpdate(): animationStates == null on object " + gameObject.name );
			return;
		}

		SetTimeState(); // Set whether we are in game time or realtime animation

		for( int i = 0; i < animationStates.Length; ++i ) {
			AnimationState state = animationStates[i];
			if( state == null || !state.enabled )
				continue;
			// dT is the unscaled frame delta from DeltaRealtime, capped or uncapped according to
			// cappedRealtimeAnimation.
			float dT = cappedRealtimeAnimation ? DeltaRealtime.deltaRealtimeCapped : DeltaRealtime.deltaRealtime;
			
			if( realTimeAnimation && usingRealTime ) {
				// Without globalSync each state adds dT to its own time; with it, every state is
				// set to realtimeSinceStartup, so separate objects show the same frame.
				float realTimeTime = globalSync ? Time.realtimeSinceStartup + 0* dT : state.time + dT;
				state.time = realTimeTime;
			} else {
				if( globalSync ) {
					state.time = Time.time;	// Keep game time animations globally in sync by setting the time every frame
				}
			}
		}
	}
}
