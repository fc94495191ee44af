using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolneDex.Bubble.LevelSelect
{
    /// <summary>
    /// A horizontal scroll view of pages: the PageViewItems under content, laid out one view width
    /// apart from left to right. A swipe ends on the next or previous page (or, for a short one, the page
    /// it started on) and the current page changes.
    /// </summary>
    public class PageScrollRect : ScrollRect
    {
        // a swipe this far (in view widths) turns the page
        const float SwipeThreshold = 0.15f;
        const float PageMoveDuration = 0.25f;

        public event Action<PageViewItem> m_onCurrentPageViewItemChangedEvent;

        private readonly List<PageViewItem> _pageViewItemList = new List<PageViewItem>();
        public List<PageViewItem> m_pageViewItemList { get { return _pageViewItemList; } }

        public PageViewItem m_currentPageViewItem { get; private set; }

        float m_dragStartX;

        protected override void Awake()
        {
            base.Awake();
            horizontal = true;
            vertical = false;
        }

        float PageWidth
        {
            get { return viewRect.rect.width; }
        }

        public void ResetPageList()
        {
            m_pageViewItemList.Clear();
            m_currentPageViewItem = null;
        }

        // takes the active pages under content, in order, and lays them out
        public void UpdatePageList()
        {
            m_pageViewItemList.Clear();
            for (int i = 0; i < content.childCount; ++i)
            {
                Transform child = content.GetChild(i);
                PageViewItem page = child.GetComponent<PageViewItem>();
                if (page == null || !child.gameObject.activeSelf)
                {
                    continue;
                }
                page.m_pageIndex = m_pageViewItemList.Count;
                m_pageViewItemList.Add(page);

                RectTransform pageTr = child as RectTransform;
                if (pageTr == null)
                {
                    continue;
                }
                pageTr.anchorMin = new Vector2(0f, pageTr.anchorMin.y);
                pageTr.anchorMax = new Vector2(0f, pageTr.anchorMax.y);
                pageTr.pivot = new Vector2(0.5f, pageTr.pivot.y);
                pageTr.anchoredPosition = new Vector2((page.m_pageIndex + 0.5f) * PageWidth, pageTr.anchoredPosition.y);
            }

            content.anchorMin = new Vector2(0f, content.anchorMin.y);
            content.anchorMax = new Vector2(0f, content.anchorMax.y);
            content.pivot = new Vector2(0f, content.pivot.y);
            content.sizeDelta = new Vector2(m_pageViewItemList.Count * PageWidth, content.sizeDelta.y);

            if (m_pageViewItemList.Count == 0)
            {
                m_currentPageViewItem = null;
                return;
            }

            int index = m_currentPageViewItem != null ? m_pageViewItemList.IndexOf(m_currentPageViewItem) : 0;
            SetCurrentPage(Mathf.Max(0, index), true);
        }

        public void SetCurrentPage(int pageIndex, bool instant)
        {
            if (m_pageViewItemList.Count == 0)
            {
                return;
            }
            pageIndex = Mathf.Clamp(pageIndex, 0, m_pageViewItemList.Count - 1);

            StopMovement();
            content.DOKill(false);
            float x = -pageIndex * PageWidth;
            if (instant)
            {
                content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);
            }
            else
            {
                content.DOAnchorPosX(x, PageMoveDuration).SetEase(Ease.OutCubic);
            }

            PageViewItem page = m_pageViewItemList[pageIndex];
            if (page != m_currentPageViewItem)
            {
                m_currentPageViewItem = page;
                if (m_onCurrentPageViewItemChangedEvent != null)
                {
                    m_onCurrentPageViewItemChangedEvent(page);
                }
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            content.DOKill(false);
            base.OnBeginDrag(eventData);
            m_dragStartX = content.anchoredPosition.x;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            if (eventData.button != PointerEventData.InputButton.Left || m_currentPageViewItem == null || PageWidth <= 0f)
            {
                return;
            }

            float moved = (content.anchoredPosition.x - m_dragStartX) / PageWidth;
            int pageIndex = m_currentPageViewItem.m_pageIndex;
            if (moved <= -SwipeThreshold)
            {
                pageIndex += Mathf.Max(1, Mathf.RoundToInt(-moved));
            }
            else if (moved >= SwipeThreshold)
            {
                pageIndex -= Mathf.Max(1, Mathf.RoundToInt(moved));
            }
            SetCurrentPage(pageIndex, false);
        }
    }
}
