using UnityEngine;
using System.Collections.Generic;

public class AnalyticsStub : AnalyticsImplementation {

	// Implementation
    public void OnStartSession(string applicationID) { }

    public void OnIdle() { }

    public void OnResume() { }

    public void OnEndSession() { }

    public void OnPageView(string eventValue, string eventDetail, string parameter) { }
	
	public void OnEvent(string eventName, string eventValue, string eventDetail, string parameter) { }
	
	public void OnEvent(string eventName, string eventValue, string eventDetail, Dictionary<string, string> parameters) { }
	
	public void OnStoreItemEvent(string eventName, string eventValue, string eventDetail, Dictionary<string, string> parameters) { }
}
