using UnityEngine;

/// <summary>
/// Automatically call specified methods during events. Allows for simple method calling using
/// the Unity editor.
/// </summary>
public class AutomaticInvoke : MonoBehaviour {
	public InvokerComponent onStart;
	public InvokerComponent onAwake;
	public InvokerComponent onEnabled;
	public InvokerComponent onDisabled;
	
	void Awake() {
		if(onAwake != null) {
			onAwake.Fire();
		}
	}
	
	void Start() {
		if(onStart != null) {
			onStart.Fire();
		}
	}
	
	void OnEnable() {
		if(onEnabled != null) {
			onEnabled.Fire();
		}
	}
	
	void OnDisable() {
		if(onDisabled != null) {
			onDisabled.Fire();
		}
	}
}
