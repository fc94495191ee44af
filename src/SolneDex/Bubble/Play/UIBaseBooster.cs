/*
 * Base type for one booster slot, exposing its item type, a blocked flag, and lock and refresh
 * operations.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public abstract class UIBaseBooster : MonoBehaviour
    {
        public abstract GameItem.Type m_type { get; }

        public abstract bool m_blocked { get; protected set; }

        public abstract void SetBlock(bool b);
        public abstract void SetLock(bool locked);
        public abstract void UpdateState();
    }
}
