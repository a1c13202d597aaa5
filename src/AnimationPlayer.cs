/*
 * Controls one Animation component through one set of calls, defaulting to the GameObject's own
 * Animation when none is assigned. The play, crossfade and queue methods each add the clip under
 * its own name when addClips is set and the node lacks it. They record it as LastPlayed and then
 * address it by name. Every method returns quietly if there is no animation node.
 */
using UnityEngine;

public class AnimationPlayer : MonoBehaviour { 
	// This class wraps and mimics the behaviour of the include Unity animation class,
	// although it is designed to be cleaner in usage and only to control one animation.
	
	public Animation animationNode;
	public bool addClips;
	public bool sampleOnAwake = false;
	/// <summary>
	/// Reported by LastPlayed until some clip is played, crossfaded or queued.
	/// </summary>
	public AnimationClip defaultLastPlayed;
    AnimationClip lastPlayed;

	public AnimationClip LastPlayed { get { return lastPlayed; } }
    void Awake() {
		if (animationNode == null) {
			animationNode = animation;
		}
		// Plays the default clip, applies its pose at once with Sample, then stops, so the object
		// starts posed at that clip's first frame.
		if (sampleOnAwake) { 
			animationNode.Play();
        	animationNode.Sample();
        	animationNode.Stop();			
		}
		lastPlayed = defaultLastPlayed;
    }

	public void PlayAnimation(AnimationClip clip){
		if (animationNode == null){
			return;
		}
		// Without addClips the clip must already exist on the node under its name.
		if (addClips && animationNode[clip.name] == null){
			animationNode.AddClip(clip, clip.name);
		}
		lastPlayed = clip;
		animationNode.Play(clip.name);
	}
	
	public void SetNormalizedTime(AnimationClip clip, float normalizedTime) {
		if (animationNode == null) {
			return;
		}
		string clipName = clip.name;
		// Only moves a clip that is currently enabled, and it assumes the node already has a state
		// for that clip name.
		if (animationNode[clipName].enabled) {
			animationNode[clipName].normalizedTime = normalizedTime;
		}
	}

	public void CrossFadeAnimation(AnimationClip clip, float fadeLength){
		if (animationNode == null){
			return;
		}
		if (addClips && animationNode[clip.name] == null){
			animationNode.AddClip(clip, clip.name);
		}
		lastPlayed = clip;
		animationNode.CrossFade(clip.name, fadeLength);
	}
	
	public void QueueAnimation(AnimationClip clip){
		if (animationNode == null) {
			return;
		}
		if (addClips && animationNode[clip.name] == null){
			animationNode.AddClip(clip, clip.name);
		}
		lastPlayed = clip;
		animationNode.PlayQueued(clip.name);
	}
	
	public void StopAnimation(AnimationClip clip){
		if (animationNode == null){
			return;
		}
		animationNode.Stop(clip.name);
	}
	
	public void StopAnimations(){
		if (animationNode == null){
			return;
		}
		animationNode.Stop();
	}
	
	public void Sample(){
		if (animationNode == null) {
			return;
		}
		animationNode.Sample();
	}
}
