/*
 * Drives a running character each physics step. A state machine sets forward speed and the
 * animator's Vert blend, then casts decide jumps, attacks and sideways steering around walls, and
 * the result is written back to the rigidbody. Trigger checkpoints switch the state (run, slow
 * walk, steal, death) and start coroutines that recenter x or swing the main camera. Contact with
 * a dummy catches it at the head bone and blows it up after a delay. Start must run before
 * FixedUpdate, since it caches the scene controller, the animator and the parameter hashes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class TyrannosaurusController : MonoBehaviour
{
    /// <summary>
    /// Hashed ids of the animator's Horz and Vert float parameters, set in Start.
    /// </summary>
    private int HorzFloat;
    private int VertFloat;

    float speedFactor = 4f;
    float HorzFactor = 6;

    float jumpForce = 7f;

    /// <summary>
    /// isRun raises the speed cap, isJump mirrors the ground check, and Attack blocks a second
    /// attack trigger until BlowUpDummy clears it.
    /// </summary>
    bool isRun = false;
    bool isJump = false;
    bool Attack = false;

    float m_GroundCheckDistance = 0.05f;    // the distance below for checking the existence of the ground
    float m_ObstacleCheckDistance = 6f;     // distance for avoiding obstacles
    /// <summary>
    /// Sphere-cast ranges: a dummy within 20 starts running and within 3.55 (2.2 for a dangerous
    /// one) is attacked, while a wall within 35 causes steering.
    /// </summary>
    float m_DummyCheckDistance = 20;
    float m_DummyAttackDistance = 3.55f;
    float m_DangerousDummyAttackDistance = 2.2f;
    float m_WallCheckDistance = 35;

    /// <summary>
    /// Stays 0 until BlowUpDummy sets it, so the Dead-state camera orbit starts only after that
    /// delay.
    /// </summary>
    float m_CameraSpeedRotation;

    private SceneControllerScript m_SceneController;

    private Animator m_Animator;
    private Vector3 m_Velocity;
    enum State
    {
        Acceleration,
        Deceleration,
        Steal,
        Dead

    }
    /// <summary>
    /// Starts as Acceleration, the first enum member.
    /// </summary>
    State curState;

    void Start()
    {
        m_SceneController = GameObject.FindGameObjectWithTag("GameController").GetComponent<SceneControllerScript>();
        m_Animator = GetComponent<Animator>();

        HorzFloat = Animator.StringToHash("Horz");
        VertFloat = Animator.StringToHash("Vert");
    }
    void FixedUpdate()
    {
        if (m_SceneController.currentSceneState == SceneState.MainMenu)     // When the current scene - the main menu
            return;                                                             // update animation will not

        // Starts from the current rigidbody velocity so gravity and earlier values carry over;
        // only z is set by the states, and the checks below may change y and x.
        m_Velocity = GetComponent<Rigidbody>().velocity;

        switch (curState)
        {
            case State.Acceleration:
                {
                    // Vert climbs by deltaTime per step, capped at 1 when running or 0.5
                    // otherwise. For example, Vert 0.48 with a 0.02 step gives 0.5 and z speed
                    // 0.5*4 = 2, while running at Vert 1 gives 1*4*2 = 8.
                    float _Speed = m_Animator.GetFloat(VertFloat) + Time.deltaTime;
                    _Speed = isRun ? Mathf.Min(_Speed, 1f) : Mathf.Min(_Speed, 0.5f);

                    m_Animator.SetFloat(VertFloat, _Speed);
                    m_Velocity.z = _Speed * speedFactor * (isRun ? 2: 1);

                    break;
                }
            case State.Deceleration:
                {
                    // Slows at a quarter of the acceleration rate and never drops below 0.5, so z
                    // speed settles at 0.5*4 = 2.
                    float _Speed = m_Animator.GetFloat(VertFloat) - Time.deltaTime * 0.25f;
                    _Speed = Mathf.Max(_Speed, 0.5f);

                    m_Animator.SetFloat(VertFloat, _Speed);
                    m_Velocity.z = _Speed * speedFactor;
                    break;
                }
            case State.Steal:
                {
                    // Fixed creep of 4*0.25 = 1 along z; the Vert blend is left as it was.
                    m_Velocity.z = speedFactor * 0.25f;
                    break;
                }
            case State.Dead:
                {
                    // Orbits the camera around a point 2 units ahead of the body; z velocity keeps
                    // its last value here.
                    Camera.main.transform.RotateAround(transform.position + Vector3.forward * 2f, Vector3.up, m_CameraSpeedRotation * Time.deltaTime);
                    break;
                }
        }

        // Runs after the speed update so a jump or sideways push is added to this step's velocity
        // before it is written back.
        CheckGroundStatus();
        CheckObstacleStatus();

        GetComponent<Rigidbody>().velocity = m_Velocity;
    }

    void CheckGroundStatus()
    {
        RaycastHit hitInfo;
        // The ray starts just below the check distance above the origin and reaches only that far,
        // so any gap larger than about 0.05 counts as airborne.
        if (Physics.Raycast(transform.position + Vector3.up * m_GroundCheckDistance * 0.99f, Vector3.down, out hitInfo, m_GroundCheckDistance))
        {
            m_Animator.SetBool("isJump", false);
            isJump = false;
        }
        else
        {
            m_Animator.SetBool("isJump", true);
            isJump = true;
        }
    }

    void CheckObstacleStatus()
    {
        // Casts a sphere of radius 0.3 forward from half a unit up, with no length limit; only the
        // first hit is handled, chosen by its tag.
        Ray ray = new Ray(transform.position + Vector3.up * 0.5f, transform.forward);

        RaycastHit hitInfo;
        if (Physics.SphereCast(ray, 0.3f, out hitInfo))
        {
            switch (hitInfo.collider.gameObject.tag)
            {
                case "Construction":
                    {
                        // Jumps only when grounded, so further hits while airborne do not restart
                        // the jump.
                        if (hitInfo.distance < m_ObstacleCheckDistance && !isJump)
                        {
                            m_Velocity.y = jumpForce;
                        }
                        break;
                    }
                case "Dummy":
                    {
                        if (hitInfo.distance < m_DummyCheckDistance) 
                            hitInfo.collider.gameObject.GetComponent<DummyController>().Run();
                        if (hitInfo.distance < m_DummyAttackDistance && !Attack)
                        {
                            m_Animator.SetTrigger("Attack");
                            Attack = true; 
                        }
                        break;
                    }
                case "DangerousDummy":
                    {
                        if (hitInfo.distance < m_DangerousDummyAttackDistance && !Attack) 
                        {
                            m_Animator.SetTrigger("Attack");
                            Attack = true;
                        }                            
                        break;
                    }
                case "Wall":
                    {
                        if (hitInfo.distance < m_WallCheckDistance)
                        {
                            // Steers away from the wall's side. A wall at x <= 0 pushes toward +x
                            // and raises Horz up to 1; otherwise it pushes toward -x down to -1.
                            // Each step adds deltaTime*6 to x velocity, e.g. 0.02*6 = 0.12.
                            if (hitInfo.collider.transform.position.x <= 0)
                            {
                                float _Horz = m_Animator.GetFloat(HorzFloat) + Time.deltaTime;
                                _Horz = Mathf.Min(_Horz, 1);


                                m_Animator.SetFloat(HorzFloat, _Horz);
                                m_Velocity.x += Time.deltaTime * HorzFactor;
                            }
                            else
                            {
                                float _Horz = m_Animator.GetFloat(HorzFloat) - Time.deltaTime;
                                _Horz = Mathf.Max(_Horz, -1);


                                m_Animator.SetFloat(HorzFloat, _Horz);
                                m_Velocity.x -= Time.deltaTime * HorzFactor;
                            }
                        }
                        // Beyond range the lean relaxes back toward zero.
                        if (hitInfo.distance >= m_WallCheckDistance)
                        {
                            TurnOff();
                        }
                        break;
                    }
                case "checkPoint":
                    {
                        TurnOff();                        
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Moves Horz toward 0 by deltaTime without passing it; -0.3 becomes -0.28 with a 0.02 step.
    /// </summary>
    void TurnOff()
    {
        float _Horz = m_Animator.GetFloat(HorzFloat);

        if (_Horz < 0)
        {
            _Horz = Mathf.Min(_Horz + Time.deltaTime, 0);
        }
        else
        {
            _Horz = Mathf.Max(_Horz - Time.deltaTime, 0);
        }

        m_Animator.SetFloat(HorzFloat, _Horz);
    }

    void OnTriggerEnter(Collider other)
    {
        // Checkpoints are told apart by object name.
        if (other.gameObject.CompareTag("checkPoint"))
        {
            switch (other.gameObject.name)
            {
                case "CheckPoint_Run":
                    {
                        isRun = true;
                        break;
                    }
                case "CheckPoint_Walk":
                    {
                        curState = State.Deceleration;
                        StartCoroutine(CenteredOnX());
                        break;
                    }
                case "CheckPoint_Steal":
                    {
                        curState = State.Steal;
                        m_Animator.SetBool("isSteal", true);
                        StartCoroutine(RotateCamera());
                        break;
                    }
            }
        }
        if (other.gameObject.CompareTag("Dummy"))
        {
            // Catches the dummy at the child named head, found by a depth-first search.
            Transform head = Search(this.transform, "head");
            other.gameObject.GetComponent<DummyController>().IsCaught(head);
            StartCoroutine(BlowUpDummy());
        }
        if (other.gameObject.CompareTag("DangerousDummy"))
        {
            // A dangerous dummy kills the character: the speed blend is zeroed and the steal
            // animation cleared, while the death animation and camera spin follow in BlowUpDummy.
            curState = State.Dead;

            m_Animator.SetFloat(VertFloat, 0);

            Transform head = Search(this.transform, "head");
            other.gameObject.GetComponent<DummyController>().IsCaught(head);

            m_Animator.SetBool("isSteal", false);
            StartCoroutine(BlowUpDummy());
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Construction") || collision.gameObject.CompareTag("Wall"))
        {
            // Disabling the box collider lets the body pass through that obstacle after the first
            // contact.
            collision.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Depth-first search by exact name, checking target itself first; returns null when nothing
    /// matches.
    /// </summary>
    public static Transform Search(Transform target, string name)
    {
        if (target.name == name) return target;

        for (int i = 0; i < target.childCount; ++i)
        {
            Transform result = Search(target.GetChild(i), name);
            if (result != null) return result;
        }
        return null;
    }

    IEnumerator BlowUpDummy()
    {
        // After 1.11 seconds, looks up a descendant named Dummy under this transform, blows it up,
        // then allows the next attack.
        yield return new WaitForSeconds(1.11f);
        Transform dummy = Search(this.transform, "Dummy");
        dummy.GetComponent<DummyController>().BlowUp();
        Attack = false;
        if (curState == State.Dead)
        {
            m_Animator.SetBool("isDie", true);
            // A negative speed makes the Dead-state orbit turn the camera at 6 degrees per second
            // in the negative direction.
            m_CameraSpeedRotation = -6f;
        }
    }
    IEnumerator CenteredOnX()
    {
        // Moves x toward 0 at 0.1 units per second, once per frame; Mathf.Min clamps at 0, which
        // ends the loop. From a positive x, Min gives 0 at once.
        while (transform.position.x != 0)
        {
            Vector3 m_Position = transform.position;
            m_Position.x = Mathf.Min(transform.position.x + Time.deltaTime * 0.1f, 0);
            transform.position = m_Position;

            yield return 0;
        }
    }
    IEnumerator RotateCamera()
    {
        // Orbits the camera at 6 degrees per second, once per frame, until its yaw, read in the 0
        // to 360 range, reaches 330.
        while (Camera.main.transform.rotation.eulerAngles.y < 330f)
        {
            Camera.main.transform.RotateAround(transform.position + Vector3.forward * 2f, Vector3.up, Time.deltaTime * 6f);
            yield return 0;
        }
    }
}
