/*
 * Enables each bubble's Animator at a set speed when the BubbleController asks for the idle
 * animation, and disables it when asked to stop.
 */
using UnityEngine;
using SolneDex.Bubble.GameUI;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_Animation_Animator : MonoBehaviour {
		BubbleController m_bubbleCtrl;
		/// <summary>
		/// Written to the Animator on every play, so inspector changes apply from the next play on.
		/// </summary>
		public float m_speed = 1.0f;
		
		void Start () {
			m_bubbleCtrl = GetComponent<BubbleController>();
			m_bubbleCtrl.m_ctlPlayIdleAnimationEvent += PlayIdleAnimation;
			m_bubbleCtrl.m_ctlStopIdleAnimationEvent += StopIdleAnimation;
		}

		void PlayIdleAnimation ( BubbleEntity bubble ) {
			bubble.m_bubbleGraphic.m_animator.speed = m_speed;
			bubble.m_bubbleGraphic.m_animator.enabled = true;
		}

		void StopIdleAnimation ( BubbleEntity bubble ) {
			bubble.m_bubbleGraphic.m_animator.enabled = false;

		}
	}
}
