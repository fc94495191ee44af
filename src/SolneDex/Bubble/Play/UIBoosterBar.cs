/*
 * Main booster bar for play. It collects its UIBooster children, routes their clicks into
 * GameEvent.OnPlayerClickBoosterItem, opens a buy popup when an item runs out, and consumes
 * inventory and reports analytics when a booster is used. It keeps the boosters in step with
 * inventory changes and game start through events subscribed in Start and removed in OnDestroy. It
 * also moves itself vertically depending on whether an ad banner is shown, and can lift one
 * booster into a highlight root for tutorials.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using SolneDex.Advertisement;
using SolneDex.Analytics;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play.Event;
using SolneDex.Bubble.Play.Logic;
using SolneDex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    public class UIBoosterBar : UIBaseBoosterBar
    {
        UIBooster[] m_boosterList;

        [SerializeField]
        CanvasGroup canvasGroup;
        Player m_player;

        [SerializeField]
        GameObject _highlightRoot;

        [SerializeField]
        Canvas _thisCanvas;

        /// <summary>
        /// The booster currently lifted into _highlightRoot; null when nothing is highlighted.
        /// </summary>
        UIBooster m_curHighlightBooster;

        public UIBoosterBar()
        {
        }

        private void Awake()
        {
            InitBoosters();
        }

        /// <summary>
        /// Includes inactive children so that hidden boosters are wired too. The click lambda
        /// captures the per-iteration item, so each button reports its own booster. The position
        /// captured here is the Y restored when a banner is visible.
        /// </summary>
        private void InitBoosters()
        {
            m_boosterList = GetComponentsInChildren<UIBooster>(true);
            for (int i = 0; i < m_boosterList.Length; i++)
            {
                var item = m_boosterList[i];
                item.m_button.onClick.AddListener(() => { OnBoosterClick(item); });
            }

            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            m_DefaultPos = m_rectTransform.anchoredPosition3D;
        }

        void ShowReplenishment(GameItem.Type type, bool useAfterBuy)
        {
            StartCoroutine(ShowReplenishmentCoroutine(type, useAfterBuy));
        }

        /// <summary>
        /// Waits one frame at a time until the popup object is deactivated, whether by a purchase
        /// or by other means. Only then, and only if the player now owns the item, does it replay
        /// the click. A closed popup with no purchase leaves the count at 0, so nothing happens.
        /// </summary>
        IEnumerator ShowReplenishmentCoroutine(GameItem.Type type, bool useAfterBuy)
        {
            var popup = Singleton<UIManager>.Instance.PushPopup(UIPopupNameType.BuyBooster, false, false).GetComponent<UIBuyBooster>();

            popup.UpdateUI(type);

            // A purchase adds the bought amount to the inventory and then hides the popup, which
            // ends the wait below.
            popup.m_onBuyBoosterEvent += (int count) =>
            {
                m_player.m_inventory.AddItem(type, count);
                Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.BuyBooster, false);
            };

            while (popup.gameObject.activeSelf)
            {
                yield return null;
            }

            if (useAfterBuy)
            {
                int itemCount = m_player.m_inventory.GetItemCount(type);
                if (itemCount > 0)
                {
                    OnBoosterClick(GetUIBoosterByGameItemType(type));
                }
            }
        }

        /// <summary>
        /// Returns true only if an inventory tutorial was running and is now stopped.
        /// </summary>
        public override bool HideTutorial()
        {
            var curTuto = TutorialManager.Instance.m_curTutorial;
            if (curTuto == null || curTuto.Type != TutorialType.Inventory)
            {
                return false;
            }

            curTuto.StopTutorial();
            return true;
        }

        /// <summary>
        /// Rejects clicks when the booster is blocked or when the shoot logic reports any block
        /// reason. The tutorial is dismissed before the count check, so even a click that opens the
        /// buy popup ends it. With stock, MagicBottle blocks itself until the next game start
        /// clears it. The event carries the mapped bubble type, which is None for non-bubble items.
        /// </summary>
        private void OnBoosterClick(UIBooster item)
        {
            if (item.m_blocked)
            {
                return;
            }

            var logicManager = this.FindObjectOfTypeInCache<LogicManager>();
            var blockReason = logicManager.m_shootLogic.m_blockReason;
            if (blockReason != ShootLogic.BlockReasonType.None)
            {
                return;
            }

            bool isTutoHide = HideTutorial();
            Inventory inventory = m_player.m_inventory;
            if (inventory.GetItemCount(item.m_type) <= 0)
            {
                ShowReplenishment(item.m_type, true);
                return;
            }

            if (item.m_type == GameItem.Type.MagicBottle)
            {
                item.SetBlock(true);
            }
            BubbleType.Type itemType = ItemTypeToBubbleType(item.m_type);
            GameEvent.OnPlayerClickBoosterItem(item.m_type, itemType, isTutoHide);
        }

        public override bool m_lock
        {
            set { canvasGroup.interactable = !value; }
        }


        /// <summary>
        /// m_player is assigned here, and OnDestroy uses it to unsubscribe from the inventory.
        /// </summary>
        private void Start()
        {
            Singleton<AdvertisementManager>.Instance.m_onBannerVisibleChanged += OnBannerVisibleChanged;
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
            CurrentEventManager.Subscribe<OnComsumeInventoryItemEvent>(OnComsumeInventoryItem);
            m_player = Singleton<Player>.Instance;
            m_player.m_inventory.m_onGameItemChangeEvent += OnInventoryCountChange;
        }

        private void OnDestroy()
        {
            if (Singleton<AdvertisementManager>.Instance != null)
            {
                Singleton<AdvertisementManager>.Instance.m_onBannerVisibleChanged -= OnBannerVisibleChanged;
            }
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
            CurrentEventManager.Unsubscribe<OnComsumeInventoryItemEvent>(OnComsumeInventoryItem);
            m_player.m_inventory.m_onGameItemChangeEvent -= OnInventoryCountChange;
        }

        public void OnInventoryCountChange(GameItem.Type name, int c)
        {
            UpdateBooster();
        }

        void OnBannerVisibleChanged()
        {
            UpdatePosForAdsBanner();
        }

        void OnGameStart(OnGameStartEvent e)
        {
            UpdateBooster(true);
        }

        /// <summary>
        /// With a banner the bar keeps its original Y; without one it drops to 0. For example, a
        /// default Y of 120 gives 120 with a banner and 0 without.
        /// </summary>
        void UpdatePosForAdsBanner()
        {
            if (m_rectTransform == null)
            {
                return;
            }

            var curPos = m_rectTransform.anchoredPosition3D;

            var isShowBanner = Singleton<AdvertisementManager>.Instance.HasBanner();

            var posY = isShowBanner ? m_DefaultPos.y : 0;
            m_rectTransform.anchoredPosition3D = new Vector3(curPos.x, posY, curPos.z);
        }

        /// <summary>
        /// Nulls are skipped. clearBlock is passed only on game start, which lifts blocks such as
        /// the MagicBottle one.
        /// </summary>
        void UpdateBooster(bool clearBlock = false)
        {
            for (int i = 0; i < m_boosterList.Length; i++)
            {
                var item = m_boosterList[i];
                if (item == null)
                {
                    continue;
                }

                if (clearBlock)
                {
                    item.SetBlock(false);
                }
                item.UpdateState();
            }
        }

        public UIBooster GetUIBoosterByGameItemType(GameItem.Type type)
        {
            for (int i = 0; i < m_boosterList.Length; i++)
            {
                var item = m_boosterList[i];
                if (item == null)
                {
                    continue;
                }
                if (item.m_type == type)
                {
                    return item;
                }
                item.UpdateState();
            }

            return null;
        }

        /// <summary>
        /// An explicit item type is consumed directly. Otherwise the bubble type is mapped back to
        /// an item, and if that gives None the method returns without refreshing. Coin and Award10
        /// are excluded from the usage report. The price comes from the sale entry found across
        /// shop, pre-game and in-game sale locations.
        /// </summary>
        void OnComsumeInventoryItem(OnComsumeInventoryItemEvent e)
        {
            if (this.FindObjectOfTypeInCache<BoosterBarManager>() != null) { return; } // the booster bar manager consumes it
            var inventory = m_player.m_inventory;
            var itemType = e.itemType;
            if (e.itemType != GameItem.Type.None)
            {
                inventory.ConsumeItem(e.itemType, 1);
            }
            else
            {
                var type = BubbleTypeToItemType(e.bubbleType);
                if (type == GameItem.Type.None)
                {
                    return;
                }
                itemType = type;
                inventory.ConsumeItem(type, 1);
            }
            if (itemType != GameItem.Type.None &&
                itemType != GameItem.Type.Coin &&
                itemType != GameItem.Type.Award10)
            {
                var info = ResourceManager.Instance.m_saleItemInfo;
                var item = info.GetItemByGameItemType(itemType, SaleItemInfo.SaleAt.Shop | SaleItemInfo.SaleAt.PreGame | SaleItemInfo.SaleAt.InGame);
                int price = item.m_coin;
                var analytics = CachedMonoBehavior<GameAnalyticsManager>.Instance;
                analytics.UseProp(itemType.ToString(), 1, price);
            }

            UpdateBooster(false);
        }

        /// <summary>
        /// Maps the four bubble boosters to bubble types; any other item, such as MagicBottle,
        /// yields None. It is the inverse of BubbleTypeToItemType.
        /// </summary>
        public static BubbleType.Type ItemTypeToBubbleType(GameItem.Type type)
        {
            switch (type)
            {
                case GameItem.Type.FireBubble:
                    return BubbleType.Type.FireBubble;
                case GameItem.Type.LavaBubble:
                    return BubbleType.Type.LavaBubble;
                case GameItem.Type.RainbowBuble:
                    return BubbleType.Type.RainbowBubble;
                case GameItem.Type.BombBubble:
                    return BubbleType.Type.BombBubble;
                default:
                    return BubbleType.Type.None;
            }
        }

        public static GameItem.Type BubbleTypeToItemType(BubbleType.Type type)
        {
            switch (type)
            {
                case BubbleType.Type.FireBubble:
                    return GameItem.Type.FireBubble;
                case BubbleType.Type.RainbowBubble:
                    return GameItem.Type.RainbowBuble;
                case BubbleType.Type.LavaBubble:
                    return GameItem.Type.LavaBubble;
                case BubbleType.Type.BombBubble:
                    return GameItem.Type.BombBubble;
                default:
                    return GameItem.Type.None;
            }
        }

        private Vector3 m_DefaultPos;
        private RectTransform m_rectTransform;

        /// <summary>
        /// Only one booster can be highlighted at a time; a second request logs an error and
        /// returns null. Highlighting finds the first booster of the type, fixes the anchors at the
        /// centre with the slot's size, and reparents it under _highlightRoot keeping its world
        /// position so it stays in place visually. Unhighlighting takes the UIBooster under the
        /// highlight root, parents it back under the stored booster's transform, and stretches it
        /// to fill its parent with a zero offset.
        /// </summary>
        public override UIBaseBooster HighlightItem(GameItem.Type type, bool highlight)
        {
            if (highlight)
            {
                if (m_curHighlightBooster != null)
                {
                    Debug.LogError("error");
                    return null;
                }

                m_curHighlightBooster = m_boosterList.FirstOrDefault((item) => { return item.m_type == type; });
                var numComponent = m_curHighlightBooster.GetComponentInChildren<UIBooster>();
                var curRect = numComponent.GetComponent<RectTransform>();
                RectTransform cloneTrans = m_curHighlightBooster.GetComponent<RectTransform>();
                curRect.anchorMax = new Vector2(0.5f, 0.5f);
                curRect.anchorMin = new Vector2(0.5f, 0.5f);
                curRect.sizeDelta = cloneTrans.sizeDelta;
                numComponent.transform.SetParent(_highlightRoot.transform,true);
                return numComponent;
            }
            else
            {
                var itemCom = _highlightRoot.transform.GetComponentInChildren<UIBooster>();
                var curTransform = itemCom.GetComponent<RectTransform>();
                itemCom.transform.SetParent(m_curHighlightBooster.transform, false);
                curTransform.anchorMax = Vector2.one;
                curTransform.anchorMin = Vector2.zero;
                curTransform.sizeDelta = Vector2.zero;
                curTransform.anchoredPosition = Vector2.zero;
                m_curHighlightBooster = null;
                return itemCom;
            }
        }
    }
}
