/*
 * Sends button press and release callbacks to TriggerAnalyticsEvent when they match
 * eventTriggerWhen. The event detail is the button text plus a postfix, built once and then
 * cached.
 */
using UnityEngine;

public class AnalyticsButtonEventTrigger : MonoBehaviour {

	public TextMesh buttonText;
	
	public	enum TriggerWhen { None, OnInputDown, OnInputUp };
	
	public TriggerWhen eventTriggerWhen = TriggerWhen.OnInputUp;
	
	public string eventDetailPostfix;
	
	string eventDetail;
	
	bool cachedString;
	
	//For caching the eventDetail
	string GetEventDetailString(){
		// The string is built on the first call only, so later changes to buttonText or
		// eventDetailPostfix are not picked up. Without buttonText, the detail is just the
		// postfix.
		if (!cachedString){
			cachedString = true;
			if (buttonText != null){
				eventDetail = buttonText.text;
			}
			
			if (eventDetailPostfix != string.Empty){
				eventDetail += eventDetailPostfix;
			}
		}
		return eventDetail;
	}
	
	void TriggerAnalyticsEvent(){
	}

	void AutomaticTrigger(TriggerWhen current){
		// None matches neither callback, so it turns triggering off.
		if (current == eventTriggerWhen){
			TriggerAnalyticsEvent();
		}
	}

	public void OnInputDown(UIElementInputData inputData){
		AutomaticTrigger(TriggerWhen.OnInputDown);	
	}

	public void OnInputUp(UIElementInputData inputData){
		AutomaticTrigger(TriggerWhen.OnInputUp);
	}
	
}
