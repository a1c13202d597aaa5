using UnityEngine;

// Brings an enemy ("Charlie") into the level: on StartSpawn (or when the pool spawns him) he plays his spawn animation,
// then loops his idle until he is killed or despawned. Despawn (the end of a boss phase) stops his spawning (stopSpawn,
// until it is cleared) and takes him away if he is alive.
public class CharlieAnimation : MonoBehaviour
{
	public Animation animationNode;
	public AnimationClip spawnAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip despawnAnimation;
	public bool stopSpawn = false;

	private Health health;

	void Awake()
	{
		if (animationNode == null)
		{
			animationNode = animation;
		}
		health = GetComponent<Health>();

		if (spawnAnimation != null && animationNode[spawnAnimation.name] == null)
		{
			animationNode.AddClip(spawnAnimation, spawnAnimation.name);
		}
		if (idleAnimation != null && animationNode[idleAnimation.name] == null)
		{
			animationNode.AddClip(idleAnimation, idleAnimation.name);
		}
		if (despawnAnimation != null && animationNode[despawnAnimation.name] == null)
		{
			animationNode.AddClip(despawnAnimation, despawnAnimation.name);
		}
	}

	public void StartSpawn()
	{
		if (stopSpawn)
		{
			return;
		}
		gameObject.SetActiveRecursivelyNoAlloc(true);
		Invoke("Spawn", 0.0f);
	}

	void Spawn()
	{
		BroadcastMessage("OnSpawn", SendMessageOptions.DontRequireReceiver);
	}

	void OnSpawn()
	{
		CancelInvoke("Deactivate");
		enabled = true;
		animationNode.Stop();
		if (spawnAnimation != null)
		{
			animationNode.Play(spawnAnimation.name);
		}
	}

	void Update()
	{
		if (idleAnimation != null && !animationNode.isPlaying)
		{
			animationNode.CrossFade(idleAnimation.name);
		}
	}

	public void Despawn()
	{
		stopSpawn = true;
		CancelInvoke("Spawn");

		// the dead play out their death
		if (health != null && !health.Alive())
		{
			return;
		}

		enabled = false;
		if (despawnAnimation != null)
		{
			animationNode.CrossFade(despawnAnimation.name);
			Invoke("Deactivate", despawnAnimation.length);
		}
		else
		{
			Deactivate();
		}
	}

	void Deactivate()
	{
		gameObject.SetActiveRecursivelyNoAlloc(false);
	}

	// One more for the body count (the StatCounter tagged "BodyCounter")
	void OnKill(bool gameOver)
	{
		enabled = false;
		if (tag == "Charlie")
		{
			CachedUniqueTagObjectMap.GetObject("BodyCounter").GetComponent<StatCounter>().Count++;
		}
	}
}
