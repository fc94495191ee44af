/*
 * Spins the first sprite of color-remover bubbles when the BubbleController raises its play and
 * stop idle-animation events. Null bubbles, bubbles without a graphic and other bubble types are
 * ignored. The first play adds a SpinAnim to the sprite's object, and later plays call play on
 * that existing component. Stop only acts once the component exists.
 */
using UnityEngine;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_AnimalOnCreated : MonoBehaviour {
		
		BubbleController m_bubbleCtrl;

		void Start () {
			m_bubbleCtrl = GetComponent<BubbleController>();
			m_bubbleCtrl.m_ctlPlayIdleAnimationEvent += OnIdleAnimPlay;
			m_bubbleCtrl.m_ctlStopIdleAnimationEvent += OnIdleAnimStopPlay;
		}

		void OnIdleAnimPlay(BubbleEntity bubble)
		{
			if (bubble == null
			    || bubble.m_bubbleGraphic == null
			    || bubble.m_bubbleType != BubbleType.Type.ColorRemoverBubble)
			{
				return;
			}
			SpinAnim spinAnim = bubble.m_bubbleGraphic.m_spriteRenderer_1.gameObject.GetComponent<SpinAnim>();
			if( spinAnim == null)
			{
				// On the first play the component is only added; play is not called on it here.
				bubble.m_bubbleGraphic.m_spriteRenderer_1.gameObject.AddComponent<SpinAnim>();
			}
			else
			{
				spinAnim.play();
			}
		}

		void OnIdleAnimStopPlay(BubbleEntity bubble)
		{
			if (bubble == null
			    || bubble.m_bubbleGraphic == null
			    || bubble.m_bubbleType != BubbleType.Type.ColorRemoverBubble)
			{
				return;
			}
			SpinAnim spinAnim = bubble.m_bubbleGraphic.m_spriteRenderer_1.gameObject.GetComponent<SpinAnim>();
			if( spinAnim != null)
			{
				spinAnim.stop();
			}
		}
	}
}
