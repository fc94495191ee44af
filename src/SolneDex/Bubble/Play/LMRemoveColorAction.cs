/*
 * Level action that gathers every living regular bubble of a target color among the currently
 * visible grid spaces. It raises OnPreMatchEvent so listeners can act on matchList, and if the
 * list is not empty it requests a hang update and a level scroll after one second. Only visible
 * grid spaces are scanned, so bubbles outside the visible set are not collected. The list comes
 * from ListPool in DoAction and goes back in OnComplete.
 */
using System;
using System.Collections.Generic;

namespace SolneDex.Bubble.Play
{
    class LMRemoveColorAction : LevelModifyAction
    {
        public override string ActionName => GetType().Name;

        public event Action OnPreMatchEvent;

        public List<BubbleEntity> matchList;
        
        public BubbleColor.Color m_targetColor;

        private LMRemoveColorAction()
        {
        }

        public override void DoAction()
        {
            var gridSpaceVisibilityManager = CachedMonoBehavior<GridSpaceVisibilityManager>.Instance;
            matchList = ListPool<BubbleEntity>.Get();

            // The next node is read first, so the walk does not depend on the current node staying
            // in the list.
            var node = gridSpaceVisibilityManager.m_visibleGridSpaceUIList.First;
            while(node != null)
            {
                var curNode = node;
                node = node.Next;

                // Each visible grid space UI is read as carrying a bubble entity, and the checks
                // below keep only living regular bubbles of the target color.
                var bubble = curNode.Value.m_bubbleEntity;
                if (bubble.m_bubbleType != BubbleType.Type.RegularBubble)
                    continue;

                if (bubble.m_bubbleColor != m_targetColor)
                    continue;

                if (!bubble.m_isAlive)
                    continue;

                matchList.Add(bubble);
            }

            // Raised before release, so handlers see the full list.
            OnPreMatchEvent?.Invoke();

            if (matchList.Count > 0)
            {
                float timeDelay = 0.1f;
                for (int i = 0; i < matchList.Count; i++)
                {
                    var entity = matchList[i];
                    timeDelay += 0.06f;
                }
                levelModifyManager.RequestUpdateHangBubble(1f);
                levelModifyManager.RequestUpdateLevelScroll(1f);
            }
        }

        /// <summary>
        /// Runs after DoAction in the manager's sequence, and releases and nulls the pooled list so
        /// that repeated calls do nothing.
        /// </summary>
        public override void OnComplete()
        {
            base.OnComplete();

            if (matchList != null)
            {
                matchList.Clear();
                ListPool<BubbleEntity>.Release(matchList);
                matchList = null;
            }
        }

        /// <summary>
        /// The constructor is private, so this is the entry point, with the color to remove.
        /// </summary>
        public static LMRemoveColorAction Create(BubbleColor.Color color)
        {
            return new LMRemoveColorAction()
            {
                m_targetColor = color
            };
        }
    }
}
