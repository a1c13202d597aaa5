/*
 * Drives a TiltShift effect on this camera each frame. It pushes the far focus out to the most
 * distant living Health object near the screen, or to a relaxed distance when none is visible. It
 * also blends a background blur toward runningBlur while the player runs or stands still. Both
 * values move over time from where they were when their target last changed. The focus uses
 * SmoothStep and the blur a linear blend, so changes of target never snap.
 */
using UnityEngine;

public class DynamicTiltShiftFarFocus : MonoBehaviour
{
    private Health[] focusObjects;
    private Camera cam;
    private TiltShift tiltShift;
    private float currentFocus = 30.0f;
    private float startPoint;
    private float blendStart;
    private float oldTarget;
    public float blendTimeOut = 1.0f;
    public float blendTimeIn = 0.5f;
    private float blendTime = 1.0f;
    private float oldBlendTime = 1.0f;
    private float inverseBlendTime = 1.0f;
    public float minFarFocus = 25.0f;
    public float coverRelaxedFarFocus = 40;
    public float unfocusedMultiplier = 2.0f;
    public float minimumStep = 0.05f;
    /// <summary>
    /// Overwritten with the same value in Awake.
    /// </summary>
    private float defaultBlur = 0.999f;
    public float runningBlur;
    private float blurBlendTime;
    private float blurStartPoint;
    private float blurBlendStart;
    private float blurOldTarget;
    private float inverseBlurBlendTime = 1.0f;
    private float currentBlur;
    private PlayerMovement playerMovement;
    
    void Awake()
    {
        tiltShift = GetComponent<TiltShift>();
        cam = GetComponent<Camera>();

        currentFocus = tiltShift.farStart;
        // Resources.FindObjectsOfTypeAll also returns inactive objects and assets, so Update skips
        // null and inactive entries. The array is filled once, so Health objects created later are
        // not tracked.
        focusObjects = Resources.FindObjectsOfTypeAll(typeof(Health)) as Health[];
        // Running blur stuff
        GameObject go = CachedUniqueTagObjectMap.GetObject("Player");
        if (go != null)
        {
            playerMovement = go.GetComponent<PlayerMovement>();
        }
        defaultBlur = 0.999f;
        currentBlur = 0;
    }								

    void Update()
    {
        // Far constraint

        float desiredFocus = minFarFocus;
        bool offScreen = false;
        for (int i=0;i<focusObjects.Length;i++)
        {
            if (focusObjects[i] == null)
               continue;
            if (!focusObjects[i].gameObject.active)
               continue;
            if (focusObjects[i].gameObject.tag == "Player")
                continue;
            Transform focusTransform = focusObjects[i].transform;
            if (focusObjects[i].rigidbodyNode != null)
            {
                focusTransform = focusObjects[i].rigidbodyNode.transform;
            }
            Vector3 viewPoint = cam.WorldToViewportPoint(focusTransform.position);
            // A 10% viewport margin lets objects just off the edge still count.
            if (viewPoint.x < -0.1f ||
                viewPoint.x > 1.1f ||
                viewPoint.y < -0.1f ||
                viewPoint.y > 1.1f)
               continue;
            // Set when at least one object lies within the margin.
            offScreen = true;
            // Viewport z is the distance in front of the camera in world units, so the farthest
            // visible target wins, never less than minFarFocus.
            desiredFocus = Mathf.Max(desiredFocus, viewPoint.z);
        }
        float finalDesiredFocus = coverRelaxedFarFocus;
        if (offScreen)
            finalDesiredFocus = desiredFocus;
        // Far focus is never allowed to start before the near focus.
        finalDesiredFocus = Mathf.Max(finalDesiredFocus, tiltShift.nearStart);
        // Each change of target restarts the blend from the current focus, so a moving target
        // keeps easing rather than jumping.
        if (finalDesiredFocus != oldTarget)
        {
            startPoint = currentFocus;
            blendStart = Time.time;
            blendTime = blendTimeIn;
            if (oldBlendTime != blendTime)
                inverseBlendTime = 1.0f / blendTime;
        }
        oldTarget = finalDesiredFocus;

        float t = Mathf.Min(1, (Time.time - blendStart) * inverseBlendTime);
        // The minimumStep floor makes the first frame after a change already move 5% by default.
        // With blendTimeIn 0.5 and 0.25s elapsed, t is 0.5 and the focus is halfway.
        t = Mathf.Max(minimumStep, t);
        currentFocus = Mathf.SmoothStep(startPoint, finalDesiredFocus, t);
        tiltShift.farStart = currentFocus;
        // The blur ramps from farStart to twice that by default, for example 30 to 60.
        tiltShift.farEnd = (currentFocus * unfocusedMultiplier);
        // running blur
        float desiredBlur = defaultBlur;
        if (playerMovement != null)
        {
            if (playerMovement.State == PlayerMovement.MovementState.Run ||
                playerMovement.State == PlayerMovement.MovementState.Static)
            {
                desiredBlur = runningBlur;
            }
        }
        
        if (desiredBlur != blurOldTarget)
        {
            blurStartPoint = currentBlur;
            blurBlendStart = Time.time;
            blurBlendTime = blendTimeOut;
            // Rising blur blends over blendTimeIn and falling blur over blendTimeOut. With the
            // defaults it fades in over 0.5s and out over 1s.
            if (desiredBlur > currentBlur)
            {
                blurBlendTime = blendTimeIn;
            }
            inverseBlurBlendTime = 1.0f / blurBlendTime;
        }
        blurOldTarget = desiredBlur;

        float runningBlurT = Mathf.Min(1, (Time.time - blurBlendStart) * inverseBlurBlendTime);
        currentBlur = Mathf.Lerp(blurStartPoint, desiredBlur, runningBlurT);
        tiltShift.backgroundDynamicBlur = currentBlur;
    }
}
