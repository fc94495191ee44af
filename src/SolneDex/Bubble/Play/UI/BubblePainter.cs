/*
 * Static helper that gives a bubble the ice look. For regular bubbles it hides the first sprite
 * and shows GameFactory's ice sprite on the second renderer. Other bubble types are left as they
 * are.
 */
using System;
using UnityEngine;
using SolneDex.Bubble.Play;

namespace SolneDex.Bubble.Play.UI {
    public static class BubblePainter {
        public static void PaintIce( BubbleEntity bubble )
        {
			GameFactory bubbleFactory = CachedMonoBehavior<GameFactory>.Instance;
            var gfx = bubble.m_bubbleGraphic;
            var type = bubble.m_bubbleType;
            switch (type )
            {
                case BubbleType.Type.RegularBubble:
                {
					gfx.m_spriteRenderer_1.enabled = false;
					gfx.m_spriteRenderer_2.sprite = bubbleFactory.m_resource.m_iceBubbleSprite;
					gfx.m_spriteRenderer_2.enabled = true;
                    break;
                }
                
            }
        }
    }
}
