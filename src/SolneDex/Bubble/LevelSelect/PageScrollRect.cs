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
            }

            // the content is one view width a page; page i is centred on its i-th width
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_pageViewItemList.Count * PageWidth);
            foreach (PageViewItem page in m_pageViewItemList)
            {
                RectTransform pageTr = page.transform as RectTransform;
                if (pageTr == null)
                {
                    continue;
                }
                Vector3 position = pageTr.localPosition;
                position.x = content.rect.xMin + (page.m_pageIndex + 0.5f) * PageWidth - pageTr.rect.center.x;
                pageTr.localPosition = position;
            }

            if (m_pageViewItemList.Count == 0)
            {
                m_currentPageViewItem = null;
                return;
            }

            int index = m_currentPageViewItem != null ? m_pageViewItemList.IndexOf(m_currentPageViewItem) : 0;
            SetCurrentPage(Mathf.Max(0, index), true);
        }

        // where the content sits (local x in the view) when the page fills the view
        float PagePosition(int pageIndex)
        {
            return viewRect.rect.xMin - content.rect.xMin - pageIndex * PageWidth;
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
            float x = PagePosition(pageIndex);
            if (instant)
            {
                Vector3 position = content.localPosition;
                position.x = x;
                content.localPosition = position;
            }
            else
            {
                content.DOLocalMoveX(x, PageMoveDuration).SetEase(Ease.OutCubic);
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
            m_dragStartX = content.localPosition.x;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            if (eventData.button != PointerEventData.InputButton.Left || m_currentPageViewItem == null || PageWidth <= 0f)
            {
                return;
            }

            float moved = (content.localPosition.x - m_dragStartX) / PageWidth;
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
