/*
 * Turns a tinted bubble into a colour bubble when a coloured regular neighbour is removed. The
 * bubble loses Tint, takes the neighbour's colour with animation, and refreshes its UI from its
 * attributes. A tint animation then plays.
 */
#region

using System;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_TintColor : MonoBehaviour
    {
        private BubbleController m_bubbleCtl;

        private void Start()
        {
            m_bubbleCtl = GetComponent<BubbleController>();
            m_bubbleCtl.m_onNeighborBubbleRemovedEvent += OnRemoveNeighborBubble;
        }

        private void OnRemoveNeighborBubble(BubbleEntity bubble, BubbleEntity nbBubble)
        {
            // Only a RegularBubble with a real colour can pass its colour on; other neighbour
            // types, or colour None, leave the bubble unchanged.
            if (nbBubble.m_bubbleType != BubbleType.Type.RegularBubble ||
                nbBubble.m_bubbleColor == BubbleColor.Color.None)
            {
                return;
            }

            if (bubble.HasAttr(BubbleAttrFlagType.Tint))
            {
                // Tint is removed before the colour changes. Later neighbour removals then skip
                // this branch, so the first qualifying neighbour decides the colour.
                bubble.RemoveAttr(BubbleAttrFlagType.Tint);
                bubble.ChangeColor(nbBubble.m_bubbleColor, true);

                bubble.UpdateBubbleUIByAttr();
                this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowTintAnimation(bubble);
            }
        }
    }
}
