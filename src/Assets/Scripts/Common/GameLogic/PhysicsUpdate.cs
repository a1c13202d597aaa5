/*
 * Matches the physics timestep to each rendered frame's duration.
 */
using UnityEngine;

public class PhysicsUpdate : MonoBehaviour
{
    void Update()
    {
        Time.fixedDeltaTime = Time.deltaTime;
    }
}
