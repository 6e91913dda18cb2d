/*
 * Tracks the NPCs of two teams, picks targets for attackers and runs a battle from placement to
 * its result screen. NPCs register and unregister through AddToNPCList and RemoveFromNPCList,
 * which keep each team's NPCs list and NPCStateManager list aligned by index and update the live
 * counts. StartBattle starts every registered state manager and copies the live counts into the
 * totals. EndBattle, given the NPC that just died, compares the live counts with those totals to
 * choose a win or loss screen and fill its texts. The static Instance set in Awake lets components
 * such as NPCWeapon reach this manager.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using API;
public class NPCManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first NPCManager to wake; a later instance does not replace it and is not
    /// destroyed.
    /// </summary>
    public static NPCManager Instance { get; private set; }

    [System.Serializable]
    public class NPCMaterials
    {
        public NPCTypes Type;
        public Material NPCMaterial;
    }
    [System.Serializable]
    public class PopUpInfo
    {
        [Header("PopUpInfo")]
        public GameObject PopUp;
        public string Text;
        [Header("InOutInfo")]
        public GameObject Out;
        public GameObject In;
        public GameObject MovingPanel;

        /// <summary>
        /// Both tweens start at once, with the shrink delayed. ScaleUp(2) grows the popup over one
        /// second with a bounce, then shrinks it to zero from the two-second mark. The popup stays
        /// active after shrinking.
        /// </summary>
        public void ScaleUp(float time)
        {
            PopUp.SetActive(true);
            LeanTween.scale(PopUp.GetComponent<RectTransform>(), Vector3.one, 1)
                .setEase(LeanTweenType.easeOutBounce);
            PopUp.transform.GetChild(0).GetComponent<Text>().text = Text;
            DeScale(time);
        }
        public void DeScale(float time)
        {
            LeanTween.scale(PopUp.GetComponent<RectTransform>(), Vector3.zero, 1)
                     .setDelay(time);
        }
        public void MoveOut()
        {
            LeanTween.move(MovingPanel, Out.transform.position, 1);
        }
        public void MoveIn()
        {
            LeanTween.move(MovingPanel, In.transform.position, 1);
        }
    }
    public GameObject offsetPoint;

    /// <summary>
    /// TeamA_NPC and TeamA_NPCManager are filled together, so entry i of one belongs to the same
    /// NPC as entry i of the other. RemoveFromNPCList depends on this.
    /// </summary>
    public List<NPCs> TeamA_NPC; // To contain all the TeamA NPC inside of it
    public List<NPCs> TeamB_NPC; // To contain all the TeamB NPC inside of it

    public List<NPCStateManager> TeamA_NPCManager; // To contain all the TeamA NPCStateManager inside of it
    public List<NPCStateManager> TeamB_NPCManager; // To contain all the TeamB NPCStateManager inside of it

    public NPCMaterials[] TeamAMaterials;
    public NPCMaterials[] TeamBMaterials;
    private Material TempMaterial;

    /// <summary>
    /// Live counts, raised on register and lowered on removal. EndBattle reads them against
    /// TeamATotal and TeamBTotal.
    /// </summary>
    public int TeamACount = 0;
    public int TeamBCount = 0;

    public ActiveDeactiveBattleStarted Reference;

    public GameObject GridA;
    public GameObject GridB;
    public float Rows;
    public float Columns;
    public float CellOffset;
    public GameObject Cell;
    public Material TeamAM1;
    public Material TeamAM2;

    public GameObject BattleCompleted;
    public GameObject BattleLoose;
    public GameObject camm;



    public GameObject Pause;

    /// <summary>
    /// Copies of the live counts taken in StartBattle, used later to derive kill and death figures.
    /// </summary>
    public int TeamATotal, TeamBTotal;
    public Text CompleteGameTotalTeamA;
    public Text CompleteGameKilledTeamA;
    public Text CompleteGameDeadTeamA;
    public Text CompleteGameTotalTeamB;
    public Text CompleteGameKilledTeamB;
    public Text CompleteGameDeadTeamB;
    public Text FailGameTotalTeamA;
    public Text FailGameKilledTeamA;
    public Text FailGameDeadTeamA;
    public Text FailGameTotalTeamB;
    public Text FailGameKilledTeamB;
    public Text FailGameDeadTeamB;
    public GameObject Play;
    public PopUpInfo info;


    private void Awake()
    {
        if(Instance==null)
        Instance = this;
    }
    private void Start()
    {
        // Grids are built before the sandbox check, so outside sandbox GridB is created and then
        // destroyed in the same Start.
        GameManager.Instance.BattleStarted = false;
        if (GridA != null && GridB != null)
        {
            GenerateGrid(GridA.transform, true, TeamAM1, TeamAM2);
            GenerateGrid(GridB.transform, true, TeamAM1, TeamAM2);
        }

        if (!GameManager.Instance.Sandbox)
        {
            Destroy(GridB);
        }
    }
    /// <summary>
    /// TeamA goes to the A lists and any other team to the B lists. The state manager and the NPCs
    /// entry are added together so their indices stay paired.
    /// </summary>
    public void AddToNPCList(NPCTeams Team, NPCBehaviour AI, Transform Self)
    {


        if (IsPlayerNPC(Team))
        {
            TeamA_NPCManager.Add(Self.GetComponent<NPCStateManager>());
            TeamA_NPC.Add(new NPCs(AI, Self));
            TeamACount++;

        }
        else
        {
            TeamB_NPCManager.Add(Self.GetComponent<NPCStateManager>());
            TeamB_NPC.Add(new NPCs(AI, Self));
            TeamBCount++;
        }
    }

    /// <summary>
    /// Matches on AI.ID and removes from both paired lists at the same index before lowering the
    /// team count.
    /// </summary>
    public void RemoveFromNPCList(NPCTeams Team, NPCBehaviour AI, Transform Self)
    {

        if (IsPlayerNPC(Team))
        {
            for (int i = 0; i < TeamA_NPC.Count; i++)
            {
                if (TeamA_NPC[i].AI.ID.Equals(AI.ID))
                {
                    TeamA_NPCManager.Remove(TeamA_NPCManager[i]);
                    TeamA_NPC.Remove(TeamA_NPC[i]);
                    TeamACount--;
                }
            }


        }
        else
        {
            for (int i = 0; i < TeamB_NPC.Count; i++)
            {
                if (TeamB_NPC[i].AI.ID.Equals(AI.ID))
                {
                    TeamB_NPCManager.Remove(TeamB_NPCManager[i]);
                    TeamB_NPC.Remove(TeamB_NPC[i]);
                    TeamBCount--;
                }
            }
        }
    }
    /// <summary>
    /// Team is the attacker's own team. When GetFromCurrentAttackers is set, candidates come from
    /// Attacker_NPC.NPCAttackers. Otherwise they come from the opposing team's list.
    /// </summary>
    public Transform FindNearestNPC(NPCTeams Team,Transform Attacker_T,NPCBehaviour Attacker_NPC,bool GetFromCurrentAttackers)
    {
        Transform TargetNPC = null;
        Vector3 CurrentPos = Attacker_T.position;

        if(IsPlayerNPC(Team))
        {
            if (GetFromCurrentAttackers)
            { // if thre are only few attackers on a building
                TargetNPC = SearchForTargetNPC(TeamA_NPC, Attacker_NPC.NPCAttackers, CurrentPos,Attacker_NPC);
            }
            else
            {
                TargetNPC = SearchForTargetNPC(TeamA_NPC, TeamB_NPC, CurrentPos, Attacker_NPC);
            }

        }
        else
        {
            if (GetFromCurrentAttackers)
            {
                TargetNPC = SearchForTargetNPC(TeamB_NPC, Attacker_NPC.NPCAttackers, CurrentPos, Attacker_NPC);
            }
            else
            {
                TargetNPC = SearchForTargetNPC(TeamB_NPC, TeamA_NPC, CurrentPos, Attacker_NPC);
            }
        }
        return TargetNPC;
    }

    /// <summary>
    /// Pass i accepts targets that already have at most i attackers. MinimumDistance is not reset
    /// between passes, so a later pass only replaces the pick with a strictly closer target. With 3
    /// attackers, P at squared distance 25 with 0 attackers and Q at 9 with 2 attackers: pass 0
    /// picks P, pass 1 finds nothing closer, and pass 2 switches to Q. Q is returned.
    /// </summary>
    private Transform SearchForTargetNPC(List<NPCs> Attackers,List<NPCs> Targets_POI, Vector3 CurrentPos, NPCBehaviour Attacker_NPC)
    {

        Transform TempTargetNPC = null;

        float MinimumDistance = Mathf.Infinity;
        for (int i = 0; i < Attackers.Count+1; i++)
        {

            for (int j = 0; j < Targets_POI.Count; j++)
            {
                if (Targets_POI[j].AITransform != null)
                {
                    // Squared distance avoids a square root and keeps the same ordering as true
                    // distance.
                    float distance = (Targets_POI[j].AITransform.position - CurrentPos).sqrMagnitude;
                    NPCBehaviour TargetAI = Targets_POI[j].AI;
                    if (distance < MinimumDistance && GetAttackersCount(TargetAI) <= i && TargetAI!=null)
                    {
                        // A melee attacker passes over airplanes and still takes the nearest
                        // ground target, so MinimumDistance is lowered only after this test.
                        if (Targets_POI[j].AI.Era == NPCEra.Airplane && (Attacker_NPC.GetComponent<NPCWeapon>().Weapon == NPCWeapons.MELEE))
                        {
                            continue;
                        }
                        MinimumDistance = distance;
                        TempTargetNPC = Targets_POI[j].AITransform;

                        // The attacker is updated each time a closer candidate is found, not only
                        // once at the end. AssignAttacker may therefore run several times in one
                        // search.
                        Attacker_NPC.TargetAI_B = TargetAI;
                        Attacker_NPC.AssignAttacker(TempTargetNPC,TargetAI);
                        
                        
                    }

                }
            }
        }
        return TempTargetNPC;
    }

    int GetAttackersCount(NPCBehaviour TargetAI)
    {
        return TargetAI.CurrentAttackers;
    }

    public bool IsPlayerNPC(NPCTeams Team)
    {
        if (Team.Equals(NPCTeams.TeamA))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the material of the last entry whose Type matches. With no match, it returns
    /// whatever TempMaterial held from an earlier call, or null on the first call.
    /// </summary>
    public Material ChangeTeamColor(NPCTeams Team, NPCTypes type)
    {

        if (IsPlayerNPC(Team))
        {
            for (int i = 0; i < TeamAMaterials.Length; i++)
            {
                if (TeamAMaterials[i].Type == type)
                {
                    TempMaterial = TeamAMaterials[i].NPCMaterial;
                }
            }

        } else
        {
            for (int i = 0; i < TeamBMaterials.Length; i++)
            {
                if (TeamBMaterials[i].Type == type)
                {
                    TempMaterial = TeamBMaterials[i].NPCMaterial;
                }
            }
        }
     
        return TempMaterial;
    }

    public void StartBattle()
    {
        
        // The battle starts only when both teams have at least one NPC. Otherwise the info popup
        // is shown for two seconds.
        if (TeamA_NPCManager.Count != 0 && TeamB_NPCManager.Count != 0)
        {
            for (int i = 0; i < TeamA_NPCManager.Count; i++)
            {
               
                    TeamA_NPCManager[i].StartBattle();
             }

            for (int i = 0; i < TeamB_NPCManager.Count; i++)
            {
                TeamB_NPCManager[i].StartBattle();
            }
            
            GameManager.Instance.BattleStarted = true;
            Reference.HideBattlePanel(true);
            GridA.SetActive(false);
            if (GridB != null)
                GridB.SetActive(false);
            Pause.SetActive(true);
        }else
        {
            info.ScaleUp(2);

        }

        // Recorded whether or not the battle started, and so is the end of placement below.
        TeamATotal = TeamACount;
        TeamBTotal = TeamBCount;
        GameManager.Instance.isPlacing = false;

    }
    public void MoveOut()
    {
        info.MoveOut();
    }
    public void MoveIn()
    {
        info.MoveIn();
    }

    /// <summary>
    /// Starts every registered NPC with no team-size check and no change to UI or GameManager
    /// state.
    /// </summary>
    public void StartBattleForMainMenu()
    {
        for (int i = 0; i < TeamA_NPCManager.Count; i++)
        {
            TeamA_NPCManager[i].StartBattle();
        }

        for (int i = 0; i < TeamB_NPCManager.Count; i++)
        {
            TeamB_NPCManager[i].StartBattle();
        }
    }
    /// <summary>
    /// The action cam goes to DeadNPC. In sandbox, either side reaching zero counts as a win
    /// worth 10 gems and is saved. For example, A total 5 with 2 left and B total 4 with 0 left
    /// shows A killed 4, A dead 3, B killed 3 and B dead 4.
    /// </summary>
    public void EndBattle(NPCBehaviour DeadNPC)
    {
        if (GameManager.Instance.Sandbox)
        {


            // In sandbox mode the first side to reach zero counts as a completed battle either
            // way.
            if (TeamACount == 0 || TeamBCount == 0)
            {
                GameManager.Instance.Prefab_to_Instantiate = null;
                GameManager.Instance.TaskComplete();
                SaveData.Instance.Gems += 10;
                ActivateActionCam(DeadNPC.transform);
                StartCoroutine(FadeActive(BattleCompleted, 1));
                CompleteGameTotalTeamA.text = TeamATotal.ToString();
                CompleteGameKilledTeamA.text = (TeamBTotal - TeamBCount).ToString();
                CompleteGameDeadTeamA.text = (TeamATotal - TeamACount).ToString();

                CompleteGameTotalTeamB.text = TeamBTotal.ToString();
                CompleteGameKilledTeamB.text = (TeamATotal - TeamACount).ToString();
                CompleteGameDeadTeamB.text = (TeamBTotal - TeamBCount).ToString();
                GSF_SaveLoad.SaveProgress();



            }
        }
        else
        {
            // TeamB is checked first, so if both counts are zero the result is a win.
            if (TeamBCount == 0)
            {
                GameManager.Instance.Prefab_to_Instantiate = null;
                GameManager.Instance.TaskComplete();
                // The action camera follows the dead NPC only when it belongs to the defeated
                // side.
                if (DeadNPC.Team == NPCTeams.TeamB)
                    ActivateActionCam(DeadNPC.transform);
                StartCoroutine(FadeActive(BattleCompleted, 1));
                CompleteGameTotalTeamA.text = TeamATotal.ToString();
                CompleteGameKilledTeamA.text = (TeamBTotal - TeamBCount).ToString();
                CompleteGameDeadTeamA.text = (TeamATotal - TeamACount).ToString();

                CompleteGameTotalTeamB.text = TeamBTotal.ToString();
                CompleteGameKilledTeamB.text = (TeamATotal - TeamACount).ToString();
                CompleteGameDeadTeamB.text = (TeamBTotal - TeamBCount).ToString();

            }
            else
            if (TeamACount == 0)
            {
                GameManager.Instance.Prefab_to_Instantiate = null;
                // The loss branch does not save progress, unlike the sandbox win branch.
                GameManager.Instance.GameLoose(1);
                if (DeadNPC.Team == NPCTeams.TeamA)
                    ActivateActionCam(DeadNPC.transform);
                StartCoroutine(FadeActive(BattleLoose, 1));
                FailGameTotalTeamA.text = TeamATotal.ToString();
                FailGameKilledTeamA.text = (TeamBTotal - TeamBCount).ToString();
                FailGameDeadTeamA.text = (TeamATotal - TeamACount).ToString();

                FailGameTotalTeamB.text = TeamBTotal.ToString();
                FailGameKilledTeamB.text = (TeamATotal - TeamACount).ToString();
                FailGameDeadTeamB.text = (TeamBTotal - TeamBCount).ToString();
            }
        }
    }
    /// <summary>
    /// Activates obj after time seconds. EndBattle uses this to delay the result panel by one
    /// second while the action camera plays.
    /// </summary>
    IEnumerator FadeActive(GameObject obj,float time)
    {
        
        yield return new WaitForSeconds(time);
        obj.SetActive(true);
    }
    /// <summary>
    /// Moves the camera rig to the target before handing it the target, so the camera starts from
    /// the target's position.
    /// </summary>
    public void ActivateActionCam(Transform Target)
    {
        camm.SetActive(true);
        camm.transform.position = Target.position;
        camm.GetComponentInChildren<ActionCamera>().SetTarget(Target);
    }

    /// <summary>
    /// Fills ParentObj with Rows by Columns cells spaced CellOffset apart in local X and Z, and
    /// gives each cell ParentObj's tag. Colours alternate like a checkerboard: the cell takes M1
    /// when row plus column is odd, else M2. With Rows 2, Columns 3 and CellOffset 1, cells sit at
    /// X 0 and 1 and Z 0, 1 and 2; the cell at (0,0) takes M2 and the cell at (0,1) takes M1. The
    /// isPlayer argument is not read.
    /// </summary>
    void GenerateGrid(Transform ParentObj, bool isPlayer,Material M1,Material M2)
    {
        float X = 0;
        float Y = 0;

        while (X < (Rows * CellOffset))
        {
            float Z = 0;
            float OffsetZ = 0;
            while (Z < (Columns * CellOffset))
            {
        
                GameObject instance = Instantiate(Cell, Vector3.zero, ParentObj.rotation);
                instance.tag = ParentObj.tag;
                if (((int)Y + (int)OffsetZ) % 2 == 1)
                {
                    instance.GetComponent<MeshRenderer>().material = M1; // MAtrial 1
                }
                else
                {
                    instance.GetComponent<MeshRenderer>().material = M2; // Material 2
                }
                instance.transform.SetParent(ParentObj);
                instance.transform.localPosition = new Vector3(X, 0, Z);

                
                Z += CellOffset;
                OffsetZ++;
            }
            X += CellOffset;
            Y++;
        }
    }

}
