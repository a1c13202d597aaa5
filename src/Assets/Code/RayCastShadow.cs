/*
 * Keeps a shadow object on the surface below a named node, found among the parent's descendants,
 * by sphere-casting straight down each frame. The shadow's renderer is shown only while the cast
 * hits something on the chosen layers.
 */
using UnityEngine;

public class RayCastShadow : MonoBehaviour
{
	public float distanceAboveGround = 0.1f;
	public string shadowRayOriginNodeName = "Hip";
	private GameObject rayOriginNode;
	public LayerMask shadowHitLayers;
	public float maxDistance = 10;
	public Renderer shadowRenderer;

	private Ray ray;

	void Awake()
	{
		ray = new Ray( Vector3.zero, Vector3.down );

		rayOriginNode = transform.parent.FindChildRecursive( shadowRayOriginNodeName ).gameObject;
	}

	void Update()
	{
		if( rayOriginNode == null )
			return;

		ray.origin = rayOriginNode.transform.position;

		RaycastHit hitInfo;

		bool rayHitSomething = Physics.SphereCast( ray, 0.1f, out hitInfo, maxDistance, shadowHitLayers );

		if( shadowRenderer != null ) {
			shadowRenderer.enabled = rayHitSomething;
		}

		// The shadow sits just off the hit surface, so it does not fight with the surface it lies
		// on.
		transform.position = hitInfo.point + hitInfo.normal * distanceAboveGround;

		// Looking along the hit normal turns the shadow's forward axis to face away from the
		// surface.
		transform.LookAt( transform.position + hitInfo.normal ); 
	}
}
