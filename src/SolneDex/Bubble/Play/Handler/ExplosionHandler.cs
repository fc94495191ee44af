/*
 * Resolves small bombs and bombs. From the bomb's centre it casts ten line checks spread evenly
 * around a full circle, one row-height long for a small bomb and two for a bomb, and collects the
 * attached bubbles they hit. Each hit bubble is judged once: some are immune, chain bubbles go
 * onto the shared effect queue, iced bubbles are only thawed, and the rest are marked for
 * destruction and passed with the bomb to the context's explosion event. The step is then marked
 * handled.
 */
using System;
using System.Linq;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class ExplosionHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null || m_gameContext.m_isHandled)
                return;
            var curBubble = m_gameContext.m_curProcessingEffectBubble;
            if(curBubble.m_bubbleType != BubbleType.Type.SmallBombBubble &&
                curBubble.m_bubbleType != BubbleType.Type.BombBubble)
                return;
            Handle(curBubble);
        }

        /// <summary>
        /// Returns true only for bubbles that join the explosion list. Windmill, ghost and dragon
        /// shield are untouched; award, light and small bomb bubbles are marked pending and queued
        /// so they are processed as effects in their own turn; a bubble with the Ice attribute only
        /// loses its ice.
        /// </summary>
        private bool ExplosiveBubble(BubbleEntity bubble)
        {
            switch(bubble.m_bubbleType)
            {
                case BubbleType.Type.WindMillBubble:
                case BubbleType.Type.GhostBubble:
                case BubbleType.Type.DragonShieldBubble:
                    return false;
                case BubbleType.Type.Award3Bubble:
                case BubbleType.Type.LightBubble:
                case BubbleType.Type.SmallBombBubble:
                    bubble.m_isPendingDestroy = true;
                    m_gameContext.m_bubbleEffectQueue.Enqueue(bubble);
                    return false;
                default:
                    if(bubble.HasAttr(BubbleAttrFlagType.Ice))
                    {
                        bubble.m_bubbleCtrl.UnFreeze(bubble, true);
                        return false;
                    }

                    bubble.m_isPendingDestroy = true;
                    return true;
            }
        }

        public void Handle(BubbleEntity bombBubble)
        {
            // scanRow sets both the ray length in rows and the hit buffer size; for example a
            // BombBubble with a row height of 0.8 scans 1.6 units and keeps at most 2 hits per
            // ray, since LinecastNonAlloc fills no more than the array length.
            int scanRow = bombBubble.m_bubbleType == BubbleType.Type.BombBubble ? 2 : 1;
            var bombTransform = bombBubble.GetRootTransform();
            Vector2 hitPoint = bombTransform.position;
            float distance = scanRow * m_gamelevel.m_cellRowHeight;

            // Number of ray from any angle
            int angleCount = 10;
            var rayResults = new RaycastHit2D[scanRow];
            var explosionList = ListPool<BubbleEntity>.Get();
            var foundList = ListPool<BubbleEntity>.Get();

            // The bomb's collider is switched off before the rays start at its centre; the
            // identity check in the loop still skips the bomb if it is reported.
            bombBubble.m_bubbleGraphic.EnableCollider(false);
            // A bomb that is the player's own shot has its attach finished before the scan.
            if(m_gameContext.m_curPlayerBubble == bombBubble)
            {
                bombBubble.OnPlayerBubbleAttachFinish();
            }

            for(int i = 0; i < angleCount; ++i)
            {
                // Step i covers i/10 of a full turn; (sin, cos) makes i = 0 point straight up, and
                // each later step turns 36 degrees clockwise.
                float angle = ((float)i / angleCount) * 360 * Mathf.Deg2Rad;
                Vector2 direction = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
                Vector2 endPoint = hitPoint + distance * direction;

                int hitCount = Physics2D.LinecastNonAlloc(hitPoint, endPoint, rayResults, BubbleLayer.GetAttachedLayerMask());
                if(hitCount == 0)
                {
                    continue;
                }

                for(int hitIndex = 0; hitIndex < hitCount; ++hitIndex)
                {
                    var collider = rayResults[hitIndex].collider;

                    var bubbleGraphic = collider.GetComponentInParent<BubbleGraphic>();
                    
                    var bubbleLogic = bubbleGraphic.m_bubbleEntity;
                    if(bubbleLogic == bombBubble)
                    {
                        continue;
                    }

                    // foundList keeps a bubble crossed by several rays from being judged twice;
                    // this matters because ExplosiveBubble enqueues chain bubbles and thaws ice as
                    // side effects. It is filled before the visibility and alive checks, so a
                    // rejected bubble is not retried either.
                    if(foundList.Contains(bubbleLogic))
                    {
                        continue;
                    }
                    foundList.Add(bubbleLogic);

                    if(!bubbleLogic.IsAttachedAndVisible)
                    {
                        continue;
                    }

                    if(!bubbleLogic.m_isAlive)
                    {
                        continue;
                    }

                    bool isExplode = ExplosiveBubble(bubbleLogic);
                    if(!isExplode)
                    {
                        continue;
                    }

                    explosionList.Add(bubbleLogic);
                }
            }

            // Both pooled lists are cleared and returned right after the event, so anything that
            // keeps explosionList past the event would see it reused.
            m_gameContext.TriggerOnExplosionBubbles(bombBubble, explosionList);
            explosionList.Clear();
            ListPool<BubbleEntity>.Release(explosionList);

            foundList.Clear();
            ListPool<BubbleEntity>.Release(foundList);

            m_gameContext.m_isHandled = true;
        }
    }
}
