/*
 * Handles player bubble hits on a dragon-shield bubble. When the colors differ, the bubble changes
 * to a random color taken from the shooter manager's possible colors. When the colors match, the
 * hit count is cleared and the bubble is queued for its effect. The dragon is also detached from
 * the shield graphic and passed to its controller's forced-destroy handler.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneDex.Bubble.GameUI;
using UnityEngine.UI;
using System;
using SolneDex.Bubble.Play.Logic;
using Dest.Math;
using SolneDex.Bubble.Play.UI;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
	public class BubbleCtrl_DragonHit : MonoBehaviour {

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
			var graphic = bubble.m_bubbleGraphic;
			if( graphic == null) { return; }
			var shieldGraphic = graphic as BubbleGraphic_DragonShield;
			if( shieldGraphic.m_dragon == null) { return; } // 保险

			if ( bubble.m_bubbleColor != targetBubble.m_bubbleColor ) {
				List<BubbleColor.Color> colors = ListPool< BubbleColor.Color >.Get();
				this.FindObjectOfTypeInCache<BubbleShooterManager>().GetPossibleColor(colors);

				// Random.Range with int bounds excludes the upper bound, so three colors give
				// index 0, 1 or 2. The pick can repeat the current color if that color is among
				// the possible ones.
				bubble.ChangeColor(colors[UnityEngine.Random.Range(0, colors.Count)], true);
			} else {				
				// Set straight to zero, so a matching color ends the bubble whatever hits remain.
				bubble.m_hitCount = 0;
				bubble.m_isPendingDestroy = true;
				bubble.m_effectTriggerSourceType = BubbleEffectTriggerSourceType.HitByShootingBubble;
				m_bubbleCtrl.m_gameLevel.m_gameContext.m_bubbleEffectQueue.Enqueue(bubble);

				// This clears the graphic's dragon reference but leaves the shield sprite showing.
				var dragon = shieldGraphic.RemoveDragonAndKeepUI();
				dragon.m_dragonController.OnShieldForceDestroy(bubble);
			}
		}
	}
}
