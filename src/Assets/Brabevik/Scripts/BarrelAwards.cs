/*
 * Reacts to Health damage messages on this object. A kill by a chain-reaction explosion spawns the
 * chainReaction award at the child rigidbody's position plus awardSpawnOffset, and any kill
 * reports one barrel-destroy achievement.
 */
using UnityEngine;

/// <summary>
/// Spawn various effects on barrel destroy
/// </summary>
public class BarrelAwards : MonoBehaviour {
	public GameObject chainReaction;
	
	public Vector3 awardSpawnOffset;
	
	private Transform rigidbodyNode;
	
	void Awake() {
		rigidbodyNode = GetComponentInChildren<Rigidbody>().transform;
	}	
	
	private void OnDamaged(Health.OnDamagedParameters parameters) {
		if(parameters.chainReaction == true && parameters.damageType == Health.DamageType.Explosion && parameters.killed == true) {
			SpawnAward(chainReaction, rigidbodyNode.position + awardSpawnOffset);
		}
		
		if(parameters.killed) {
			InGameAchievementManager.ReportAchievement("destroy_barrel", 1);
		}
	}
	
	private void SpawnAward(GameObject message, Vector3 worldPosition) {
		ObjectPoolManager.InstantiatePooled(message, worldPosition, Quaternion.identity);
	}
}
