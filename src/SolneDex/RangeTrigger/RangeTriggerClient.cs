/*
 * Registers with the cached RangeTriggerManager in Start and holds the two bounds the manager
 * tests. Listeners hear only real changes in visibility.
 */
using UnityEngine;

namespace SolneDex.RangeTrigger
{
    public sealed class RangeTriggerClient : MonoBehaviour
    {
        public bool m_isVisible;
        public event System.Action<RangeTriggerClient> m_onRangeVisibilityEvent;

        /// <summary>
        /// The visible bounds are tested while the client is invisible, and the invisible bounds
        /// while it is visible.
        /// </summary>
        public Bounds m_visibleRangeBounds, m_invisibleRangeBounds;

        void Start()
        {
            RangeTriggerManager triggerManager = this.FindObjectOfTypeInCache<RangeTriggerManager>();
            triggerManager.AddTrigger(this);
        }

        // only event is send when visibility is changed
        public void TriggerVisibilityEvent(bool isVisible)
        {
            if (m_isVisible == isVisible)
            {
                return;
            }

            m_isVisible = isVisible;
            if (m_onRangeVisibilityEvent != null)
            {
                m_onRangeVisibilityEvent(this);
            }
        }
    }
}
