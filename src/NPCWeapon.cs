/*
 * Carries out one NPC's attack, either melee or projectile, against the target its NPCBehaviour
 * currently holds. Init must run first: it stores the owner, finds the AudioSource and sets
 * TargetMask to the opposing team's name, and for projectile weapons it also builds the layer
 * bitmask. Melee applies damage directly to TargetAI_B. The projectile path aims each origin at
 * TargetAI_T, spawns pooled bullets and passes them the mask, layers, target and damage. Effects
 * and bullets all come from the "Projectiles" pool.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;


public class NPCWeapon : MonoBehaviour
{
    [Header("Weapon Properties")]
    public NPCWeapons Weapon;
    public string TargetMask;
    public float DamageAmount;
    public AudioClip AttackSound;
    public GameObject spark;
    public Transform sparkOrigin;
    public Transform sparkOrigin1;

    public float AttackDelay =1f;
    public float Force = 10f;

    [Header("Projectile Properties")]
    public GameObject BulletPrefab;
    public Transform[] ProjectileOrigin;
    public float OriginOffset;


    private ProjectileWeapon projectileWeapon;
    private NPCBehaviour NPC_Main;
    private ProjectileBullet TempBullet;
    private int LayerIndex;
    private AudioSource Audio;
    private Transform Bullet;
    private Quaternion rotation;

    public void Init(NPCBehaviour Behaviour)
    {
        NPC_Main = Behaviour;
        Audio = GetComponent<AudioSource>();

        if(NPCManager.Instance.IsPlayerNPC(NPC_Main.Team))
        {
            TargetMask = "TeamB";
        }
        else
        {
            TargetMask = "TeamA";
        }
        switch (Weapon)
        {
             
            case NPCWeapons.PROJECTILE:
                DamageAmount = NPC_Main.Damage;
                // A single-bit mask for the target team's layer. It is set only for projectile
                // weapons, so melee weapons leave it at zero.
                LayerIndex = 1 << LayerMask.NameToLayer(TargetMask);
                break;
        }
    }
    public void FireWeapon()
    {

        switch (Weapon)
        {
            case NPCWeapons.MELEE:
                FireMeleeWeapon();
                break;
            case NPCWeapons.PROJECTILE:
                FireProjectileWeapon();
                break;
        }

        // The sound plays for every weapon type, including types the switch does not handle.
        Audio.PlayOneShot(AttackSound);

    }
    public void FireMeleeWeapon()
    {
        if (spark != null && sparkOrigin != null)
        {

            Transform Spark = PoolManager.Pools["Projectiles"].Spawn(spark, sparkOrigin.position, sparkOrigin.rotation);
            // The spark is parented to its origin so it follows the weapon during its three
            // seconds before despawn.
            Spark.parent = sparkOrigin.transform;
            PoolManager.Pools["Projectiles"].Despawn(Spark,3f);
        }

        // Only an object named exactly "Giant" shakes the camera, half a second after the hit.
        if(name == "Giant")
        {
            Invoke("ShakeCamera", 0.5f);
        }
        // Melee damage is applied at once to the target chosen by NPCManager's search, with no hit
        // test.
        NPC_Main.TargetAI_B.ReceiveDamage(NPC_Main.Damage);

    }

    void ShakeCamera()
    {
        CameraMovement.Instance.CameraShake();
    }

    public void FireProjectileWeapon()
    {
        if (spark != null && sparkOrigin != null)
        {

            Transform Spark = PoolManager.Pools["Projectiles"].Spawn(spark, sparkOrigin.position, sparkOrigin.rotation);
            PoolManager.Pools["Projectiles"].Despawn(Spark, 0.05f);
        }

        if (spark != null && sparkOrigin1 != null)
        {

            Transform Spark = PoolManager.Pools["Projectiles"].Spawn(spark, sparkOrigin1.position, sparkOrigin1.rotation);
            PoolManager.Pools["Projectiles"].Despawn(Spark,0.05f);
        }
        InstantiateBullet();

  
    }
    private void InstantiateBullet()
    {

        for (int i = 0; i < ProjectileOrigin.Length; i++)
        {
            TargetOffset(ProjectileOrigin[i]);

        Bullet = PoolManager.Pools["Projectiles"].Spawn(BulletPrefab, ProjectileOrigin[i].position, ProjectileOrigin[i].rotation);
        TempBullet = Bullet.gameObject.GetComponent<ProjectileBullet>();
        TempBullet.CollisionMask = TargetMask;
        TempBullet.LayerMaskVal = LayerIndex;
        // A bullet aimed at TeamA gets layer 10, one aimed at TeamB gets layer 11, and any other
        // mask keeps 3.
        TempBullet.LayerIndex = 3;
        if (TempBullet.CollisionMask == "TeamA")
        {
            TempBullet.LayerIndex = 10;
        }
        else if (TempBullet.CollisionMask == "TeamB")
        {
            TempBullet.LayerIndex = 11;
        }
        Bullet.GetComponent<ProjectileBullet>().targetObject = NPC_Main.TargetAI_T.gameObject;
        Bullet.GetComponent<ProjectileBullet>().targetCollider = Bullet.GetComponent<ProjectileBullet>().targetObject.GetComponent<Collider>();

        // Bullets with a rayshoot component act as instant hitscan: they draw the ray, apply
        // damage directly and despawn after half a second.
        if (Bullet.GetComponent<rayshoot>() != null)
            {
                Bullet.GetComponent<rayshoot>().AimPoint = NPC_Main.TargetAI_T.position;
                Bullet.GetComponent<rayshoot>().StartPoint = NPC_Main.Turret.transform.position;
                Bullet.GetComponent<rayshoot>().DrawRay();
                NPC_Main.TargetAI_B.ReceiveDamage(NPC_Main.Damage);

                  PoolManager.Pools["Projectiles"].Despawn(Bullet, 0.5f);

            }

            // Collision-based bullets carry DamageAmount, which Init copies from the owner's
            // Damage for projectile weapons.
            TempBullet.BulletDamage = DamageAmount;
        TempBullet = null;


        }
    }

    private IEnumerator DespawnKachra(GameObject temp)
    {
        yield return new WaitForSeconds(3);
    }

    /// <summary>
    /// Aims slightly above the target, and the lift grows with range. With OriginOffset 2 and
    /// distanceToTarget 30, the direction gains 4 on Y. Unity clamps the Slerp factor to 1, so at
    /// 60 fps (about 0.0167 × 250 ≈ 4.2) the origin snaps fully to the new rotation.
    /// </summary>
    void TargetOffset(Transform ProjectileStartingPoint)
    {
        Vector3 targetDirection = NPC_Main.TargetAI_T.position - ProjectileStartingPoint.position;
        rotation = Quaternion.LookRotation(targetDirection + new Vector3(0, OriginOffset * (NPC_Main.distanceToTarget / 15.0f), 0));
        ProjectileStartingPoint.rotation = Quaternion.Slerp(ProjectileStartingPoint.rotation, rotation, Time.deltaTime * 250.0f);
    }
}
