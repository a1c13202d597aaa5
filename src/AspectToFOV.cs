/*
 * Sets a camera's field of view and orthographic size from curves keyed on aspect ratio. It
 * reapplies them only when the aspect ratio changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectToFOV : MonoBehaviour
{
    public AnimationCurve aspectToFOV;
	public AnimationCurve aspectToSize;
    private float lastAspect;
    public bool autoDisable = true;

    public void SetValues() {
        // Changes within 0.01 are ignored, so 1.777 to 1.78 is skipped. The first call always
        // applies because lastAspect starts at 0.
        if (lastAspect <= camera.aspect + 0.01f && lastAspect >= camera.aspect - 0.01f){
            // Ignore if aspect hasn't changed since we last checked
            return;
        }
        lastAspect = camera.aspect;
		if(aspectToFOV != null)
			camera.fov = aspectToFOV.Evaluate(lastAspect);
		if(aspectToSize != null)
			camera.orthographicSize = aspectToSize.Evaluate(lastAspect);
    }

    void Start() {
        SetValues();

        // Disable after start on iOS builds
        if ( Application.isPlaying && !Application.isEditor && autoDisable && Application.platform == RuntimePlatform.IPhonePlayer ) {
            enabled = false;
        }
    }

    void Update()
    {
        SetValues();
    }
}
