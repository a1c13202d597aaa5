/*
 * On any collision the bomb spawns its explosion effect from the object pool at its own position,
 * marks that explosion as an air-strike bomb that does not count toward accuracy, and returns
 * itself to the pool; canExplode stops further collisions from repeating this. Bombs falling below
 * y = -50 are destroyed outright.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public GameObject explosionEffect;
    private bool canExplode = true;

    void OnCollisionEnter(Collision collision)
    {
        Explode(transform.position);
    }

    void Start()
    {
        rigidbody.drag = 0.0f;
        rigidbody.angularDrag = 0.05f;
        canExplode = true;
    }

    void LateUpdate()
    {
        if (transform.position.y < -50)
        {
            Destroy(gameObject);
        }
    }

    private void Explode(Vector3 impact)
    {
        if (canExplode == false)
        {
            return;
        }
        if (explosionEffect != null)
        {
            GameObject go = ObjectPoolManager.InstantiatePooled(explosionEffect, impact, Quaternion.identity);
            Explosion explosion = go.GetComponent<Explosion>();
            explosion.weaponType = PlayerGun.WeaponType.AirStrikeBomb;
            explosion.CountTowardsAccuracy = false;
        }
        ObjectPoolManager.DestroyPooled(gameObject);
        canExplode = false;
    }
}
