using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per character and upgrade level: attributes and team materials. Holds no entries yet.
/// </summary>
public static class GameMeta
{
    [System.Serializable]
    public class CharacterMeta
    {
        public int CharacterId;
        public int UpgradeId;
        public Attributes CharacterAttributes;
        public Material TeamA;
        public Material TeamB;
    }

    [System.Serializable]
    public class Attributes
    {
        public float Health, Damage, Speed, AttackRange, AttackDelay;
    }

    private static List<CharacterMeta> MetaList = new List<CharacterMeta>();

    public static List<CharacterMeta> GetMetaList()
    {
        return MetaList;
    }

    // Null when no entry has both ids.
    public static CharacterMeta GetCharacterMeta(int characterId, int upgradeId)
    {
        return MetaList.Find(m => m.CharacterId == characterId && m.UpgradeId == upgradeId);
    }
}
