/*
 * After a player's regular bubble finishes its effects, counts the punishment-marked bubbles among
 * those it affected and asks the game context to add three per marked bubble. A shield on the
 * player bubble is spent instead of any punishment.
 */
using SolneDex.Bubble.Play.Event;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class PunishmentHandler : GameHandler
    {
        private readonly int PUNISHMENT_RATIO = 3;

        public override void Handle()
        {
            // Runs only on a player move, once the effect queue is empty and the bubble being
            // processed is the player's own shot.
            if (!m_gameContext.m_isPlayerMove || m_gameContext.m_bubbleEffectQueue.Count != 0) return;
            if (m_gameContext.m_curProcessingEffectBubble != m_gameContext.m_curPlayerBubble) return;

            var playerBubble = m_gameContext.m_curProcessingEffectBubble;
            if (playerBubble != null)
            {
                if (playerBubble.m_bubbleType != BubbleType.Type.RegularBubble) return;
                if (playerBubble.m_effectedBubbleList == null || playerBubble.m_effectedBubbleList.Count == 0) return;

                Handle(playerBubble);
            }

            // Set when no player bubble remains or punishment was evaluated; the early returns
            // above leave it unset.
            m_gameContext.m_isHandled = true;
        }

        public void Handle(BubbleEntity playerBubble)
        {
            var hasShield = playerBubble.HasAttr(BubbleAttrFlagType.Shield);
            // A shield absorbs the whole punishment for this shot and is removed.
            if (hasShield)
            {
                playerBubble.RemoveShield(true);
                return;
            }

            var punishmentBubbleList = new List<BubbleEntity>();
            var effectedBubbleList = playerBubble.m_effectedBubbleList;
            foreach (var bubble in effectedBubbleList)
            {
                if (bubble.HasAttr(BubbleAttrFlagType.Punishment))
                {
                    punishmentBubbleList.Add(bubble);
                }
            }

            // For example 2 marked bubbles give 2 * 3 = 6; with none the trigger is skipped.
            var punishmentBubbleCount = punishmentBubbleList.Count * PUNISHMENT_RATIO;
            if (punishmentBubbleCount != 0)
            {
                m_gameContext.TriggerOnBubblePunishment(punishmentBubbleCount);
            }
        }

        private IEnumerator StartPunishmentBubble(int punishmentCount)
        {
            Vector2 shootDirection = Vector2.up;
            var bubbleShooterManager = this.FindObjectOfTypeInCache<BubbleShooterManager>();
            while (punishmentCount-- > 0)
            {
                var bubble = bubbleShooterManager.InstanceTopAmmoInQueue();
                if (bubble != null)
                {
                    bubble.Shoot(shootDirection, 20f);
                    bubbleShooterManager.UpdateQueueCountLabel();
                }
                else
                {
                    yield break;
                }
            }
        }
    }
}
