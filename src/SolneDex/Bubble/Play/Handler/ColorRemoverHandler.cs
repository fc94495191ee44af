/*
 * Handles a ColorRemoverBubble taken from the game context: it looks up every regular bubble of
 * the remover's target color through BubbleTracker, calls OnBubbleHang on each live one, then on
 * the remover itself, and marks the step handled.
 */
using System;
using System.Collections.Generic;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class ColorRemoverHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null || m_gameContext.m_isHandled)
                return;
            var bubbleToHandle = m_gameContext.m_curProcessingEffectBubble;
            if(bubbleToHandle.m_bubbleType != BubbleType.Type.ColorRemoverBubble)
            {
                return;
            }
            Handle(bubbleToHandle);
        }

        private void DestroyBubbleList(LinkedList<BubbleEntity> bubbleList)
        {
            var temp = ListPool<BubbleEntity>.Get();
            // The loop walks a pooled copy so it is not iterating the tracker's own linked list
            // while bubbles are being hung.
            temp.AddRange(bubbleList);

            foreach(var bubble in temp)
            {
                // Bubbles that are already dead are skipped rather than hung a second time.
                if(!bubble.m_isAlive) continue;

                bubble.OnBubbleHang();
            }

            ListPool<BubbleEntity>.Release(temp);
        }

        public void Handle(BubbleEntity starBubble)
        {
            var starTargetColor = starBubble.m_starTargetBubbleColor;
            var bubbleTracker   = this.FindObjectOfTypeInCache<BubbleTracker>();

            // The key pairs RegularBubble with the target color, so special bubbles of that color
            // are not looked up.
            var bubbleList = bubbleTracker.GetBubbleListByType(new BubbleTypeColor(BubbleType.Type.RegularBubble, starTargetColor));
            if(bubbleList != null && bubbleList.Count > 0)
            {
                DestroyBubbleList(bubbleList);
            }

            starBubble.OnBubbleHang();
            m_gameContext.m_isHandled = true;
        }
    }
}
