using UnityEngine;

public class NPCAnimator : MonoBehaviour
{
    [Header("Animator States")]
    public string IdleState = "Idle";
    public string ChaseState = "Chase";
    public string StrafeState = "Strafe";
    public string AttackState = "Attack";
    public string AttackState1 = "Attack1";
    public string DamageState = "Damage";
    public string DeathState = "Death";

    private Animator animator;

    /// <summary>
    /// The Animator may sit on the unit itself or on its model child.
    /// </summary>
    public void Init()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void UpdateAnimator(string state)
    {
        animator.Play(state);
    }

    public void ChangeSpeed(float f)
    {
        animator.speed = f;
    }
}
