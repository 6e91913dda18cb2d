// Stand-in for PathologicalGames' PoolManager: only the members the scripts call, written from the callers.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        // Each SpawnPool registers itself here under its poolName.
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;

        private readonly Dictionary<GameObject, List<Transform>> despawned = new Dictionary<GameObject, List<Transform>>();
        private readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        private readonly HashSet<Transform> isDespawned = new HashSet<Transform>();
        // Counts the spawns of each instance, so a delayed despawn skips an instance reused meanwhile.
        private readonly Dictionary<Transform, int> spawnCount = new Dictionary<Transform, int>();

        void Awake()
        {
            // As the package does: with no poolName, the object's name without "Pool" and "(Clone)".
            if (string.IsNullOrEmpty(poolName))
                poolName = name.Replace("Pool", "").Replace("(Clone)", "");
            PoolManager.Pools[poolName] = this;
        }

        /// <summary>
        /// A despawned instance of prefab when there is one, else a new one; active, under the pool.
        /// </summary>
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = null;
            List<Transform> free;
            if (despawned.TryGetValue(prefab, out free))
            {
                // Skips instances destroyed while they waited.
                while (inst == null && free.Count > 0)
                {
                    inst = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                }
            }
            if (inst == null)
            {
                inst = Instantiate(prefab).transform;
                prefabOf[inst] = prefab;
            }
            isDespawned.Remove(inst);
            int n;
            spawnCount.TryGetValue(inst, out n);
            spawnCount[inst] = n + 1;

            inst.SetParent(transform);
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>
        /// Deactivates the instance and keeps it for reuse. One already despawned, or not from
        /// this pool, is ignored.
        /// </summary>
        public void Despawn(Transform instance)
        {
            GameObject prefab;
            if (instance == null || isDespawned.Contains(instance) || !prefabOf.TryGetValue(instance, out prefab))
                return;

            isDespawned.Add(instance);
            instance.gameObject.SetActive(false);
            // Back under the pool, so it is not destroyed along with whatever it was parented to.
            instance.SetParent(transform);
            List<Transform> free;
            if (!despawned.TryGetValue(prefab, out free))
            {
                free = new List<Transform>();
                despawned[prefab] = free;
            }
            free.Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            int n;
            spawnCount.TryGetValue(instance, out n);
            StartCoroutine(DespawnAfter(instance, seconds, n));
        }

        IEnumerator DespawnAfter(Transform instance, float seconds, int spawnNumber)
        {
            yield return new WaitForSeconds(seconds);
            int n;
            if (instance != null && spawnCount.TryGetValue(instance, out n) && n == spawnNumber)
            {
                Despawn(instance);
            }
        }
    }
}
