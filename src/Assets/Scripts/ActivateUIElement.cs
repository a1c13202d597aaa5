/*
 * Shows a UIElement either at Start or once a countdown runs out. Until then the element stays
 * disabled, and the countdown uses game time or real time.
 */
using UnityEngine;

public class ActivateUIElement : MonoBehaviour {
	
	public UIElement uiElement;
	public bool activateAtStart;
	public bool useGameTime;
	public float delay = 1.0f;
	
	private bool complete;
	
	void Awake(){
		if(uiElement == null)
			uiElement = GetComponent<UIElement>();
		// With no element there is nothing to toggle, so the component switches itself off.
		if(uiElement == null)
			enabled = false;
	}
	
	// Use this for initialization
	void Start () {
		complete = false;
		
		if(activateAtStart){
			uiElement.Enable();
			complete = true;
		}
		else
			uiElement.Disable();
	}
	
	// Update is called once per frame
	void Update () {
		if(complete)
			return;
		// This consumes delay in place. For example, 1.0 at 0.25 seconds per frame reaches zero on
		// the fourth frame.
		if(useGameTime)
			delay -= Time.deltaTime;
		else
			delay -= DeltaRealtime.deltaRealtime;
		if(delay <= 0.0f){
			uiElement.Enable();
			complete = true;
		}
	}
}
