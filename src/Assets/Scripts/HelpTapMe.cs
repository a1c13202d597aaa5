/*
 * Shows and hides a pooled help prompt under a parent transform, driven by configurable events: at
 * Start, after timers (Invoke), on spawn, on kill, on damage, or by an external call to
 * DisplayHelp. DisplayHelp and HideHelp work through the same "DisplayHelp" invoke. Each path
 * cancels it first, so at most one pending show exists. When restartTimerOnHide is set, hiding
 * schedules the prompt to come back.
 */
using UnityEngine;

public class HelpTapMe : MonoBehaviour
{
    public enum DisplayEvents
    {
        Start,
        Timeout,
        OnKill,
        OnDamage,
        OnSpawnTimeout,
        CustomEvent
    };

    public Transform parentTransform;
    public GameObject helpAssetPrefab;

    public DisplayEvents showWhen;
    public float showTimeout;

    public DisplayEvents hideWhen;
    public float hideTimeout;

    private GameObject helpInstance;
    public bool restartTimerOnHide = true;
    public bool activated = true;

    public Vector3 offset = Vector3.zero;

    void Start()
    {
        // With no parent assigned, the prompt attaches to this object.
        if (parentTransform == null)
        {
            parentTransform = transform;
        }

        if (showWhen == DisplayEvents.Start)
        {
            DisplayHelp();
        }

        if (showWhen == DisplayEvents.Timeout)
        {
            Invoke("DisplayHelp", showTimeout);
        }

        if (hideWhen == DisplayEvents.Start)
        {
            HideHelp();
        }

        if (hideWhen == DisplayEvents.Timeout)
        {
            Invoke("HideHelp", hideTimeout);
        }
    }

    void OnSpawn()
    {
        if (showWhen == DisplayEvents.OnSpawnTimeout)
        {
            Invoke("DisplayHelp", showTimeout);
        }
    }

    /// <summary>
    /// Clearing both flags makes every later DisplayHelp return early and stops HideHelp from
    /// scheduling a new display.
    /// </summary>
    void OnKill(bool gameOver)
    {
        activated = false;
        restartTimerOnHide = false;
        
        if (hideWhen == DisplayEvents.OnKill)
        {
            HideHelp();
        }
    }

    /// <summary>
    /// Static, so a hit on any instance delays prompts on all instances.
    /// </summary>
    private static float lastTimeEvent = 0;
    
    void OnDamaged()
    {
        if(hideWhen == DisplayEvents.OnDamage)
        {
            HideHelp();
        }
        
        lastTimeEvent = Time.time;
    }

    public void DisplayHelp()
    {
        if(!activated)
        {
            return;
        }
        
        CancelInvoke("DisplayHelp");

        if (hideWhen == DisplayEvents.OnDamage)
        
        {
            // A recent hit postpones a timed prompt. With showTimeout 5 and damage 2 seconds ago,
            // it retries in 3 seconds.
            if ( (showWhen == DisplayEvents.Timeout || showWhen == DisplayEvents.OnSpawnTimeout) && Time.time-lastTimeEvent < showTimeout)
            {
                Invoke("DisplayHelp", showTimeout - (Time.time-lastTimeEvent));
                return;
            }
        }
        
        helpInstance = ObjectPoolManager.InstantiatePooled(helpAssetPrefab, parentTransform.position, Quaternion.identity);
        helpInstance.transform.parent = parentTransform;
        helpInstance.transform.localPosition = offset;
    }

    void HideHelp()
    {
        CancelInvoke("DisplayHelp");

        if (helpInstance != null)
        {
            // Detached before returning to the pool so the pooled object doesn't stay under the
            // parent.
            helpInstance.transform.parent = null;
            ObjectPoolManager.DestroyPooled(helpInstance);
        }

        // Hiding re-arms the show timer, so a hidden prompt returns after showTimeout.
        if (restartTimerOnHide)
        {
            CancelInvoke("DisplayHelp");
            Invoke("DisplayHelp", showTimeout);
        }
        helpInstance = null;
    }
}
