using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.LevelSelect
{
    /// <summary>
    /// A pool of inactive copies per prefab for UI pieces (the level pages): spawn takes one out
    /// (or makes one) under a parent, named after its place there; despawn puts it back, inactive and unparented.
    /// </summary>
    public static class GameObjectPoolExtension
    {
        static readonly Dictionary<GameObject, Stack<GameObject>> s_freeByPrefab = new Dictionary<GameObject, Stack<GameObject>>();
        static readonly Dictionary<GameObject, GameObject> s_prefabOfInstance = new Dictionary<GameObject, GameObject>();

        // an active copy of the prefab under parent
        public static GameObject SpawnFromPool(this GameObject prefab, Transform parent, bool worldPositionStays)
        {
            Stack<GameObject> free;
            if (!s_freeByPrefab.TryGetValue(prefab, out free))
            {
                free = new Stack<GameObject>();
                s_freeByPrefab[prefab] = free;
            }

            GameObject instance = null;
            while (instance == null && free.Count > 0)
            {
                // copies left in an unloaded scene are gone
                instance = free.Pop();
            }
            if (instance == null)
            {
                instance = Object.Instantiate(prefab);
                s_prefabOfInstance[instance] = prefab;
            }

            instance.transform.SetParent(parent, worldPositionStays);
            if (parent != null)
            {
                // named after its place: LevelPage_1, LevelPage_2, ...
                instance.name = prefab.name + "_" + parent.childCount;
            }
            instance.SetActive(true);
            return instance;
        }

        // back to its pool; a copy not spawned from a pool is destroyed
        public static void Despawn(this GameObject instance)
        {
            GameObject prefab;
            if (!s_prefabOfInstance.TryGetValue(instance, out prefab))
            {
                Object.Destroy(instance);
                return;
            }
            instance.SetActive(false);
            instance.transform.SetParent(null, false);
            s_freeByPrefab[prefab].Push(instance);
        }
    }
}
