/*
 * Lose panel without an ad slot: UpdateWith shows the level number, the level's last score, the
 * coin reward and, when a best-score text is assigned, the highest score. Retry plays a click
 * sound and raises m_onButtonRetryClickEvent, which each disable clears, so owners must subscribe
 * again after every showing.
 */
using System;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Level;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UILoseNoneNativeAdsPanel : MonoBehaviour
    {
        [SerializeField]
        private Button m_buttonRetry;

        [SerializeField]
        private Button m_buttonMenu;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_levelNameText;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_scoreText;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_bestScoreText;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_coinRewardText;

        public Action m_onButtonRetryClickEvent;

        void Awake()
        {

        }

        void Start()
        {
            m_buttonRetry.onClick.AddListener(OnButtonRetryClick);
        }

        public void UpdateWith(int levelName, int coinReward)
        {
            // Level, score and coin texts must be assigned; only m_bestScoreText may be left
            // empty.
            m_levelNameText.text = string.Format("LEVEL {0}", levelName);

            var levelManager = LevelManager.Instance;

            var levelStatus = levelManager.GetLevelStatus(levelName);
            m_scoreText.text = levelStatus.m_lastScore.ToString();
            m_coinRewardText.text = coinReward.ToString();

            if (m_bestScoreText != null)
            {
                m_bestScoreText.text = levelStatus.m_highestScore.ToString();
            }
        }

        void OnButtonRetryClick()
        {
            // The sound plays even when no retry handler is set.
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);

            if (m_onButtonRetryClickEvent != null)
            {
                m_onButtonRetryClickEvent();
            }
        }

        public void OnDisable()
        {
            m_onButtonRetryClickEvent = null;
        }

        public void OnInAnimationComplete(UI.InOut.UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {

        }
    }
}
