/*
 * Picks either a native-ad lose panel or a plain lose panel, hands it this popup's retry
 * subscribers, and passes the popup's animation events on to it. Awake hooks the UIPopup on the
 * same object: the end of its In animation and the start of its Out animation. Those handlers read
 * the mode flag that UpdateWith sets, so UpdateWith must run before the popup animates in.
 * OnDisable drops this popup's retry subscribers, but the panels keep whatever they were given.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using SolneDex.UI.InOut;
using SolneDex.UI;
using SolneDex.Bubble;
using SolneDex.Bubble.Audio;
using SolneDex.Advertisement;

namespace SolneDex.Bubble.GameUI
{
    public class UILosePopup : MonoBehaviour
    {
        [SerializeField]
        private UILoseNativeAdsPanel m_loseNativeAdsPanel;
        [SerializeField]
        private UILoseNoneNativeAdsPanel m_loseNoneNativeAdsPanel;
        private bool m_isNativeAdsMode = false;

        public event System.Action m_onButtonRetryClickEvent;

        private void Awake()
        {
            // Needs a UIPopup on the same GameObject; without one GetComponent returns null and
            // the next line throws.
            UIPopup popup = this.GetComponent<UIPopup>();
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionCompleteEvent.AddListener(OnInAnimationComplete);
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.Out).m_onAnimtionStartEvent.AddListener(OnOutStartAnimationComplete);
        }

        private void Start()
        {
        }

        #region api
        public void UpdateWith(bool isNativeAds, int levelName, int coinReward)
        {
            if(isNativeAds)
            {
                // Adds the subscribers this popup has at this moment to the panel's event;
                // handlers added to this popup later are not forwarded, and if there are none this
                // adds nothing.
                m_loseNativeAdsPanel.m_onButtonRetryClickEvent += m_onButtonRetryClickEvent;
                m_loseNativeAdsPanel.UpdateWith(levelName, coinReward);
            }
            else
            {
                m_loseNoneNativeAdsPanel.m_onButtonRetryClickEvent += m_onButtonRetryClickEvent;
                m_loseNoneNativeAdsPanel.UpdateWith(levelName, coinReward);
            }

            // After these two lines exactly one of the two panels is active.
            m_loseNativeAdsPanel.gameObject.SetActive(isNativeAds);
            m_loseNoneNativeAdsPanel.gameObject.SetActive(!isNativeAds);
            // Stored for the animation handlers below, which route to the panel picked here.
            m_isNativeAdsMode = isNativeAds;

            // sound
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Game_Lose);
        }
        /// <summary>
        /// Clearing here means callers must subscribe again each time before the popup is next
        /// updated.
        /// </summary>
        public void OnDisable()
        {
            m_onButtonRetryClickEvent = null;
        }
        #endregion

        #region ui anim
        private void OnOutStartAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            // Only the native-ad panel is told the Out animation has started; the plain panel gets
            // no call.
            if(m_isNativeAdsMode)
            {
                m_loseNativeAdsPanel.OnOutStartAnimationComplete(animSet, instant);
            }
        }

        private void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            // The end of the In animation goes to whichever panel UpdateWith made active.
            if(m_isNativeAdsMode)
            {
                m_loseNativeAdsPanel.OnInAnimationComplete(animSet, instant);
            }
            else
            {
                m_loseNoneNativeAdsPanel.OnInAnimationComplete(animSet, instant);
            }
        }
        #endregion
    }
}
