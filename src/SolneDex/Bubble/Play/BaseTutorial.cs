/*
 * Base for tutorials: ShowTutorial marks the tutorial running and activates its GameObject, and
 * StopTutorial clears the flag and raises m_onCompleteEvent.
 */
using System;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public abstract class BaseTutorial : MonoBehaviour
    {
        public int m_levelIndex;

        public event Action m_onCompleteEvent;

        public bool m_running { get; protected set; }

        public abstract TutorialType Type { get; }

        public virtual void Initialize()
        {
            // Drops every completion subscriber, so listeners must subscribe after Initialize.
            m_onCompleteEvent = null; m_running = false;
        }

        public virtual bool HasBeenShown()
        {
            // Subclasses may override this; the default reports not shown.
            return false;
        }

        public virtual void ShowTutorial()
        {
            m_running = true;
            gameObject.SetActive(true);
        }

        public virtual void StopTutorial()
        {
            m_running = false;

            if (m_onCompleteEvent != null)
            {
                m_onCompleteEvent();
            }
        }
    }
}
