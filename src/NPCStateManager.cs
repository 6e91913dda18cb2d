/*
 * Holds the NPC's current state and runs it. Start sets the physics layer from the team and
 * initialises NPCBehaviour. StartBattle then launches a coroutine that, every UpdateDelay seconds,
 * calls the NPCBehaviour method for the current state until IsAlive turns false. The behaviour
 * methods write the next state back through ChangeNPCState, so each tick handles exactly one
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCStateManager : MonoBehaviour
{
    [Header("States")]
    public NPCStates State;

    public float UpdateDelay;

    private WaitForSeconds NPCUpdateDelay;

    public bool IsAlive = true;

    private NPCBehaviour NPC_Main;

    void Start()
    {
        InitializeNPC();
    }

    private void InitializeNPC()
    {
        NPC_Main = GetComponent<NPCBehaviour>();
        
        // Created once and reused for every yield, so the loop allocates nothing per tick.
        NPCUpdateDelay = new WaitForSeconds(UpdateDelay);
        
        NPCAttributes();

        NPC_Main.InitializeNPCBehaviour();

    }

    private void NPCAttributes()
    {
        if(NPCManager.Instance.IsPlayerNPC(NPC_Main.Team))
        {
            // Layer 10 for NPCs NPCManager counts as the player's, layer 11 for all others.
            gameObject.layer = 10;
        }
        else
        {
            gameObject.layer = 11;
        }

    }

    public void StartBattle()
    {
        StartNPC();

        if (NPC_Main.boxCol != null)
        {
            NPC_Main.boxCol.enabled = false;
        }
    }

    private void StartNPC()
    {
        StartCoroutine(FSM());

    }

    /// <summary>
    /// Each pass runs one state method and then waits. Clearing IsAlive or calling
    /// StopAllCoroutines ends the loop.
    /// </summary>
    private IEnumerator FSM()
    {

        while (IsAlive)
        {
            switch (State)
            {
                case NPCStates.Idle:
                    NPC_Main.Idle();
                    break;

                case NPCStates.Search:
                    NPC_Main.Search();
                    break;

                case NPCStates.Chase:
                    NPC_Main.Chase();
                    break;

                case NPCStates.Strafe:
                    NPC_Main.Strafe();
                    break;

                case NPCStates.Attack:
                    NPC_Main.Attack();
                    break;

                case NPCStates.Dead:
                    NPC_Main.Dead();
                    break;

                case NPCStates.Retreat:
                    NPC_Main.Retreat();
                    break;

                default:
                    break;
            }

            yield return NPCUpdateDelay;
        }
    }

    public void EnemyType()
    {
    }

    public void ChangeNPCState(NPCStates CurrentState)
    {
        // Only stores the new state; the change takes effect on the next FSM pass.
        if (!State.Equals(CurrentState))
        {
            State = CurrentState;
        }
    }

    /// <summary>
    /// Stops the loop and destroys the behaviour, movement and weapon at once. The animator and
    /// this manager are kept for 2 seconds so the death animation can play. Airplanes keep their
    /// Rigidbody so the gravity enabled in MoverDead can pull them down.
    /// </summary>
    public void NPCDead(NPCStateManager StateManager, NPCBehaviour Behaviour, NPCMovement Mover, NPCAnimator Anim, NPCWeapon Weapon)
    {
        IsAlive = false;

        Destroy(Behaviour);

        Destroy(Mover);

        Destroy(Anim,2.0f);

        Destroy(Weapon);

        if (Behaviour.Era != NPCEra.Airplane)
        {
            Destroy(Behaviour.GetComponent<Rigidbody>());
        }

        StopAllCoroutines();

        Destroy(StateManager, 2.0f);

        gameObject.name = gameObject.name + "(DEAD)";

    }
}
