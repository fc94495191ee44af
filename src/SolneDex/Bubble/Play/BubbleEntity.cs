/*
 * Holds the per-bubble state used in play: linked-list nodes, flags for shooting, dropping,
 * matching and destruction, an attribute bitmask, and generator and windmill counters. Behaviour
 * lives in the BubbleController passed to InitWith, which also supplies the bubble type and the
 * default hit count. Entities are reused: InitWith creates the list nodes only the first time and
 * resets the rest of the state on every call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    [DisallowMultipleComponent]
    public class BubbleEntity
    {
        /// <summary>
        /// This node and the three other nodes wrap this entity and are created once in InitOnce.
        /// That lets one entity sit in several LinkedLists at the same time and keep its nodes
        /// across InitWith calls.
        /// </summary>
        public LinkedListNode<BubbleEntity> m_listNode;

        public LinkedListNode<BubbleEntity> m_trackerNode;

        public bool m_isPendingDestroy;

        public int m_matchDepth;

        public bool m_hangIsProcessed;

        public bool m_isDropping;

        public bool m_isShooting;

        public bool m_isLoadedAtSlot;

        public List<BubbleHitResult> m_hitResults;

        protected bool m_isInitedOnce;
        public BubbleController m_bubbleCtrl { get; protected set; }
        /// <summary>
        /// Read through the controller, so it follows whichever controller InitWith last assigned.
        /// Subclasses may override it.
        /// </summary>
        public virtual BubbleType.Type m_bubbleType
        {
            get { return m_bubbleCtrl.m_bubbleType; }
        }

        public GridSpaceDef m_gridSpace { get; set; }

        /// <summary>
        /// Null while no grid space is assigned; otherwise the UI container of that space.
        /// </summary>
        public GridSpaceContainer m_gridSpaceUI
        {
            get
            {
                if (m_gridSpace == null)
                {
                    return null;
                }
                return m_gridSpace.m_gridSpaceUI;
            }
        }
        public BubbleSpawnSourceType m_spawnSource { get; set; }
        public bool m_isMovingByWindmill { get; protected set; }

        public BubbleGraphic m_bubbleGraphic { get; set; }

        public bool m_isAttachingPlayerBubble { get; set; }

        public bool m_isBusy
        {
            get { return m_isAttachingPlayerBubble || m_isPendingDestroy; }
        }

        public bool m_isAttachedToGrid { get; set; }

        public int m_hitCount { get; set; }

        public bool m_isDestroyed { get; protected set; }

        /// <summary>
        /// True only while all four conditions hold. For example, a bubble with hit count 1, not
        /// destroyed, match type None and not pending is alive; marking it pending for a match
        /// animation makes it not alive at once.
        /// </summary>
        public bool m_isAlive
        {
            get { return m_hitCount > 0 && !m_isDestroyed && m_matchType == BubbleMatchType.None && !m_isPendingDestroy; }
        }
        public virtual BubbleColor.Color m_bubbleColor { get; set; }
        /// <summary>
        /// Built fresh from the current type and colour on every read.
        /// </summary>
        public virtual BubbleTypeColor m_typeColor { get { return new BubbleTypeColor(m_bubbleType, m_bubbleColor); } }
        public BubbleEntity m_fromBubbleAmmo { get; set; }

        public BubbleMatchType m_matchType { get; set; }

        public BubbleEffectTriggerSourceType m_effectTriggerSourceType;

        public BubbleEffectAbilityType m_effectAbilityType;


        internal List<HexPoint> m_chainPoint = new List<HexPoint>();


        public List<BubbleEntity> m_effectedBubbleList;        // AbilityType effected bubbles

        public List<int> m_recordedMatchSequenceIdList;        // sequenceId list record current bubble been matched

        public int m_matchSequenceId;

        public LinkedListNode<BubbleEntity> m_iceListNode { get; set; }

        public LinkedListNode<BubbleEntity> m_animalListNode { get; set; }

        public enum GeneratorState
        {
            State1 = 0,
            State2 = 1,
            State3 = 2
        }

        public GeneratorState m_generatorState;

        public BubbleColor.Color m_starTargetBubbleColor;
        public bool m_isWindmillMoving;
        public int m_windmillMoveCount;

        protected virtual void InitOnce()
        {
            m_listNode = new LinkedListNode<BubbleEntity>(this);
            m_trackerNode = new LinkedListNode<BubbleEntity>(this);
            m_iceListNode = new LinkedListNode<BubbleEntity>(this);
            m_animalListNode = new LinkedListNode<BubbleEntity>(this);
            m_isInitedOnce = true;
        }

        /// <summary>
        /// The controller is assigned first because DoInit reads its default hit count. InitOnce
        /// runs only on the first call for this instance.
        /// </summary>
        public void InitWith(BubbleController bubbleController)
        {
            m_bubbleCtrl = bubbleController;
            if (!m_isInitedOnce)
            {
                InitOnce();
            }
            DoInit();
        }

        private void DoInit()
        {
            m_isMovingByWindmill = false;
            m_spawnSource = BubbleSpawnSourceType.Predefine;
            m_hitCount = m_bubbleCtrl.m_defaultHitCount;
            m_isAttachingPlayerBubble = false;
            m_isPendingDestroy = false;
            // Clears every attribute bit, so no attribute survives from a previous use of the
            // entity.
            m_attr = 0;
            m_bubbleColor = BubbleColor.Color.None;
            m_matchType = BubbleMatchType.None;
            m_isDestroyed = false;
            m_fromBubbleAmmo = null;
            m_gridSpace = null;
            m_isDropping = false;
            m_isLoadedAtSlot = false;
            m_isShooting = false;
            m_hangIsProcessed = false;
            m_matchDepth = 0;
            InitGenerator();
            InitWindMill();
            m_effectTriggerSourceType = BubbleEffectTriggerSourceType.None;
            m_effectAbilityType = BubbleEffectAbilityType.None;

            if (m_chainPoint.Count > 0)
            {
                m_chainPoint.Clear();
            }
            // A reused entity is expected to arrive with this list already released. A leftover
            // list is logged and dropped.
            if (m_effectedBubbleList != null)
            {
                Debug.LogError("m_effectedBubbleList is not null");
                m_effectedBubbleList = null;
            }
            // This list is emptied but kept, unlike the effected-bubble list above.
            if (m_recordedMatchSequenceIdList != null && m_recordedMatchSequenceIdList.Count > 0)
            {
                m_recordedMatchSequenceIdList.Clear();
            }
            m_matchSequenceId = 0;
        }

        public bool IsAttachedAndVisible
        {
            // Because of short-circuit order, the grid-space UI is read only once the bubble is
            // attached and has a graphic.
            get { return m_isAttachedToGrid && m_bubbleGraphic != null && m_gridSpaceUI.m_isVisible; }
        }

        public bool HasAttr(BubbleAttrFlagType type)
        {
            return HasAttrFlag((uint)type);
        }

        public void SetDestroyed()
        {
            m_isDestroyed = true;
        }

        public virtual void SetSpawnReason(BubbleSpawnSourceType reasonType)
        {
            m_spawnSource = reasonType;
        }

        public uint m_attr { get; protected set; }

        /// <summary>
        /// True only when every bit of type is set. With m_attr 0b0110, a type of 0b0010 gives true
        /// but 0b0011 gives false, and a type of 0 always gives true.
        /// </summary>
        public bool HasAttrFlag(uint type)
        {
            return (m_attr & type) == type;
        }

        // 判断当前实体是否具有指定的“属性掩码”中的任意标志，即，只要 m_attr 和 mask 有交集（即两者共享任一位），该方法就返回 true。 
        public bool HasAnyAttrFlag(uint mask)
        {
            return (m_attr & mask) != 0;
        }

        /// <summary>
        /// Clears only the given bits. For example, m_attr 0b0110 with 0b0010 removed leaves
        /// 0b0100.
        /// </summary>
        public void RemoveAttrFlag(uint type)
        {
            m_attr &= ~type;
        }

        public void AddAttrFlag(uint type)
        {
            m_attr |= type;
        }

        /// <summary>
        /// Replaces the whole mask, unlike AddAttrFlag, which ORs bits in.
        /// </summary>
        public void SetAttrFlag(uint attr)
        {
            m_attr = attr;
        }

        private void InitGenerator()
        {
            m_generatorState = GeneratorState.State1;
        }

        private void InitWindMill()
        {
            m_isWindmillMoving = false;
            m_windmillMoveCount = 0;
        }
    }
}
