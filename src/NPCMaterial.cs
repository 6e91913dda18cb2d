/*
 * Replaces the skinned mesh's material on this object with the colour NPCManager returns for the
 * parent NPCBehaviour's team and type.
 */
using UnityEngine;

public class NPCMaterial : MonoBehaviour
{
    NPCBehaviour NPC_Main;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        NPC_Main = GetComponentInParent<NPCBehaviour>();

        GetComponent<SkinnedMeshRenderer>().material = NPCManager.Instance.ChangeTeamColor(NPC_Main.Team, NPC_Main.NPCType);
    }
}
