using UnityEngine;

// A checkpoint trigger: when the hero runs through it, this is where he respawns (PlayerMovement.OnSpawnEnter).
public class Spawn : MonoBehaviour
{
	[System.Serializable]
	public class SpawnParameters
	{
		public Transform spawnLocation;
		public bool usePlayerPosition = false;	// respawn where the hero was when he went through (at the spawn location's height if he was in the air)
	}

	public SpawnParameters spawnParameters = new SpawnParameters();

	void Awake()
	{
		if (spawnParameters.spawnLocation == null)
		{
			spawnParameters.spawnLocation = transform;
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if (collider.attachedRigidbody == null)
		{
			return;
		}

		GameObject hero = collider.attachedRigidbody.gameObject;
		if (hero.tag != "Player")
		{
			return;
		}
		hero.SendMessage("OnSpawnEnter", spawnParameters);
	}
}
