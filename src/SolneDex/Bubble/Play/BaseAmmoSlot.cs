using System;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// One of the shooter's ammo slots (a child of the BubbleShooterManager). A bubble filled into it moves to
    /// the slot over the move duration (the slot is busy meanwhile); FillTargetSlot sends a bubble on to the
    /// target slot: First and Second send to each other (a swap, or the next shot moving up), Third to Second.
    /// </summary>
    public class BaseAmmoSlot : MonoBehaviour
    {
        public BubbleSlotName m_order;

        public BaseAmmoSlot m_targetBubbleSlot;

        public float m_moveDuration { get; set; }

        /// <summary>Set while the slot was busy and empty: the shooter fills its slots once this one is done.</summary>
        public bool m_requestFillBubble { get; set; }

        public BubbleEntity m_bubble { get; private set; }

        /// <summary>The bubble on its way into the slot.</summary>
        public BubbleEntity m_droppingBubble { get; private set; }

        public event Action<BaseAmmoSlot> m_onHasBubbleEvent;

        public Vector3 m_position
        {
            get { return transform.position; }
        }

        public bool IsBusy
        {
            get { return m_droppingBubble != null; }
        }

        float m_moveTime;
        float m_curMoveDuration;
        Vector3 m_moveFrom;
        Vector3 m_scaleFrom;

        void Start()
        {
            if (m_targetBubbleSlot == null)
            {
                var shooter = GetComponentInParent<BubbleShooterManager>();
                if (shooter != null)
                {
                    // Only when none is set in the inspector: Second targets First, and every
                    // other slot targets Second.
                    m_targetBubbleSlot = shooter.GetBubbleAmmoSlot(m_order == BubbleSlotName.Second ? BubbleSlotName.First : BubbleSlotName.Second);
                }
            }
        }

        /// <summary>Takes the bubble out of the slot (null when it holds none).</summary>
        public BubbleEntity ConsumeAmmo()
        {
            BubbleEntity bubble = m_bubble;
            m_bubble = null;
            if (bubble != null)
            {
                // The bubble no longer counts as loaded once it has been taken out.
                bubble.m_isLoadedAtSlot = false;
            }
            return bubble;
        }

        /// <summary>Moves the bubble into the slot over the duration (negative: the slot's move duration; 0: at once).</summary>
        public void FillSlot(BubbleEntity bubble, float duration)
        {
            if (bubble == null)
            {
                return;
            }
            if (m_bubble != null || m_droppingBubble != null)
            {
                Debug.LogError("FillSlot: slot " + m_order + " is not empty");
            }
            if (duration < 0f)
            {
                duration = m_moveDuration;
            }
            BubbleGraphic graphic = bubble.m_bubbleGraphic;
            if (graphic != null)
            {
                // Reparenting keeps the world position, so the move starts from where the bubble
                // is seen.
                graphic.m_cachedTr.SetParent(transform, true);
            }
            // With no duration or no graphic there is nothing to animate, so the bubble arrives at
            // once.
            if (duration <= 0f || graphic == null)
            {
                Arrive(bubble);
                return;
            }
            m_droppingBubble = bubble;
            m_moveTime = 0f;
            m_curMoveDuration = duration;
            // Update lerps from this position and scale to the slot position and scale 1. With
            // duration 0.2 and scale 0.8, after 0.1 s it is halfway there at scale 0.9.
            m_moveFrom = graphic.m_cachedTr.position;
            m_scaleFrom = graphic.m_cachedTr.localScale;
        }

        /// <summary>Sends the bubble (null: this slot's own) on to the target slot.</summary>
        public void FillTargetSlot(BubbleEntity bubble, float duration)
        {
            if (bubble == null)
            {
                bubble = ConsumeAmmo();
            }
            if (bubble == null || m_targetBubbleSlot == null)
            {
                return;
            }
            m_targetBubbleSlot.FillSlot(bubble, duration);
        }

        void Update()
        {
            BubbleEntity bubble = m_droppingBubble;
            if (bubble == null)
            {
                return;
            }
            // A bubble destroyed in transit never arrives, and the slot is left empty and not
            // busy.
            if (bubble.m_isDestroyed || bubble.m_bubbleGraphic == null)
            {
                m_droppingBubble = null;
                return;
            }
            m_moveTime += Time.deltaTime;
            // Clamping makes the final frame land exactly on the slot.
            float t = Mathf.Clamp01(m_moveTime / m_curMoveDuration);
            Transform tr = bubble.m_bubbleGraphic.m_cachedTr;
            tr.position = Vector3.Lerp(m_moveFrom, m_position, t);
            tr.localScale = Vector3.Lerp(m_scaleFrom, Vector3.one, t);
            if (t >= 1f)
            {
                // Cleared before Arrive, so IsBusy is already false when handlers run and when the
                // shooter refills.
                m_droppingBubble = null;
                Arrive(bubble);
            }
        }

        void Arrive(BubbleEntity bubble)
        {
            m_bubble = bubble;
            bubble.m_isLoadedAtSlot = true;
            if (bubble.m_bubbleGraphic != null)
            {
                bubble.m_bubbleGraphic.m_cachedTr.position = m_position;
                bubble.m_bubbleGraphic.m_cachedTr.localScale = Vector3.one;
            }
            if (m_onHasBubbleEvent != null)
            {
                m_onHasBubbleEvent(this);
            }
            // The deferred refill runs only after the bubble has arrived and the event has fired.
            if (m_requestFillBubble)
            {
                m_requestFillBubble = false;
                var shooter = GetComponentInParent<BubbleShooterManager>();
                if (shooter != null)
                {
                    shooter.FillSlots();
                }
            }
        }
    }
}
