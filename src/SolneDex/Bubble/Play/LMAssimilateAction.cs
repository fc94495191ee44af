/*
 * Level action that recolors bubbles toward one target color. DoAction walks rows from the last
 * row backward, at most maxRowCount rows, and collects living regular bubbles that head their
 * group and are not yet the target color. It recolors them and then asks the manager for a level
 * scroll after half a second.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class LMAssimilateAction : LevelModifyAction
    {
        public override string ActionName => GetType().Name;

        public BubbleColor.Color m_targetColor;

        /// <summary>
        /// This is counted down as rows are visited, so the limit is used up by one DoAction; a
        /// value of 0 or less visits no rows.
        /// </summary>
        public int maxRowCount;

        bool doFindHang;

        public override void DoAction()
        {
            LevelData levelData = bubbleGame.m_gameLevel.m_levelData;
            if (levelData.gridList.RowCount == 0)
                return;

            var resultList = ListPool<BubbleEntity>.Get();

            // Starts at the last row and moves through Previous. For example, with maxRowCount 2
            // only the last two rows are scanned.
            var dataNode = levelData.gridList.LastRow.rowNode;
            while (dataNode != null)
            {
                if (maxRowCount <= 0)
                    break;
                else
                    maxRowCount--;

                var curNode = dataNode;
                dataNode = dataNode.Previous;

                var row = curNode.Value;
                for (int i = row.BufferStart; i < row.BufferEnd; i++)
                {
                    var bubbleEntity = row.RowData[i].GetBubbleEntity();
                    // Skips empty slots, non-head group members, dead or non-regular bubbles, and
                    // bubbles already of the target color.
                    if (bubbleEntity == null
                        || !bubbleEntity.m_gridSpace.IsGroupHead
                        || !bubbleEntity.m_isAlive
                        || bubbleEntity.m_bubbleType != BubbleType.Type.RegularBubble
                        || bubbleEntity.m_bubbleColor == m_targetColor)
                    {
                        continue;
                    }

                    // The Contains check keeps a bubble found in more than one scanned slot from
                    // being listed, and recolored, twice.
                    if (!resultList.Contains(bubbleEntity))
                        resultList.Add(bubbleEntity);
                }
            }

            for (int i = 0; i < resultList.Count; i++)
            {
                var entity = resultList[i];
                if (entity.m_bubbleType == BubbleType.Type.RegularBubble)
                    entity.ChangeColor(m_targetColor, false);
            }
            // The pooled list is cleared before release so that no entity references stay in the
            // pool.
            resultList.Clear();
            ListPool<BubbleEntity>.Release(resultList);
            levelModifyManager.RequestUpdateLevelScroll(0.5f);
        }

        public static LMAssimilateAction Create()
        {
            return new LMAssimilateAction();
        }
    }
}
