/*
 * Lays out one page of level buttons in a fixed-column grid and fills them for a run of level
 * numbers. On enable it collects the UILevelItem on each child of the grid, once, and wires each
 * button to report its level. Init(episode, start, end) sets the range. UpdateLevelItemUI then
 * shows lock and star state from LevelManager and hides slots past the end, and PlayAnim drops the
 * shown items in with a staggered bounce.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using SolneDex.Bubble.Level;

namespace SolneDex.Bubble.LevelSelect {

    [SelectionBase]
    public class UILevelItemPage : MonoBehaviour {
        public GridLayoutGroup m_groupLayout;
        public UILevelItem m_levelItemPrefab;

        private List<UILevelItem> m_itemList;

        public float m_animDelay = 0.25f;
        public float m_animFactor = 12;
        public float m_animDurationPerItem = 0.6f;

        public int m_rowCount = 5;
        public int m_columnCount = 4;

        public int m_episodeName { get; private set; }
        public int m_levelNameStart { get; private set; }
        public int m_levelNameEnd { get; private set; }

        public PageViewItem m_pageItem { get; private set; }

        public event System.Action<int> m_onLevelItemClickEvent;

        private void Awake() {
            m_pageItem = GetComponent<PageViewItem>();
        }
        
        void Init() {

            // Runs once per instance even though OnEnable calls it on every enable; every direct
            // child of the grid must carry a UILevelItem.
            if(m_itemList != null) {
                return;
            }

            m_groupLayout.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            m_groupLayout.constraintCount = m_columnCount;
            m_itemList = new List<UILevelItem>();

            for (int i = 0, imax = m_groupLayout.transform.childCount; i < imax; i++) {
                UILevelItem levelItem = m_groupLayout.transform.GetChild(i).GetComponent<UILevelItem>();
                SetupButtonCallback(levelItem.m_button, i);
                m_itemList.Add(levelItem);
            }
        }

        private void OnEnable() {
            Init();
        }

        /// <summary>
        /// Capturing the parameter gives each listener its own index; a lambda in the loop
        /// capturing i would share one variable.
        /// </summary>
        private void SetupButtonCallback(Button button, int index) {
            button.onClick.AddListener(() => {
                OnLevelItemClick(index);
            });
        }

        /// <summary>
        /// End is exclusive. Example: start 21 and end 41 on a 20-slot page show levels 21 to 40.
        /// </summary>
        public void Init(int episodeName, int levelNameStart, int levelNameEnd) {
            m_episodeName = episodeName;
            m_levelNameStart = levelNameStart;
            m_levelNameEnd = levelNameEnd;
        }

        /// <summary>
        /// Needs the item list from the first enable. Slot i shows level m_levelNameStart + i, and
        /// every slot from the first level at or past the end is hidden.
        /// </summary>
        public void UpdateLevelItemUI() {
            var levelMgr = Singleton<LevelManager>.Instance;
            for (int i = 0, imax = m_itemList.Count; i < imax; i++) {
                var levelItem = m_itemList[i];
                int levelName = m_levelNameStart + i;
                if(levelName >= m_levelNameEnd) {
                    levelItem.m_rootRectTransform.gameObject.SetActive(false);
                    continue;
                }
                var levelInfo = levelMgr.GetLevelInfo(levelName);
                levelItem.m_rootRectTransform.gameObject.SetActive(true);
                levelItem.SetLocked(!levelInfo.m_status.m_isUnlocked);
                levelItem.SetStar(levelInfo.m_status.m_highestStars);
                levelItem.m_levelName.text = levelName.ToString();
            }
        }

        private void OnLevelItemClick(int index) {
            // Converts the slot index back to a level number.
            m_onLevelItemClickEvent?.Invoke(index + m_levelNameStart);
        }

        public void PlayAnim(System.Action onCompleteCallback = null) {
            StartCoroutine(PlayAnimCoroutine(onCompleteCallback));
        }

        IEnumerator PlayAnimCoroutine(System.Action onCompleteCallback = null) {
            if(m_animDelay > 0) {
                yield return new WaitForSeconds(m_animDelay);
            }

            float duration = m_animDurationPerItem;
            float endTime = 0;

            for (int i=0, imax = m_itemList.Count; i<imax; i++) {
                UILevelItem levelItem = m_itemList[i];
                // Hidden slots come only after the shown ones, so the first inactive item ends the
                // loop.
                if (!levelItem.m_rootRectTransform.gameObject.activeSelf) {
                    break;
                }

                levelItem.m_rootRectTransform.anchoredPosition = new Vector2(0, 100);
                int row = i / m_columnCount;
                int column = i % m_columnCount;
                float delayRow = duration * row;
                // The delay grows along rows and columns, compressed by m_animFactor, and adds
                // m_animDelay on top of the wait already done. Example with defaults: slot 5 (row
                // 1, column 1) gives (0.6 + 0.6) / 12 + 0.25 = 0.35 s.
                float delay = (delayRow+column * duration)/m_animFactor+m_animDelay;
                levelItem.m_rootRectTransform.DOAnchorPosY(0, duration).SetEase(Ease.OutBounce).SetDelay(delay);
                endTime = Mathf.Max(endTime, delay+duration);
            }

            // endTime is the latest delay plus duration, so the callback fires once the last drop
            // finishes.
            yield return new WaitForSeconds(endTime);
            onCompleteCallback?.Invoke();
        }


    }
}
