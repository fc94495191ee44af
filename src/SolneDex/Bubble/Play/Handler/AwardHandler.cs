/*
 * Reacts when the bubble being processed is an Award3Bubble: it raises the award event on the
 * shared game context, then marks the step handled so later handlers skip this bubble.
 */
using System;
using UnityEngine;
using Dest.Math;
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.Play.Handler
{
    public class AwardHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null || m_gameContext.m_isHandled)
                return;
            var awardBubble = m_gameContext.m_curProcessingEffectBubble;
            if(awardBubble.m_bubbleType != BubbleType.Type.Award3Bubble)
                return;
            Handle(awardBubble);
            m_gameContext.m_isHandled = true;
        }

        /// <summary>
        /// This overload only raises the event and leaves m_isHandled alone; the parameterless
        /// Handle sets it after this returns.
        /// </summary>
        public void Handle(BubbleEntity awardBubble)
        {
            m_gameContext.TriggerAwardBubbleEvent(awardBubble);
        }
    }
}
