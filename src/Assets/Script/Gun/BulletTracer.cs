/*
 * Forwards tracer requests to a shared effect looked up through SharedParticles by
 * sharedTracerName. The lookup runs from a zero-delay Invoke scheduled in Awake or from the first
 * spawn, whichever comes first.
 */
using UnityEngine;

public class BulletTracer : MonoBehaviour
{
    public string sharedTracerName = null;
    private SharedBulletTracer sharedTracer = null;
    private bool intialised = false;

    public void SpawnTracer(BulletTracerAnchor startAnchor, Vector3 end, float timeSinceShot)
    {
        if (intialised == false)
        {
            Initialise();
        }
        sharedTracer.SpawnTracer(startAnchor, end, timeSinceShot);
    }
    public void SpawnTracer(Vector3 start, Vector3 end, float timeSinceShot)
    {
        if (intialised == false)
        {
            Initialise();
        }
        sharedTracer.SpawnTracer(start, end, timeSinceShot);
    }

    void Awake()
    {
        Invoke("Initialise", 0.0f);
    }

    /// <summary>
    /// The null check means only the first call that reaches here does the lookup.
    /// </summary>
    public void Initialise()
    {
        if (sharedTracer == null)
        {
            sharedTracer = SharedParticles.GetSharedEffect(sharedTracerName).GetComponent<SharedBulletTracer>();
        }
    }
}
