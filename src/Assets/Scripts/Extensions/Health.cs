/*
 * Tracks a hit-point value for a game object and turns incoming damage into effects, sounds,
 * animations, messages and a delayed death action. DamageHealth subtracts the damage and sends an
 * "OnDamaged" message to the object and to each kill listener. When health drops from above zero
 * to zero or below, it calls Kill, which plays the death animation or blinker and schedules Death
 * for after the longer of the two. Death sends "OnDeath", then deactivates, destroys, respawns or
 * leaves the object according to deathOption. A static list of enabled instances not tagged Player
 * feeds GetFurthestActiveHealthDistance; that result is cached for one frame and invalidated
 * whenever an instance is enabled or disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Health : MonoBehaviour
{
    // Constant Settings
    private const float MIN_HEALTH_DISTANCE = 80.0f;
    /// <summary>
    /// Returned when no instance is registered or none lies near the viewport.
    /// </summary>
    private const float DEFAULT_DISTANCE = float.MaxValue;
    
    public enum DamageType
    {
        Bullet,
        Explosion,
        Spikes,
        Fall,
        Boulder,
        Blade,
        MummyTouch,
        All
    };
    
    public enum DeathOptions
    {
        Deactivate,
        Respawn,
        Destroy,
        Nothing
    };

    /// <summary>
    /// One instance is passed to every OnDamaged receiver, and DamageHealth writes killed and
    /// healthLeft into it, so the caller and all receivers see the same results.
    /// </summary>
    public class OnDamagedParameters
    {
        public DamageType damageType;
        public bool killed;
        public float damage;
        public bool invulnerable = false;
        public int sprayId;
        public bool chainReaction = false;
        public Vector3 point;
        public float healthLeft;
        public PlayerGun.WeaponType weaponType;
        public int shotPower = 0;
        public Shootable.VictomType victomType;
        public bool autoPickupCoins = false;
        public bool playerJumping = false;
        public bool bonusBulletsActive = false;
    }
    
    public GameObject damageEffect;
    public GameObject deathEffect;
    public bool spawnDamageEffectOnShotPoint;
    public BlinkerParameters blinkerParameters;
    public AnimationClip deathAnimation;
    public AnimationClip hurtAnimation;
    public bool stopAnimationsOnDeath;
    
    public Animation deathAnimationNode;

    public bool isKinematicOnDeath;
    public Rigidbody rigidbodyNode;
    public bool regenerateHealth;
    public float regenerationDelay;
    public bool useRegenerationRate;
    public float regenerationRate;
    public DeathOptions deathOption;
    /// <summary>
    /// Each non-null entry receives the same OnDamaged, OnKill and OnDeath messages this object
    /// sends to itself.
    /// </summary>
    public GameObject[] killListeners;
    
    public AudioClip deathSound;
    /// <summary>
    /// When deathSound is set, Awake puts it at the front of this array, so a single random pick
    /// covers both.
    /// </summary>
    public AudioClip[] deathSounds;
    public AudioClip hurtSound;
    
    public bool killComboOnDeath;
    public bool finishComboOnDamage;
    
    /// <summary>
    /// Seconds added to the death animation or blink duration before Death runs.
    /// </summary>
    public float deathDelayAddition;
    public float maxHealth = 1.0f;
    public float startingHealth = 1.0f;
    public bool playHurtAfterDeath = true;
    public float pitchRangeMin = 1.0f;
    public float pitchRangeMax = 1.0f;
    
    public bool useMinDistance = true;
    // Scratch list for storing on-screen healths when requested. 
    private static List<Health> activeHealth = new List<Health>(20);
    /// <summary>
    /// Reused on each recalculation instead of allocating a new list every frame.
    /// </summary>
    private static List<Health> activeHealthOnScreenScratch = new List<Health>(20);
    
    /// <summary>
    /// Frame of the last completed calculation; OnEnable and OnDisable set it to -1 so the next
    /// query recomputes.
    /// </summary>
    private static int futhestHealthCacheCalculatedFrame = 0;
    private static float cachedDistance = DEFAULT_DISTANCE;
    /// <summary>
    /// Returns the greatest camera-relative z offset among registered instances near the view,
    /// computed at most once per frame. A position counts as near when its viewport x and y both
    /// lie strictly between -1 and 2, which is one screen width or height beyond each edge.
    /// Example: offsets 30 and 120, both with useMinDistance, give max(80, 120) = 120; a lone
    /// instance at 30 gives 80.
    /// </summary>
    public static float GetFurthestActiveHealthDistance(Camera cam)
    {
        if(activeHealth.Count <= 0)
        {
            return DEFAULT_DISTANCE;
        }
        
        if(futhestHealthCacheCalculatedFrame == Time.frameCount)
        {
            return cachedDistance;
        }
        
        activeHealthOnScreenScratch.Clear();
        
        // Collect the healths near the screen.
        for(int i = 0; i < activeHealth.Count; i++)
        {   
            Vector3 position;
            
            // The on-screen test uses the rigidbody position when there is one, but the distance
            // below always uses the transform's z.
            if(activeHealth[i].rigidbodyNode)
            {
                position = activeHealth[i].rigidbodyNode.position;
            }
            else
            {
                position = activeHealth[i].transform.position;
            }
            
            Vector3 screenPosition = cam.WorldToViewportPoint(position); 
            
            if(screenPosition.x <= -1.0f || screenPosition.x >= 2.0f)
            {
                continue;
            }
        
            if(screenPosition.y <= -1.0f || screenPosition.y >= 2.0f)
            {
                continue;
            }
            
            activeHealthOnScreenScratch.Add(activeHealth[i]);
        }
        
        // Returns before recording the frame, so a frame with nothing near the screen repeats the
        // scan on every call.
        if(activeHealthOnScreenScratch.Count <= 0)
        {
            return DEFAULT_DISTANCE;
        }
        
        futhestHealthCacheCalculatedFrame = Time.frameCount;
        
        // Calculate the furthest point.
        cachedDistance = 0.0f;
        for(int i = 0; i < activeHealthOnScreenScratch.Count; i++)
        {   
            float distance = activeHealthOnScreenScratch[i].transform.position.z - cam.transform.position.z;
            
            if(activeHealthOnScreenScratch[i].useMinDistance)
            {
                distance = Mathf.Max(MIN_HEALTH_DISTANCE, distance);
            }
            
            if(cachedDistance < distance)
            {
                cachedDistance = distance;
            }
        }
        
        return cachedDistance;
    }
    
    public float HealthPoints
    {
        get { return health; }
    }
    
    /// <summary>
    /// Builds a new array with the listener appended. Adding the same object twice makes it receive
    /// each message twice.
    /// </summary>
    public void AddKillListener(GameObject newListener)
    {
        List<GameObject> listeners = new List<GameObject>();
        listeners.AddRange(killListeners);
        listeners.Add(newListener);
        killListeners = listeners.ToArray();
    }

    /// <summary>
    /// Health starts at startingHealth, which can differ from maxHealth. Any missing death or hurt
    /// clip is added to the animation node and put on layer 31, so it outranks clips on lower
    /// layers.
    /// </summary>
    void Awake()
    {
        health = startingHealth;
        if(deathAnimationNode != null)
        {
            if(deathAnimation != null)
            {
                if(deathAnimationNode[deathAnimation.name] == null)
                {
                    deathAnimationNode.AddClip(deathAnimation, deathAnimation.name);
                }
                deathAnimationNode[deathAnimation.name].layer = 31;
            }
            
            if(hurtAnimation != null)
            {
                if(deathAnimationNode[hurtAnimation.name] == null)
                {
                    deathAnimationNode.AddClip(hurtAnimation, hurtAnimation.name);
                }
                deathAnimationNode[hurtAnimation.name].layer = 31;
            }
        }
        
        if(deathSound != null)
        {
            List<AudioClip> clips = new List<AudioClip>();
            clips.Add(deathSound);
            if(deathSounds != null && deathSounds.Length > 0)
            {
                clips.AddRange(deathSounds);
            }
            deathSounds = clips.ToArray();
        }
    }
    
    private ComboCounter comboCounter;
    /// <summary>
    /// The combo counter is looked up once. If no such object exists, the combo calls in
    /// DamageHealth and Kill are skipped.
    /// </summary>
    void Start()
    {
        GameObject comboCounterObject = CachedUniqueTagObjectMap.GetObject("ComboCounter");
            
        if(comboCounterObject)
        {
            comboCounter = comboCounterObject.GetComponent<ComboCounter>();
        }
    }

    private float health;
	
    /// <summary>
    /// Instances tagged Player are kept out of the static registry. Clearing the cached frame makes
    /// the next distance query include this instance.
    /// </summary>
    public void OnEnable()
    {
        if(tag == "Player")
        {
            return;
        }
        
        activeHealth.Add(this);
        futhestHealthCacheCalculatedFrame = -1;
    }
    
    public void OnDisable()
    {
        if(tag == "Player")
        {
            return;
        }
        
        activeHealth.Remove(this);
        futhestHealthCacheCalculatedFrame = -1;
    }
    
    public bool Alive()
    {
        return health > 0.0f;
    }

    /// <summary>
    /// Does nothing while the invincible count is positive or the component is disabled. killed is
    /// true only for the hit that moves health from above zero to zero or less, so later hits on a
    /// dead object report false. Example: health 1 and damage 3 leave health at -2, with killed
    /// true and healthLeft -2.
    /// </summary>
    public void DamageHealth(OnDamagedParameters parameters)
    {
        if(invincible > 0f || !enabled)
        {
            return;
        }

        bool wasAlive = Alive();
        health -= parameters.damage;
        parameters.killed = wasAlive && !Alive();
        parameters.healthLeft = health;

        // finishComboOnDamage ends the combo on every hit except a killing hit when
        // killComboOnDeath is set; in that case Kill calls KillCombo instead.
        if (!parameters.killed || !killComboOnDeath)
        {
            if (finishComboOnDamage && comboCounter)
            {
                comboCounter.FinishCombo();
            }
        }

        SendMessage("OnDamaged", parameters, SendMessageOptions.DontRequireReceiver);

        for (int i = 0; i < killListeners.Length; i++)
        {
            GameObject go = killListeners[i];
            if (go != null)
            {
                go.SendMessage("OnDamaged", parameters, SendMessageOptions.DontRequireReceiver);
            }
        }

        // A zero-damage hit still sends OnDamaged but skips effects, sounds, animation, death and
        // the regeneration reset.
        if (parameters.damage == 0.0f)
        {
            return;
        }

        if (damageEffect != null)
        {
            Vector3 instantiatePosition = transform.position;
            // The shot point takes priority, then the rigidbody's position, then this object's
            // position.
            if (spawnDamageEffectOnShotPoint)
            {
                instantiatePosition = parameters.point;
            }
            else if (rigidbodyNode != null)
            {
                instantiatePosition = rigidbodyNode.transform.position;
            }
            ObjectPoolManager.InstantiatePooled(damageEffect, instantiatePosition, Quaternion.identity);
        }

        if (wasAlive && !Alive())
        {
            //This plays enemy screams.
            if(audio != null)
            {
                if(deathSounds != null)
                {
                    // The death sound is skipped if the audio source is already playing, and its
                    // pitch is randomised within the configured range.
                    if(deathSounds.Length > 0 && !audio.isPlaying)
                    {
                        int soundIndex = UnityEngine.Random.Range(0, deathSounds.Length);
                        audio.pitch = UnityEngine.Random.Range(pitchRangeMin, pitchRangeMax);
                        audio.PlayOneShot(deathSounds[soundIndex]);
                    }
                }
            }
            
            Kill(deathAnimation);
        }
        else
        {
            if(audio != null)
            {
                if(hurtSound != null)
                {
                    if(!audio.isPlaying)
                    {
                        // On a hit that does not kill an already-dead object, the hurt sound plays
                        // only when playHurtAfterDeath is set.
                        if(playHurtAfterDeath || Alive())
                        {
                            audio.pitch = UnityEngine.Random.Range(pitchRangeMin, pitchRangeMax);
                            audio.PlayOneShot(hurtSound);
                        }
                    }
                }
            }
            
            if (hurtAnimation != null && deathAnimationNode != null)
            {
                // Stopping before playing restarts the hurt clip from its beginning even when it
                // is mid-play.
                deathAnimationNode.Stop(hurtAnimation.name);
                deathAnimationNode.Play(hurtAnimation.name);
            }
        }

        // Each hit the object survives cancels any pending or running regeneration and schedules
        // it to start again after regenerationDelay.
        if (Alive() && regenerateHealth)
        {
            StopRegeneration();
            Invoke("StartRegeneration", regenerationDelay);
        }
    }

    /// <summary>
    /// Clamps to maxHealth. Healing is also applied to a dead object, so Alive can become true
    /// again.
    /// </summary>
    public void Heal(int aid)
    {
        health += aid;
        if (health > maxHealth)
        {
            health = maxHealth;
        }
    }

    void StopRegeneration()
    {
        regenerating = false;
        CancelInvoke("StartRegeneration");
    }

    void StartRegeneration()
    {
        regenerating = true;
    }

    private bool regenerating;

    /// <summary>
    /// With a rate, health rises by regenerationRate per second; for example, rate 10 and a 0.02 s
    /// frame add 0.2. Without a rate, health is set to maxHealth at once.
    /// </summary>
    void Update()
    {
        if (regenerating)
        {
            if (useRegenerationRate)
            {
                health += regenerationRate * Time.deltaTime;
            }
            else
            {
                health = maxHealth;
            }

            if (health > maxHealth)
            {
                health = maxHealth;
                StopRegeneration();
            }
        }
    }


    /// <summary>
    /// Skips the invincibility and enabled checks that DamageHealth applies, and does nothing when
    /// the object is already dead.
    /// </summary>
    public void ForceKill()
    {
        if (health <= 0)
        {
            return;
        }
        health = 0;
        Kill(deathAnimation);
    }

    /// <summary>
    /// Stops regeneration, updates physics and combo, spawns the death effect, sends OnKill, then
    /// starts the animation and blinker. Death is scheduled after the longer of the clip length and
    /// the blink duration, plus deathDelayAddition. Example: a 1.2 s clip, a 0.5 s blink and an
    /// addition of 0.3 schedule Death after 1.5 s.
    /// </summary>
    public void Kill(AnimationClip deathAnim)
    {
        float deathAnimDuration = 0;
        StopRegeneration();

        if (rigidbodyNode != null)
        {
            rigidbodyNode.isKinematic = isKinematicOnDeath;
        }

        if(killComboOnDeath && comboCounter)
        {
            comboCounter.KillCombo();
        }
        
        if (deathEffect != null)
        {
            Transform targetPos = transform;
            if (rigidbodyNode != null)
            {
                targetPos = rigidbodyNode.transform;
            }
            GameObject instance = ObjectPoolManager.InstantiatePooled(deathEffect, targetPos.position, Quaternion.identity);
            instance.SendMessage("SpawnedFromDeath", SendMessageOptions.DontRequireReceiver);
        }

        SendMessage("OnKill", true, SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < killListeners.Length; i++)
        {
            GameObject go = killListeners[i];
            if (go != null)
            {
                go.SendMessage("OnKill", true, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (deathAnimationNode != null && stopAnimationsOnDeath)
        {
            // Stops every clip before the crossfade, so the death clip fades in alone.
            deathAnimationNode.Stop();
        }
        
        if (deathAnim != null && deathAnimationNode != null)
        {
            deathAnimationNode.CrossFade(deathAnim.name);
            deathAnimDuration = Mathf.Max(deathAnimDuration, deathAnimationNode[deathAnim.name].length);
        }

        if (blinkerParameters != null)
        {
            deathAnimDuration = Mathf.Max(deathAnimDuration, blinkerParameters.StartBlink());
        }

        Invoke("Death", deathAnimDuration + deathDelayAddition);
    }

    /// <summary>
    /// Runs after the delay scheduled by Kill; listeners get OnDeath before the deathOption action
    /// removes or resets the object.
    /// </summary>
    void Death()
    {
        SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);

        for (int i = 0; i < killListeners.Length; i++)
        {
            GameObject go = killListeners[i];
            if (go != null)
            {
                go.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
            }
        }

        switch (deathOption)
        {
            case DeathOptions.Nothing:
                break;
            case DeathOptions.Deactivate:
                gameObject.SetActiveRecursivelyNoAlloc(false);
                break;
            case DeathOptions.Destroy:
                Destroy(gameObject);
                break;
            case DeathOptions.Respawn:
                // These sends use Unity's default RequireReceiver option. OnRespawn on this
                // component refills health and clears regeneration.
                gameObject.SendMessage("OnRespawn", true);
                gameObject.SendMessage("OnRespawnLate", true);
                break;
        }
    }

    /// <summary>
    /// Counts active invincibility sources rather than storing a flag. Invincible(true) adds 1,
    /// Invincible(false) subtracts 1 with a floor of 0, and damage is ignored while the count is
    /// above zero.
    /// </summary>
    public float invincible = 0.0f;

    public void Invincible(bool invincible)
    {
        if (invincible)
        {
            this.invincible += 1.0f;
        }
        else
        {
            this.invincible -= 1.0f;
            if (this.invincible < 0)
            {
                this.invincible = 0.0f;
            }
        }
    }

    /// <summary>
    /// Stops regeneration. Health is reset to startingHealth only when the argument is true.
    /// </summary>
    void OnRespawn(bool replenishHealth)
    {
        if (replenishHealth)
        {
            health = startingHealth;
        }
        regenerating = false;
    }
}
