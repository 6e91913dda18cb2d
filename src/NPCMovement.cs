/*
 * Moves the NPC straight along its own forward axis on each physics step while it has a target,
 * and steers by asking NPCBehaviour to yaw toward that target. StartMovement and StopMovement only
 * switch this on or off. Init must run first because FixedUpdate uses the Rigidbody and behaviour
 * found there.
 */
using Pathfinding;
using UnityEngine;

public class NPCMovement : MonoBehaviour {

    private AIPath Path;

    private Seeker AISeeker;

    private Rigidbody rb;

    [Header("Movement Attributes")]

    public float MoveSpeed = 100;

    public float RotateSpeed = 100;

    private Transform target;

    private NPCBehaviour behaviour;

    private bool CanMove;

    public void Init()
    {
        rb = GetComponent<Rigidbody>();

        behaviour = GetComponent<NPCBehaviour>();
    }

    public void StartMovement(Transform Target)
    {
        target = Target;

        CanMove = true;
    }

    private void FixedUpdate()
    {
        if (CanMove && target != null)//tomovecharacter
        {  
            // MoveSpeed is in units per second; at a 0.02 second physics step, 100 moves the body
            // 2 units per step.
            rb.MovePosition(transform.position + transform.forward * Time.deltaTime * MoveSpeed);

            behaviour.LookAtCustom(RotateSpeed, target);
        }
    }

    public void StopMovement()
    {
        CanMove = false;
    }

    /// <summary>
    /// Non-airplanes lose gravity and almost all mass, while airplanes gain gravity and fall. Both
    /// lose NPCBehaviour and the capsule collider.
    /// </summary>
    public void MoverDead()
    {
        if (behaviour.Era != NPCEra.Airplane)
        {
            rb.useGravity = false;
            rb.mass = 0.00000001f;
        }
        else
        {
            rb.useGravity = true;
        }
        
        Destroy(gameObject.GetComponent<NPCBehaviour>());

        Destroy(gameObject.GetComponent<CapsuleCollider>());
        
    }
}
