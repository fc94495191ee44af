/*
 * Counts consecutive combos, derives super mode from them and reports changes through GameEvent.
 * AddCombo raises the count; from the third combo on, each call enters or stays in super mode and
 * raises m_superModeCount, which starts again at 1 on entry. ResetCombo sets everything back to
 * zero and reports leaving super mode only if it was on. The position of the last attached player
 * bubble is kept so the combo effect can be shown there.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    //bubble combo tracker
    public class ComboTracker : MonoBehaviour
    {
        public static ComboTracker Instance { get { return CachedMonoBehavior<ComboTracker>.Instance; } }
        public bool m_showComboEffect;
        public int m_comboCount { get; private set; }
        public bool m_isSuperMode { get; private set; }
        public int m_superModeCount { get; protected set; }

        private Vector3 m_lastPos;

        void Start()
        {
            GameEvent.m_onPlayerBubbleAttachedEvent += OnPlayerBubbleAttachedEvent;
        }

        void OnDestroy()
        {
            GameEvent.m_onPlayerBubbleAttachedEvent -= OnPlayerBubbleAttachedEvent;
        }

        private void OnPlayerBubbleAttachedEvent(BubbleEntity newBubble)
        {
            // Updated on every player bubble attachment, so SetCombo shows its effect at the most
            // recent bubble's root position.
            m_lastPos = newBubble.GetRootTransform().position;
        }

        public void AddCombo()
        {
            SetCombo(++m_comboCount);

            // Example: combos 1 and 2 do nothing here; combo 3 raises OnSuperModeChanged(true,
            // false, 1) and combo 4 raises OnSuperModeChanged(true, true, 2).
            if (m_comboCount >= 3)
            {
                bool preMode = m_isSuperMode;
                if (preMode == false)
                {
                    m_superModeCount = 0;                    
                }
                m_superModeCount++;
                m_isSuperMode = true;
                GameEvent.OnSuperModeChanged(m_isSuperMode, preMode, m_superModeCount);
            }
        }

        public void ResetCombo()
        {
            SetCombo(0);

            // The super mode count is cleared even when super mode was already off; the change
            // event is raised only on an actual exit.
            m_superModeCount = 0;
            if (m_isSuperMode)
            {
                m_isSuperMode = false;
                GameEvent.OnSuperModeChanged(false, true, 0);
            }
        }

        private void SetCombo(int newCombo)
        {
            int oldValue = m_comboCount;
            m_comboCount = newCombo;

            GameEvent.OnComboChanged(oldValue, m_comboCount);

            // The effect shows only from combo 3 on, and only if m_showComboEffect is set; a reset
            // to 0 never shows it.
            if (m_showComboEffect && m_comboCount >= 3)
            {
                this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowComboEffect(m_lastPos, newCombo);
            }
        }

        /// <summary>
        /// Clears the state without raising any GameEvent, unlike ResetCombo.
        /// </summary>
        public void Init()
        {
            m_comboCount = 0;
            m_superModeCount = 0;
            m_isSuperMode = false;
        }
    }
}
