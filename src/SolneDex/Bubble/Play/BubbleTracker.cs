/*
 * Keeps live bubbles in per-kind linked lists, so the count for one kind comes from its list,
 * alongside a running total and separate ice and animal lists. Each bubble owns the list node used
 * for each list, so adding and removing splice that node directly. Removing the last bubble of a
 * kind, while no game result is set, publishes OnBubbleTypeRunOutEvent.
 */
using SolneDex.Bubble.Play.Event;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// bubble class list tracker
    /// </summary>
    public class BubbleTracker : MonoBehaviour
    {
        /// <summary>
        /// Special types use slots indexed by their type value; regular bubbles use slot
        /// MAX_BUBBLE_TYPE plus their color. A slot's list is created on the first add, so
        /// untouched slots stay null.
        /// </summary>
        private LinkedList<BubbleEntity>[] m_bubbleStockMap =
            new LinkedList<BubbleEntity>[BubbleType.MAX_BUBBLE_TYPE + BubbleColor.MAX_BUBBLE_COLOR + 1];

        public LinkedList<BubbleEntity> m_iceBubbleList { get; protected set; }

        public LinkedList<BubbleEntity> m_animalBubbleList { get; protected set; }

        private void Awake()
        {
            m_iceBubbleList = new LinkedList<BubbleEntity>();
            m_animalBubbleList = new LinkedList<BubbleEntity>();
        }

        /// <summary>
        /// Total across every kind, raised on each add and lowered on each tracked removal.
        /// </summary>
        private int _stockBubbleCount = 0;

        public int m_stockBubbleCount { get { return _stockBubbleCount; } }

        internal void OnAddBubbleItem(BubbleEntity bubble)
        {
            AddBubbleToStockmap(bubble);
        }

        internal void OnRemoveBubbleItem(BubbleEntity bubble)
        {
            RemoveBubbleFromStockmap(bubble);
        }

        public int AddBubbleToStockmap(BubbleEntity bubble)
        {
            int index = GetIndex(bubble.m_typeColor);
            var itemList = m_bubbleStockMap[index];
            if (itemList == null)
            {
                itemList = new LinkedList<BubbleEntity>();
                m_bubbleStockMap[index] = itemList;
            }
            // The node must not already belong to a list, since LinkedList.AddLast throws for a
            // node owned by another list.
            itemList.AddLast(bubble.m_trackerNode);
            _stockBubbleCount++;

            // Returns how many bubbles of this kind exist after the add.
            return itemList.Count;
        }

        private int GetIndex(BubbleTypeColor typeColor)
        {
            if (typeColor.type == BubbleType.Type.RegularBubble)
            {
                return BubbleType.MAX_BUBBLE_TYPE + (int)typeColor.color;
            }
            else
            {
                return (int)typeColor.type;
            }
        }

        public void RemoveBubbleFromStockmap(BubbleEntity bubble, bool fireRunOutEvent = true)
        {
            // A node with no List was never added or was already removed, so there is nothing to
            // take out.
            if (bubble.m_trackerNode.List == null)
            {
                Debug.LogError("no tracknode in bubble");
                return;
            }

            var index = GetIndex(bubble.m_typeColor);
            var itemList = m_bubbleStockMap[index];
            if (itemList == null || itemList.Count == 0)
            {
                Debug.LogError("error??");
                return;
            }
            if (_stockBubbleCount <= 0)
            {
                Debug.LogError("error sum count??");

                return;
            }

            // The total drops before the node is removed, so it stays lowered even if Remove
            // throws and the error is only logged.
            _stockBubbleCount--;
            try
            {
                itemList.Remove(bubble.m_trackerNode);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            var gameState = ObjectExtension.FindObjectOfTypeInCache<GameState>(this);
            // The run-out event fires only when the caller allows it, no result is set yet, and
            // this kind's list is now empty.
            if (fireRunOutEvent && gameState.m_resultType == GameResultType.None && itemList.Count == 0)
            {// 是否触发游戏结束
                CurrentEventManager.Publish<OnBubbleTypeRunOutEvent>(new OnBubbleTypeRunOutEvent { typeColor = bubble.m_typeColor });
            }
        }

        public int GetCount(BubbleTypeColor typeColor)
        {
            var count = 0;
            int index = GetIndex(typeColor);
            var itemList = m_bubbleStockMap[index];
            if (itemList != null)
            {
                count = itemList.Count;
            }
            return count;
        }

        public int GetCount(BubbleType.Type type)
        {
            // For non-regular types GetIndex ignores the color, so None only fills the field.
            return GetCount(new BubbleTypeColor { type = type, color = BubbleColor.Color.None });
        }

        public LinkedList<BubbleEntity> GetBubbleListByType(BubbleTypeColor typeColor)
        {
            var index = GetIndex(typeColor);
            // Returns null for a kind that has never had a bubble added.
            return m_bubbleStockMap[index];
        }

        public void AddIceBubble(BubbleEntity bubble)
        {
            // A node already in a list is skipped, so repeated adds do nothing.
            if (bubble.m_iceListNode.List != null)
            {
                return;
            }

            m_iceBubbleList.AddLast(bubble.m_iceListNode);
        }

        public void RemoveIceBubble(BubbleEntity bubble)
        {
            // Removing a bubble that is not listed does nothing.
            if (bubble.m_iceListNode.List == null)
            {
                return;
            }

            m_iceBubbleList.Remove(bubble.m_iceListNode);
        }

        public void AddAnimalBubble(BubbleEntity bubble)
        {
            if (bubble.m_animalListNode.List != null)
            {
                return;
            }
            m_animalBubbleList.AddLast(bubble.m_animalListNode);
        }

        public void RemoveAnimalBubble(BubbleEntity bubble)
        {
            if (bubble.m_animalListNode.List == null)
            {
                return;
            }

            m_animalBubbleList.Remove(bubble.m_animalListNode);
        }
    }
}
