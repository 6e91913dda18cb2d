/*
 * Holds the gem count in one shared static instance, which GSF_SaveLoad writes as JSON.
 */
namespace API
{
    [System.Serializable]
    public class SaveData
    {
        public static SaveData Instance = new SaveData();

        public int Gems;
    }
}
