/*
 * Drives one combatant through a tick-based state machine: NPCStateManager calls
 * InitializeNPCBehaviour once, then on every tick calls the method named after its current state
 * (Idle, Search, Chase, Strafe, Attack, Retreat or Dead), and those methods pick the next state
 * through ChangeNPCState. The target comes from NPCManager's nearest-NPC search and is kept in
 * TargetAI_T and TargetAI_B. Moving and turning toward a transform are handed to NPCMovement,
 * which calls back into LookAtCustom on each physics step. Ranges are compared against squared
 * distances, and IdleTime, AttackTime and cooldown advance by a fixed 0.1 per tick rather than by
 * elapsed time.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

[RequireComponent(typeof (Rigidbody))]
[RequireComponent(typeof (AudioSource))]
[RequireComponent(typeof (NPCWeapon))]
[RequireComponent(typeof (NPCAnimator))]
[RequireComponent(typeof (NPCMovement))]
[RequireComponent(typeof (NPCStateManager))]
[RequireComponent(typeof (CapsuleCollider))]

public class NPCBehaviour : MonoBehaviour { //main class for NPC

    /// <summary>
    /// When true, Idle keeps the current target and never goes to Search; it goes to Attack only if
    /// TargetAI_B is already set. LevelInstantiate also skips its stat lookup.
    /// </summary>
    public bool MainMenuCheck = false;

    [Header("Identity")]

    public int ID = 0;

    /// <summary>
    /// Sets the facing at init (TeamA at 0 degrees yaw, TeamB at 180), the physics layer chosen in
    /// NPCStateManager, the replacement material in ChangeMaterial and the list NPCManager
    /// registers this NPC in.
    /// </summary>
    public NPCTeams Team = NPCTeams.TeamA;

    public NPCTypes NPCType;

    public NPCEra Era;

    public AirForceTier Tier;

    public AudioClip Clip;

    /// <summary>
    /// Counter kept beside NPCAttackers: AssignAttacker adds one, RemoveAttacker and
    /// DecreaseAttacker subtract one, and Search and Retreat reset it to zero after clearing the
    /// list. Only DecreaseAttacker stops at zero.
    /// </summary>
    public int CurrentAttackers = 0;

    /// <summary>
    /// Entries of (behaviour, transform) for NPCs that registered as attacking this one.
    /// LookForTarget passes true to FindNearestNPC when the list has any entries.
    /// </summary>
    public List<NPCs> NPCAttackers;

    /// <summary>
    /// CharacterId and UpgradeId together are the key passed to GameMeta.GetCharacterMeta in
    /// LevelInstantiate.
    /// </summary>
    public int CharacterId;

    public int UpgradeId;//for defense upgrade

    [Header("Effect Attributes")]

    public GameObject BloodEffect;

    public GameObject EffectPoint;

    public GameObject DeadTower;

    public GameObject ExplosionParticle;

    /// <summary>
    /// Each child's name must parse as an integer, because int.Parse throws otherwise. Children
    /// whose number differs from GameManager.Instance.UpgradeId are hidden and then destroyed
    /// during init.
    /// </summary>
    public GameObject[] Levels;

    /// <summary>
    /// For MageTower this transform becomes Self, so aiming and distance use the turret. For
    /// Airplane and Tanks, Dead detaches it and throws it.
    /// </summary>
    public GameObject Turret;

    /// <summary>
    /// Transform used for distance, rotation and as the parent of the retreat point.
    /// </summary>
    private Transform Self;

    private NPCStateManager NPC_State;

    private NPCAnimator NPC_Anim;

    private AudioSource Source;

    [HideInInspector]
    public NPCMovement NPC_Mover;

    private NPCWeapon NPC_Weapon;

    /// <summary>
    /// NPCStateManager.StartBattle disables this collider when it exists.
    /// </summary>
    [HideInInspector]
    public BoxCollider boxCol;

    /// <summary>
    /// For TeamB outside the main menu and sandbox, this replaces health, damage, move speed,
    /// attack range and attack delay with values from GameMeta. It looks up the same entry once per
    /// field.
    /// </summary>
    private void LevelInstantiate()
    {
        if (MainMenuCheck == false)
        {
            if (GameManager.Instance.Sandbox == false)
            {
            
                if (Team == NPCTeams.TeamB)
                {
                    Health = GameMeta.GetCharacterMeta(CharacterId, UpgradeId).CharacterAttributes.Health;
                    Damage = GameMeta.GetCharacterMeta(CharacterId, UpgradeId).CharacterAttributes.Damage;
                    this.GetComponent<NPCMovement>().MoveSpeed = GameMeta.GetCharacterMeta(CharacterId, UpgradeId).CharacterAttributes.Speed;
                    AttackRange = GameMeta.GetCharacterMeta(CharacterId, UpgradeId).CharacterAttributes.AttackRange;
                    AttackDelay = GameMeta.GetCharacterMeta(CharacterId, UpgradeId).CharacterAttributes.AttackDelay;

                }
            }
        }
    }
    [Header("Base Attributes")]

    public float Health = 100;

    public float Damage = 100;

    /// <summary>
    /// AttackRange is compared with a squared distance, so 50 means a real distance of about 7.07
    /// units.
    /// </summary>
    [Header("Attack Behaviour")]

    [Range(0,5000)]
    public float AttackRange = 50;

    /// <summary>
    /// Also squared: Chase hands over to Strafe once the squared distance is at or below this
    /// value.
    /// </summary>
    [Range(0,5000)]
    public float StrafeRange = 50;

    /// <summary>
    /// Grows by 0.1 per Attack tick. With AttackDelay 2 the weapon fires on about the 20th tick,
    /// and the attack animation starts once AttackTime / AttackDelay exceeds 0.85, which is past
    /// 1.7 here.
    /// </summary>
    public float AttackTime = 0f;

    public float AttackDelay = 2;//castingspeed

    /// <summary>
    /// Chase and Strafe test TargetAI_B; Attack needs both fields set before it builds up
    /// AttackTime. LookForTarget and chaseSearch assign only TargetAI_T.
    /// </summary>
    public Transform TargetAI_T = null;

    public NPCBehaviour TargetAI_B;

    /// <summary>
    /// Last squared distance worked out by DistanceToTarget or DistanceToPoint.
    /// </summary>
    public float distanceToTarget;

    /// <summary>
    /// Threshold on the dot product returned by LookAtTarget. 0.5 lets the unit fire only when the
    /// target is within about 60 degrees of its forward axis.
    /// </summary>
    public float AttackerAngle = 0.5f;

    private Vector3 directionToTarget;

    /// <summary>
    /// Holds a dot product between -1 and 1, not an angle in degrees.
    /// </summary>
    public float angleToTarget;

    public int MaxAttackers = 3;

    [Header("Dead Effects")]

    public GameObject Particle;

    public GameObject RagDoll;

    /// <summary>
    /// IdleTime starts at 0.5, so the first Idle call (0.5 + 0.1) already passes the check and
    /// moves on. After that it is reset to 0 and takes about five ticks to get back to 0.5.
    /// </summary>
    [Header("AI Variables")]

    public float IdleTime = 0.5f;

    /// <summary>
    /// Multiplied by Time.deltaTime as a Lerp factor, which Mathf.LerpAngle clamps to 1. For example,
    /// 0.02 * 200 = 4, so the turn completes in a single call.
    /// </summary>
    public float lookAtSpeed = 200f;

    /// <summary>
    /// Called once by NPCStateManager at Start, after the layer is set. It must run before any
    /// state method, because those use Self, the component references and the cached speeds set
    /// here.
    /// </summary>
    public void InitializeNPCBehaviour()//main initialization function
    {
        skin_mesh = new List<SkinnedMeshRenderer>();
        mesh_renderer = new List<MeshRenderer>();

        // Hiding the other upgrade levels first matters because Destroy only takes effect at the
        // end of the frame. GetComponentsInChildren below skips inactive objects by default, so
        // these renderers stay out of the lists.
        for (int i = 0; i < Levels.Length; i++)
        {
            if (Levels[i] != null && GameManager.Instance.UpgradeId != int.Parse(Levels[i].name))
            {
                Levels[i].SetActive(false);
            }
        }

        // A MageTower registers its root transform with NPCManager but aims and measures from the
        // turret.
        if (Era == NPCEra.MageTower)
        {
            Self = Turret.GetComponent<Transform>();

            NPCManager.Instance.AddToNPCList(Team, this, this.transform);
        }
        else
        {
            Self = GetComponent<Transform>();

            NPCManager.Instance.AddToNPCList(Team, this, Self);
        }

        Source = GetComponent<AudioSource>();

        boxCol = GetComponent<BoxCollider>();

        NPC_State = GetComponent<NPCStateManager>();

        NPC_Anim = GetComponent<NPCAnimator>();

        NPC_Mover = GetComponent<NPCMovement>();

        NPC_Weapon = GetComponent<NPCWeapon>();

        NPC_Weapon.Init(this);

        NPC_Anim.Init();

        NPC_Mover.Init();

        // ID is overwritten with Unity's per-object instance id, so any value set in the inspector
        // is lost.
        ID = GetInstanceID();

        for (int i = 0; i < Levels.Length; i++) {

            if (Levels[i] != null && GameManager.Instance.UpgradeId != int.Parse(Levels[i].name))
            {
                Destroy(Levels[i]);
            }
        }

        if (Era == NPCEra.Giant) //change walk speed for giant
        {
            NPC_Anim.ChangeSpeed(0.5f);
        }

        GetComponentsInChildren(skin_mesh);
        GetComponentsInChildren(mesh_renderer);

        //rotationInitialize
        switch (Team)
        {
            case NPCTeams.TeamA:
                this.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0)); //forwardrotation
                break;
            case NPCTeams.TeamB:
                this.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));//forwardrotation
                break;
            default:
                break;
        }
        // Chase restores MoveSpeed from speed after Strafe drops it to half, for example 100 and
        // then 50. Airplanes chase with a rotate speed of 2 and get the original rotate speed back
        // in Retreat.
        speed = NPC_Mover.MoveSpeed;
        strafespeed = NPC_Mover.MoveSpeed / 2f;
        rotatespeed = NPC_Mover.RotateSpeed;
        newrotatespeed = 2f;
    }

    /// <summary>
    /// Filled by InitializeNPCBehaviour; Dead hides them when a ragdoll is spawned.
    /// </summary>
    private List<SkinnedMeshRenderer> skin_mesh;
    private List<MeshRenderer> mesh_renderer;

    /// <summary>
    /// Replaces every material whose name does not contain "_Edit" with the team material from
    /// GameMeta entry num. Renderers on a team other than TeamA or TeamB are left unchanged.
    /// </summary>
    private void ChangeMaterial(List<MeshRenderer> mesh_render, List<SkinnedMeshRenderer> skin_meshed, int num) //for metadata
    {
        for (int i = 0; i < mesh_render.Count; i++)
        {
            if (Team == NPCTeams.TeamA)
            {
                if (!mesh_render[i].material.name.Contains("_Edit"))
                    mesh_render[i].material = GameMeta.GetMetaList()[num].TeamA;
            }
            else
            {
                if (Team == NPCTeams.TeamB)
                {
                    if (!mesh_render[i].material.name.Contains("_Edit"))
                        mesh_render[i].material = GameMeta.GetMetaList()[num].TeamB;
                }
            }
        }
        for (int i = 0; i < skin_meshed.Count; i++)
        {
            if (Team == NPCTeams.TeamA)
            {
                if (!skin_meshed[i].material.name.Contains("_Edit"))
                    skin_meshed[i].material = GameMeta.GetMetaList()[num].TeamA;
            }
            else
            {
                if (Team == NPCTeams.TeamB)
                {
                    if (!skin_meshed[i].material.name.Contains("_Edit"))
                        skin_meshed[i].material = GameMeta.GetMetaList()[num].TeamB;
                }
            }
        }
    }

    /// <summary>
    /// Same material swap, but the team materials come from GameManager.Instance.MetaOfPlayer
    /// instead of a GameMeta entry.
    /// </summary>
    private void ChangeMaterial(List<MeshRenderer> mesh_render, List<SkinnedMeshRenderer> skin_meshed)
    {
        for (int i = 0; i < mesh_render.Count; i++)
        {
            if (Team == NPCTeams.TeamA)
            {
                if (!mesh_render[i].material.name.Contains("_Edit"))
                    mesh_render[i].material = GameManager.Instance.MetaOfPlayer.TeamA;
            }
            else
            {
                if (Team == NPCTeams.TeamB)
                {
                    if (!mesh_render[i].material.name.Contains("_Edit"))
                        mesh_render[i].material = GameManager.Instance.MetaOfPlayer.TeamB;
                }
            }
        }
        for (int i = 0; i < skin_meshed.Count; i++)
        {
            if (Team == NPCTeams.TeamA)
            {
                if (!skin_meshed[i].material.name.Contains("_Edit"))
                    skin_meshed[i].material = GameManager.Instance.MetaOfPlayer.TeamA;
            }
            else
            {
                if (Team == NPCTeams.TeamB)
                {
                    if (!skin_meshed[i].material.name.Contains("_Edit"))
                        skin_meshed[i].material = GameManager.Instance.MetaOfPlayer.TeamB;
                }
            }
        }
    }

    /// <summary>
    /// Sets Idle first and then, when the timer passes, writes Search, Attack or Idle. Only the
    /// last write counts for the next tick.
    /// </summary>
    public void Idle()
    {
        if (MainMenuCheck == false)
        {
            TargetAI_T = null;

            TargetAI_B = null;
        }

        NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);//idleAnimation

        NPC_State.ChangeNPCState(NPCStates.Idle);

        IdleTime += 0.1f;

        if (IdleTime >= 0.5f)//AIWillcheckfortargetineveryidleseconds
        {
            IdleTime = 0.0f;

            if(MainMenuCheck == false)
            {
                NPC_State.ChangeNPCState(NPCStates.Search);
            }
            else
            {
                // In the main menu the target is never cleared above, so a preset TargetAI_B sends
                // the unit straight to Attack.
                if (TargetAI_B != null && MainMenuCheck)
                {
                    NPC_State.ChangeNPCState(NPCStates.Attack);
                }
                else
                {
                    NPC_State.ChangeNPCState(NPCStates.Idle);
                }
            }                        
        }
    }

    /// <summary>
    /// RefreshAttackersList also nulls both targets. The list is then emptied completely, so
    /// LookForTarget below always takes its empty-list branch.
    /// </summary>
    public void Search()
    {
        RefreshAttackersList();
        NPCAttackers.TrimExcess();
        NPCAttackers.Clear();
        CurrentAttackers = 0;
        if (Era != NPCEra.MageTower && Era != NPCEra.Airplane)
        {
            NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
        }
        if (TargetAI_B == null)
        {
            // A MageTower never goes to Idle here. Without a target it still enters Chase, whose
            // null check returns it to Search on the next tick.
            if (LookForTarget() == false && Era != NPCEra.MageTower)
            {
                NPC_Mover.StopMovement();

                NPC_State.ChangeNPCState(NPCStates.Idle);
            }
            else
            {
                NPC_Mover.StartMovement(TargetAI_T);
                EraFilter();
                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
        }
        else
        {
            NPC_Mover.StartMovement(TargetAI_T);
            EraFilter();
            NPC_State.ChangeNPCState(NPCStates.Chase);
        }
    }

    public void EraFilter()
    {
    }


    /// <summary>
    /// Keeps moving at full speed while the squared distance is above StrafeRange; otherwise it
    /// hands over to Strafe. Losing TargetAI_B stops movement and returns to Search.
    /// </summary>
    public void Chase()
    {
        if (TargetAI_B != null)
        {
            if (DistanceToTarget() > StrafeRange && TargetAI_B != null)
            {
                if (Era == NPCEra.Airplane)
                {
                    NPC_Mover.RotateSpeed = newrotatespeed;
                }

                NPC_Mover.MoveSpeed = speed;

                NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);

                NPC_State.ChangeNPCState(NPCStates.Chase);
            }
            else
            {
                if (DistanceToTarget() <= StrafeRange && TargetAI_B != null)
                {
                    NPC_State.ChangeNPCState(NPCStates.Strafe);
                }
                else
                {
                    if (TargetAI_B == null)
                    {
                        NPC_Mover.StopMovement();

                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
        }
        else
        {
            NPC_Mover.StopMovement();

            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }

    /// <summary>
    /// Approaches at half speed until within AttackRange. MageTowers and Plane-tier units keep
    /// their movement running into Attack, while others stop and switch to the idle animation.
    /// </summary>
    public void Strafe()
    {
        if (TargetAI_B != null)
        {
            if (DistanceToTarget() > AttackRange && TargetAI_B != null)
            {
                NPC_Mover.MoveSpeed = strafespeed;

                NPC_Anim.UpdateAnimator(NPC_Anim.StrafeState);

                NPC_State.ChangeNPCState(NPCStates.Strafe);
            }
            else
            {
                if (DistanceToTarget() <= AttackRange && TargetAI_B != null)
                {
                    if (Era == NPCEra.MageTower || Tier == AirForceTier.Plane)
                    {

                    }
                    else
                    {
                        NPC_Mover.StopMovement();
                        NPC_Anim.UpdateAnimator(NPC_Anim.IdleState);
                    }

                    NPC_State.ChangeNPCState(NPCStates.Attack);
                }
                else
                {
                    if (TargetAI_B == null)
                    {
                        NPC_Mover.StopMovement();

                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
            }
        }
        else
        {
            NPC_Mover.StopMovement();

            NPC_State.ChangeNPCState(NPCStates.Search);
        }
    }
    /// <summary>
    /// Plane-tier units fire without a facing check. Others first turn toward the target through
    /// LookAtTarget every tick and fire only while the dot product exceeds AttackerAngle. When out
    /// of range the unit goes back to Chase; a missing target transform also leads to Chase, whose
    /// null check then goes on to Search.
    /// </summary>
    public void Attack()
    {
        if (TargetAI_T != null)
        {
            if (DistanceToTarget() <= AttackRange)//check airforce
            {
                if (Tier == AirForceTier.Plane)
                {                    
                    if (TargetAI_T != null && TargetAI_B != null)
                    {
                        AttackTime += 0.1f;

                        if (AttackTime / AttackDelay > 0.85f)
                        {
                            // Random.Range with integers excludes the upper bound, so this picks 1
                            // or 2, one for each attack animation.
                            switch (Random.Range(1, 3))
                            {
                                case 1:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                    break;
                                case 2:
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState1);
                                    break;
                                default:
                                    break;
                            }

                        }

                        if (AttackTime >= AttackDelay)
                        {
                            AttackTime = 0;

                            NPC_Weapon.FireWeapon();
                            if (Clip != null)
                            {
                                Source.PlayOneShot(Clip);
                            }
                            // Airplane-era units leave for Retreat right after each shot.
                            NPC_State.EnemyType();

                            switch (Era)
                            {
                                case NPCEra.Airplane:

                                    NPC_State.ChangeNPCState(NPCStates.Retreat);

                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        NPC_Mover.StopMovement();

                        NPC_State.ChangeNPCState(NPCStates.Search);
                    }
                }
                else
                {
                    // LookAtTarget also rotates the unit. While the dot product is at or below
                    // AttackerAngle the tick only turns it and does not advance AttackTime.
                    if (LookAtTarget() > AttackerAngle)
                    {
                        if (TargetAI_T != null && TargetAI_B != null)
                        {
                            AttackTime += 0.1f;

                            if (AttackTime / AttackDelay > 0.85f && Era != NPCEra.Giant)
                            {
                                // With integer bounds 1 and 2 this always returns 1.
                                switch (UnityEngine.Random.Range(1, 2))
                                {
                                    case 1:
                                        NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                        break;

                                    default:
                                        break;
                                }
                            }

                            if (AttackTime >= AttackDelay)
                            {
                                AttackTime = 0;
                                // Giants skip the early animation above and play the attack
                                // animation only at the moment of firing.
                                if (Era == NPCEra.Giant)
                                {
                                    NPC_Anim.UpdateAnimator(NPC_Anim.AttackState);
                                }

                                NPC_Weapon.FireWeapon();
                                if (Clip != null)
                                {
                                    Source.PlayOneShot(Clip);
                                }
                                NPC_State.EnemyType();
                                switch (Era)
                                {
                                    case NPCEra.Airplane:

                                        if (Tier == AirForceTier.Plane)
                                        {
                                            NPC_State.ChangeNPCState(NPCStates.Retreat);
                                        }

                                        break;

                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            NPC_Mover.StopMovement();

                            NPC_State.ChangeNPCState(NPCStates.Search);
                        }
                    }
                }
            }
            else//check airforce//current employ if not chase
            {
                // Restarts movement toward the same target and leaves the attack timer where it
                // is.
                if (DistanceToTarget() > AttackRange)
                {
                    NPC_Mover.StartMovement(TargetAI_T);

                    NPC_State.ChangeNPCState(NPCStates.Chase);
                }
            }
        }
        else
        {
            NPC_Mover.StopMovement();

            NPC_State.ChangeNPCState(NPCStates.Chase);
        }
    }
    /// <summary>
    /// Temporary waypoint Retreat flies toward; it is null whenever no retreat is running.
    /// </summary>
    public Transform newPoint;

    /// <summary>
    /// cooldown grows by 0.1 per Retreat tick and keeps its value between calls. With
    /// retreatCoolDown 5 a retreat lasts about 50 ticks.
    /// </summary>
    [Header("Airplane Control")]
    public float cooldown;

    private float speed;
    private float strafespeed;
    private float rotatespeed;
    private float newrotatespeed;
    private Transform particle;

    /// <summary>
    /// Distance along Self's local forward axis where the retreat waypoint is placed.
    /// </summary>
    public float RetreatPointOffset = 20f;
    public float retreatCoolDown = 5f;

    /// <summary>
    /// The first tick creates the waypoint as a child of Self at local z RetreatPointOffset, then
    /// unparents it so it stays fixed in world space while the unit flies to it. When the timer
    /// runs out, the waypoint is destroyed and nulled so the next retreat creates a new one.
    /// </summary>
    public void Retreat()
    {
        RefreshAttackersList();
        NPCAttackers.TrimExcess();
        NPCAttackers.Clear();
        CurrentAttackers = 0;
        cooldown += 0.1f;
        if (newPoint == null)
        {
            newPoint = Instantiate(NPCManager.Instance.offsetPoint, Self).transform;
            newPoint.localPosition = new Vector3(0, 0, RetreatPointOffset);
            newPoint.parent = null;
        
            NPC_Anim.UpdateAnimator(NPC_Anim.ChaseState);

            NPC_Mover.StartMovement(newPoint);
            switch (Era)
            {
                case NPCEra.Airplane:

                    NPC_Mover.RotateSpeed = rotatespeed;

                    break;

                default:
                    break;
            }
        }

        if (cooldown >= retreatCoolDown)
        {
            cooldown = 0;

            NPC_State.ChangeNPCState(NPCStates.Search);

            newPoint.GetComponent<DestroyObject>().DestroyItself();

            newPoint = null;
        }

    }

    /// <summary>
    /// Unregisters from the target's attacker list, throws off the Airplane or Tanks turret, spawns
    /// the death particle and either a ragdoll or the death animation. It then leaves NPCManager's
    /// lists and ends the battle entry before tearing down its components.
    /// </summary>
    public void Dead()
    {
        if(TargetAI_B)
        {
            TargetAI_B.RemoveAttacker(this);
        }

        if (Era == NPCEra.Airplane)
        {
            // The impulse (0, 1, -1) * 5 throws the detached turret up and backward, and the
            // torque makes it spin.
            Turret.transform.SetParent(null);
            Turret.AddComponent<Rigidbody>();
            Turret.GetComponent<Rigidbody>().AddForce(new Vector3(0, 1, -1) * 5, ForceMode.Impulse);
            Turret.GetComponent<Rigidbody>().AddTorque(new Vector3(1, 0, 1) * 5, ForceMode.Impulse);
        }

        if (Era == NPCEra.Tanks)
        {
            Turret.transform.SetParent(null);
            Turret.AddComponent<Rigidbody>();
            Turret.AddComponent<BoxCollider>();
            Turret.GetComponent<Rigidbody>().AddForce(new Vector3(0, 1, -1) * 5, ForceMode.Impulse);
            Turret.GetComponent<Rigidbody>().AddTorque(new Vector3(1, 0, 1) * 5, ForceMode.Impulse);
            Turret.gameObject.AddComponent<ConstantForce>();
            // The force is near zero. The box collider added just above is disabled, so the tank
            // turret does not collide.
            Turret.GetComponent<ConstantForce>().force = new Vector3(0, -0.00000001f, 0);
            Turret.GetComponent<BoxCollider>().enabled = false;
        }

        if (Particle != null)
        {
            PoolManager.Pools["Projectiles"].Spawn(Particle, transform.position, Quaternion.identity);
        }

        if (RagDoll != null)
        {
            // The ragdoll stands in for the body, so this NPC's own renderers are hidden rather
            // than destroyed.
            DeactiveMesh(mesh_renderer, skin_mesh);

            GameObject ragdoll = Instantiate(RagDoll, transform.position, transform.rotation);

            List<SkinnedMeshRenderer> skineds = new List<SkinnedMeshRenderer>();

            List<MeshRenderer> mesh_render = new List<MeshRenderer>();

            ragdoll.GetComponentsInChildren(skineds);

            ragdoll.GetComponentsInChildren(mesh_render);
        }
        else
        {
            NPC_Anim.UpdateAnimator(NPC_Anim.DeathState);
        }

        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);

        NPCManager.Instance.EndBattle(this);

        // MoverDead destroys this component as well. Unity applies Destroy at the end of the
        // frame, so the NPCDead call below still runs.
        NPC_Mover.MoverDead();

        NPC_State.NPCDead(NPC_State, this, NPC_Mover, NPC_Anim, NPC_Weapon);

    }

    /// <summary>
    /// Disables every renderer in both lists but leaves their GameObjects active.
    /// </summary>
    private void DeactiveMesh(List<MeshRenderer> mesh_render, List<SkinnedMeshRenderer> skin_meshed)
    {
        for (int i = 0; i < mesh_render.Count; i++)
        {
            mesh_render[i].enabled = false;
        }
        for (int i = 0; i < skin_meshed.Count; i++)
        {
            skin_meshed[i].enabled = false;
        }

    }

    /// <summary>
    /// For example, Health 100 and DamageAmount 30 leave 70 and play the blood effect and hit
    /// animation, while DamageAmount 100 sets Health to 0 and switches to Dead. A unit already at 0
    /// or below only goes to Dead again.
    /// </summary>
    public void ReceiveDamage(float DamageAmount)
    {
        if (Health <= 0)
        {
            NPC_State.ChangeNPCState(NPCStates.Dead);
        }
        else
        {
            if (Health - DamageAmount > 0)//applydamagetoenemy
            {
                if (EffectPoint != null)
                {
                    // The pooled blood effect is handed back to the "Projectiles" pool after 0.5
                    // seconds.
                    Transform EffectToBeSpawned = PoolManager.Pools["Projectiles"].Spawn(BloodEffect, EffectPoint.transform.position, BloodEffect.transform.rotation);
                    PoolManager.Pools["Projectiles"].Despawn(EffectToBeSpawned, 0.5f);
                }
                Health -= DamageAmount;
                switch (Era)
                {
                    // Giants take damage without playing the hit animation.
                    case NPCEra.Giant:
                        break;
                    default:
                        NPC_Anim.UpdateAnimator(NPC_Anim.DamageState);//enemy character takeshit
                        break;
                }
            }
            else
            {
                Health = 0;

                NPC_State.ChangeNPCState(NPCStates.Dead);
            }
        }

    }

    /// <summary>
    /// Clears both targets and asks NPCManager for the nearest opponent. The last argument is true
    /// only when this NPC has registered attackers, and the result is true when a transform was
    /// found.
    /// </summary>
    private bool LookForTarget()//AISEARCHENEMY
    {
        TargetAI_T = null;

        TargetAI_B = null;

        if (NPCAttackers.Count == 0)
        {
            TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, false);
        }

        else
        {
            TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, true);
        }
        return TargetAI_T != null;
    }

    /// <summary>
    /// Unlike LookForTarget, this does not clear TargetAI_B and always passes false.
    /// </summary>
    private bool chaseSearch()
    {
        TargetAI_T = NPCManager.Instance.FindNearestNPC(Team, Self, this, false);

        return TargetAI_T != null;

    }

    /// <summary>
    /// Called by other NPCs. Every call adds an entry and increments the counter, with no check for
    /// duplicates or for MaxAttackers.
    /// </summary>
    public void AssignAttacker(Transform Attacker_Transform, NPCBehaviour Attacker_Behaviour)//assignattacker
    {
        NPCAttackers.Add(new NPCs(Attacker_Behaviour, Attacker_Transform));

        CurrentAttackers += 1;
    }

    /// <summary>
    /// Drops entries whose behaviour reference is null, which is the case for a destroyed Unity
    /// object, and lowers the counter for each one. Both targets are cleared first.
    /// </summary>
    private void RefreshAttackersList()//refreshAttackers
    {
        TargetAI_T = null;

        TargetAI_B = null;

        for (int i = 0; i < NPCAttackers.Count; i++)//countwhoisAttacking
        {
            if (NPCAttackers[i].AI == null)
            {
                {
                    NPCAttackers.RemoveAt(i);

                    DecreaseAttacker();
                }
            }
        }
    }

    /// <summary>
    /// Lowers the counter but never below zero.
    /// </summary>
    private void DecreaseAttacker()//Decreaseattacker
    {
        if (CurrentAttackers <= 0)
        {
            CurrentAttackers = 0;
        }
        else
        {
            CurrentAttackers--;
        }

    }

    /// <summary>
    /// Matches entries by reference through Equals and lowers the counter for each one removed.
    /// </summary>
    public void RemoveAttacker(NPCBehaviour Attacker)//removeattacker
    {

        for (int i = 0; i < NPCAttackers.Count; i++)
        {
            if (NPCAttackers[i].AI.Equals(Attacker))
            {
                NPCAttackers.RemoveAt(i);

                CurrentAttackers--;
            }
        }
    }

    /// <summary>
    /// Leaves NPCManager's list before destroying the GameObject.
    /// </summary>
    public void RemoveNPC()//removing itself
    {
        NPCManager.Instance.RemoveFromNPCList(Team, this, Self);

        Destroy(gameObject);
    }

    /// <summary>
    /// Works from TargetAI_T when set and otherwise from TargetAI_B's transform, and returns the
    /// squared length. With neither target it returns 0, which reads as within any range, so
    /// callers check for null first.
    /// </summary>
    private float DistanceToTarget()//distancetoenemy
    {
        if (TargetAI_T != null || TargetAI_B != null)
        {
            directionToTarget = (TargetAI_T != null ? TargetAI_T : TargetAI_B.transform).position - Self.position;

            distanceToTarget = directionToTarget.sqrMagnitude;

            return distanceToTarget;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns the squared distance from current to newPoint, or 0 when newPoint is null.
    /// </summary>
    private float DistanceToPoint(Transform newPoint, Transform current)//distancetoenemy
    {
        if (newPoint != null)
        {
            directionToTarget = newPoint.position - current.position;

            distanceToTarget = directionToTarget.sqrMagnitude;

            return distanceToTarget;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Needs TargetAI_T to be non-null. It changes only the yaw, keeping pitch and roll, and
    /// returns the dot product of the new forward axis with the direction to the target: 1 when
    /// facing it, 0 when at a right angle, -1 when facing away.
    /// </summary>
    private float LookAtTarget()//lookatenemy
    {
        Quaternion lookRotation = Quaternion.LookRotation(TargetAI_T.position - Self.position);

        float RotationY = Mathf.LerpAngle(Self.rotation.eulerAngles.y, lookRotation.eulerAngles.y, Time.deltaTime * lookAtSpeed);

        Self.rotation = Quaternion.Euler(new Vector3(Self.rotation.eulerAngles.x, RotationY, Self.rotation.eulerAngles.z));

        Vector3 directionToTarget = (TargetAI_T.position - Self.position).normalized;

        angleToTarget = Vector3.Dot(directionToTarget, Self.forward);

        return angleToTarget;
    }


    /// <summary>
    /// NPCMovement calls this on every physics step with its RotateSpeed, so steering while moving
    /// happens here.
    /// </summary>
    public void LookAtCustom(float LookSpeed, Transform target)
    {
        Quaternion lookRotation = Quaternion.LookRotation(target.position - Self.position);

        float RotationY = Mathf.LerpAngle(Self.rotation.eulerAngles.y, lookRotation.eulerAngles.y, Time.deltaTime * LookSpeed);

        Self.rotation = Quaternion.Euler(new Vector3(Self.rotation.eulerAngles.x, RotationY, Self.rotation.eulerAngles.z));

    }

}
