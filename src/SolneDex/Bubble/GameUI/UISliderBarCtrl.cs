/*
 * Slide-out panel driven by tabs: each SliderItem pairs a tab button, a selection mark and a
 * content object. Clicking a tab marks it, shows its content and tweens the mover to x 0 with
 * DOTween. Clicking the overlay tweens the mover back to the x it had when Start ran. PanelState
 * moves Closed, Openning, Openned, Closing, and each open or close call checks it so only valid
 * moves happen. Start must run before any open or close, because it records the closed x and the
 * CanvasGroup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolneDex.Bubble.GameUI
{
    public class UISliderBarCtrl : MonoBehaviour
    {
        /// <summary>
        /// Index into m_sliderItems of the item whose content was last switched on; it starts at 0
        /// and is kept when the panel closes.
        /// </summary>
        public int m_selectedIndex { get; private set; }
        public PanelState m_state { get; private set; }

        /// <summary>
        /// Each item's index is its position in this array, assigned in Start.
        /// </summary>
        public SliderItem[] m_sliderItems;
        [Serializable]
        public class SliderItem
        {
            public Button m_button;
            public Image m_selectedImage;
            public Transform m_contentTr;

            /// <summary>
            /// Not serialized, so it is always set from the array position in Start, never from the
            /// inspector.
            /// </summary>
            [NonSerialized]
            public int m_index;
        }

        private CanvasGroup m_canvasGroup;
        [SerializeField]
        private RectTransform m_moverTransform;
        [SerializeField]
        private GameObject m_overlayGameObject;
        /// <summary>
        /// Read from the mover in Start, before any tween moves it; CloseSlider tweens back to this
        /// x.
        /// </summary>
        private float m_defaultClosedX;
        [SerializeField]
        private GameObject m_contentRootGameObject;

        /// <summary>
        /// Duration in seconds, used for both opening and closing.
        /// </summary>
        public float m_animDuration = 0.5f;

        private void Start()
        {
            for(int i = 0; i < m_sliderItems.Length; i++)
            {
                var item = m_sliderItems[i];
                item.m_index = i;
                // The lambda captures item, which is declared inside the loop, so each button
                // calls back with its own item.
                item.m_button.onClick.AddListener(() => OnButtonClick(item));

                //disable selected mark
                item.m_selectedImage.enabled = false;

                //disable content
                item.m_contentTr.gameObject.SetActive(false);
            }

            m_state = PanelState.Closed;
            m_canvasGroup = GetComponent<CanvasGroup>();
            m_selectedIndex = 0;
            m_defaultClosedX = m_moverTransform.anchoredPosition.x;

            //disable overlay and content root
            m_overlayGameObject.GetComponent<Button>().onClick.AddListener(OnOverlayClick);
            m_overlayGameObject.SetActive(false);
            m_contentRootGameObject.SetActive(false);
        }

        public void OpenSlider(bool withAnim, bool showLast = false)
        {
            if (m_state == PanelState.Closing)
            {
                // Completing the close tween runs OnSliderClosed, which sets the state to Closed
                // so the check below lets the open go ahead; calls while Openning or Openned are
                // ignored.
                m_moverTransform.DOKill(true);
            }
            if (m_state != PanelState.Closed)
                return;

            //reset content
            if(showLast)
            {
                if(m_selectedIndex == -1)
                {
                    m_selectedIndex = 0;
                }
                SwitchContent(m_selectedIndex);
            }

            // Raycasts stay blocked until OnSliderOpened turns them back on.
            m_canvasGroup.blocksRaycasts = false;
            m_state = PanelState.Openning;
            m_overlayGameObject.SetActive(true);
            m_contentRootGameObject.SetActive(true);
            if(withAnim)
            {
                m_moverTransform
                    .DOAnchorPosX(0, m_animDuration)
                    .OnComplete(OnSliderOpened);
            }
            else
            {
                OnSliderOpened();
            }
        }
        public void CloseSlider(bool withAnim)
        {
            // Opens only from Openned; a close requested while the panel is still opening is
            // ignored.
            if (m_state != PanelState.Openned)
                return;
            m_state = PanelState.Closing;
            if (withAnim)
            {
                m_moverTransform
                    .DOAnchorPosX(m_defaultClosedX, m_animDuration)
                    .OnComplete(OnSliderClosed);
            }
            else
            {
                OnSliderClosed();
            }
        }

        private void OnSliderOpened()
        {
            m_state = PanelState.Openned;
            m_canvasGroup.blocksRaycasts = true;
        }
        private void OnSliderClosed()
        {
            m_state = PanelState.Closed;
            m_overlayGameObject.SetActive(false);
            m_contentRootGameObject.SetActive(false);

            //unfocus tab
            SetFocusTab(-1);
        }

        private void SwitchContent(int newSelected)
        {
            var newItem = m_sliderItems[newSelected];
            // Reselecting the tab that is already showing changes nothing; for example, with item
            // 2 selected and active, a click on 2 returns here.
            if (newSelected == m_selectedIndex && newItem.m_contentTr.gameObject.activeSelf)
                return;

            //disable last content
            if (m_selectedIndex != -1 && m_selectedIndex != newSelected)
            {
                var lastItem = m_sliderItems[m_selectedIndex];
                lastItem.m_contentTr.gameObject.SetActive(false);
            }

            //enable current content
            m_selectedIndex = newSelected;
            newItem.m_contentTr.gameObject.SetActive(true);
        }

        /// <summary>
        /// The tab is marked and its content shown before opening; if the panel is already open,
        /// OpenSlider returns early, so the click just swaps content.
        /// </summary>
        private void OnButtonClick(SliderItem item)
        {
            //enable selected mark
            SetFocusTab(item.m_index);

            //enable content
            SwitchContent(item.m_index);

            //open slider
            OpenSlider(true, false);
        }
        private void SetFocusTab(int index)
        {
            foreach(var item in m_sliderItems)
            {
                item.m_selectedImage.enabled = false;
            }
            // -1 clears every mark and selects none; any other index must be within m_sliderItems.
            if (index == -1)
                return;
            m_sliderItems[index].m_selectedImage.enabled = true;
        }

        private void OnOverlayClick()
        {
            CloseSlider(true);
        }
    }
}
