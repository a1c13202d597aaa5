/*
 * Keeps the analytics backend in a static field so any code can report events, page views and
 * store items through static methods. Awake records the instance and starts a session with the
 * logging stub. The static methods log an error and drop the call if no session exists yet. Pause
 * callbacks become idle and resume calls, and quitting ends the session.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour {

	/// <summary>
	/// A later Awake overwrites this, so the most recently awakened manager is the one recorded.
	/// </summary>
	private static AnalyticsManager instance;
	private static AnalyticsImplementation analytics;
	
	/// <summary>
	/// Tracks whether the app is in the foreground, so that repeated callbacks produce one OnIdle
	/// or OnResume per change.
	/// </summary>
	private bool focused = true;
	
	public static bool InstanceExists()
    {
		return instance != null;
	}
	
	void Awake() {
		instance = this;
		
		StartSession();
	}
	
	void StartSession() {
		analytics = new AnalyticsStub();
               
		string applicationId = "No Analytics";
        analytics.OnStartSession(applicationId);
	}
	
	public static void OnEventWithCustomParameter(string eventName, string eventValue, string eventDetail, string customParameter) {
        if (analytics == null) {
            Debug.LogError("AnalyticsManager.OnEvent() analytics is null.");
            return;
        }
        analytics.OnEvent(eventName, eventValue, eventDetail, customParameter);
    }
	
	public static void OnEventWithCustomParameters(string eventName, string eventValue, string eventDetail, Dictionary<string, string> customParameters) {
        if (analytics == null) {
            Debug.LogError("AnalyticsManager.OnEvent() analytics is null.");
            return;
        }
        analytics.OnEvent(eventName, eventValue, eventDetail, customParameters);
    }
	
	public static void OnStoreItemEvent(string eventName, string eventValue, string eventDetail, Dictionary<string, string> customParameters){
		if (analytics == null) {
            Debug.LogError("AnalyticsManager.OnEvent() analytics is null.");
            return;
        }
        analytics.OnStoreItemEvent(eventName, eventValue, eventDetail, customParameters);
    }

	public static void OnPageViewWithCustomParameter(string eventValue, string eventDetail, string section) {
		if (analytics == null) {
            Debug.LogError("AnalyticsManager.OnEvent() analytics is null.");
            return;
        }
        analytics.OnPageView(eventValue, eventDetail, section);
    }
	
	private void OnApplicationPause(bool pause) {
		// For example, when focused is true and pause is true, OnIdle is called and focused
		// becomes false. A second pause is ignored until an unpause arrives.
		if (!focused && !pause) {
			if (analytics != null) {
				focused = !pause;
				analytics.OnResume();
			}			
		}
		else if (focused && pause) {
			if (analytics != null) {
				focused = !pause;
				analytics.OnIdle();
			}			
		}
	}
	
	/// <summary>
	/// Returns the current menu's analytics detail, or an empty string when there is no menu
	/// manager or no current menu.
	/// </summary>
	string GetCurrentMenuString(){
		UIMenuManager menuManager = UIMenuManager.GetInstance();
		string menuString = string.Empty;
		if (menuManager != null){
			UIMenu currentMenu = menuManager.GetCurrentMenu();
			if (currentMenu != null){
				menuString = currentMenu.analyticsEventDetailString;
			}
		}
		return menuString;
	}

	void OnApplicationQuit() {
		// This relies on StartSession having set analytics during Awake.
		analytics.OnEndSession();		
	}
}
