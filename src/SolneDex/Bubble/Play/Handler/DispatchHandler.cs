/*
 * Chooses the bubble the other handlers process: the current player bubble comes first, otherwise
 * the next bubble is dequeued from the effect queue; nothing changes while a bubble is in progress
 * or the step is handled.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class DispatchHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble != null || m_gameContext.m_isHandled)
                return;
            if(!m_gameContext.m_isHandled && m_gameContext.m_curPlayerBubble != null)
            {
                m_gameContext.m_curProcessingEffectBubble = m_gameContext.m_curPlayerBubble;
                return;
            }
            if(m_gameContext.m_bubbleEffectQueue.Count == 0)
                return;

            m_gameContext.m_curProcessingEffectBubble = m_gameContext.m_bubbleEffectQueue.Dequeue();

        }
    }

}
