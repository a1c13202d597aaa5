/*
 * Frees a hostage. Rescued swaps optional show/hide objects, schedules a delayed freed sound,
 * optionally enables particles and cross-fades the free animation. It also makes the hostage
 * invincible, stops its CharlieAnimation, notifies this hierarchy and listeners, and spawns an
 * award message. Then it optionally deactivates the object once the animation length has passed.
 * OnKill instead halts animation and spawns the killed message. OnSpawn re-hides showObject so a
 * reused object starts fresh.
 */
using UnityEngine;

public class HostageFree : MonoBehaviour {
    public GameObject[] hostageRescuedListeners;
    public AnimationClip freeAnimation;
    public GameObject rescuedAwardMessage;
    public GameObject killedMessage;
    private bool dead;
    private CharlieAnimation charlieAnimation;
    private Animation animationNode;
    private EmitOnce emitOnce;
    public Vector3 resucedAwardMessageOffset = new Vector3( 0, 2.0f, 0 );
    public AudioClip freedSound;
    public GameObject hideObject;
    public GameObject showObject;
    public float freedSoundDelay = 2.0f;
    public bool enableParticles = true;
    public bool disableAtAnimationEnd = true;

    void OnSpawn () {
        if(showObject!=null){
            showObject.SetActiveRecursivelyNoAlloc(false);
        }
    }

    public void Awake () {
        charlieAnimation = GetComponent<CharlieAnimation>();
        animationNode = GetComponent<Animation>();
        emitOnce = GetComponentInChildren<EmitOnce>();
    }

    private void PlayFreedSound () {
        if ( audio != null && freedSound != null) {
            audio.clip = freedSound;
            audio.Play();
        }
    }
    
    public void Rescued () {
        if ( dead ) {
            return;
        }

        // The swap happens only when both objects are assigned.
        if(hideObject != null && showObject != null)
        {
            hideObject.SetActiveRecursivelyNoAlloc (false);
            showObject.SetActiveRecursivelyNoAlloc (true);
        }

        Invoke( "PlayFreedSound", freedSoundDelay );

        // Particles depend on an EmitOnce found in children at Awake.
        if (enableParticles)
            emitOnce.enabled = true;
        // Adds the clip on first use so CrossFade and the length lookup by name can find it.
        if ( animationNode[freeAnimation.name] == null ) {
            animationNode.AddClip( freeAnimation, freeAnimation.name );
        }
        animationNode.CrossFade( freeAnimation.name );
        // The clip length times DeactivateMe below.
        float freeAnimDuration = animationNode[freeAnimation.name].length;
        gameObject.SendMessage( "Invincible", true, SendMessageOptions.DontRequireReceiver );

        // Stop charlies script.
        charlieAnimation.enabled = false;

        // Reaches this object and its children without requiring a handler.
        BroadcastMessage( "OnRescued", SendMessageOptions.DontRequireReceiver );

        for ( int j = 0; j < hostageRescuedListeners.Length; j++ ) {
            // Uses the default SendMessage options, so each listener is expected to implement
            // OnRescued; the hostage object is passed as the argument.
            hostageRescuedListeners[j].SendMessage( "OnRescued", gameObject );
        }

        if ( rescuedAwardMessage != null ) {
            // The killed message reuses the same offset above the hostage.
            ObjectPoolManager.InstantiatePooled( rescuedAwardMessage, transform.position + resucedAwardMessageOffset, new Quaternion() );
        }
        
        if (disableAtAnimationEnd)
            Invoke( "DeactivateMe", freeAnimDuration );
    }

    private void DeactivateMe () {
        gameObject.SetActiveRecursivelyNoAlloc (false);
    }

    void OnKill ( bool gameOver ) {
        charlieAnimation.enabled = false;
        animationNode.Stop();
        animationNode.enabled = false;
        if ( killedMessage != null ) {
            ObjectPoolManager.InstantiatePooled( killedMessage, transform.position + resucedAwardMessageOffset, new Quaternion() );
        }
    }
}
