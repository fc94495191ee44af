/*
 * Lets a color-remover bubble be worn down only by hits whose targetBubble is a regular bubble.
 * Each such hit lowers the hit count. At exactly zero the bubble is marked pending destroy, and
 * targetBubble's color is stored on it. The bubble is then queued in the game context's effect
 * queue with the shooting-bubble trigger source.
 */
using UnityEngine;
using SolneDex.Bubble.GameUI;
using UnityEngine.UI;
using System;
using SolneDex.Bubble.Play.Logic;
using Dest.Math;
using SolneDex.Bubble.Play.UI;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_ColorRemoverOnHit : MonoBehaviour {

		BubbleController m_bubbleCtrl;

		void Start () {
			m_bubbleCtrl = GetComponent<BubbleController>();
			m_bubbleCtrl.m_onHitByPlayerBubbleEvent += OnHitByPlayerBubble;
		}

		void OnHitByPlayerBubble ( BubbleEntity bubble, BubbleEntity targetBubble ) {
			if(!bubble.m_isAlive )
			{
				return;
			}
			// Other targetBubble types return before the count changes, so they cost no hit.
			if(targetBubble.m_bubbleType != BubbleType.Type.RegularBubble)
			{
				return; //此版本目前只能消除普通泡泡
			}
			bubble.m_hitCount--;
			if ( bubble.m_hitCount == 0 ) {
				bubble.m_isPendingDestroy = true;
				bubble.m_starTargetBubbleColor = targetBubble.m_bubbleColor;
				bubble.m_effectTriggerSourceType = BubbleEffectTriggerSourceType.HitByShootingBubble;
				m_bubbleCtrl.m_gameLevel.m_gameContext.m_bubbleEffectQueue.Enqueue(bubble);
			}
		}
	}
}
