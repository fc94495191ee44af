/*
 * Base for per-frame visibility checks on registered clients. A subclass supplies the current
 * visible Bounds, and each Update tests every client against it, but only while m_enableTrigger is
 * true. Checking is off after Awake until something enables it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SolneDex.RangeTrigger
{
    public abstract class RangeTriggerManager : MonoBehaviour
    {
        public List<RangeTriggerClient>    m_triggers;

        public bool m_enableTrigger
        {
            get;
            set;
        }

        protected virtual void Awake()
        {
            // The list must exist before clients add themselves in their Start, which Unity runs
            // after Awake for objects loaded together.
            m_triggers = new List<RangeTriggerClient>();
            m_enableTrigger = false;
        }

        public void AddTrigger(RangeTriggerClient trigger)
        {
            m_triggers.Add(trigger);
        }

        public void RemoveTrigger(RangeTriggerClient trigger)
        {
            m_triggers.Remove(trigger);
        }

        protected virtual void Update()
        {
            if (m_enableTrigger)
            {
                UpdateTrigger();
            }
        }

        /// <summary>
        /// When the invisible bounds are larger than the visible bounds, a client turns visible on
        /// entering the smaller box and stays visible until the larger one leaves the range. This
        /// keeps it from flickering at the edge.
        /// </summary>
        protected virtual void UpdateTrigger()
        {
            Bounds visibleRange = this.GetVisibleRange();

            for (int index = 0; index < m_triggers.Count; index++)
            {
                RangeTriggerClient trigger = m_triggers[index];
                // invisible trigger only care if it enter the visible rect
                // visible trigger only reset it to invisible until it is out of the invisible rect
                bool isVisible;
                if (trigger.m_isVisible)
                {
                    isVisible = trigger.m_invisibleRangeBounds.Intersects(visibleRange);
                }
                else
                {
                    isVisible = trigger.m_visibleRangeBounds.Intersects(visibleRange);
                }
                trigger.TriggerVisibilityEvent(isVisible);
            }
        }

        public abstract Bounds GetVisibleRange();
    }
}
