/*
 * Gives a bubble hit points that drop when neighbours are removed in a match: the handler
 * subscribes to the neighbour-removed event and counts each distinct nonzero match sequence id at
 * most once. Every counted removal lowers m_hitCount by one and repaints the bubble. At zero the
 * bubble is flagged pending destroy and torn down by a coroutine one frame later, after an
 * explosion animation. Above zero, a wood-break animation plays at the bubble's position.
 */
#region

using System.Collections;
using System.Collections.Generic;
using SolneDex.Bubble.Play.Logic;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_ReduceHitPointOnNeighborBubbleRemoved : MonoBehaviour
    {
        private BubbleController m_bubbleCtl;

        private void Start()
        {
            m_bubbleCtl = GetComponent<BubbleController>();
            // GetComponent must find a BubbleController on the same GameObject, or the event
            // subscription throws a NullReferenceException.
            m_bubbleCtl.m_onNeighborBubbleRemovedEvent += OnRemoveNeighborBubble;
        }

        private void OnRemoveNeighborBubble(BubbleEntity bubble, BubbleEntity nbBubble)
        {
            if (!bubble.m_isAlive)
            {
                return;
            }

            // A neighbour carrying sequence id 0 is ignored, so only removals tagged with a match
            // id cost hit points.
            if (nbBubble.m_matchSequenceId == 0)
            {
                return;
            }

            // The list is created on first use, and the Contains check charges each match once: if
            // match 7 pops three neighbours, the hit count drops by 1, not 3.
            if (bubble.m_recordedMatchSequenceIdList == null)
            {
                bubble.m_recordedMatchSequenceIdList = new List<int>();
            }
            else if (bubble.m_recordedMatchSequenceIdList.Contains(nbBubble.m_matchSequenceId))
            {
                return;
            }

            bubble.m_recordedMatchSequenceIdList.Add(nbBubble.m_matchSequenceId);

            bubble.m_hitCount -= 1;
            // Painting runs after the decrement, so the graphic reflects the new count.
            bubble.PaintBubble();

            if (bubble.m_hitCount == 0)
            {
                // The flag is set at once even though destruction waits a frame, so other handlers
                // checking m_isPendingDestroy already treat the bubble as going.
                bubble.m_isPendingDestroy = true;
                StartCoroutine(DestroyBubble(bubble));
            }
            else
            {
                var bubbleUI = bubble.m_bubbleGraphic;
                if (bubbleUI != null)
                {
                    if (bubble.m_hitCount > 0)
                    {
                        this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowWoodBreakAnimationAtPoint(
                            bubbleUI.m_cachedTr.position);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the explosion at the graphic's position if there is a graphic, waits one frame,
        /// then calls DestroyBubble.
        /// </summary>
        private IEnumerator DestroyBubble(BubbleEntity bubble)
        {
            BubbleGraphic bubbleUI = bubble.m_bubbleGraphic;
            if (bubbleUI != null)
            {
                this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowWoodExplosionAnimationAtPoint(
                    bubbleUI.m_cachedTr.position);
            }

            yield return null;

            bubble.DestroyBubble();
        }
    }
}
