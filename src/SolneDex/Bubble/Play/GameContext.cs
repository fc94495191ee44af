/*
 * Holds the shared per-game state of a play session: event hooks for bubble effects such as
 * windmill moves, award, lava, explosion, match, light, punishment and color removal, queues of
 * player and effect bubbles, processing flags, dirty flags and delay timers. Each Trigger method
 * invokes its event only when it has subscribers. Init must run before the queues, the shooting
 * list or the shoot history are used, since they are null until then.
 */
using Dest.Math;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public sealed class GameContext
    {
        [System.FlagsAttribute]
        public enum DirtyFlag
        {
            /// <summary>
            /// Scroll takes the next implicit value, 2, so the two flags occupy separate bits and
            /// can be combined.
            /// </summary>
            Hang = 1,
            Scroll
        }

        /** windmill move event **/
        public event System.Action<BubbleEntity> m_onWindmillMoveEvent = null;

        /// <summary>
        /// Event fields can only be invoked inside this class, so other code raises them through
        /// these Trigger methods.
        /// </summary>
        public void TriggerOnWindmillMoveEvent(BubbleEntity windmill)
        {
            if (m_onWindmillMoveEvent != null)
                m_onWindmillMoveEvent(windmill);
        }

        /** Award Bubble**/
        public event System.Action<BubbleEntity> m_onTriggerAwardBubbleEvent = null;
        public void TriggerAwardBubbleEvent(BubbleEntity bubble)
        {
            if (m_onTriggerAwardBubbleEvent != null)
                m_onTriggerAwardBubbleEvent(bubble);
        }

        /** Lava Bubble**/
        public event System.Action<BubbleEntity, List<BubbleEntity>> m_onTriggerLavaBubbleEvent = null;
        public void TriggerLavaBubbleEvent(BubbleEntity bubble, List<BubbleEntity> effectedBubbleList)
        {
            if (m_onTriggerLavaBubbleEvent != null)
                m_onTriggerLavaBubbleEvent(bubble, effectedBubbleList);
        }

        /** on explosion bubbles event **/
        public event System.Action<BubbleEntity, List<BubbleEntity>> m_onExplosionBubblesEvent = null;
        public void TriggerOnExplosionBubbles(BubbleEntity bombBubble, List<BubbleEntity> effectedBubbleList)
        {
            if (m_onExplosionBubblesEvent != null)
                m_onExplosionBubblesEvent(bombBubble, effectedBubbleList);
        }

        /** on match bubbles evnet **/
        public event System.Action<BubbleEntity, List<BubbleEntity>> m_onMatchBubbleEvent = null;
        public void TriggerOnMatchBubbles(BubbleEntity startBubble, List<BubbleEntity> effectedBubbleList)
        {
            if (m_onMatchBubbleEvent != null)
                m_onMatchBubbleEvent(startBubble, effectedBubbleList);
        }

        /** light bubbles event */
        public event System.Action<BubbleEntity, List<BubbleEntity>> m_onLightBubblesEvent = null;
        public void TriggerOnLightBubbles(BubbleEntity lightBubble, List<BubbleEntity> effectedBubbleList)
        {
            if (m_onLightBubblesEvent != null)
                m_onLightBubblesEvent(lightBubble, effectedBubbleList);
        }

        /** OnBubblePunishment **/
        public event System.Action<int> m_onBubblePunishmentEvent = null;
        public void TriggerOnBubblePunishment(int count)
        {
            if (m_onBubblePunishmentEvent != null)
                m_onBubblePunishmentEvent(count);
        }

        /** ColorRemove **/
        public event System.Action<BubbleEntity, List<BubbleEntity>> m_onColorRemoveEvent = null;
        public void TriggerColorRemove(BubbleEntity starBubble, List<BubbleEntity> targetList)
        {
            if (m_onColorRemoveEvent != null)
                m_onColorRemoveEvent(starBubble, targetList);
        }

        public bool m_isHandled = false;
        public bool m_skipResetInNextFrame = false;

        /// <summary>
        /// Assigned only by Init; until then it is null.
        /// </summary>
        public Queue<BubbleEntity> m_playerBubbleQueue { get; private set; }
        public BubbleEntity m_curPlayerBubble = null;

        public Queue<BubbleEntity> m_bubbleEffectQueue { get; private set; }
        public BubbleEntity m_curProcessingEffectBubble = null;
        public bool m_hasMatchBubble = false;

        /// <summary>
        /// Zero means clean; m_levelIsDirty gives the combined view.
        /// </summary>
        public DirtyFlag m_dirtyFlag = 0;

        public float m_blockHangDelayTime = 0;

        public float m_blockScrollDelayTime = 0;

        public bool m_isPlayerMove = false;
        public bool m_isProcessing = false;

        internal List<BubbleEntity> m_shootingBubbleList { get; private set; }
        public int m_windmillMovingCount = 0;

        public bool m_levelIsDirty
        {
            get
            {
                // True when either flag is set, e.g. Hang alone (1) counts as dirty.
                return !(m_dirtyFlag == 0);
            }
            set
            {
                // Setting true marks both hang and scroll dirty and setting false clears both; a
                // single flag cannot be set through this property.
                if (value)
                    m_dirtyFlag = DirtyFlag.Hang | DirtyFlag.Scroll;
                else
                    m_dirtyFlag = 0;
            }
        }

        public List<BubbleTypeColor> m_shootHistory = null;

        public int m_userReplenishmentCount = 0;

        public void Init()
        {
            m_playerBubbleQueue = new Queue<BubbleEntity>();
            m_bubbleEffectQueue = new Queue<BubbleEntity>();
            m_shootingBubbleList = new List<BubbleEntity>();
            // Init resets only the collections, the dirty flags and the replenishment count; flags
            // such as m_isProcessing and the delay times keep their previous values.
            m_dirtyFlag = 0;
            m_userReplenishmentCount = 0;
            m_shootHistory = new List<BubbleTypeColor>();
        }

        public float BlockHang(float delay)
        {
            // Delays only grow here: with 0.3 pending, BlockHang(0.2) keeps and returns 0.3, while
            // BlockHang(0.8) raises it to 0.8.
            m_blockHangDelayTime = Mathf.Max(m_blockHangDelayTime, delay);
            return m_blockHangDelayTime;
        }

        public float BlockScroll(float delay = 0.5f)
        {
            // Same max rule as BlockHang, with a default request of 0.5.
            m_blockScrollDelayTime = Mathf.Max(m_blockScrollDelayTime, delay);
            return m_blockScrollDelayTime;
        }
    }
}
