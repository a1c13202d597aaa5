/*
 * Holds one active flag for a tracer start point.
 */
using UnityEngine;

public class BulletTracerAnchor : MonoBehaviour
{
    private bool achorActive = false;

    public bool AnchorActive
    {
        get { return achorActive; }
        set { achorActive = value; }
    }
}
