/*
 * Keeps one FastPool per prefab object in a static dictionary, so calling CreatePool twice with
 * the same prefab returns the same pool, never a new one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One FastPool per prefab.
/// </summary>
public static class FastPoolManager
{
    static readonly Dictionary<GameObject, FastPool> s_pools = new Dictionary<GameObject, FastPool>();

    public static FastPool CreatePool(GameObject prefab)
    {
        FastPool pool;
        if (!s_pools.TryGetValue(prefab, out pool))
        {
            pool = new FastPool(prefab);
            s_pools[prefab] = pool;
        }
        return pool;
    }
}
