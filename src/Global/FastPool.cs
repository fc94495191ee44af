using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one prefab: FastInstantiate takes one out (or makes one), FastDestroy puts it back.
/// Made by FastPoolManager.CreatePool.
/// </summary>
public class FastPool
{
    readonly GameObject m_prefab;
    readonly Stack<GameObject> m_free = new Stack<GameObject>();

    public FastPool(GameObject prefab)
    {
        m_prefab = prefab;
    }

    // an active copy under parent, returned as its component T
    public T FastInstantiate<T>(Transform parent) where T : Component
    {
        GameObject instance = null;
        while (instance == null && m_free.Count > 0)
        {
            // copies left in an unloaded scene are gone
            instance = m_free.Pop();
        }
        if (instance == null)
        {
            instance = Object.Instantiate(m_prefab, parent, false);
        }
        else
        {
            instance.transform.SetParent(parent, false);
        }
        instance.SetActive(true);
        return instance.GetComponent<T>();
    }

    public void FastDestroy(GameObject instance)
    {
        instance.SetActive(false);
        instance.transform.SetParent(null, false);
        m_free.Push(instance);
    }
}
