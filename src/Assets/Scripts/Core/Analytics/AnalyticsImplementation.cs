/*
 * Declares the set of calls an analytics backend must provide: session lifecycle callbacks, plus
 * page-view, event and store-item reporting that take plain string values.
 */
using System.Collections.Generic;

public interface AnalyticsImplementation {
	
	void OnStartSession(string applicationID);
	
	void OnIdle();
	
	void OnResume();
	
	void OnEndSession();
	
	void OnPageView( string eventValue, string eventDetail, string section );
	
	void OnEvent( string eventName, string eventValue, string eventDetail, string parameter );
	
	/// <summary>
	/// This overload takes many parameters as a string-to-string map instead of one parameter
	/// string.
	/// </summary>
	void OnEvent( string eventName, string eventValue, string eventDetail, Dictionary<string, string> parameters );
	
	void OnStoreItemEvent( string eventName, string eventValue, string eventDetail, Dictionary<string, string> parameters );
}
