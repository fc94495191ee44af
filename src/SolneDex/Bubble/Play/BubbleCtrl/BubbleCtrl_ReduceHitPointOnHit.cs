/*
 * Lowers a bubble's hit count on each player bubble hit and repaints it at once, so the graphic
 * can follow the new count. At exactly zero the bubble is marked pending destroy and a coroutine
 * destroys it one frame later. Dead bubbles are ignored.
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
	public class BubbleCtrl_ReduceHitPointOnHit : MonoBehaviour {

		BubbleController m_bubbleCtl;

		void Start () {
			m_bubbleCtl = GetComponent<BubbleController>();
			m_bubbleCtl.m_onHitByPlayerBubbleEvent += OnHitByPlayerBubble;
		}

		void OnHitByPlayerBubble ( BubbleEntity bubble, BubbleEntity targetBubble ) {
			if(!bubble.m_isAlive)
			{
				return;
			}
			bubble.m_hitCount --;
			bubble.PaintBubble();
			if ( bubble.m_hitCount == 0 ) {
				bubble.m_isPendingDestroy = true;
				StartCoroutine(DestroyBubble(bubble));
			}
		}

		IEnumerator DestroyBubble ( BubbleEntity bubble ) {
			yield return null;
			bubble.DestroyBubble();
		}
	}
}
