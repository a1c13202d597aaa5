/*
 * Base drop behaviour: it reacts to being killed, rescued or picked up by spawning one random
 * entry of dropObjects from the object pool, with an optional delay and a chance roll.
 */
using UnityEngine;

public class DropItem : MonoBehaviour
{
    public GameObject[] dropObjects;
    public bool dropOnDeath;
    public bool dropOnRescued;
    public bool dropOnPickedUp;
    public float dropDelay = 0;
    /// <summary>
    /// Compared against Random.value in [0,1]: 1 always drops and 0 never does.
    /// </summary>
    public float dropChance = 1.0f;
    /// <summary>
    /// Added in world space to the position and not rotated with the object.
    /// </summary>
    public Vector3 dropOffset = Vector3.zero;
    public bool autoPickupCoinsOverride;
    protected bool autoPickupCoins;

    public virtual void Awake()
    {
    }

    /// <summary>
    /// Only a damage event that killed the object triggers a drop. The killing hit's
    /// autoPickupCoins flag is kept for the drop.
    /// </summary>
    void OnDamaged(Health.OnDamagedParameters parameters)
    {
        if (dropOnDeath && parameters.killed)
        {
            autoPickupCoins = parameters.autoPickupCoins;
            if (dropDelay > 0)
                Invoke("Drop", dropDelay);
            else
                Drop();
        }
    }

    void OnRescued()
    {
        if (dropOnRescued)
        {
            autoPickupCoins = false;
            Invoke("Drop", dropDelay);
        }
    }

    public virtual void Drop()
    {
        if (dropObjects == null || dropObjects.Length == 0)
            return;
        if (Random.value > dropChance || dropChance == 0)
            return;
        int random = Random.Range(0, dropObjects.Length);
        random = Mathf.Clamp(random, 0, dropObjects.Length - 1);
        Drop(dropObjects[random]);
    }

    protected GameObject Drop(GameObject dropObject)
    {
        if (dropObject == null)
        {
            Debug.LogWarning(gameObject.name + " " + GetType().Name + ".OnKill(): Trying to drop null object.");

            return null;
        }
        // Spawned through ObjectPoolManager at this object's position plus dropOffset and with its
        // rotation; the instance is returned to the caller.
        return ObjectPoolManager.InstantiatePooled(dropObject, transform.position + dropOffset, transform.rotation);
    }	

    void OnPickedUp()
    {
        if (dropOnPickedUp)
        {
            autoPickupCoins = false;
            Invoke("Drop", dropDelay);
        }
    }
}
