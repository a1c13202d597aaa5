using UnityEngine;

// Spawns copies of spawnObject at spawnTransform: each Spawn() that starts a round sends out count copies,
// the first at once and the rest one per frame from Update.
public class SpawnObject : MonoBehaviour
{
    public GameObject spawnObject;
    public Transform spawnTransform;
    public int count = 1;
    public bool spawnOnce = false;

    private int spawnsLeft = 0;
    private bool spawned = false;

    public virtual void Update()
    {
        if (spawnsLeft > 0)
        {
            Spawn();
        }
    }

    public virtual GameObject Spawn()
    {
        if (spawnsLeft <= 0)
        {
            if (spawnOnce && spawned)
            {
                return null;
            }

            spawnsLeft = count;
        }

        spawnsLeft--;
        spawned = true;

        if (spawnTransform == null)
        {
            spawnTransform = transform;
        }

        return ObjectPoolManager.InstantiatePooled(spawnObject, spawnTransform.position, spawnTransform.rotation);
    }
}
