/*
 * Paints a bubble with one fixed sprite and can add one particle effect as a child of the bubble's
 * graphic.
 */
#region

using UnityEngine;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    /// <summary>
    /// Unity refuses a second copy of this component on the same GameObject.
    /// </summary>
    [DisallowMultipleComponent]
    public class BubbleCtrl_SimplePaint : MonoBehaviour
    {
        [SerializeField] private Sprite m_sprite;

        [SerializeField] private ParticleEntity m_particlePrefab;
        private BubbleController m_bubbleCtl;

        private void Start()
        {
            m_bubbleCtl = GetComponent<BubbleController>();
            m_bubbleCtl.m_onPaintBubbleEvent += OnPaintBubble;
        }

        private void OnPaintBubble(BubbleEntity bubble)
        {
            BubbleGraphic bubbleGraphic = bubble.m_bubbleGraphic;
            // The renderer is re-enabled on each paint, so a renderer disabled elsewhere becomes
            // visible again.
            bubbleGraphic.m_spriteRenderer_1.enabled = true;
            bubbleGraphic.m_spriteRenderer_1.sprite = m_sprite;

            if (m_particlePrefab != null)
            {
                // A particle is spawned only when the graphic has none, so repeated paints reuse
                // the first one.
                if (bubbleGraphic.m_particleEntity == null)
                {
                    ParticleEntity particleEntity = m_particlePrefab.SpawnEntity<ParticleEntity>();
                    bubbleGraphic.m_particleEntity = particleEntity;

                    // Parenting without keeping world position makes the local position relative
                    // to the graphic: centred, with a small z offset of -0.002. SetAsLastSibling
                    // moves it to the end of the graphic's children.
                    particleEntity.m_cachedTr.SetParent(bubbleGraphic.m_cachedTr, false);
                    particleEntity.m_cachedTr.localPosition = new Vector3(0, 0, -0.002f);
                    particleEntity.m_cachedTr.SetAsLastSibling();
                }
            }
        }
    }
}
