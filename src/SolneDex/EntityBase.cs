/*
 * Base for pooled entities, exposing read-only a serialized prefab name that defaults to Invalid.
 */
using UnityEngine;

namespace SolneDex
{
    public abstract class EntityBase : RecyclableGameObject
    {
        [SerializeField]
        protected PrefabName _prefabName = PrefabName.Invalid;

        public PrefabName m_prefabName { get { return _prefabName; } }
    }
}
