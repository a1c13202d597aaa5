/*
 * Plays a random clip from randomAnimations on the attached Animation component at random
 * intervals. Each wait is a random value between minWait and MaxWait plus the length of the
 * current default clip. OnEnable poses the object at the last frame of its default clip. OnKill
 * can disable the component.
 */
using UnityEngine;

public class PlayAnimationsRandomly : MonoBehaviour
{
	public float initialAdditionalWait = 0;
	
	public float minWait = 0;
	public float MaxWait = 0;
	public AnimationClip[] randomAnimations;
	
	float nextPlayTime = 0;
	
	public Renderer mainRenderer;
	
	public bool playOnlyWhenVisible = true;
	public bool stopOnKilled = true;

    void Start ()
    {
		PickNextPlayTime();
		
		nextPlayTime += initialAdditionalWait;
	}
	
	void PickNextPlayTime()
	{	
		float intialPlayTimeRange = 0;
		// After PlayAnimation this is the clip just chosen. For example, a 2 s clip with waits of
		// 1–3 s puts the next play 3–5 s after it starts.
		if(animation.clip != null)
			intialPlayTimeRange = animation.clip.length;
		
		nextPlayTime = Time.time + UnityEngine.Random.Range(minWait, MaxWait) + intialPlayTimeRange;
	}
	
	void Update()
    {
		if(Time.time >= nextPlayTime)
			PlayAnimation();
	}
	
	void PlayAnimation()
	{
		// An off-screen skip does not reschedule, so the animation plays on the first frame the
		// renderer is visible again.
		if(playOnlyWhenVisible && mainRenderer != null && !mainRenderer.isVisible)
			return;
		
		if(animation != null && randomAnimations != null && randomAnimations.Length > 0)
		{
			int randomIndex = Mathf.Min(randomAnimations.Length - 1, UnityEngine.Random.Range(0, randomAnimations.Length));
	        animation.clip = randomAnimations[randomIndex];
	        animation.Play(randomAnimations[randomIndex].name);
		}
		
		PickNextPlayTime();
	}

    /// <summary>
    /// Jumping the default clip to normalizedTime 1, sampling and then stopping leaves the object
    /// posed at the clip's final frame with nothing running. Start runs after this and recomputes
    /// nextPlayTime, adding initialAdditionalWait.
    /// </summary>
    void OnEnable()
    {
        PickNextPlayTime();
        animation.Play();
                
	    if(animation.clip != null)
            animation[animation.clip.name].normalizedTime = 1.0f;

	    animation.Sample();
        animation.Stop();
    }
	
	void OnKill(bool gameOver)
    {
		if(stopOnKilled)
			enabled = false;	
	}
}
