/*
 * Ends a processing step by clearing the player-move flag, the handled flag, and the current
 * player and processed bubbles, and logs an error if a processed bubble was never handled; setting
 * m_skipResetInNextFrame delays this reset by one call.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class LastGameHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_skipResetInNextFrame)
            {
                m_gameContext.m_skipResetInNextFrame = false;
                return;
            }

            m_gameContext.m_isPlayerMove = false;

            if(m_gameContext.m_curProcessingEffectBubble != null && !m_gameContext.m_isHandled)
            {
                Debug.LogError("Cannot handle " + m_gameContext.m_curProcessingEffectBubble.m_bubbleType);
            }
            m_gameContext.m_isHandled = false;

            m_gameContext.m_curProcessingEffectBubble = null;
            m_gameContext.m_curPlayerBubble = null;
        }
    }
}
