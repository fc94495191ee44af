/*
 * Handles a LavaBubble that is this step's player shot. It asks BubbleFinder for up to three
 * bubbles that can become lava, starting from the bubble the shot's ammo hit, finishes the attach,
 * stores the list on the lava bubble and raises the lava event on the context.
 */
using System;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class LavaHandler : GameHandler
    {
        private BubbleFinder m_bubbleFinder;

        protected override void Start()
        {
            base.Start();
            m_bubbleFinder = BubbleFinder.Instance;
        }

        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null || m_gameContext.m_isHandled)
                return;
            var bubbleToHandle = m_gameContext.m_curProcessingEffectBubble;
            if(bubbleToHandle.m_bubbleType != BubbleType.Type.LavaBubble)
                return;
            // A lava bubble taken from the effect queue is ignored here; it acts only as the
            // player's own shot.
            if(bubbleToHandle != m_gameContext.m_curPlayerBubble)
                return;

            Handle(bubbleToHandle);
            m_gameContext.m_isHandled = true;
        }

        public void Handle(BubbleEntity lavaBubble)
        {
            var hitBubble = lavaBubble.m_fromBubbleAmmo.m_bubbleGraphic.m_movement.m_hitBubble;

            var foundList = ListPool<BubbleEntity>.Get();
            m_bubbleFinder.FindBubbleCanbeLava(lavaBubble, hitBubble, foundList, maxCount: 3, requireActive: false);

            if(lavaBubble.m_isAttachingPlayerBubble)
            {
                lavaBubble.OnPlayerBubbleAttachFinish();
            }

            // The pooled list is handed over to the bubble rather than released here, so it stays
            // in use while m_effectedBubbleList refers to it.
            lavaBubble.m_effectedBubbleList = foundList;
            m_gameContext.TriggerLavaBubbleEvent(lavaBubble, foundList);
        }
    }
}
