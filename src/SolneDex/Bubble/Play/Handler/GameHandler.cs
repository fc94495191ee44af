/*
 * Base for the per-step game handlers: Start caches the level, its shared GameContext and the
 * factory singletons, and subclasses override Handle to read and update that context.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    namespace Handler
    {
        public abstract class GameHandler : MonoBehaviour
        {
            protected GameLevel m_gamelevel;
            protected GameContext m_gameContext;
            protected GameFactory m_bubbleFactory;

            protected virtual void Start()
            {
                m_gamelevel = GameLevel.Instance;
                m_gameContext = m_gamelevel.m_gameContext;
                m_bubbleFactory = GameFactory.Instance;
            }

            public virtual void Handle()
            {

            }
        }
    }
}
