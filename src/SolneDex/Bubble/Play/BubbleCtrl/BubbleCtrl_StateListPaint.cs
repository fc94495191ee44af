/*
 * Picks the bubble's sprite from an ordered list according to its remaining hit count.
 */
#region

using UnityEngine;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_StateListPaint : MonoBehaviour
    {
        public Sprite[] m_states;
        private BubbleController m_bubbleCtl;

        private void Start()
        {
            m_bubbleCtl = GetComponent<BubbleController>();
            m_bubbleCtl.m_onPaintBubbleEvent += OnPaintBubble;
        }

        private void OnPaintBubble(BubbleEntity bubble)
        {
            BubbleGraphic bubbleGraphic = bubble.m_bubbleGraphic;

            bubbleGraphic.m_spriteRenderer_1.enabled = true;
            // The index is clamped into 1..Length and then shifted to zero-based. With 4 states,
            // hit count 3 shows m_states[2], while 0 or below shows m_states[0] and 9 shows
            // m_states[3].
            int spriteIndex = Mathf.Clamp(bubble.m_hitCount, 1, m_states.Length);
            bubbleGraphic.m_spriteRenderer_1.sprite = m_states[spriteIndex - 1];
        }
    }
}
