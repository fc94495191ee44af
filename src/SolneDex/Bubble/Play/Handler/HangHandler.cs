/*
 * Runs BubbleFinder's hang update when a hang check has been requested through the context's Hang
 * dirty flag, when a hang delay has finished, or when m_continueSearch is set, and puts it off
 * while a bubble is still being processed.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    /// <summary>
    /// Search Hang bubbles, bubbles on the top of board.
    /// </summary>
    public class HangHandler : GameHandler
    {
        private BubbleFinder m_bubbleFinder;
        public bool m_continueSearch;

        protected override void Start()
        {
            base.Start();
            m_bubbleFinder = BubbleFinder.Instance;
            m_continueSearch = false;
        }

        public override void Handle()
        {
            // m_continueSearch is a public switch that forces the check path even with no flag or
            // delay pending; Start resets it to false.
            if((m_gameContext.m_dirtyFlag & GameContext.DirtyFlag.Hang) == 0 &&
                m_gameContext.m_blockHangDelayTime == 0f && m_continueSearch == false)
            {
                return;
            }

            m_gameContext.m_dirtyFlag |= GameContext.DirtyFlag.Hang;
            // A delay of -1 holds the check with the flag kept set; a positive delay counts down
            // by frame time before the check can run.
            if(m_gameContext.m_blockHangDelayTime == -1f)
            {
                return;
            }
            if(m_gameContext.m_blockHangDelayTime > 0f)
            {
                m_gameContext.m_blockHangDelayTime -= Time.deltaTime;
                if(m_gameContext.m_blockHangDelayTime > 0f)
                {
                    return;
                }
                m_gameContext.m_blockHangDelayTime = 0f;
            }
            // The flag stays set while a bubble is being processed, so the check is retried on a
            // later call.
            if(m_gameContext.m_curProcessingEffectBubble != null)
            {
                return;
            }
            m_gameContext.m_dirtyFlag &= ~GameContext.DirtyFlag.Hang;
            m_bubbleFinder.UpdateHangBubble();
        }
    }

}
