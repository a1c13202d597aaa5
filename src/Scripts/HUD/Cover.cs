/*
 * Tracks one object occupying a cover point, entered by trigger or collision, and messages it
 * upwards on enter, exit and disable. Zones register through AddZone and RemoveZone; when the
 * count falls to zero or below, Disable is invoked after coverDisabledDelay. An optional timer can
 * also disable the cover a fixed time after an object enters. Disabling moves the cover to the
 * Disabled layer and fires onCoverDisabled.
 */
using UnityEngine;

public class Cover : MonoBehaviour
{
	public PlayerAnimationSet coverAnimations;
	public float coverDisabledDelay = 0;
	public InvokerComponent onCoverDisabled;
	
	public bool	enableCoverTimer;
	public float coverTimer;
	
	private GameObject objectInCover;
	
	private int activeZones;
		
	public bool HasObjectInCover()
	{
		return objectInCover != null;
	}
	
	private void CoverEnter(GameObject subject)
	{
		if(objectInCover != null)
		{
			Debug.LogWarning("Object already in this cover point. This should not happen.");
		}
		
		objectInCover = subject;
		
		subject.SendMessageUpwards("OnCoverEnter", this, SendMessageOptions.DontRequireReceiver);
		
		if(enableCoverTimer)
		{
			// This is scheduled on every entry and is not cancelled when the object leaves.
			Invoke("Disable", coverTimer);
		}
	}
	
	private void CoverExit(GameObject subject)
	{
		if(objectInCover == subject)
		{
			// On a mismatched exit the current occupant is kept, but the leaving object is still
			// told it exited.
			objectInCover = null;
		}
		else
		{
			Debug.LogWarning("Object leaving this cover point is not the object in cover. This should not happen.");
		}
		
		subject.SendMessageUpwards("OnCoverExit", this, SendMessageOptions.DontRequireReceiver);
	}
	
	private void OnTriggerEnter(Collider otherCollider)
	{
		CoverEnter(otherCollider.gameObject);
	}
	
	private void OnTriggerExit(Collider otherCollider)
	{
		CoverExit(otherCollider.gameObject);
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		CoverEnter(collision.gameObject);
	}
	
	private void OnCollisionExit(Collision collision)
	{
		CoverExit(collision.gameObject);
	}
	
	public void RemoveZone()
	{
		activeZones--;
		
		if(activeZones <= 0)
		{
			this.Invoke("Disable", coverDisabledDelay);
		}
	}

	public void AddZone()
	{
		activeZones++;
	}
	
	public void Disable()
	{
		if(objectInCover != null)
		{
			objectInCover.SendMessageUpwards("OnCoverDisabled", this, SendMessageOptions.DontRequireReceiver);
		}
		
		this.gameObject.layer = LayerMask.NameToLayer("Disabled");
		
		if(onCoverDisabled != null)
		{
			onCoverDisabled.Fire();
		}
	}
}
