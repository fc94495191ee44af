/*
 * Shows one episode tile. Awake finds the child gray-scale effect and button, SetEpisodeInfo
 * stores the data, and UpdateEpisodeUI renders it, so SetEpisodeInfo must come first.
 */
using SolneDex.Bubble.Level;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SolneDex.Bubble.LevelSelect {
    public class UIEpisodePage : MonoBehaviour {
        public Button m_button { get; private set; }
        public EpisodeInfo m_episodeInfo { get; private set; }

        private UIGrayScaleImage m_grayScaleEffect;

        [SerializeField]
        private GameObject m_episodeInfoGameObject;

        [SerializeField]
        private TextMeshProUGUI m_unlockLevelCountText;

        [SerializeField]
        private TextMeshProUGUI m_collectedStarCountText;



        private void Awake() {
            m_grayScaleEffect = GetComponentInChildren<UIGrayScaleImage>();
            m_button = GetComponentInChildren<Button>();
        }

        public void SetEpisodeInfo(EpisodeInfo episodeInfo) {
            m_episodeInfo = episodeInfo;
        }

        public void UpdateEpisodeUI() {
            // Unlocked episodes use gray-scale level 0 and show progress; locked ones use level 1
            // and hide the info block.
            if (m_episodeInfo.m_episodeStatus.m_isUnlock) {
                m_grayScaleEffect.SetLevel(0);
                m_episodeInfoGameObject.SetActive(true);
                // Counts are passed levels over total levels, and stars over three per level.
                // Example: 10 levels, 7 passed and 18 stars read "7/10" and "18/30".
                m_unlockLevelCountText.text = $"{m_episodeInfo.m_episodeStatus.m_passLevelCount}/{m_episodeInfo.m_episodeDefinition.GetLevelCount()}";
                m_collectedStarCountText.text = $"{m_episodeInfo.m_episodeStatus.m_starCount}/{m_episodeInfo.m_episodeDefinition.GetLevelCount() * 3}";
            } else {
                m_grayScaleEffect.SetLevel(1);
                m_episodeInfoGameObject.SetActive(false);
            }
        }
    }
}
