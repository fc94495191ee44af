/*
 * Pause panel without ads: shows the level number and turns its quit and retry button clicks into
 * callbacks assigned by the owning popup, clearing both callbacks on disable.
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
    public class UIPauseNoneNativeAdsPopup : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_levelNameText;
        [SerializeField]
        private UIButton m_UIButton;
        [SerializeField]
        private UIButton m_buttonRetry;

        /// <summary>
        /// Public fields that the owner overwrites; when a field is null, its button does nothing.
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
        /// Clearing both callbacks means the owner must assign them again before each showing.
        /// </summary>
        public void OnDisable()
        {
            m_onButtonRetryClickEvent = null;
            m_onQuitClickEvent = null;

            AdvertisementManager manager = AdvertisementManager.Instance;

            if (!Player.HasInstance)
                return;

            bool noAdMode = Player.Instance.IsNoAdMode();
        }

        #region api function
        public void UpdateWith(int levelName)
        {
            // update seting value
            m_levelNameText.text = "LEVEL " + levelName.ToString();
        }
        #endregion
    }
}
