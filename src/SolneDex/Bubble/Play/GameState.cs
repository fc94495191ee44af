/*
 * Keeps the play scene's state and the game's result; changing the state raises nothing, while
 * changing the result raises m_resultTypeChangedEvent with the old and new values.
 */
using System;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The play scene's state (initialising, running) and the game's result.
    /// </summary>
    public class GameState : MonoBehaviour
    {
        public enum State
        {
            Initialize,
            Running,
        }

        public State m_state { get; private set; }

        public GameResultType m_resultType { get; private set; }

        /// <summary>(old result, new result)</summary>
        public event Action<GameResultType, GameResultType> m_resultTypeChangedEvent;

        public bool m_gameIsLoadedSuccessful { get; set; }

        public bool m_isPlayingState
        {
            // True only after ChangeState(Running); a new component starts in Initialize, the
            // enum's first value.
            get { return m_state == State.Running; }
        }

        public void ChangeState(State state)
        {
            m_state = state;
        }

        public void ChangeResultType(GameResultType resultType)
        {
            GameResultType old = m_resultType;
            m_resultType = resultType;
            // Setting the same result again changes nothing and raises no event.
            if (old != resultType && m_resultTypeChangedEvent != null)
            {
                m_resultTypeChangedEvent(old, resultType);
            }
        }
    }
}
