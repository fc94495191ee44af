/*
 * Paints regular colour bubbles from one handler used for both colour-change and paint events. The
 * sprite comes from GamePlayResource for the bubble's current m_bubbleColor. A bubble with the
 * Tint attribute instead gets its sprite cleared and its renderer hidden.
 */
#region

using SolneDex.Bubble.Play.BubbleCtrl;
using UnityEngine;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_RegularBubble : MonoBehaviour
    {
        private BubbleController m_bubbleCtl;

        private void Start()
        {
            m_bubbleCtl = GetComponent<BubbleController>();
            m_bubbleCtl.m_onBubbleColorChangedEvent += OnChangeColor;
            m_bubbleCtl.m_onPaintBubbleEvent += OnPaintBubble;
        }

        /// <summary>
        /// Repaints from bubble.m_bubbleColor rather than from the passed color. The graphic check
        /// comes first because OnPaintBubble writes to the graphic's renderer directly.
        /// </summary>
        private void OnChangeColor(BubbleEntity bubble, BubbleColor.Color newColor, bool withAnim)
        {
            var bubbleUI = bubble.m_bubbleGraphic;
            if (bubbleUI == null)
            {
                return;
            }
            
            OnPaintBubble(bubble);
        }

        private void OnPaintBubble(BubbleEntity bubble)
        {
            // Sprite
            var bubbleUI = bubble.m_bubbleGraphic;
            // Tinted bubbles show no colour sprite until the Tint attribute is removed.
            if (bubble.HasAttr(BubbleAttrFlagType.Tint))
            {
                bubbleUI.m_spriteRenderer_1.sprite = null;
                bubbleUI.m_spriteRenderer_1.enabled = false;
            }
            else
            {
                // The sprite is looked up again on every paint, so a changed m_bubbleColor is
                // picked up the next time the bubble is painted.
                Sprite sprite = this.FindObjectOfTypeInCache<GamePlayResource>()
                    .GetColorSprite(bubble.m_bubbleColor);
                bubbleUI.m_spriteRenderer_1.sprite = sprite;
                bubbleUI.m_spriteRenderer_1.enabled = true;
            }
        }
    }
}
