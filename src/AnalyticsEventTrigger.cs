/*
 * Sends an analytics event, a page view, or both when the callback chosen in the inspector fires.
 * Each Unity or UI callback below passes its own TriggerWhen value to AutomaticTrigger, which
 * checks it against both settings separately, so one callback can send both calls. The public
 * trigger methods can also be called directly, and a disabled component sends nothing.
 */
using UnityEngine;

public class AnalyticsEventTrigger : MonoBehaviour {

	public string eventName = string.Empty;
	private string eventValue = string.Empty;
	public string eventDetail = string.Empty;
	public string customParameter1 = string.Empty;
	public bool trackGamePhase = true;
	public bool trackEquippedItems = false;
	
	public	enum TriggerWhen {None, OnStart, OnEnable, OnMenuTransitionOn, OnMenuTransitionOff, OnInputDown, OnInputUp, OnStoreItemPurchased, OnStoreItemSelected };
	
	/// <summary>
	/// No callback passes None, so leaving a setting at None means it never fires automatically.
	/// </summary>
	public TriggerWhen eventTriggerWhen = TriggerWhen.None;
	
	public TriggerWhen pageViewTriggerWhen = TriggerWhen.None;
	
	
	
	//* Public interface for analytics calls *//
	
	public void TriggerAnalyticsEvent(){
		if (!enabled){
			return;
		}
		
		Debug.LogError ("TriggerAnalyticsEvent this could be out of date");
		
		// The first custom slot gets customParameter1, the second gets the current game phase
		// string when trackGamePhase is set, and the equipment slots are filled only when
		// trackEquippedItems is set.
		AnalyticsManager.OnEventWithCustomParameters(eventName, eventValue, eventDetail, AnalyticsHelper.GetCustomParameters(customParameter1, trackGamePhase ? AnalyticsGamePhase.GetGamePhaseAnalyticsString() : string.Empty, trackEquippedItems));
	}
	
	public void TriggerAnalyticsPageView(){
		if (!enabled){
			return;
		}
		
		Debug.LogError ("TriggerAnalyticsEvent this could be out of date");
		
		
		// Page views carry only the value, the detail and customParameter1, with no phase or
		// equipment data.
		AnalyticsManager.OnPageViewWithCustomParameter(eventValue, eventDetail, customParameter1);
	}
	
	void AutomaticTrigger(TriggerWhen current){
		if (eventTriggerWhen == current){
			TriggerAnalyticsEvent();
		}
		if (pageViewTriggerWhen == current){
			TriggerAnalyticsPageView();
		}
	}

	void Start(){
		AutomaticTrigger(TriggerWhen.OnStart);
	}

	void OnTransitionOn(UIMenuManager.TransitionType transitionType){
		AutomaticTrigger(TriggerWhen.OnMenuTransitionOn);
	}
	
	void OnTransitionOff(UIMenuManager.TransitionType transitionType){
		AutomaticTrigger(TriggerWhen.OnMenuTransitionOff);
	}
	
	public void OnInputDown(UIElementInputData inputData){
		AutomaticTrigger(TriggerWhen.OnInputDown);	
	}

	public void OnInputUp(UIElementInputData inputData){
		AutomaticTrigger(TriggerWhen.OnInputUp);
	}
	
	public void OnStoreItemPurchased (StoreItem storeItem){
		AutomaticTrigger(TriggerWhen.OnStoreItemPurchased);
	}
	
	public void OnStoreItemSelected (StoreItem storeItem){
		AutomaticTrigger(TriggerWhen.OnStoreItemSelected);
	}
	
}
