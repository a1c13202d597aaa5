/*
 * Marker component: any collider carrying it stops the line-of-sight ray in Explosion.Explode.
 */
using UnityEngine;

public class ExplosionBlocker : MonoBehaviour
{

}
