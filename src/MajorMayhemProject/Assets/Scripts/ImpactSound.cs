/*
 * Plays one clip when the object is hit. The volume scales with the collision's summed impact
 * force, and any trigger entry plays at full volume.
 */
using UnityEngine;

public class ImpactSound : MonoBehaviour
{
	public		float			minVolumeImpactForce;
	public		float			maxVolumeImpactForce;
	public		AudioClip		impactSound;
	public		AudioSource		audioNode;

	public					ImpactSound()
	{
	}

	void							Start()
	{
		//If the sound node has yet to be set, default to the one on the gameobject
		if (audioNode == null)
		{
			// The audio shortcut gives the AudioSource on this GameObject. If there is none,
			// audioNode stays null and PlaySound does nothing.
			audioNode = audio;
		}
	}

	void							PlaySound(float volume)
	{
		if (audioNode != null)
		{
			audioNode.PlayOneShot(impactSound, volume);
		}
	}

	void							OnTriggerEnter(Collider otherCollider)
	{
		this.PlaySound(1.0f);
	}

	void							OnCollisionEnter(Collision collision)
	{
		float	impactForceSum = collision.impactForceSum.magnitude;
		float	volume = 0;

		if (impactForceSum > minVolumeImpactForce)
		{
			if (impactForceSum > maxVolumeImpactForce)
			{
				volume = 1.0f;
			}
			else
			{
				// Linear ramp between the thresholds: with min 2 and max 10, a force of 6 gives
				// (6-2)/(10-2) = 0.5. A force at or below min still calls PlaySound, with 0.
				volume = (impactForceSum-minVolumeImpactForce) / (maxVolumeImpactForce - minVolumeImpactForce);
			}
		}

		this.PlaySound(volume);
	}
}
