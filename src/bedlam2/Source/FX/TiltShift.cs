using UnityEngine;

// Tilt-shift camera image effect: what is nearer than nearStart or beyond farStart goes out of focus
// (fully blurred at farEnd); backgroundDynamicBlur adds blur to the background while the hero runs.
// These are the effect's settings; the blur itself is drawn by the renderer.
public class TiltShift : MonoBehaviour
{
    public float nearStart = 0.0f;
    public float farStart = 30.0f;
    public float farEnd = 60.0f;
    public float backgroundDynamicBlur = 0.0f;
}
