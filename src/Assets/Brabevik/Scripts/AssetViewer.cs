using UnityEngine;

/// <summary>
/// Switch between different models at runtime, good for testing changes to hero or other assets
/// Allows swiping to switch on touch based devices was well as keyboard control.
/// </summary>
public class AssetViewer : MonoBehaviour {
	/// <summary>
	/// When set, this child is shown at start and becomes current; otherwise the first active child
	/// is used.
	/// </summary>
	public GameObject defaultAsset;
	
	private int currentIndex;
	
	private bool newTouch = true;
	
	void Start () {
		bool lookForDefault = true;
		
		// Check if a default asset was set if so find it and use it
		if (defaultAsset != null) {
			lookForDefault = false;
		}
		
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			// With no default asset, the first active child becomes current and every other child
			// is hidden, even if active; with a default asset, all children are hidden here.
			if (lookForDefault && child.gameObject.active == true) {
				lookForDefault = false;
				currentIndex = i;
			} else {
				child.gameObject.SetActiveRecursivelyNoAlloc(false);
			}
		}
		
		// No child was active, so child 0 is shown; currentIndex keeps its initial 0.
		if (lookForDefault && transform.childCount > 0) {
			transform.GetChild(0).gameObject.SetActiveRecursivelyNoAlloc(true);
		}
		
		// Run through the children again and show the default asset and set as current
		if (defaultAsset != null) {
			// Show default asset
			defaultAsset.SetActiveRecursivelyNoAlloc(true);
			
			// Set as current
			int index = 0;
			// Only direct children are searched; if none matches, currentIndex is left unchanged.
			for (int i = 0; i < transform.childCount; i++) {
				Transform child = transform.GetChild(i);
				if (child.gameObject == defaultAsset) {
					currentIndex = index;
					break;
				}
				index++;
			}	
		}
	}
	
	void NextAsset() {
		// Make sure the current is disabled
		if (transform.childCount > currentIndex) {
			transform.GetChild(currentIndex).gameObject.SetActiveRecursivelyNoAlloc(false);
		}
	
		currentIndex++;
		// Wraps back to the first child; with no children, both guards skip and nothing is shown.
		if (currentIndex >= transform.childCount) {
			currentIndex = 0;
		}
		
		if (transform.childCount > currentIndex) {
			transform.GetChild(currentIndex).gameObject.SetActiveRecursivelyNoAlloc(true);
		}
	}
	
	void PreviousAsset() {
		// Make sure the current is disabled
		if (transform.childCount > currentIndex) {
			transform.GetChild(currentIndex).gameObject.SetActiveRecursivelyNoAlloc(false);
		}
		
		currentIndex--;
		if (currentIndex < 0) {
			currentIndex = transform.childCount - 1;
		}
	
		if (transform.childCount > currentIndex) {
			transform.GetChild(currentIndex).gameObject.SetActiveRecursivelyNoAlloc(true);			
		}
	}
		
	void Update () {
		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			PreviousAsset();
		} else if (Input.GetKeyDown(KeyCode.RightArrow)) {
			NextAsset();
		}
		
		// newTouch allows one swipe per gesture; it is only reset once every finger has lifted.
		if (Input.touches.Length == 3 && newTouch == true) {
			// All touches must be moving in the same direction to swup
			Vector3 currentDirection = Input.touches[0].deltaPosition;
			bool allTouches = true;
			for (int i = 0; i < Input.touches.Length; i++) {
				Touch touch = Input.touches[i];
				if (touch.phase != TouchPhase.Moved) {
					allTouches = false;
					continue;
				}
				
				// Each touch's movement must point roughly the same way as touch 0's. For example,
				// deltas (2,0) and (3,1) give a dot of 6 and pass, while opposite movement fails.
				if (Vector3.Dot(currentDirection, touch.deltaPosition) < 0.3f) {
					allTouches = false;
					continue;
				}
			}
			
			if (allTouches == true) {
				newTouch = false;
				// Touch 0's movement decides the direction: any rightward x goes to the next
				// asset, anything else to the previous.
				bool isRight = Vector3.Dot(currentDirection, Vector3.right) > 0.0f;
				if (isRight) {
					NextAsset();
				} else {
					PreviousAsset();
				}
			}
		}
		
		if (Input.touches.Length == 0) {
			newTouch = true;
		}
	}
}
