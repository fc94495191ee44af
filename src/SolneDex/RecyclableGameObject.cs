using System.Collections;
using SolneDex.Bubble.Play;
using UnityEngine;

namespace SolneDex
{
    /// <summary>
    /// A pooled game object: spawned from its prefab's pool (PoolExtensions.SpawnEntity) and sent back by Despawn.
    /// One that was not spawned from a pool is destroyed by Despawn.
    /// </summary>
    public class RecyclableGameObject : MonoBehaviour
    {
        Transform _cachedTr;

        public Transform m_cachedTr
        {
            get
            {
                if (_cachedTr == null)
                {
                    _cachedTr = transform;
                }
                return _cachedTr;
            }
        }

        /// <summary>The prefab whose pool this instance belongs to; null when not pooled.</summary>
        internal RecyclableGameObject m_poolPrefab;

        public bool m_isSpawned { get; internal set; }

        protected virtual void Awake()
        {
            _cachedTr = transform;
        }

        public virtual void OnSpawn()
        {
        }

        public virtual void OnDespawn()
        {
        }

        public void Despawn()
        {
            if (m_poolPrefab == null)
            {
                OnDespawn();
                Destroy(gameObject);
                return;
            }
            PoolExtensions.Recycle(this);
        }

        public void DespawnWithDelay(float delay)
        {
            if (!gameObject.activeInHierarchy)
            {
                Despawn();
                return;
            }
            StartCoroutine(DespawnCoroutine(delay));
        }

        IEnumerator DespawnCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (m_isSpawned || m_poolPrefab == null)
            {
                Despawn();
            }
        }

        /// <summary>A handle that is valid while this object stays spawned.</summary>
        public RecyclableGameObjectRef GetRef()
        {
            return new RecyclableGameObjectRef(this);
        }
    }
}
