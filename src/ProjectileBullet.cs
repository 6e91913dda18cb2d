using UnityEngine;
using PathologicalGames;

/// <summary>
/// Set up by NPCWeapon after each spawn. Flies at its target and damages the first unit on
/// LayerIndex it touches. A ray bullet has speed 0: NPCWeapon deals its damage.
/// </summary>
public class ProjectileBullet : MonoBehaviour
{
    public string CollisionMask;
    public int LayerMaskVal;
    public int LayerIndex;
    public GameObject targetObject;
    public Collider targetCollider;
    public float BulletDamage;
    public float speed = 20;

    void Update()
    {
        // A dead unit loses its collider: the bullet has nothing left to fly at.
        if (targetCollider == null)
        {
            PoolManager.Pools["Projectiles"].Despawn(transform);
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetCollider.bounds.center, speed * Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerIndex)
        {
            other.GetComponent<NPCBehaviour>().ReceiveDamage(BulletDamage);
            PoolManager.Pools["Projectiles"].Despawn(transform);
        }
    }
}
