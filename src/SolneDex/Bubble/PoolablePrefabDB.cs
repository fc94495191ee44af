/*
 * Returns the poolable entity prefab for a PrefabName. The enum's integer value indexes the
 * Inspector-set list on the cached instance, so the list order must follow the enum.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class PoolablePrefabDB : MonoBehaviour
    {
        [SerializeField]
        private EntityBase[] _poolableList;

        #region access
        static PoolablePrefabDB GetInstance()
        {
            PoolablePrefabDB prefabDB = CachedMonoBehavior<PoolablePrefabDB>.Instance;
            return prefabDB;
        }

        public static EntityBase GetPrefabByName(PrefabName name)
        {
            PoolablePrefabDB prefabDB = GetInstance();
            return prefabDB._poolableList[(int)name];
        }
        #endregion
    }
}
