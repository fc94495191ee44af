using System;
using SolneDex.Bubble.GameDef;
using UnityEngine;
using com.dalrelia.common.datastruct.vector;
using SolneDex.Bubble.CommonDef;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Factory;
using SolneDex.Bubble.Sound;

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
