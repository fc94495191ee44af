/*
 * Handles a LightBubble being processed. It walks the light's grid row outward to the left and
 * right of its column, marks each live attached bubble for destruction, queues light, small bomb
 * and award bubbles as chain effects and skips ghosts. The remaining bubbles are passed with the
 * light to the context's light event, and the step is marked handled.
 */
using System;
using System.Collections.Generic;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class LightHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null)
                return;
            var curBubble = m_gameContext.m_curProcessingEffectBubble;
            if(curBubble.m_bubbleType != BubbleType.Type.LightBubble)
                return;
            Handle(curBubble);
        }

        /// <summary>
        /// True means the bubble joins the explosion list; chain bubbles are queued instead of
        /// listed, and ghosts are left untouched.
        /// </summary>
        private bool LightBubble(BubbleEntity bubble)
        {
            switch(bubble.m_bubbleType)
            {
                case BubbleType.Type.GhostBubble:
                    return false;
                case BubbleType.Type.LightBubble:
                case BubbleType.Type.SmallBombBubble:
                case BubbleType.Type.Award3Bubble:
                    bubble.m_isPendingDestroy = true;
                    m_gameContext.m_bubbleEffectQueue.Enqueue(bubble);
                    return false;
                default:
                    bubble.m_isPendingDestroy = true;
                    return true;
            }
        }

        public void Handle(BubbleEntity lightBubble)
        {
            var targetPoint = lightBubble.m_gridSpace.m_hexPoint;
            int rowIndex    = targetPoint.Y;
            var bubbleRow   = m_gamelevel.m_levelData.gridList.GetRowAt(rowIndex);
            // A row missing from the level data ends the call before the event is raised or the
            // step is marked handled.
            if(bubbleRow == null)
            {
                return;
            }
            // GetRangeX gives the index into the row buffer that the scan starts from, based on
            // the light's offset column.
            int startIndex  = bubbleRow.GetRangeX(lightBubble.m_gridSpace.m_offsetPoint.x);

            // A fresh list rather than a pooled one is passed to the event.
            var explosionList  = new List<BubbleEntity>();

            // The left scan covers startIndex itself down to BufferStart, and the right scan
            // starts one past it and stops before BufferEnd, so each slot is visited once; for
            // example a start of 4 with BufferStart 0 and BufferEnd 9 visits 4, 3, 2, 1, 0, then 5
            // to 8.
            int iLeft = startIndex;
            while(iLeft >= bubbleRow.BufferStart)
            {
                // The post-decrement moves the index before the null and alive checks, so skipped
                // slots do not stall the loop; the right scan's post-increment works the same way.
                var leftBubble = bubbleRow.RowData[iLeft--].GetBubbleEntity();
                if(leftBubble == null)
                    continue;

                if(!leftBubble.m_isAlive || !leftBubble.m_isAttachedToGrid)
                    continue;

                var success = LightBubble(leftBubble);
                if(success)
                {
                    explosionList.Add(leftBubble);
                }
            }

            var iRight = startIndex + 1;
            while(iRight < bubbleRow.BufferEnd)
            {
                var rightBubble = bubbleRow.RowData[iRight++].GetBubbleEntity();
                if(rightBubble == null)
                    continue;

                if(!rightBubble.m_isAlive || !rightBubble.m_isAttachedToGrid)
                    continue;

                var success = LightBubble(rightBubble);
                if(success)
                {
                    explosionList.Add(rightBubble);
                }
            }

            m_gameContext.TriggerOnLightBubbles(lightBubble, explosionList);

            m_gameContext.m_isHandled = true;
        }
    }
}
