/*
 * One level button in a page grid, switching between its locked and unlocked objects and lighting
 * up to three stars.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace SolneDex.Bubble.LevelSelect {
    [SelectionBase]
    public class UILevelItem : MonoBehaviour {

        public TextMeshProUGUI m_levelName;
        public Button m_button;
        public GameObject m_lockGameobject;
        public GameObject m_unlockGameobject;
        public UILevelItemStarCtrl m_starCtrl;

        public RectTransform m_rootRectTransform;

        public void SetLocked(bool locked) {
            if (locked) {
                m_unlockGameobject.SetActive(false);
                m_lockGameobject.SetActive(true);
            } else {
                m_unlockGameobject.SetActive(true);
                m_lockGameobject.SetActive(false);
            }
        }

        /// <summary>
        /// Each star lights when the count reaches its position. Example: 2 lights stars 0 and 1; 0
        /// lights none, and 3 or more lights all.
        /// </summary>
        public void SetStar(int starCount) {
            m_starCtrl.SetOn(0, starCount >= 1);
            m_starCtrl.SetOn(1, starCount >= 2);
            m_starCtrl.SetOn(2, starCount >= 3);
        }
    }
}
