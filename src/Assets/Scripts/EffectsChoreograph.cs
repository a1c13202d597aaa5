/*
 * Spawns a fixed sequence of effects through the object pool, each a set delay after the previous
 * spawn or after Start for the first, then disables the component once the list is used up or
 * null.
 */
using UnityEngine;

public class EffectsChoreograph : MonoBehaviour
{
	[System.Serializable]
	public class ChoreographedEffect
	{
		public Transform spawn = null;
		public float delay = 0.0f;
		public GameObject effect;
	}

	public ChoreographedEffect[] choreographedEffects = null;

	private float lastTime = 0.0f;
	private int index = 0;

	private void Start()
	{
		enabled = true;
		index = 0;
		lastTime = Time.time;
	}
	
	private void Update()
	{
		if(choreographedEffects == null || choreographedEffects.Length <= index)
		{
			enabled = false;
			return;
		}
		// Loops so that every entry already due fires in the same frame; with delays 0 and 0, both
		// spawn on the first Update.
		while(true)
		{
			if(choreographedEffects.Length <= index)
			{
				enabled = false;
				return;
			}
			float difference = Time.time - lastTime;
			if(difference >= choreographedEffects[index].delay)
			{
				lastTime = Time.time;
				SpawnEffect(choreographedEffects[index]);
				++index;
			}
			else
			{
				break;
			}
		}
	}

	private void SpawnEffect(ChoreographedEffect effect)
	{
		ObjectPoolManager.InstantiatePooled(effect.effect, effect.spawn.position, effect.spawn.rotation);
	}
}
