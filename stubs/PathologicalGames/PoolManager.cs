// Stand-in for the PoolManager package: only the members the scripts call, written from the callers.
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

        void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        /// <summary>
        /// A despawned instance of prefab when there is one, else a new one; active, under the pool.
        /// </summary>
        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst;
            List<Transform> free;
            if (despawned.TryGetValue(prefab, out free) && free.Count > 0)
            {
                inst = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                inst = Instantiate(prefab).transform;
                prefabOf[inst] = prefab;
                despawned[prefab] = free ?? new List<Transform>();
            }
            inst.SetParent(transform);
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>
        /// Deactivates the instance and keeps it for reuse; one already despawned stays as it is.
        /// </summary>
        public void Despawn(Transform instance)
        {
            if (!instance.gameObject.activeSelf)
                return;
            instance.gameObject.SetActive(false);
            despawned[prefabOf[instance]].Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfter(instance, seconds));
        }

        IEnumerator DespawnAfter(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }
    }
}
