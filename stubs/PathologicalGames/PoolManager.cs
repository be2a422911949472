// Stand-in for PathologicalGames' PoolManager: named SpawnPools that spawn clones of prefabs (by name) and keep despawned ones for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        // Returns the pool of that name, creating it (on a new GameObject) when there is none or it was destroyed.
        public SpawnPool this[string poolName]
        {
            get
            {
                if (pools.TryGetValue(poolName, out var pool) && pool) return pool;
                pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
                pool.poolName = poolName;
                return pools[poolName] = pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();
        readonly Dictionary<string, List<Transform>> despawned = new Dictionary<string, List<Transform>>();
        int count;

        public Transform Spawn(string prefabName) => Spawn(prefabName, Vector3.zero, Quaternion.identity);

        // Reuses a despawned clone of the prefab, or clones the prefab that Resources holds under that name
        // (a blank object named after it when there is none); sends OnSpawned(pool) to the clone.
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform inst = null;
            if (despawned.TryGetValue(prefabName, out var free))
                while (inst == null && free.Count > 0) { inst = free[free.Count - 1]; free.RemoveAt(free.Count - 1); }
            if (inst == null)
            {
                var prefab = Resources.Load<GameObject>(prefabName);
                var go = prefab ? (GameObject)Instantiate(prefab, pos, rot) : new GameObject();
                go.name = prefabName + (++count).ToString("000");
                inst = go.transform;
            }
            inst.parent = transform;
            inst.position = pos;
            inst.rotation = rot;
            spawned[inst] = prefabName;
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        // Deactivates a clone of this pool (sending OnDespawned) and keeps it for the next Spawn of its prefab.
        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.TryGetValue(instance, out var prefabName))
            {
                Debug.LogWarning(poolName + ": Despawn of an object this pool did not spawn: " + (instance ? instance.name : "null"));
                return;
            }
            spawned.Remove(instance);
            if (!despawned.TryGetValue(prefabName, out var free)) despawned[prefabName] = free = new List<Transform>();
            free.Add(instance);
            instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
        }
    }
}
