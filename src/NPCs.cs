using UnityEngine;

/// <summary>
/// One unit in a team list or an attacker list: its behaviour and the transform it is tracked by.
/// </summary>
[System.Serializable]
public class NPCs
{
    public NPCBehaviour AI;
    public Transform AITransform;

    public NPCs(NPCBehaviour AI, Transform AITransform)
    {
        this.AI = AI;
        this.AITransform = AITransform;
    }
}
