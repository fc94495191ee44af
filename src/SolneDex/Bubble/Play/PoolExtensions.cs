/*
 * Keeps one pool of reusable instances for each prefab, in a static map that lasts until
 * DestroyAllPools clears it. SpawnEntity pops a waiting instance, or makes more, then detaches and
 * activates it. Recycle deactivates the instance and pushes it back under its pool's inactive
 * root. It finds that pool through the m_poolPrefab that NewInstance stamped on the instance. An
 * instance whose pool is gone is destroyed instead of being kept.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// One pool of inactive instances per prefab. Despawned instances wait, inactive, under the pool's root object.
    /// </summary>
    public static class PoolExtensions
    {
        /// <summary>
        /// The state of a single prefab's pool. m_growCount is kept at 1 or more by CreatePool, and
        /// m_free holds only inactive instances parked under m_root.
        /// </summary>
        class Pool
        {
            public RecyclableGameObject m_prefab;
            public Transform m_root;
            public int m_growCount = 1;
            public readonly Stack<RecyclableGameObject> m_free = new Stack<RecyclableGameObject>();
        }

        /// <summary>
        /// Keyed by the prefab asset itself, so all callers spawning the same prefab share one
        /// pool.
        /// </summary>
        static readonly Dictionary<RecyclableGameObject, Pool> s_pools = new Dictionary<RecyclableGameObject, Pool>();

        /// <summary>Makes the prefab's pool hold at least count instances; growCount more are made each time it runs dry.</summary>
        public static void CreatePool<T>(this T prefab, int count, int growCount = 1) where T : RecyclableGameObject
        {
            if (prefab == null)
            {
                Debug.LogError("CreatePool: no prefab");
                return;
            }
            // The pool is made on first use, so CreatePool is optional before SpawnEntity.
            Pool pool = GetPool(prefab);
            // A growCount of 0 or less is clamped to 1, so an empty pool always yields at least
            // one new instance.
            pool.m_growCount = Mathf.Max(1, growCount);
            // Only tops up: with count 5 and 2 waiting, 3 are made; with 7 already waiting, none
            // are made.
            while (pool.m_free.Count < count)
            {
                pool.m_free.Push(NewInstance(pool));
            }
        }

        /// <summary>An active instance of the prefab, out of its pool (made when the pool is empty).</summary>
        public static T SpawnEntity<T>(this T prefab) where T : RecyclableGameObject
        {
            if (prefab == null)
            {
                Debug.LogError("SpawnEntity: no prefab");
                return null;
            }
            Pool pool = GetPool(prefab);
            RecyclableGameObject instance = null;
            // Unity's overloaded == makes a destroyed instance compare equal to null, so such
            // entries are popped and skipped.
            while (instance == null && pool.m_free.Count > 0)
            {
                instance = pool.m_free.Pop();
            }
            if (instance == null)
            {
                // On a dry pool, growCount - 1 spares are parked and one more is returned. With
                // growCount 3, two are pushed and the third is spawned.
                for (int i = 1; i < pool.m_growCount; i++)
                {
                    pool.m_free.Push(NewInstance(pool));
                }
                instance = NewInstance(pool);
            }
            // Detaching from the inactive root is needed, or the instance would stay inactive in
            // the hierarchy even after SetActive(true).
            instance.m_cachedTr.SetParent(null, false);
            // m_isSpawned is set before OnSpawn runs, so a Recycle call made from inside OnSpawn
            // is not ignored.
            instance.m_isSpawned = true;
            instance.gameObject.SetActive(true);
            instance.OnSpawn();
            return (T)instance;
        }

        internal static void Recycle(RecyclableGameObject instance)
        {
            // A second Recycle of the same instance returns here, so it is never pushed onto the
            // free stack twice.
            if (!instance.m_isSpawned)
            {
                return;
            }
            instance.m_isSpawned = false;
            instance.OnDespawn();
            Pool pool;
            // After DestroyAllPools has cleared the map, instances still out in play have no pool
            // and are destroyed here.
            if (!s_pools.TryGetValue(instance.m_poolPrefab, out pool))
            {
                Object.Destroy(instance.gameObject);
                return;
            }
            instance.gameObject.SetActive(false);
            instance.m_cachedTr.SetParent(GetRoot(pool), false);
            pool.m_free.Push(instance);
        }

        /// <summary>Destroys every pool with its waiting instances (the play scene is left).</summary>
        internal static void DestroyAllPools()
        {
            foreach (Pool pool in s_pools.Values)
            {
                // Only waiting instances are destroyed here; spawned ones stay in the scene until
                // they are recycled.
                foreach (RecyclableGameObject instance in pool.m_free)
                {
                    if (instance != null)
                    {
                        Object.Destroy(instance.gameObject);
                    }
                }
                if (pool.m_root != null)
                {
                    Object.Destroy(pool.m_root.gameObject);
                }
            }
            s_pools.Clear();
        }

        static Pool GetPool(RecyclableGameObject prefab)
        {
            Pool pool;
            if (!s_pools.TryGetValue(prefab, out pool))
            {
                pool = new Pool { m_prefab = prefab };
                s_pools[prefab] = pool;
            }
            return pool;
        }

        static Transform GetRoot(Pool pool)
        {
            // Also true after the root was destroyed, so a new root is made on demand.
            if (pool.m_root == null)
            {
                var root = new GameObject("Pool_" + pool.m_prefab.name);
                // The root is inactive, so everything parked under it stays inactive whatever its
                // own active flag.
                root.SetActive(false);
                pool.m_root = root.transform;
            }
            return pool.m_root;
        }

        static RecyclableGameObject NewInstance(Pool pool)
        {
            RecyclableGameObject instance = Object.Instantiate(pool.m_prefab, GetRoot(pool), false);
            // Recycle needs this back-link to find the pool again.
            instance.m_poolPrefab = pool.m_prefab;
            instance.m_isSpawned = false;
            instance.gameObject.SetActive(false);
            return instance;
        }
    }
}
