/*
 * Plays a pair of legacy Animation clips that bring an object on and off, with optional one-shot
 * sounds and InvokerComponent callbacks. SlideOn restarts the on-clip. When automaticSlideOff is
 * set, it schedules SlideOff after the clip length plus additionalOnTime, either through
 * MonoBehaviour.Invoke or through realTimeSlideOffTimer, which Update counts down. SlideOff waits
 * until the on-clip has finished, so the off-clip never cuts it short. The Reset methods snap the
 * pose to the start or end of either clip and clear pending timers and sound. Clip names are
 * cached in Awake and used for every later lookup.
 */
using System.Xml.Serialization;

using UnityEngine;

public class SlideOnOff : MonoBehaviour
{
	public AnimationClip slideOn;
	public AnimationClip slideOff;
	public bool automaticSlideOff = true;
	public AudioClip slideOnSound;
	public AudioClip slideOffSound;
	
	public float additionalOnTime;
	public bool forceSampleOnSlideOn;
	public bool resetOnEnable;
	
	public InvokerComponent slideOnInvoke;
	public InvokerComponent slideOffInvoke;
	
	public bool realTime;
	/// <summary>
	/// Seconds left before a real-time SlideOff; zero means nothing is pending. It is only counted
	/// down when realTime is set.
	/// </summary>
	float realTimeSlideOffTimer;
	
	/// <summary>
	/// Stays empty when the clip is unassigned, and every lookup then goes through this name.
	/// </summary>
	string slideOnName = string.Empty;
	string slideOffName = string.Empty;
	public bool crossfadeOff = true;
	public bool ignoreDoubleSlides;
	
	void Awake()
	{
		if(slideOn != null)
			slideOnName = slideOn.name;
		if(slideOff != null)
			slideOffName = slideOff.name;
	}
	
	void Update()
	{
		if(realTime)
		{
			if(realTimeSlideOffTimer > 0)
			{
				// Example: with 0.5 left and deltas of 0.3 per frame, it reads 0.2, then -0.1,
				// which is clamped to 0, and SlideOff fires on the second frame.
				realTimeSlideOffTimer -= DeltaRealtime.deltaRealtimeCapped;
				if(realTimeSlideOffTimer <= 0)
				{
					realTimeSlideOffTimer = 0;
					SlideOff();
				}
			}
		}
	}
	
	public float GetSlideOnLength()
	{
		if(slideOn == null || animation[slideOnName] == null)
			return 0;
		return animation[slideOnName].length;
	}
	
	public float GetSlideOnTimeLeft()
	{
		if(slideOn == null || animation[slideOnName] == null)
			return 0;
		// Only an enabled clip reports remaining time, so a stopped clip reports zero even if its
		// time was left partway through.
		if(animation[slideOnName].enabled)
			return animation[slideOnName].length - animation[slideOnName].time;
		return 0;
	}
	
	
	public float GetSlideOffLength()
	{
		if(slideOff == null || animation[slideOffName] == null)
			return 0;
		return animation[slideOffName].length;
	}
	
	public float GetSlideOffTimeLeft()
	{
		if(slideOff == null || animation[slideOffName] == null)
			return 0;
		if(animation[slideOffName].enabled)
			return animation[slideOffName].length - animation[slideOffName].time;
		return 0;
	}
	
	public bool OnScreen()
	{
		// Counts as on screen while the on-clip is active, or while the off-clip is enabled and
		// not yet at its end. An off-clip parked at normalizedTime 1 counts as off.
		return (animation[slideOnName] != null && animation[slideOnName].enabled) || (animation[slideOffName] != null && animation[slideOffName].enabled && animation[slideOffName].normalizedTime < 1);
	}
	
	public float SlideOn()
	{
		// CancelInvoke with no name cancels every pending Invoke on this behaviour, including a
		// deferred SlideOff from an earlier call.
		CancelInvoke();
		realTimeSlideOffTimer = 0;
		if(animation[slideOnName] == null)
		{
			Debug.LogWarning(GetType().Name+".SlideOn(): There is no animation called "+slideOnName+".");
			return 0;
		}
		
		// With ignoreDoubleSlides, a repeat call while the on-clip plays leaves it running and
		// reports the remaining time. No sound, callback or slide-off schedule is started here.
		if(ignoreDoubleSlides && animation[slideOnName].enabled)
			return Mathf.Max(0, animation[slideOnName].length - animation[slideOnName].time);
		
		// Calling Stop before Play rewinds the clip, so a repeat call starts from the first frame.
		animation.Stop(slideOnName);
		animation.Play(slideOnName);
		if(forceSampleOnSlideOn)
			animation.Sample();
		
		if(audio != null && slideOnSound != null)
			audio.PlayOneShot(slideOnSound);
		
		if(automaticSlideOff)
		{
			// Example: a 0.5 s clip with additionalOnTime 2 gives SlideOff 2.5 s after this call.
			float slideOffTime = additionalOnTime + animation[slideOnName].length;
			if(realTime)
			{
				realTimeSlideOffTimer = slideOffTime;
			}
			else
			{
				this.Invoke("SlideOff", slideOffTime);
			}
		}
		
		if(slideOnInvoke != null)
			slideOnInvoke.Fire();

		// The return value is the clip length only, without the additionalOnTime hold.
		return animation[slideOnName].length;
	}
	
	public float SlideOff()
	{
		CancelInvoke("SlideOff");
		realTimeSlideOffTimer = 0;
		//if the slideOn is still playing, set a timer for when we want to play the slidOff,
		//otherwise we will be slideOff before the slideOn animation has ended.
		if(animation[slideOnName] != null && animation[slideOnName].enabled && animation[slideOnName].normalizedTime < 1)
		{
			float timeTillEndOfSlideOn = animation[slideOnName].length - animation[slideOnName].time;
			if(realTime)
			{
				realTimeSlideOffTimer = timeTillEndOfSlideOn;
			}
			else
			{
				this.Invoke("SlideOff",timeTillEndOfSlideOn);
			}
			// Example: a 1 s on-clip at time 0.4 with a 0.5 s off-clip returns 0.6 + 0.5 = 1.1 s
			// until fully off.
			return timeTillEndOfSlideOn + GetSlideOffLength();
		}
		
		// CrossFade blends from whatever is playing. The else branch restarts the off-clip from
		// its first frame.
		if(crossfadeOff)
			animation.CrossFade(slideOffName);
		else
		{
			animation.Stop(slideOffName);
			animation.Play(slideOffName);
		}
		
		if(audio != null && slideOffSound != null)
			audio.PlayOneShot(slideOffSound);
		
		if(slideOffInvoke != null)
			slideOffInvoke.Fire();
		
		return GetSlideOffLength();
	}
	
	void OnEnable()
	{
		if(resetOnEnable)
		{
			// Sampling the end of the off-clip puts the object in its final off pose each time it
			// is enabled.
			ResetAtEndOfOff();
		}
	}
	
	public void ResetAtStartOfOff()
	{
		animation.Stop(slideOnName);
		ResetAt(slideOffName, 0);
	}
	
	public void ResetAtEndOfOff()
	{
		animation.Stop(slideOnName);
		ResetAt(slideOffName, 1);
	}
	
	public void ResetAtStartOfOn()
	{
		animation.Stop(slideOffName);
		ResetAt(slideOnName, 0);
	}
	
	public void ResetAtEndOfOn()
	{
		animation.Stop(slideOffName);
		ResetAt(slideOnName, 1);
	}
	
	/// <summary>
	/// Poses the object at a fraction of one clip (0 is the start, 1 the end) without leaving it
	/// playing. It also stops the AudioSource and clears all pending slide timers.
	/// </summary>
	void ResetAt(string animationName, float normalizedTime)
	{
		if(audio != null)
			audio.Stop();
		
		CancelInvoke();
		realTimeSlideOffTimer = 0;
		if(animation[animationName] == null)
			return;
		// ensure the animation is enabled so it samples, otherwise sampling is unreliable.
		if(!animation[animationName].enabled)
			animation.Play(animationName);
		
		animation[animationName].normalizedTime = normalizedTime;
		animation.Sample();
		
		// Stopping after Sample keeps the pose but leaves the clip disabled, so OnScreen and the
		// time-left getters treat it as not playing.
		animation.Stop(animationName);
	}
}
