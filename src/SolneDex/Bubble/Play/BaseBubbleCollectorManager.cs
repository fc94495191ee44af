/*
 * Base for components that own bubble collectors. It keeps an open or closed panel state, which
 * Awake and Show set to open and Hide sets to closed. It also gives default hooks for collection,
 * layout and bounds that subclasses override.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public abstract class BaseBubbleCollectorManager : MonoBehaviour
    {
        public PanelState m_state { get; protected set; }

        private void Awake()
        {
            m_state = PanelState.Openned;
        }
        public virtual Bounds GetBoundsInWorld(bool includeFront = true)
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        /// <summary>
        /// Without an override nothing is cached: this recomputes GetBoundsInWorld with
        /// includeFront true, which by default is a zero-size box at the transform position.
        /// </summary>
        public virtual Bounds GetCachedBoundsInWorld()
        {
            return GetBoundsInWorld();
        }

        public virtual void OnCollect(BubbleCollector collector, ICollectable collectable)
        {
        }

        public virtual void LayoutCollector()
        {
        }

        public virtual void Show(bool instant)
        {
            m_state = PanelState.Openned;
        }

        public virtual void Hide(bool instant)
        {
            m_state = PanelState.Closed;
        }
    }
}
