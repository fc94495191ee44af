/*
 * Picks either a native-ad pause panel or a plain pause panel, copies this popup's retry and quit
 * subscribers onto it, and passes animation events on. Awake hooks the end of the UIPopup's In
 * animation and the start of its Out animation. The handlers read the mode flag that UpdateWith
 * sets, so UpdateWith has to come before the popup animates in. Only the native-ad panel receives
 * animation calls, which it uses to show and hide its ad.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

using SolneDex.UI.InOut;
using SolneDex.UI;
using SolneDex.Bubble;
using SolneDex.Bubble.Audio;
using SolneDex.Advertisement;

namespace SolneDex.Bubble.GameUI
{
    public class UIPausedPopup : MonoBehaviour
    {
        [SerializeField]
        private UIPauseNativeAdsPopup m_pauseNativeAdsPanel;
        [SerializeField]
        private UIPauseNoneNativeAdsPopup m_pauseNoneNativeAdsPanel;
        private bool m_isNativeAdsMode = false;

        public event System.Action m_onButtonRetryClickEvent;
        public event System.Action m_onQuitClickEvent;

        private void Awake()
        {
            // Needs a UIPopup on the same GameObject, or the next lines throw.
            UIPopup popup = this.GetComponent<UIPopup>();
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionCompleteEvent.AddListener(OnInAnimationComplete);
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.Out).m_onAnimtionStartEvent.AddListener(OnOutStartAnimationComplete);
        }

        private void Start()
        {
        }

        #region api function
        public void UpdateWith(int levelName, bool isNativeAds)
        {
            if(isNativeAds)
            {
                // The panel's fields are replaced, not added to, with the subscribers present
                // right now; handlers added to this popup after this call never reach the panel,
                // and with no subscribers the panel gets null.
                m_pauseNativeAdsPanel.m_onButtonRetryClickEvent = m_onButtonRetryClickEvent;
                m_pauseNativeAdsPanel.m_onQuitClickEvent = m_onQuitClickEvent;
                m_pauseNativeAdsPanel.UpdateWith(levelName);
            }
            else
            {
                m_pauseNoneNativeAdsPanel.m_onButtonRetryClickEvent = m_onButtonRetryClickEvent;
                m_pauseNoneNativeAdsPanel.m_onQuitClickEvent = m_onQuitClickEvent;
                m_pauseNoneNativeAdsPanel.UpdateWith(levelName);
            }

            // Exactly one panel is active afterwards.
            m_pauseNativeAdsPanel.gameObject.SetActive(isNativeAds);
            m_pauseNoneNativeAdsPanel.gameObject.SetActive(!isNativeAds);
            // Read by both animation handlers to decide whether the native-ad panel should be
            // called.
            m_isNativeAdsMode = isNativeAds;
        }

        /// <summary>
        /// The events are cleared, so owners must subscribe again before the next UpdateWith.
        /// </summary>
        public void OnDisable()
        {
            m_onButtonRetryClickEvent = null;
            m_onQuitClickEvent = null;
        }
        #endregion

        #region ui anim
        private void OnOutStartAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            // The plain panel has no ad to hide, so only native mode passes this on.
            if(m_isNativeAdsMode)
            {
                m_pauseNativeAdsPanel.OnOutStartAnimationComplete(animSet, instant);
            }
        }

        private void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            // The ad is shown only after the In animation finishes, so it appears over a panel
            // that is in place.
            if(m_isNativeAdsMode)
            {
                m_pauseNativeAdsPanel.OnInAnimationComplete(animSet, instant);
            }
        }
        #endregion
    }
}
