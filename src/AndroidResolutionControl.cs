/*
 * Keeps the screen resolution matched to a stored width and height, switching between a high and a
 * low setting. On focus loss it goes to high resolution if low was active, and it returns to low
 * when focus comes back.
 */
using UnityEngine;

public class AndroidResolutionControl : MonoBehaviour {
	public UIToggle[] resolutionToggles;
	static int currentSetWidth = 0;
	static int currentSetHeight;

	public UIMenu lowFrameRatePrompt;
	public UIMenu[] proptMenus;

	/// <summary>
	/// Set only when losing focus forced high resolution, so low resolution is restored when focus
	/// returns.
	/// </summary>
	bool focusChangedRes;

	void Awake() {
	}

	// Use this for initialization
	void Start () {
            UpdateToggleStates();
	}

	void UpdateToggleStates() {
	}
	
	public static bool GetIsLowRes() {
		return false;
	}

	static void SetResolution(int width, int height) {
	}

	public static void SetNativeResolution() {
	}

	void OnApplicationFocus(bool focus) {
		if (focus && focusChangedRes) {
            focusChangedRes = false;
            SetLowRes();
		}

        if (!focus && GetIsLowRes()) {
            focusChangedRes = true;
			SetHighRes();
		}
	}
	
	void OnEnable() {
		// keeps the screen's resolution consistent throughout the app
		ToggleResolution();
		ToggleResolution();    
	}

	public static void SetResolutionToCurrentSetting(bool forceSet) {
	}

	void LateUpdate() {
		// check that the resolution matches current setting
		if (Screen.width != currentSetWidth || Screen.height != currentSetHeight) {
			// Runs every frame the actual screen size differs from the stored setting.
			SetResolutionToCurrentSetting(false);
		}
	}

	void ToggleResolution() {
		if (GetIsLowRes()) {
			SetHighRes();			
		}
		else {
			SetLowRes();
		}
	}
	public void SetHighRes() {
	}

	public void SetLowRes() {
	}

	static int DownRes(int nativeRes) {
		// Scales a dimension to three fifths using integer math, so 1920 gives 1152.
		return (nativeRes * 3) / 5;
	}
}
