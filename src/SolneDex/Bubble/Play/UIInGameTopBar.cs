/*
 * Groups inspector references to the top bar's score, progress, goal, pause button,
 * remaining-count and level-name widgets in one component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    public class UIInGameTopBar:MonoBehaviour
    {
        #region public properties
        public UIScore m_labelScore;
        public SolneDex.Bubble.Widget.UIProgressBar m_progressBar;
        public UIGameTarget m_UItarget;
        public Button m_pauseButton;
        public UIBubbleQueueCount m_uiQueueCount;
        public TMPro.TextMeshProUGUI m_levelName;
        #endregion
    }
}
