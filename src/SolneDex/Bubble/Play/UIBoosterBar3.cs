/*
 * A sliding side panel of UIBooster3 entries. InitBooster shows only slots whose item the player
 * owns and sizes the container to fit them. Show and Hide then tween the container sideways,
 * tracked by a four-state machine. Clicks from entries are checked against the shoot block and the
 * stock, then raised as booster events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SolneDex.Bubble.Play.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Tween speeds are in UI units per second because the tweens are speed-based.
    /// </summary>
    public class UIBoosterBar3 : MonoBehaviour
    {
        public float m_showSpeed = 200;
        public float m_hideSpeed = 200;

        public List<UIBooster3> m_boosterList
        {
            get;
            private set;
        }

        public RectTransform m_containerTransform
        {
            get;
            private set;
        }

        public PanelState m_state
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by InitBooster; while false, Show and Hide do nothing.
        /// </summary>
        public bool m_hasBooster
        {
            get;
            private set;
        }

        /// <summary>
        /// Without the includeInactive flag, only entries active at this point are collected and
        /// initialised. The first child is taken as the sliding container.
        /// </summary>
        private void Awake()
        {
            m_boosterList = new List<UIBooster3>();
            var boosterArray = GetComponentsInChildren<UIBooster3>();
            m_boosterList.AddRange(boosterArray);
            m_containerTransform = transform.GetChild(0).GetComponent<RectTransform>();

            foreach (var item in m_boosterList)
            {
                item.Init();
            }

            m_state = PanelState.Closed;
            m_hasBooster = false;
        }

        private void Start()
        {
            HideAllBooster();
        }

        public void HideAllBooster()
        {
            foreach (var item in m_boosterList)
            {
                item.m_slotTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Counts visible slots, not the entries in the list.
        /// </summary>
        public int GetBoosterCount()
        {
            return m_boosterList.Sum(e => e.m_slotTransform.gameObject.activeSelf ? 1 : 0);
        }

        /// <summary>
        /// Indexes the list in hierarchy order with no bounds check.
        /// </summary>
        public UIBooster3 GetBooster(int slotIndex)
        {
            return m_boosterList[slotIndex];
        }

        /// <summary>
        /// Every slot is hidden first, then re-shown only for a non-None type with a stock above
        /// zero. The container is then resized, snapped back to X 0 and marked Closed.
        /// </summary>
        public void InitBooster()
        {
            foreach (var item in m_boosterList)
            {
                item.m_slotTransform.gameObject.SetActive(false);
                var itemType = item.GetGameItemType();
                if (itemType == GameItem.Type.None)
                {
                    continue;
                }

                bool canShow = Player.Instance.m_inventory.GetItemCount(itemType) > 0;
                if (!canShow)
                {
                    continue;
                }

                item.m_slotTransform.gameObject.SetActive(true);
                item.UpdateUI();
            }

            UpdateLayoutFromBooster();
            SetContainerPosX(0);
            m_state = PanelState.Closed;

            m_hasBooster = GetBoosterCount() > 0;
        }

        public void UpdateBoosterUI()
        {
            foreach (var item in m_boosterList)
            {
                if (!item.m_slotTransform.gameObject.activeSelf)
                {
                    continue;
                }
                item.UpdateUI();
            }
        }

        /// <summary>
        /// Sums the preferred heights of the visible slots and adds the group's top and bottom
        /// padding. For example, two slots of 90 with padding 10 and 10 give 200. The immediate
        /// rebuild lays the children out before the next frame.
        /// </summary>
        void UpdateLayoutFromBooster()
        {
            var preferHeight = m_boosterList.Sum(e =>
            {
                if (e.m_slotTransform.gameObject.activeSelf)
                {
                    return e.m_slotTransform.GetComponent<LayoutElement>().preferredHeight;
                }
                else
                {
                    return 0f;
                }
            });

            var verticalGroup = m_containerTransform.GetComponent<VerticalLayoutGroup>();
            preferHeight += verticalGroup.padding.vertical;
    
            var size = m_containerTransform.sizeDelta;
            size.y = preferHeight;
            m_containerTransform.sizeDelta = size;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_containerTransform);
        }

        /// <summary>
        /// Unlike UIBoosterBar, an empty item is ignored here rather than opening a buy popup, and
        /// no tutorial flag is sent.
        /// </summary>
        public void OnBoosterClick(UIBooster3 booster)
        {
            var logicManager = this.FindObjectOfTypeInCache<LogicManager>();
            var blockReason = logicManager.m_shootLogic.m_blockReason;
            if (blockReason != ShootLogic.BlockReasonType.None)
            {
                return;
            }

            Inventory inventory = Player.Instance.m_inventory;

            var itemType = booster.GetGameItemType();
            if (inventory.GetItemCount(itemType) <= 0)
            {
                return;
            }
            BubbleType.Type bubbleType = UIBoosterBar.ItemTypeToBubbleType(itemType);
            
            GameEvent.OnPlayerClickBoosterItem(itemType, bubbleType,false);
        }

        private void SetContainerPosX(float x)
        {
            var pos = m_containerTransform.anchoredPosition;
            pos.x = x;
            m_containerTransform.anchoredPosition = pos;
        }

        /// <summary>
        /// States run Closed, Openning, Openned, Closing. A Show during Closing kills the tween,
        /// marks the panel Closed and restarts opening from the current position. Any other
        /// non-Closed state ignores the call. The container slides by its own width, to the
        /// negative side when anchored at X 0. For example, a width of 200 at speed 200 takes one
        /// second.
        /// </summary>
        public void Show()
        {
            if (!m_hasBooster)
            {
                return;
            }
            if (m_state != PanelState.Closed)
            {
                if (m_state == PanelState.Closing)
                {
                    m_containerTransform.DOKill();
                    OnHideComplete();
                    Show();
                }
                return;
            }
            m_state = PanelState.Openning;

            float posX = 0;
            if (m_containerTransform.anchorMin.x == 0)
            {
                posX = -m_containerTransform.rect.size.x;
            }
            else
            {
                posX = m_containerTransform.rect.size.x;
            }

            m_containerTransform.DOAnchorPosX(posX, m_showSpeed).SetSpeedBased().OnComplete(OnShowComplete);
        }

        private void OnShowComplete()
        {
            m_state = PanelState.Openned;
        }

        /// <summary>
        /// The mirror of Show: during Openning it stops the tween, marks the panel Openned and
        /// closes from there, always tweening back to X 0.
        /// </summary>
        public void Hide()
        {
            if (!m_hasBooster)
            {
                return;
            }

            if (m_state != PanelState.Openned)
            {
                if (m_state == PanelState.Openning)
                {
                    m_containerTransform.DOKill();
                    OnShowComplete();
                    Hide();
                }
                return;
            }

            m_state = PanelState.Closing;
            m_containerTransform.DOAnchorPosX(0, m_hideSpeed).SetSpeedBased().OnComplete(OnHideComplete);
        }
        private void OnHideComplete()
        {
            m_state = PanelState.Closed;
        }
    }
}
