/*
 * Decides when an object blinks and starts the blink. Depending on startBlinkWhen, Start, a timer,
 * a collision, a shot, a blink message or CustomTimeout calls StartBlink. StartBlink spawns a
 * pooled Blinker, gives it the targets and plays animationClip on it. After the clip's length it
 * disables that blinker and runs BlinkOver here, which can spawn an effect and then pool or
 * deactivate this object.
 */
using UnityEngine;


public class BlinkerParameters : MonoBehaviour {
	public enum BlinkEvent {
		Start,
		OnCollisionEnter,
		OnTimeout,
		OnShot,
		OnBlinkEvent,
		OnCustomTimeout
	}
	
	public AnimationClip animationClip;
	public Renderer[] targets;
	public bool blinkOnStart;
	public bool recycleAfterBlink;
	public bool multiBlink;
	public GameObject blinker;
	public GameObject blinkOverEffect;
	public bool spawnBlinkOverEffect;
	public Transform effectSpawn;
	
	public bool pooled = true;
	public bool startTargetsVisible = true;
	private bool blinkingStarted = false;
	
	public float timeout = 1.0f;
	public BlinkEvent startBlinkWhen = BlinkEvent.Start;
	
	void Awake() {
		if(effectSpawn == null) {
			effectSpawn = transform;
		}
	}	
	
	public void Start () {
		// Clears pending invokes and the started flag, so calling Start again rearms the trigger
		// from a clean state.
		CancelInvoke();
		blinkingStarted = false;
		
		if(blinker == null) {
			Debug.LogWarning(gameObject.name + " " + GetType().Name + ".StartBlink(): no blinker set.");
			// Once disabled, every later StartBlink returns 0 at once.
			enabled = false;
		}
		
		// Only the Start mode also needs blinkOnStart; the other modes fire from their own events.
		if(blinkOnStart && startBlinkWhen == BlinkEvent.Start) {
			StartBlink();
		}
		
		if(startBlinkWhen == BlinkEvent.OnTimeout) {
			Invoke("StartBlink", timeout);
		}
		
		// Sort out targets visibility on start
		if(startTargetsVisible) {
			for(var i = 0; i < targets.Length; i++) {
				var renderer = targets[i];
				if(renderer != null) {
					renderer.enabled = true;
				}
			}
		}
	}
	
	private void OnBlinkEvent() {
		if(startBlinkWhen == BlinkEvent.OnBlinkEvent) {
			StartBlink();
		}
	}
	
	void OnEndOfLevelAutoPool() {
		// Only objects that have blinked and are set to recycle are disabled here; others stay as
		// they are.
		if(blinkingStarted && recycleAfterBlink) {
			CancelInvoke();
			Disable();
		}
	}
	
	private void OnCollisionEnter(Collision collision) {
		if(startBlinkWhen == BlinkEvent.OnCollisionEnter) {
			StartBlink();
		}
	}
	
	private void OnShot(Shootable.OnShotParameters shotParameters) {
		if(startBlinkWhen == BlinkEvent.OnShot) {
			StartBlink();
		}
	}
	
	public void CustomTimeout() {
		if(startBlinkWhen == BlinkEvent.OnCustomTimeout) {
			Invoke("StartBlink", timeout);
		}
	}
	
	public float StartBlink() {
		if(!enabled) {
			return 0.0f;
		}
		
		// Without multiBlink only the first trigger blinks. With it, each trigger spawns its own
		// blinker, and these run at the same time.
		if(blinkingStarted && !multiBlink) {
			return 0.0f;
		}
		
		// The flag is set before the target and blinker checks, so a failed attempt still uses up
		// the single allowed blink.
		blinkingStarted = true;
		
		if(targets.Length == 0) {
			Debug.LogWarning("There are no targets in BlinkerParameters on " + gameObject.name + ".");
			return 0.0f;
		}
		
		if(blinker == null) {
			Debug.LogWarning(gameObject.name + " " + GetType().Name + ".StartBlink(): no blinker set.");
			return 0.0f;
		}
		
		// Spawn a blinker instance to run the blink animation
		GameObject newAnimationObject = ObjectPoolManager.InstantiatePooled(blinker, transform.position, transform.rotation);
		
		Blinker blinkerComponent = newAnimationObject.GetComponent<Blinker>();
		
		blinkerComponent.targets = targets;
		blinkerComponent.Initialise();
		newAnimationObject.animation.Play(animationClip.name);
		
		// Returns the clip length in seconds: a 0.5 s clip returns 0.5, and the blinker is
		// disabled and BlinkOver runs at 0.5 s. A return of 0 means no blink started.
		float animDuration = animationClip.length;
		blinkerComponent.Invoke("Disable", animDuration);
		
		Invoke("BlinkOver", animDuration);
		
		return animDuration;
	}
	
	private void BlinkOver() {
		if(spawnBlinkOverEffect && blinkOverEffect != null) {
			ObjectPoolManager.InstantiatePooled(blinkOverEffect, effectSpawn.position, Quaternion.identity);
		}
		
		if(recycleAfterBlink) {
			Disable();
		}
	}
	
	private void Disable() {
		if(pooled) {
			ObjectPoolManager.DestroyPooled(gameObject);	
		} else {
			gameObject.SetActiveRecursivelyNoAlloc(false);
		}
		
	}
}
