// The game's stand-in for the analytics service: each call writes its event and values to the Debug log.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each call is logged as ClassName.Method(arguments). GetType().Name gives the runtime class, so a
/// subclass logs under its own name.
/// </summary>
public class AnalyticsStub : AnalyticsImplementation {

	// Implementation
    public void OnStartSession(string applicationID) { Debug.Log(GetType().Name + ".OnStartSession(" + applicationID + ")"); }

    public void OnIdle() { Debug.Log(GetType().Name + ".OnIdle()"); }

    public void OnResume() { Debug.Log(GetType().Name + ".OnResume()"); }

    public void OnEndSession() { Debug.Log(GetType().Name + ".OnEndSession()"); }

    public void OnPageView(string eventValue, string eventDetail, string parameter) { Debug.Log(GetType().Name + ".OnPageView(" + eventValue + ", " + eventDetail + ", " + parameter + ")"); }
	
	public void OnEvent(string eventName, string eventValue, string eventDetail, string parameter) { Debug.Log(GetType().Name + ".OnEvent(" + eventName + ", " + eventValue + ", " + eventDetail + ", " + parameter + ")"); }
	
	/// <summary>
	/// Flattens the dictionary into one string with string.Join, then logs it through the
	/// single-parameter overload.
	/// </summary>
	public void OnEvent(string eventName, string eventValue, string eventDetail, Dictionary<string, string> parameters) { OnEvent(eventName, eventValue, eventDetail, string.Join(", ", parameters)); }
	
	/// <summary>
	/// Store item events are logged exactly like ordinary events, so the log does not tell them
	/// apart.
	/// </summary>
	public void OnStoreItemEvent(string eventName, string eventValue, string eventDetail, Dictionary<string, string> parameters) { OnEvent(eventName, eventValue, eventDetail, parameters); }
}
