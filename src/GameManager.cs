using UnityEngine;

/// <summary>
/// The game's settings. A plain class, not in any scene: the one instance is made on first use.
/// </summary>
public class GameManager
{
    private static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
                instance = new GameManager();
            return instance;
        }
    }

    public bool Sandbox;
    public int UpgradeId;
    public bool BattleStarted;
    public bool isPlacing;
    public GameObject Prefab_to_Instantiate;
    public GameMeta.CharacterMeta MetaOfPlayer;

    // The outcome of the level. No level controller exists, so the record stays here.
    public bool TaskCompleted;
    public int LooseReason;

    public void TaskComplete()
    {
        TaskCompleted = true;
    }

    public void GameLoose(int reason)
    {
        TaskCompleted = false;
        LooseReason = reason;
    }
}
