using UnityEngine;
using System.Collections.Generic;

// The enemies ("Charlie"-tagged objects) in play.
public static class CharlieSet
{
	private static List<GameObject> activeCharlies = new List<GameObject>(20);

	// The active enemies that are still alive
	public static List<GameObject> GetActiveCharlies()
	{
		activeCharlies.Clear();
		GameObject[] charlies = GameObject.FindGameObjectsWithTag("Charlie");
		for (int i = 0; i < charlies.Length; i++)
		{
			Health health = charlies[i].GetComponent<Health>();
			if (health != null && health.Alive())
			{
				activeCharlies.Add(charlies[i]);
			}
		}
		return activeCharlies;
	}
}
