/*
 * Counts down a bubble's hit count each time the sibling BubbleController reports a player bubble
 * hit. Dead bubbles are ignored. When the count reaches exactly zero, the bubble is marked pending
 * destroy and destroyed by a coroutine. Any other hit plays the absorb animation between the two
 * bubbles instead.
 */
using UnityEngine;
using System.Collections;
using SolneDex.Bubble.GameUI;
using UnityEngine.UI;
using SolneDex.Bubble.Play.Logic;
using Dest.Math;
using SolneDex.Bubble.Play.UI;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_AbsorbBubble : MonoBehaviour {

		BubbleController m_bubbleCtrl;

		void Start () {
			m_bubbleCtrl = GetComponent<BubbleController>();
			m_bubbleCtrl.m_onHitByPlayerBubbleEvent += OnHitByPlayerBubble;
		}

		void OnHitByPlayerBubble ( BubbleEntity bubble, BubbleEntity targetBubble ) {
			if(!bubble.m_isAlive)
			{
				return;
			}
			bubble.m_hitCount --;
			if ( bubble.m_hitCount == 0 ) {
				bubble.m_isPendingDestroy = true;
				StartCoroutine(DestroyBubble(bubble));
			}
			else
			{
				this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowAbsorbBubbleAnimation(bubble,targetBubble);
			}
		}

		IEnumerator DestroyBubble ( BubbleEntity bubble ) {
			// Destruction waits one frame so the rest of the current hit handling still sees the
			// bubble.
			yield return null;
			bubble.DestroyBubble();
		}
	}
}
