/*
 * After delay seconds, focuses the camera on focusObjects and blends time scale toward
 * timeScaleTarget over timeScaleBlendTime, asking the controller to restore default speed after
 * dramaticSlowTime and optionally cross-fading a camera animation. The camera animation and focus
 * components are resolved in OnPostLoad, registered with UISpawner, so SlowTime needs OnPostLoad
 * to have run first.
 */
using UnityEngine;

public class DramaticSlowTime : MonoBehaviour, UISpawner.PostLoadMessage
{
	public GameObject[] focusObjects;
	public bool dramaticDeath = false;
	public AnimationClip dramaticCameraAnimation;
	public float delay = 0;
	
	private TempFocus cameraTempFocus;
	private Animation cameraAnimation;
	
	private SlowTimeController slowTimeController;
	
	public float dramaticSlowTime = 0.7f;
	public float timeScaleTarget = 0.35f;
	public float timeScaleBlendTime = 0.2f;
	
	private void Awake()
	{
		UISpawner.RegisterPostLoadMessageObject(this);
	}
	
	private void OnDestroy()
	{
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	public void OnPostLoad()
	{
		this.cameraAnimation = CachedUniqueTagObjectMap.GetObject("CameraMovement").animation;
		this.cameraTempFocus = CachedUniqueTagObjectMap.GetObject("TempFocus").GetComponent<TempFocus>();
	}
	
	private void Start()
	{
		this.Invoke("SlowTime", this.delay);
	}

	private void SlowTime()
	{
		this.slowTimeController = SlowTimeController.GetInstance();
		
		// With no focus objects nothing happens, not even the slow-down.
		if(focusObjects != null && focusObjects.Length > 0)
		{
			this.cameraTempFocus.StartTempFocus(2, 0.4f, focusObjects);
	
			this.slowTimeController.SetTargetTimeScale(this.timeScaleTarget, this.timeScaleBlendTime);
			// Invoke delays are in scaled time, so the slowed time scale also stretches how long
			// before this call runs.
			this.slowTimeController.Invoke("SpeedTimeDefault", this.dramaticSlowTime);
			
			if(this.dramaticCameraAnimation != null)
			{
				this.cameraAnimation.CrossFade(this.dramaticCameraAnimation.name);
			}
		}
	}
}
