using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Blinker: handle blinking/flashing of objects (commonly the hero), using a renderer.
/// Supports recursively finding child renderers and blinking concurrently
/// </summary>
public class Blinker : MonoBehaviour {
	public Renderer[] targets;
	
	public bool targetsEnabled = true;
	
	public bool blinkChildren = true;
	
	private static Bounds fakeBounds = new Bounds(Vector3.zero, new Vector3(10000f, 10000f, 10000f));
	private static Bounds noBounds = new Bounds(Vector3.zero, Vector3.zero);
	
	/// <summary>
	/// Initialise the blinker: check for child renderers, cache targets and fool the animator
	/// update the relative animations transforms the same as with BlinkerParameters
	/// </summary>
	public void Initialise() {
		List<Renderer> allObjects = new List<Renderer>();
		for(int i = 0; i < targets.Length; i++) {
			Renderer renderer = targets[i];
			if(renderer != null) {
				allObjects.Add(renderer);	
			}
		}
		
		if(blinkChildren) {
			for(int i = 0; i < targets.Length; i++) {
				Renderer renderer = targets[i];
				if(renderer != null) {
					allObjects.AddRange(renderer.gameObject.GetComponentsInChildren<Renderer>());	
				}
			}
		}
		
		targets = allObjects.ToArray();
		
		animation.localBounds = fakeBounds;
		
		Update();
	}
	
	void OnEndOfLevelAutoPool() {
		CancelInvoke();
		Disable();
	}
	
	/// <summary>
	/// Update the specified targets visibility
	/// </summary>
	public void Update() {
		if(targets == null || targets.Length == 0) {
			return;
		}
		
		for(int i = 0; i < targets.Length; i++) {
			Renderer renderer = targets[i];
			if(renderer != null) {
				renderer.enabled = targetsEnabled;
			}
		}
	}
	
	/// <summary>
	/// Cleanup animation to it doesn't do double work and pool back to the pool
	/// </summary>
	public void Disable() {
		animation.localBounds = noBounds;
		
		ObjectPoolManager.DestroyPooled(gameObject);
	}
}
