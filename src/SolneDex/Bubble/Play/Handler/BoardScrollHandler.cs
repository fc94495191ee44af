/*
 * Starts a board scroll through LevelScroll once a scroll has been requested on the game context
 * and any scroll delay has run out; in wheel mode it does nothing.
 */
using SolneDex.Bubble.Play;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class BoardScrollHandler : GameHandler
    {
        private LevelScroll     m_levelScroll;
        private GameMode        m_gameMode;

        protected override void Start()
        {
            base.Start();
            m_levelScroll = LevelScroll.Instance;
        }

        public override void Handle()
        {
            if(!m_gameMode)
            {
                m_gameMode = GameMode.Instance;
            }
            // Because && binds tighter than ||, this exits in wheel mode, or when no scroll is
            // flagged and no delay is pending.
            if(m_gameMode.m_modeType == GameModeType.WHEEL || (m_gameContext.m_dirtyFlag & GameContext.DirtyFlag.Scroll) == 0 && m_gameContext.m_blockScrollDelayTime == 0f)
            {
                return;
            }
            // Setting the flag again keeps the request alive across frames while a delay counts
            // down, so a delay set without the flag still leads to a scroll.
            m_gameContext.m_dirtyFlag |= GameContext.DirtyFlag.Scroll;
            // A delay of -1 holds the scroll with the flag kept set until the delay is changed
            // elsewhere.
            if(m_gameContext.m_blockScrollDelayTime == -1f)
            {
                return;
            }
            if(m_gameContext.m_blockScrollDelayTime > 0f)
            {
                // The delay counts down by frame time; for example 0.5 at 60 fps lasts about 30
                // calls, then it is clamped to 0 so the first check sees no pending delay.
                m_gameContext.m_blockScrollDelayTime -= Time.deltaTime;
                if(m_gameContext.m_blockScrollDelayTime > 0f)
                {
                    return;
                }
                m_gameContext.m_blockScrollDelayTime = 0f;
            }
            m_gameContext.m_dirtyFlag &= ~GameContext.DirtyFlag.Scroll;
            m_levelScroll.StartScroll();
        }
    }
}
