/*
 * Takes the next player shot from the context's queue once no effects are queued and no bubble is
 * being processed, makes it the current player bubble and resolves its attach. The bubble it hit
 * reacts first; then each live neighbour is notified, and the handler records for each one whether
 * the hit damaged or killed it. Shots that are not attaching, are dropping, are dead or are off
 * the grid end early; a surviving shot keeps the hit results for later effects.
 */
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class PlayerBubbleAttachedHandler : GameHandler
    {
        private GameMode m_gameMode;

        public override void Handle()
        {
            
            if(m_gameContext.m_playerBubbleQueue.Count == 0)
            {
                return;
            }
            // Waiting here keeps a new shot from starting while the previous one's effects are
            // still being resolved.
            if(m_gameContext.m_bubbleEffectQueue.Count != 0 || m_gameContext.m_curProcessingEffectBubble != null)
            {
                return;
            }
            var playerBubble = m_gameContext.m_playerBubbleQueue.Dequeue();
            Handle(playerBubble);
        }

        public void Handle(BubbleEntity bubble)
        {
            if(!m_gameMode)
            {
                m_gameMode = this.FindObjectOfTypeInCache<GameMode>();
            }
            m_gameContext.m_curPlayerBubble = bubble;

            // A shot that is no longer attaching, is dropping, or is dead skips all hit logic;
            // marking the step handled makes the effect handlers leave it alone.
            if(!bubble.m_isAttachingPlayerBubble || bubble.m_isDropping || !bubble.m_isAlive)
            {
                if(bubble.m_isAttachingPlayerBubble)
                {
                    bubble.OnPlayerBubbleAttachFinish();
                }
                m_gameContext.m_isHandled = true;
                return;
            }

            BubbleEntity hitBubble = null;
            if(bubble.m_fromBubbleAmmo != null)
            {
                hitBubble = bubble.m_fromBubbleAmmo.m_bubbleGraphic.m_movement.m_hitBubble;
            }
            var finder = this.FindObjectOfTypeInCache<BubbleFinder>();

            bool inGrid = (bubble.m_isAttachedToGrid);
            // A shot not attached to the grid is logged and returns without marking the step
            // handled and without setting a player move.
            if(!inGrid)
            {
                Debug.LogError("Player bubble is not attached");
                if(bubble.m_isAttachingPlayerBubble)
                {
                    bubble.OnPlayerBubbleAttachFinish();
                }
                return;
            }

            // From here on the step counts as a player move, which the combo, generator, ice and
            // chameleon handlers check.
            m_gameContext.m_isPlayerMove = true;

            if(hitBubble != null &&
                hitBubble.IsAttachedAndVisible &&
                hitBubble.m_isAlive &&
                !hitBubble.m_isAttachingPlayerBubble)
            {
                // The hit bubble reacts first; the alive check right after covers a shot that this
                // reaction kills.
                hitBubble.OnHitByPlayerBubble(bubble);
            }

            if(!bubble.m_isAlive)
            {
                // ex ) hit a jelly
                bubble.OnPlayerBubbleAttachFinish();
                m_gameContext.m_isHandled = true;
                return;
            }
            
            var neighborList = ListPool<BubbleEntity>.Get();
            finder.GetNeighborItem(bubble, neighborList);
            var hitResults = ListPool<BubbleHitResult>.Get();
            foreach(var neighbor in neighborList)
            {
                if(neighbor.m_isAlive)
                {
                    bool isDamagedByHit = false;
                    // Damage is found by comparing m_hitCount before and after
                    // OnPlayerBubbleAttached; for example 2 before and 1 after marks the neighbour
                    // damaged, and isKilledByHit is read after the call.
                    int oldHitCount = neighbor.m_hitCount;
                    neighbor.OnPlayerBubbleAttached(bubble);
                    if(neighbor.m_hitCount != oldHitCount)
                    {
                        isDamagedByHit = true;
                    }
                    hitResults.Add(new BubbleHitResult()
                    {
                        bubble = neighbor,
                        isDamagedByHit = isDamagedByHit,
                        isKilledByHit = !neighbor.m_isAlive,
                    });
                }
            }

            if(bubble.m_isAlive)
            {
                // A surviving shot takes ownership of the pooled hitResults list; a shot killed by
                // its neighbours has the list released and the step marked handled instead.
                bubble.m_hitResults = hitResults;
                bubble.m_effectTriggerSourceType = BubbleEffectTriggerSourceType.Shooting;
            }
            else
            {
                // release the hitResults
                ListPool<BubbleHitResult>.Release(hitResults);
                m_gameContext.m_isHandled = true;
                bubble.OnPlayerBubbleAttachFinish();
            }
            
            ListPool<BubbleEntity>.Release(neighborList);
        }
    }
}
