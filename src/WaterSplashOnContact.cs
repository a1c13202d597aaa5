/*
 * Makes a trigger volume behave as water: entering bodies are slowed and given drag, non-player
 * bodies float, and pooled splash or ripple effects appear at the surface. The time and position
 * of each collider's last spawn live in two dictionaries that OnTriggerStay fills and
 * OnTriggerExit clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterSplashOnContact : MonoBehaviour {
	
	public GameObject splashEffect;
	public GameObject rippleEffect;
	
	Vector3 waterUpForce = new Vector3(0, 150, 0);
	
	public float minSplashInterval = 0.2f;
	public float minSplashSpeed = 0.2f;
	public float minRippleInterval = 0.2f;
	
	Dictionary<Collider, float> canSpawnListTimer = new Dictionary<Collider, float>(10);
	Dictionary<Collider, Vector3> canSpawnListSpeed = new Dictionary<Collider, Vector3>(10);
	
	void OnTriggerEnter( Collider otherCollider ){
		// Halves the velocity of non-kinematic bodies; drag is added only to gravity-driven ones.
		if(otherCollider.attachedRigidbody != null) {
			if(!otherCollider.attachedRigidbody.isKinematic) {
				otherCollider.attachedRigidbody.velocity = otherCollider.attachedRigidbody.velocity / 2;
			}
			if (otherCollider.attachedRigidbody.useGravity) {
				otherCollider.attachedRigidbody.drag = 3;
				otherCollider.attachedRigidbody.angularDrag = 1;
			}
		}
	}
	
	void OnTriggerStay(Collider otherCollider){
		if(otherCollider.attachedRigidbody != null) {
			if(otherCollider.attachedRigidbody.tag != "Player") {
				// Clamped to 0..0.5: with the surface at y=1 and the body at 0.8, upward
				// acceleration is 150*0.2=30, at most 75.
				float depth = transform.position.y - otherCollider.attachedRigidbody.position.y;
				depth = Mathf.Clamp(depth, 0, 0.5f);
				otherCollider.attachedRigidbody.AddForce(waterUpForce * depth, ForceMode.Acceleration);
			} else {
				// Players get no buoyancy; the achievement is reported on every stay callback.
				InGameAchievementManager.ReportAchievement("splash_around", 1);
			}
			
			bool canSpawn = true;
			GameObject effect = splashEffect;
			// First contact registers the collider and leaves canSpawn true, so a splash spawns at
			// once.
			if( canSpawnListTimer.ContainsKey(otherCollider)){
				// Below minSplashSpeed a ripple is chosen, throttled by its own interval.
				Vector3 speed = (otherCollider.transform.position - canSpawnListSpeed[otherCollider]) * DeltaRealtime.inverseFixedDeltaTime;
				if (speed.magnitude < minSplashSpeed) {
					effect = rippleEffect;
					canSpawn = Time.time - canSpawnListTimer[otherCollider] >= minRippleInterval;
				} else {
					canSpawn = Time.time - canSpawnListTimer[otherCollider] >= minSplashInterval;
				}
			} else {
				canSpawnListTimer.Add(otherCollider, Time.time);
				canSpawnListSpeed.Add(otherCollider, otherCollider.transform.position);
			}
		
			if (canSpawn){
				
				// Returns before the timer and position are refreshed.
				if(effect == null) {
					return;
				}
				
				Vector3 pos = otherCollider.transform.position;
				pos.y = transform.position.y;
				ObjectPoolManager.InstantiatePooled(effect, pos, new Quaternion());
				canSpawnListTimer[otherCollider] = Time.time;
				canSpawnListSpeed[otherCollider] = otherCollider.transform.position;
			}
		}
	}
	
	void OnTriggerExit(Collider otherCollider){
		if (canSpawnListTimer.ContainsKey(otherCollider)){
			canSpawnListTimer.Remove(otherCollider);
		}
		
		if (canSpawnListSpeed.ContainsKey(otherCollider)){
			canSpawnListSpeed.Remove(otherCollider);
		}
		
		// Restores Unity's default drag values.
		if (otherCollider.attachedRigidbody != null) {
			otherCollider.attachedRigidbody.drag = 0;
			otherCollider.attachedRigidbody.angularDrag = 0.05f;
		}
	}
}
