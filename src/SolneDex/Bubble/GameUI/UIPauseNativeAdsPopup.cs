/*
 * Pause panel that shows the level number, turns its quit and retry buttons into callbacks, and
 * places a native ad over its AdContainer child. The owning popup calls OnInAnimationComplete to
 * show the ad and OnOutStartAnimationComplete to hide it. As a result, the ad appears only once
 * the panel has finished animating in, and it is removed as soon as the panel starts to leave. The
 * callbacks are public fields that the owner assigns before showing the panel, and they are
 * cleared on disable.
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
    public class UIPauseNativeAdsPopup : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_levelNameText;
        [SerializeField]
        private UIButton m_UIButton;
        [SerializeField]
        private UIButton m_buttonRetry;
        [SerializeField]
        private Camera m_uiCamera;

        /// <summary>
        /// Set by the owning popup; left null, a click on the matching button does nothing.
        /// </summary>
        public System.Action m_onButtonRetryClickEvent;
        public System.Action m_onQuitClickEvent;

        private void Start()
        {
            // m_UIButton is the quit button; both listeners are added once, in Start.
            m_UIButton.m_onClickEvent.AddListener(OnQuitClick);
            m_buttonRetry.m_onClickEvent.AddListener(OnReplayClick);
        }

        private void OnQuitClick()
        {
            if(m_onQuitClickEvent != null)
            {
                m_onQuitClickEvent();
            }
        }

        private void OnReplayClick()
        {
            if(m_onButtonRetryClickEvent != null)
            {
                m_onButtonRetryClickEvent();
            }
        }

        /// <summary>
        /// Both callbacks are cleared, so the owner must assign them again before the panel is
        /// shown next.
        /// </summary>
        public void OnDisable()
        {
            m_onButtonRetryClickEvent = null;
            m_onQuitClickEvent = null;
        }

        private void HideAdsUI()
        {
            AdvertisementManager manager = AdvertisementManager.Instance;

            // Hiding is skipped when there is no AdvertisementManager instance.
            if (manager == null)
                return;

            manager.NativeAdHide();
        }

        #region api function
        public void UpdateWith(int levelName)
        {
            // update seting value
            m_levelNameText.text = "LEVEL " + levelName.ToString();
        }
        #endregion

        public void OnOutStartAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            HideAdsUI();
        }
        public void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            ShowNativeUI();
        }

        private void ShowNativeUI()
        {
            // Looks for an AdContainer among the children; if none is found, calling GetComponent
            // on the null result throws.
            RectTransform adsTransform = this.GetComponentInChildren<AdContainer>().GetComponent<RectTransform>();

            Rect adsRect;
            // AdLayoutHelper fills adsRect from the container's transform, and the ad is placed
            // using that rect.
            AdLayoutHelper.Layout(adsTransform, 1.47f, 150f, 5f, out adsRect);

            AdvertisementManager.NgsType ngsType = AdvertisementManager.NgsType.PAUSE;
            // Width, height and the minimum corner are cut to int, so a width of 300.7 is passed
            // as 300; unlike HideAdsUI, there is no null check on the manager here.
            AdvertisementManager.Instance.NativeAdShow(ngsType, 
                (int)adsRect.size.x, 
                (int)adsRect.size.y, 
                (int)adsRect.xMin, (int)adsRect.yMin);
        }
    }
}
