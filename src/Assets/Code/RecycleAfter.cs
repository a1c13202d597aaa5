/*
 * Returns its GameObject to the object pool, or deactivates it, after a delay taken from its
 * effects. Awake finds the Animation, and CalculateDelay finds the ParticleEmitter and AudioSource
 * on the object or its children, then reduces the durations of the selected sources to one delay.
 * Start schedules Recycle after that delay with Invoke. OnEndOfLevelAutoPool cancels the pending
 * call and recycles at once.
 */
using UnityEngine;

public class RecycleAfter : MonoBehaviour
{
	public enum RecycleWhen
	{
		Longest,
		Shortest
	};

	public RecycleWhen recycleWhen;

	public bool onEmitEnergyEnd = true;
	public bool onSoundEnd = true;
	public bool onAnimationEnd = true;
	public bool onTimeout;

	public float timeout;

	public bool pooled = true;

	public Animation animationComponent;
	public AudioSource audioSource;
	public ParticleEmitter emitter;

	private float delay;

	private AnimationState[] animationStates;

	public float GetDelay()
	{
		return delay;
	}

	void Awake()
	{
		if( animationComponent == null ) {
			animationComponent = animation;
		}

		if( animationComponent == null ) {
			animationComponent = GetComponentInChildren<Animation>();
		}

		if( animationComponent != null ) {
			// States are copied into an array sized by GetClipCount, so CalculateDelay can read
			// each state's length, time and speed.
			animationStates = new AnimationState[animationComponent.GetClipCount()];

			int i = 0;
			foreach( AnimationState state in animationComponent ) {
				animationStates[i] = state;
				i++;
			}
		}

		CalculateDelay();
	}

	void OnEndOfLevelAutoPool()
	{
		CancelInvoke();
		Recycle();
	}

	void CalculateDelay()
	{
		float longest = 0;
		bool hasDuration = false;
		float shortest = float.MaxValue;
		
		if( emitter == null ) {
			emitter = particleEmitter;
		}

		if( emitter == null ) {
			emitter = GetComponentInChildren<ParticleEmitter>();
		}

		if( onEmitEnergyEnd && emitter != null ) {
			longest = Mathf.Max( longest, emitter.maxEnergy );
			shortest = Mathf.Min( shortest, emitter.minEnergy );

			hasDuration = true;
		}

		if( audioSource == null ) {
			audioSource = audio;
		}

		if( audioSource == null ) {
			audioSource = GetComponentInChildren<AudioSource>();
		}

		if( onSoundEnd && audioSource != null && audioSource.clip != null ) {
			longest = Mathf.Max( longest, audioSource.clip.length );
			shortest = Mathf.Min( shortest, audioSource.clip.length );

			hasDuration = true;
		}

		if( onAnimationEnd && animationStates != null && animationStates.Length > 0 ) {
			for( int i = 0; i < animationStates.Length; i++ ) {
				AnimationState state = animationStates[i];

				if( state.enabled && state.speed > 0 ) {
					// This is the remaining play time at the current speed: length 2, time 0.5 and
					// speed 1.5 give 1 second.
					float duration = ( state.length - state.time ) / state.speed;

					longest = Mathf.Max( longest, duration );
					shortest = Mathf.Min( shortest, duration );

					hasDuration = true;
				}
			}
		}

		if( onTimeout ) {
			longest = Mathf.Max( longest, timeout );
			shortest = Mathf.Min( shortest, timeout );

			hasDuration = true;
		}

		// Example: emitter energy 1 to 2 plus a 3 second clip give longest 3 and shortest 1. With
		// Shortest and no source at all, shortest would stay at float.MaxValue, so it is replaced
		// by 0.
		delay = shortest;

		if( recycleWhen == RecycleWhen.Longest ) {
			delay = longest;
		} else if( hasDuration == false ) {
			delay = 0;
		}
	}
	
	void Start()
	{
		// CancelInvoke drops any earlier pending Recycle, so only one call is scheduled.
		CancelInvoke();
		Invoke( "Recycle", delay );
	}

	void Recycle()
	{
		if( pooled ) {
			ObjectPoolManager.DestroyPooled( gameObject );
		} else {
			gameObject.SetActiveRecursivelyNoAlloc( false );
		}
	}
}
