/*
 * Shows one episode's levels as swipeable pages in a PageScrollRect, with pagination as toggle
 * dots or an "n/m" label. ShowUI rebuilds the pages only when the episode changes. It splits the
 * episode's half-open level range into pages of rows × columns taken from a pool, scrolls to the
 * page holding the focus level, then fades and slides the panel in. Taps on level items are passed
 * out through m_onLevelItemClickEvent. m_panelState gates showing and hiding: ShowUI acts only
 * when Closed and HideUI only when Openned.
 */
using DG.Tweening;
using SolneDex.Bubble.DB;

using SolneDex.Bubble.Level;
using SolneDex.Bubble.LevelSelect.Map;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.LevelSelect
{
    public class LevelItemViewCtrl : MonoBehaviour
    {
        [SerializeField]
        PageScrollRect m_pageScroll;
        [SerializeField]
        UILevelItemPage m_levelPagePrefab;

        LevelManager m_levelManager;

        [SerializeField]
        CanvasGroup m_canvasGroup;

        RectTransform m_rectTransform;
        [SerializeField]
        RectTransform m_paginationRectTransform;
        [SerializeField]
        Button m_buttonBack;
        public TextMeshProUGUI m_paginationInfoText;

        /// <summary>
        /// Resting position captured in Init; the slide-in animation starts above it and ends here.
        /// </summary>
        Vector2 m_defaultPos;

        /// <summary>
        /// Length in seconds of the slide-in; the fade runs on a fixed 0.25 s.
        /// </summary>
        public float m_animDuration = 0.5f;

        public event Action m_onButtonBackClickEvent;
        public event Action<int> m_onLevelItemClickEvent;

        /// <summary>
        /// Set to -1 by Init so the first ShowUI always builds pages; later calls for the same
        /// episode reuse them.
        /// </summary>
        public int m_lastEpisodeName { get; private set; }

        /// <summary>
        /// Moves Closed → Openning → Openned → Closing → Closed. While Openning, the fade is still
        /// running and both ShowUI and HideUI are ignored.
        /// </summary>
        public PanelState m_panelState { get; private set; }

        // Use this for initialization
        void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
        }

        // Use this for initialization
        void Start()
        {
            // Init sets this too, so the grid works whether Init runs before or after Start.
            m_levelManager = LevelManager.Instance;
        }

        public void Init()
        {
            m_levelManager = LevelManager.Instance;
            // The panel stays inactive until ShowUI activates it.
            gameObject.SetActive(false);

            m_pageScroll.m_onCurrentPageViewItemChangedEvent += OnCurrentLevelItemPageChanged;
            if (m_buttonBack != null)
            {
                m_buttonBack.onClick.AddListener(() =>
                {
                    if (m_onButtonBackClickEvent != null)
                    {
                        m_onButtonBackClickEvent();
                    }
                });
            }

            // Spawns one page from the prefab's pool and despawns it at once, before any episode
            // pages are built.
            m_levelPagePrefab.gameObject.SpawnFromPool(null, true).Despawn();

            m_panelState = PanelState.Closed;
            m_defaultPos = m_rectTransform.anchoredPosition;

            if (m_paginationRectTransform != null)
            {
                // Ensures at least five pagination items by cloning the first child, so the
                // container must already hold one template item.
                while (m_paginationRectTransform.childCount < 5)
                {
                    GameObject paginationItem = Instantiate(m_paginationRectTransform.GetChild(0).gameObject);
                    paginationItem.transform.SetParent(m_paginationRectTransform, false);
                }
            }

            m_lastEpisodeName = -1;
        }

        /// <summary>
        /// Splits the episode's half-open level range into pages. Example: levels 1 to 31 give 30
        /// levels; a 3 × 4 page holds 12, so ceil(30 / 12) = 3 pages. Those pages cover 1–13,
        /// 13–25, and 25–37 clamped to 31, each end exclusive.
        /// </summary>
        void SetupLevelItemPageForEpisode(int episodeName)
        {
            EpisodeDefinition episodeDefinition = m_levelManager.GetEpisodeInfo(episodeName).m_episodeDefinition;

            int levelCount = episodeDefinition.m_levelNameEnd - episodeDefinition.m_levelNameStart;
            Debug.Log("SetupLevelItemPageForEpisode levelCount = " + levelCount);

            int levelCountInPage = m_levelPagePrefab.m_rowCount * m_levelPagePrefab.m_columnCount;
            int pageCount = Mathf.CeilToInt((float)levelCount / levelCountInPage);

            // Brings the page count to exactly pageCount, reusing pooled pages. The removal loop
            // re-reads childCount, so it ends only when Despawn detaches the page from content.
            while (m_pageScroll.content.childCount < pageCount)
            {
                m_levelPagePrefab.gameObject.SpawnFromPool(m_pageScroll.content, false);
            }

            while (m_pageScroll.content.childCount > pageCount)
            {
                Transform lastPage = m_pageScroll.content.transform.GetChild(m_pageScroll.content.transform.childCount - 1);
                lastPage.gameObject.Despawn();
            }

            for (int i = 0; i < pageCount; ++i)
            {
                UILevelItemPage levelItemPage = m_pageScroll.content.transform.GetChild(i).GetComponent<UILevelItemPage>();

                int levelNameStart = i * levelCountInPage + episodeDefinition.m_levelNameStart;
                int levelNameEnd = levelNameStart + levelCountInPage;
                levelNameEnd = Mathf.Clamp(levelNameEnd, 0, episodeDefinition.m_levelNameEnd);

                FillPageWithData(levelItemPage, episodeName, levelNameStart, levelNameEnd);

                levelItemPage.gameObject.SetActive(true);

                // Unsubscribing first keeps a reused page from gaining a second handler each time
                // the episode is rebuilt.
                levelItemPage.m_onLevelItemClickEvent -= OnLevelItemClick;
                levelItemPage.m_onLevelItemClickEvent += OnLevelItemClick;
            }

            UpdatePagination();
        }

        void OnLevelItemClick(int levelName)
        {
            if (m_onLevelItemClickEvent != null)
            {
                m_onLevelItemClickEvent(levelName);
            }
        }

        void FillPageWithData(UILevelItemPage page, int episodeName, int levelNameStart, int levelNameEnd)
        {
            page.Init(episodeName, levelNameStart, levelNameEnd);
            page.UpdateLevelItemUI();
        }


        /// <summary>
        /// Closes without animation and only from Openned; calls in any other state do nothing.
        /// </summary>
        public void HideUI()
        {
            if (m_panelState != PanelState.Openned)
                return;

            m_panelState = PanelState.Closing;

            m_canvasGroup.blocksRaycasts = false;


            OnClosed();
        }

        void OnClosed()
        {
            gameObject.SetActive(false);

            m_panelState = PanelState.Closed;
        }

        void OnOpened()
        {
            m_canvasGroup.blocksRaycasts = true;

            m_panelState = PanelState.Openned;
        }

        /// <summary>
        /// Matches the half-open range [start, end) of each page and returns null when no page
        /// holds the level.
        /// </summary>
        UILevelItemPage GetPageFromLevelName(int levelName)
        {
            foreach (PageViewItem it in m_pageScroll.m_pageViewItemList)
            {
                UILevelItemPage levelPage = it.GetComponent<UILevelItemPage>();
                if (levelName >= levelPage.m_levelNameStart && levelName < levelPage.m_levelNameEnd)
                {
                    return levelPage;
                }
            }

            return null;
        }

        public void ShowUI(int episodeName, int focusLevelName, bool withAnim)
        {
            // A show request is dropped unless the panel is fully Closed, including while a
            // previous open is still animating.
            if (m_panelState != PanelState.Closed)
                return;

            Debug.LogFormat("Show level {0} for episode {1}", focusLevelName, episodeName);

            m_panelState = PanelState.Openning;


            // Pages, pagination and the focus jump are refreshed only on an episode change; for
            // the same episode, focusLevelName is ignored and the current page stays.
            if (episodeName != m_lastEpisodeName)
            {
                SetupLevelItemPageForEpisode(episodeName);

                m_lastEpisodeName = episodeName;

                // Refreshes the scroll's page list from the newly built content before
                // GetPageFromLevelName searches it.
                m_pageScroll.ResetPageList();
                m_pageScroll.UpdatePageList();
                if (focusLevelName != -1)
                {
                    EpisodeDefinition episodeDefinition = m_levelManager.GetEpisodeInfo(episodeName).m_episodeDefinition;
                    // Clamps focus into the episode so a page is always found. Example: for levels
                    // 1 to 31, a focus of 40 becomes 30 and a focus of 0 becomes 1.
                    if (focusLevelName < episodeDefinition.m_levelNameStart)
                        focusLevelName = episodeDefinition.m_levelNameStart;
                    else if (focusLevelName >= episodeDefinition.m_levelNameEnd)
                        focusLevelName = episodeDefinition.m_levelNameEnd - 1;

                    Debug.Log("focusLevelName = " + focusLevelName);

                    UILevelItemPage page = GetPageFromLevelName(focusLevelName);
                    m_pageScroll.SetCurrentPage(page.m_pageItem.m_pageIndex, true);
                }

                // Called by hand so pagination matches the current page even when no focus jump
                // happened.
                OnCurrentLevelItemPageChanged(m_pageScroll.m_currentPageViewItem);
            }

            gameObject.SetActive(true);

            // Page content changed while the panel was inactive, so the layout is marked for
            // rebuild once it is active.
            LayoutRebuilder.MarkLayoutForRebuild(m_pageScroll.GetComponent<RectTransform>());

            if (withAnim)
            {
                // Input stays blocked until the fade to full opacity ends; OnOpened then unblocks
                // it and sets Openned. Meanwhile the panel drops 1000 units onto its resting
                // position with an OutBack overshoot.
                m_canvasGroup.alpha = 0.5f;
                m_canvasGroup.blocksRaycasts = false;
                m_canvasGroup.DOFade(1f, 0.25f).OnComplete(() => OnOpened());

                m_rectTransform.anchoredPosition = m_defaultPos + new Vector2(0, 1000);

                m_rectTransform.DOAnchorPosY(m_defaultPos.y, m_animDuration).SetEase(Ease.OutBack);

                UILevelItemPage levelItemPage = m_pageScroll.m_currentPageViewItem.GetComponent<UILevelItemPage>();

                levelItemPage.PlayAnim();
            }
            else
            {
                // Without animation the panel snaps into place and opens at once.
                m_rectTransform.anchoredPosition = m_defaultPos;

                OnOpened();
            }
        }

        /// <summary>
        /// Grows the pagination items to the page count but never removes any; extra items are
        /// hidden by sibling index, and every toggle is cleared.
        /// </summary>
        void UpdatePagination()
        {
            int pageCount = m_pageScroll.content.childCount;

            if (m_paginationRectTransform != null)
            {
                while (m_paginationRectTransform.childCount < pageCount)
                {
                    GameObject paginationItem = Instantiate(m_paginationRectTransform.GetChild(0).gameObject);
                    paginationItem.transform.SetParent(m_paginationRectTransform, false);
                }

                for (int i = 0; i < m_paginationRectTransform.childCount; ++i)
                {
                    Transform child = m_paginationRectTransform.GetChild(i);
                    child.gameObject.SetActive(child.GetSiblingIndex() < pageCount ? true : false);
                    child.GetComponentInChildren<Toggle>(true).isOn = false;
                }
            }
        }

        void OnCurrentLevelItemPageChanged(PageViewItem currentPage)
        {
            // Ignores a null page or a page index with no matching dot.
            if (currentPage == null || (m_paginationRectTransform != null && m_paginationRectTransform.childCount <= currentPage.m_pageIndex))
                return;

            if (m_paginationRectTransform != null)
            {
                for (int i = 0; i < m_paginationRectTransform.childCount; ++i)
                {
                    Transform child = m_paginationRectTransform.GetChild(i);
                    child.GetComponentInChildren<Toggle>(true).isOn = false;
                }

                // Only the dot for the current page is turned on after all are cleared.
                m_paginationRectTransform.GetChild(currentPage.m_pageIndex).GetComponent<Toggle>().isOn = true;
            }
            else if (m_paginationInfoText != null)
            {
                // Text mode is used only when there is no dot container; for example, page index 1
                // of 3 shows "2/3".
                m_paginationInfoText.text = string.Format("{0}/{1}", currentPage.m_pageIndex + 1, m_pageScroll.m_pageViewItemList.Count);
            }
        }
    }
}
