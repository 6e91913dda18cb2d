using System.IO;
using UnityEngine;

namespace API
{
    public static class GSF_SaveLoad
    {
        public static string SavePath => Path.Combine(Application.persistentDataPath, "SaveData.json");

        /// <summary>
        /// Writes SaveData.Instance as JSON, replacing the last save.
        /// </summary>
        public static void SaveProgress()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
            File.WriteAllText(SavePath, JsonUtility.ToJson(SaveData.Instance));
        }
    }
}
