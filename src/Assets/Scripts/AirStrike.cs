/*
 * Runs an air strike when the consumable is used. OnUseItem spans the x and z bounds of the active
 * enemies, padded by halfBuffer. Update then drops bombCount pooled bombs one at a time at random
 * intervals, sweeping x evenly from min to max. It also counts down on the HUD button until the
 * fixed duration ends and OnItemUseOver is sent. OnPostLoad must set the player transform before
 * any use.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirStrike : MonoBehaviour, UISpawner.PostLoadMessage {
	public GameObject bombPrefab;
	public int bombCount = 10;
	public float initialDropDelay = 0.1f;
	public float bombInterval = 0.1f;
	public float intervalVariation = 0.03f;

	public Vector3 halfMinScatter = new Vector3(3.0f, 0, 3.0f);
	public Vector3 halfBuffer = new Vector3(5.0f, 0, 0);
	public float dropHeight = 30.0f;
	public Vector3 initialVelocity = new Vector3(5.0f, -1.0f, 0.0f);

	List<GameObject> activeCharlies;
	Vector3 min = Vector3.zero;
	Vector3 max = Vector3.zero;
	Vector3 initialPlayerPosition = Vector3.zero;
	float dropPositionXOffset;
	float dropPositionX;
	float dropStepX;
	int droppedCount;

	Transform playerTransform;
	public ConsumableItemHUDButton hudButton;

	float dropTimer;
	float timer;
	float airStrikeDuration;
	bool airStrikeActive;

	void Awake(){
		// Fall-time estimate from drop height and vertical speed, and the offset moves the spawn
		// back by the horizontal travel over that time. With defaults (30, -1, 5) and gravity
		// -9.81: sqrt(29/4.905) ≈ 2.43 s, so the offset is about -12.2.
		float t = Mathf.Sqrt(Mathf.Abs((dropHeight+initialVelocity.y)/(0.5f*Physics.gravity.y)));
		dropPositionXOffset = t * -initialVelocity.x;

		// Fixed at Awake, so changing the timing fields later does not change the countdown.
		airStrikeDuration = GetAirStrikeDuration();

		UISpawner.RegisterPostLoadMessageObject(this);
	}

	void OnDestroy(){
		UISpawner.UnregisterPostLoadMessageObject(this);
	}

	public void OnPostLoad(){
		playerTransform = CachedUniqueTagObjectMap.GetObject("Player").transform;
	}

	public void ResetPowerUp(){
		airStrikeActive = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(airStrikeActive){
			if(droppedCount < bombCount){
				dropTimer -= Time.deltaTime;
				if(dropTimer <= 0){
					DropBomb();
				}
			}

			timer += Time.deltaTime;
			if(timer < airStrikeDuration){
				// Shows whole seconds left, rounded up.
				hudButton.timerDisplay.text = Mathf.CeilToInt(airStrikeDuration - timer).ToString();
			}
			else{
				airStrikeActive = false;
				SendMessage("OnItemUseOver", SendMessageOptions.DontRequireReceiver);
			}

		}
	}

	void OnUseItem(){
		InGameAchievementManager.ReportAchievement("air_strike", 1);
		activeCharlies = CharlieSet.GetActiveCharlies();
		initialPlayerPosition = playerTransform.position;
		// With no active enemies the area is a single point ahead of the player. With enemies, the
		// first enemy replaces this point and the rest widen it.
		min = max = initialPlayerPosition + new Vector3(10, 0, 20);
		for(int i = 0; i < activeCharlies.Count; i++){
			Vector3 pos = activeCharlies[i].transform.position;
			if(i == 0){
				min = pos;
				max = pos;
			}
			else{
				min.x = Mathf.Min(min.x, pos.x);
				min.z = Mathf.Min(min.z, pos.z);
				
				max.x = Mathf.Max(max.x, pos.x);
				max.z = Mathf.Max(max.z, pos.z);
			}
		}
		
		min -= halfBuffer;
		max += halfBuffer;
		
		dropPositionX = min.x;
		
		// Spreads bombs evenly across the span, so min.x 0 and max.x 45 with 10 bombs gives a step
		// of 5. A single bomb is placed at the centre instead.
		if(bombCount > 1)
			dropStepX = (max.x - min.x)/(bombCount-1);
		else{
			dropPositionX = (min.x+max.x)*0.5f;
		}

		audio.Play();
		airStrikeActive = true;
		droppedCount = 0;
		dropTimer = initialDropDelay;
		timer = 0;
	}

	float GetAirStrikeDuration(){
		// Uses the longest possible interval so the countdown covers every drop. With defaults,
		// 0.1 + 9 × 0.13 = 1.27 rounds up to 2 seconds.
		return Mathf.Ceil(initialDropDelay + (bombCount-1)*(bombInterval + intervalVariation));
	}

	void DropBomb(){
		Vector3 dropPosition = Vector3.zero;
		// Adds how far the player has moved in x since use, so the sweep follows the player.
		dropPosition.x = playerTransform.position.x - initialPlayerPosition.x + dropPositionXOffset + dropPositionX + Random.Range(-halfMinScatter.x, halfMinScatter.x);
		dropPosition.z = Random.Range(min.z, max.z) + Random.Range(-halfMinScatter.z, halfMinScatter.z);
		dropPosition.y = dropHeight + playerTransform.position.y;
		GameObject bomb = ObjectPoolManager.InstantiatePooled(bombPrefab, dropPosition, Quaternion.identity);
		bomb.rigidbody.velocity = initialVelocity;
		dropPositionX += dropStepX;
		
		droppedCount++;
		
		// The next gap varies randomly, from 0.07 to 0.13 seconds with the default values.
		dropTimer = bombInterval + Random.Range(-intervalVariation, intervalVariation);
	}
	

}
