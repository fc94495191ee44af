/*
 * Lose panel that shows the level number, the level's last score and the coin reward, and raises
 * m_onButtonRetryClickEvent on retry, clearing that handler on every disable.
 * OnInAnimationComplete lays out the child AdContainer and shows a FAIL-type native ad in its
 * rectangle; OnOutStartAnimationComplete hides the native ad when an advertisement manager exists.
 */
using System;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Level;
using SolneDex.UI.InOut;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI {
    public class UILoseNativeAdsPanel : MonoBehaviour {
        [SerializeField]
        private Button m_buttonRetry;

        [SerializeField]
        private Button m_buttonMenu;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_levelNameText;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_scoreText;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_coinRewardText;

        [SerializeField]
        private Camera m_uiCamera;

        public Action m_onButtonRetryClickEvent;

        void Awake()
        {

        }

        void Start() {
            m_buttonRetry.onClick.AddListener(OnButtonRetryClick);
        }

        public void UpdateWith(int levelName, int coinReward) {
            // Only the level text is optional; the score and coin texts must be assigned.
            if (m_levelNameText != null) {
                m_levelNameText.text = string.Format("LEVEL {0}", levelName);
            }

            var levelManager = LevelManager.Instance;
            var levelStatus = levelManager.GetLevelStatus(levelName);
            m_scoreText.text = levelStatus.m_lastScore.ToString();
            m_coinRewardText.text = coinReward.ToString();
        }

        void OnButtonRetryClick()
        {
            if (m_onButtonRetryClickEvent != null)
            {
                m_onButtonRetryClickEvent();
            }
        }

        public void OnDisable()
        {
            // Owners must subscribe again after each disable.
            m_onButtonRetryClickEvent = null;
        }

        public void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            ShowNativeUI();
        }

        public void OnOutStartAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            HideAdsUI();
        }

        void HideAdsUI()
        {
            var adsMgr = Advertisement.AdvertisementManager.Instance;
            if (adsMgr == null)
            {
                // Hide is skipped when there is no manager instance.
                return;
            }
            adsMgr.NativeAdHide();
        }
        
        void ShowNativeUI()
        {
            // GetComponentInChildren also checks this object; without any AdContainer the next
            // line throws.
            var container = this.GetComponentInChildren<AdContainer>();
            var containerTransform = container.GetComponent<RectTransform>();
            Rect sourceRect;
            // Layout writes sourceRect from the container; its size and its xMin and yMin are
            // truncated to ints for the native ad call.
            AdLayoutHelper.Layout(containerTransform, 1.47f, 150, 5, out sourceRect);
            var type = Advertisement.AdvertisementManager.NgsType.FAIL;
            Advertisement.AdvertisementManager.Instance.NativeAdShow(
                type,
                (int)sourceRect.size.x,
                (int)sourceRect.size.y,
                (int)sourceRect.xMin,
                (int)sourceRect.yMin
                );
        }
    }
}
