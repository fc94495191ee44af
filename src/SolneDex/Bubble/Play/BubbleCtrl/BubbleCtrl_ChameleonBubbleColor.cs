/*
 * Keeps a bubble's first sprite matching its color. On color-change and paint events it takes the
 * color's sprite from GamePlayResource.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_ChameleonBubbleColor : MonoBehaviour {
		BubbleController m_bubbleCtl;

		void Start () {
			m_bubbleCtl = GetComponent<BubbleController>();

			m_bubbleCtl.m_onBubbleColorChangedEvent += OnChangeColor;
			m_bubbleCtl.m_onPaintBubbleEvent += OnPaintBubble;
		}

		void OnChangeColor ( BubbleEntity bubble, BubbleColor.Color newColor, bool withAnim ) {
			var graphic = bubble.m_bubbleGraphic;
			// Color changes skip bubbles without a graphic; the paint handler has no such check.
			if ( graphic == null) {
				return;
			}
			var sprite = this.FindObjectOfTypeInCache<GamePlayResource>().GetColorSprite(newColor);
			graphic.m_spriteRenderer_1.sprite = sprite;
		}

		void OnPaintBubble ( BubbleEntity bubble ) {
			var graphic = bubble.m_bubbleGraphic;
			var sprite = this.FindObjectOfTypeInCache<GamePlayResource>().GetColorSprite(bubble.m_bubbleColor);
			graphic.m_spriteRenderer_1.sprite = sprite;
			// Painting also re-enables the renderer, which a color change leaves as it is.
			graphic.m_spriteRenderer_1.enabled = true;
		}
	}
}
