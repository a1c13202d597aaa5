/*
 * Drives a boss through its phases around one main animation clip. Awake leaves the whole object
 * inactive until StartSpawn plays that clip. StartPhase freezes the clip while a started phase
 * runs. OnKill resumes the clip when the phase reports dead, then crossfades to the end loop once
 * the clip's remaining time has passed.
 */
using UnityEngine;

public class MultiPhaseBossController : MonoBehaviour {

	public BossPhase[] phases;
	public AnimationClip mainAnimation;
	public AnimationClip endLoopingAnimation;
	public Animation animationNode;
	/// <summary>
	/// Index into phases of the phase last started; it stays 0 until StartPhase changes it.
	/// </summary>
	int currentPhase;
	
	void Awake()
	{
		for (int phaseSearch = 0; phaseSearch < phases.Length; phaseSearch++)
		{
			phases[phaseSearch].Initialise (gameObject);
		}
				
		if (animationNode == null)
			animationNode = animation;
		
		if (mainAnimation != null && animationNode[mainAnimation.name] == null)
			animationNode.AddClip (mainAnimation, mainAnimation.name);
		
		if (endLoopingAnimation != null && animationNode[endLoopingAnimation.name] == null)
			animationNode.AddClip (endLoopingAnimation, endLoopingAnimation.name);

		// The boss stays hidden, children included, until StartSpawn reactivates it.
		gameObject.SetActiveRecursivelyNoAlloc(false);
	}
	
	public void StartSpawn()
	{
		gameObject.SetActiveRecursivelyNoAlloc(true);
		Invoke ("Spawn", 0f);
	}
	
	void Spawn()
	{
		animationNode.Play(mainAnimation.name);
	}
	
	void Disable()
	{
		transform.parent.gameObject.SetActiveRecursivelyNoAlloc(false);
	}
		
	void EndPhase()
	{
		CancelInvoke();
		phases[currentPhase].EndPhase();
	}
	
	void StartPhase(int newPhase)
	{
		CancelInvoke();
		// Out-of-range indices are ignored, but pending invokes have already been cancelled by
		// then.
		if (newPhase >= phases.Length)
			return;
		
		if (phases[currentPhase].IsPhaseActive())
			phases[currentPhase].EndPhase();
		currentPhase = newPhase;

		// Speed 0 holds the main clip mid-play for the phase. If the phase does not start or the
		// clip is not playing, the end loop is scheduled instead.
		if (phases[newPhase].StartPhase() && animationNode[mainAnimation.name].enabled)
		{
			animationNode[mainAnimation.name].speed = 0f;
		}
		else
		{
			// The delay is the clip's remaining time: at normalizedTime 0.25 of an 8 s clip,
			// PlayEndLoop fires after 6 s.
			Invoke ("PlayEndLoop", (1f - animationNode[mainAnimation.name].normalizedTime) * mainAnimation.length);
		}
	}
	
	void PlayEndLoop()
	{
		if (endLoopingAnimation != null)
		{
			animationNode.CrossFade(endLoopingAnimation.name, 0.5f);
		}
	}

	void OnKill(bool gameOver)
	{
		if (phases[currentPhase].ReportDead() && animationNode[mainAnimation.name].enabled)
		{
			CancelInvoke();
			animationNode[mainAnimation.name].speed = 1f;
			Invoke ("PlayEndLoop", (1f - animationNode[mainAnimation.name].normalizedTime) * mainAnimation.length);
		}
	}
}
