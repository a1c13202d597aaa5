/*
 * Hides a lens flare whenever its anchor point is well off screen or something on the masked
 * layers lies between it and the main camera, by setting the flare colour to black, and restores
 * the original colour otherwise. The camera is looked up only after the UI spawner's post-load
 * message, so Update does nothing until then.
 */
using UnityEngine;

public class LensFlareFastFade : MonoBehaviour, UISpawner.PostLoadMessage {
	public LayerMask rayMask;
	
	public Transform lensFlareTransform;
	
	public float screenBuffer = 0.2f;
	
	private LensFlare lensFlare;
	private Color defaultColour = Color.white;
	
	private Camera gameCam;
	
	private void Awake() {
		lensFlare = gameObject.GetComponent<LensFlare>();
		if(lensFlare == null) {
			// A disabled component gets no Update calls, so the flare field is never read while it
			// is null.
			enabled = false;
		}else{
			defaultColour = lensFlare.color;
		}
		
		UISpawner.RegisterPostLoadMessageObject(this);
	}
	
	private void OnDestroy() {
		UISpawner.UnregisterPostLoadMessageObject(this);
	}
	
	public void OnPostLoad() {
		GameObject mainCameraObject = CachedUniqueTagObjectMap.GetObject("MainCamera");
		if(mainCameraObject != null) {
			gameCam = mainCameraObject.GetComponent<Camera>();
		}
	}
	
	private void Update() {
		if(gameCam == null) {
			return;
		}
		
		Vector3 rayDir = (lensFlareTransform.position - gameCam.transform.position);
		float rayMag = rayDir.magnitude;
		
		Vector3 viewPos = gameCam.WorldToViewportPoint(lensFlareTransform.position);
		// The buffer widens the visible range: with 0.2 an anchor at viewport x 1.1 still counts
		// as visible, but at x 1.3 it is hidden.
		if(viewPos.x > 1+screenBuffer || viewPos.x < 0 - screenBuffer || viewPos.y < 0 - screenBuffer || viewPos.y > 1 + screenBuffer) {
			lensFlare.color = Color.black;
		}else if(Physics.Raycast( gameCam.transform.position, rayDir.normalized, rayMag, rayMask.value)) {
			lensFlare.color = Color.black;
		}else{
			lensFlare.color = defaultColour;
		}
	}
}
