/*
 * Drives a gift box's Spine animations and its click button. Callers set the opening state with
 * PlayInitAnim, which picks an animation from the locked and first-unlock flags, enables the
 * button only for the looping idle state, and hides the box while a no-ads object is shown in its
 * place. OnAnimationComplete then moves one-shot animations on to their looping follow-ups.
 * PlayOpenAnim plays the opening animation and hides the box when it ends. Clicks are forwarded to
 * whoever assigned m_onGiftboxClickedEvent.
 */
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UIGiftboxAnimControler : MonoBehaviour
    {
        /// <summary>
        /// Spine UI skeleton whose track 0 carries every animation this component plays.
        /// </summary>
        public SkeletonGraphic m_animation;

        [SpineAnimation]
        public string m_idleAnimationName;
        [SpineAnimation]
        public string m_luckedAnimationName;
        [SpineAnimation]
        public string m_entryLuckAnimationName;
        [SpineAnimation]
        public string m_startUnLuckAnimationName;
        [SpineAnimation]
        public string m_startOpenAnimationName;

        [SerializeField]
        GameObject m_noAds;

        /// <summary>
        /// Raised on each button click; if it is null, the click does nothing.
        /// </summary>
        public Action m_onGiftboxClickedEvent;

        [SerializeField]
        Button m_giftboxBtn;
    
        /// <summary>
        /// Wires the click only when a button is assigned, so a box without one still animates.
        /// </summary>
        private void Start()
        {
            if (m_giftboxBtn != null)
            {
                m_giftboxBtn.onClick.AddListener(OnButtonGiftboxClick);
            }
        }

        void OnButtonGiftboxClick()
        {
            if (m_onGiftboxClickedEvent != null)
            {
                m_onGiftboxClickedEvent();
            }
        }

        /// <summary>
        /// The button starts non-interactable and only the already-unlocked, non-first case
        /// re-enables it straight away. Locked: entry animation, box inactive, no-ads object shown.
        /// First unlock: unlock animation, still non-interactable until it completes. Otherwise:
        /// looping idle.
        /// </summary>
        public void PlayInitAnim(bool isLocked, bool isFirstUnlock)
        {
            string animationName = m_entryLuckAnimationName;
            bool isLooping = false;
            
            if (m_giftboxBtn != null)
            {
                m_giftboxBtn.interactable = false;
            }
            
            bool isActive = true;

            if (!isLocked)
            {
                if (isFirstUnlock)
                {
                    animationName = m_startUnLuckAnimationName;
                }
                else
                {
                    animationName = m_idleAnimationName;
                    isLooping = true;
                    if (m_giftboxBtn != null)
                    {
                        m_giftboxBtn.interactable = true;
                    }
                }
            }
            else
            {
                isActive = false;
            }

            if (m_noAds != null)
            {
                m_noAds.SetActive(!isActive);
            }
            gameObject.SetActive(isActive);
            // Each call adds OnAnimationComplete as a completion handler on the newly set entry.
            m_animation.AnimationState.SetAnimation(0, animationName, isLooping).Complete += OnAnimationComplete;
        }

        /// <summary>
        /// On completion the optional callback runs first, then the box deactivates itself.
        /// </summary>
        public void PlayOpenAnim(Action onCompleted = null)
        {
            m_animation.AnimationState.SetAnimation(0, m_startOpenAnimationName, false).Complete += (state, trackIndex, loopCount) =>
            {
                if (onCompleted != null)
                {
                    onCompleted();
                }

                gameObject.SetActive(false);
            };
        }

        /// <summary>
        /// Reads the finished animation's name from the track that completed. The entry animation
        /// is followed by the looping locked one, and the unlock animation by looping idle plus an
        /// enabled button. In every case the box is reactivated at the end, which reverses the
        /// deactivation done for the locked case.
        /// </summary>
        private void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            var nameAnimation = state.GetCurrent(trackIndex).Animation.Name;
            if (nameAnimation == m_entryLuckAnimationName)
            {
                m_animation.AnimationState.SetAnimation(0, m_luckedAnimationName, true);
            }
            else if (nameAnimation == m_startUnLuckAnimationName)
            {
                m_animation.AnimationState.SetAnimation(0, m_idleAnimationName, true);
                if (m_giftboxBtn != null)
                {
                    m_giftboxBtn.interactable = true;
                }
             
            }
            gameObject.SetActive(true);
        }
    }
}
