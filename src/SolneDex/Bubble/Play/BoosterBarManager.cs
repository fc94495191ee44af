/*
 * Keeps the right booster bar in step with gameplay. It hides the bar while the turret is being
 * dragged and shows it again afterwards. It refreshes the bar whenever the inventory changes. On
 * each consume-item event it deducts one item and reports the item's coin value to analytics.
 * Every subscription made in Start is removed in OnDestroy.
 */
using SolneDex.Bubble.Data;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class BoosterBarManager : MonoBehaviour
    {
        public UIBoosterBar3 m_rightBoosterBar;
        
        private void Start()
        {
            GameEvent.m_onTurretDragStateChangeEvent += OnTurretDragStateChange;
            CurrentEventManager.Subscribe<Event.OnComsumeInventoryItemEvent>(OnComsumeInventoryItem);
            Player.Instance.m_inventory.m_onGameItemChangeEvent += OnInventoryCountChange;
        }

        private void OnDestroy()
        {
            GameEvent.m_onTurretDragStateChangeEvent -= OnTurretDragStateChange;
            CurrentEventManager.Unsubscribe<Event.OnComsumeInventoryItemEvent>(OnComsumeInventoryItem);
            // The player instance may already be gone during teardown, so unsubscribing from the
            // inventory depends on HasInstance.
            if (Player.HasInstance)
            {
                Player.Instance.m_inventory.m_onGameItemChangeEvent -= OnInventoryCountChange;
            }
        }

        public void OnInventoryCountChange(GameItem.Type itemType, int count)
        {
            UpdateAllBoosterBarUI();
        }

        private void OnTurretDragStateChange(BaseBubbleTurret turret)
        {
            // The bar is hidden for the whole drag and shown again when dragging stops.
            if (turret.m_isDragging)
            {
                HideAllBoosterBar();
            }
            else
            {
                ShowAllBoosterBar();
            }
        }
        
        /// <summary>
        /// 初始化所有道具
        /// </summary>
        public void InitAllBoosterBar()
        {
            if (m_rightBoosterBar != null)
                m_rightBoosterBar.InitBooster();
        }

        /// <summary>
        /// 显示所有道具
        /// </summary>
        public void ShowAllBoosterBar()
        {
            if (m_rightBoosterBar != null)
                m_rightBoosterBar.Show();
        }
        /// <summary>
        /// 隐藏所有道具
        /// </summary>
        public void HideAllBoosterBar()
        {
            if (m_rightBoosterBar != null)
                m_rightBoosterBar.Hide();
        }

        /// <summary>
        /// 更新所有 ui
        /// </summary>
        private void UpdateAllBoosterBarUI()
        {
            if (m_rightBoosterBar != null)
                m_rightBoosterBar.UpdateBoosterUI();
        }

        /// <summary>
        /// 消耗道具
        /// </summary>
        /// <param name="e"></param>
        private void OnComsumeInventoryItem(Event.OnComsumeInventoryItemEvent e)
        {
            var inventory = Player.Instance.m_inventory;
            var gameItemType = e.itemType;
            // An event that names an item type consumes that item directly. Otherwise the bubble
            // type is mapped to an item, and if no item matches, nothing is consumed or reported.
            if (e.itemType != GameItem.Type.None)
            {
                inventory.ConsumeItem(e.itemType, 1);
            }
            else
            {
                var itemType = UIBoosterBar.BubbleTypeToItemType(e.bubbleType);
                if (itemType == GameItem.Type.None)
                {
                    return;
                }
                gameItemType = itemType;
                inventory.ConsumeItem(itemType, 1);
            }
            // Coins and Award10 are excluded, so only booster items are reported as used props.
            if (gameItemType != GameItem.Type.None && gameItemType != GameItem.Type.Coin &&
                gameItemType != GameItem.Type.Award10)
            {
                var saleItemInfo = ResourceManager.Instance.m_saleItemInfo;
                // The coin value is looked up across the shop, pre-game and in-game listings, so
                // an item sold in any of them is found.
                var saleItem = saleItemInfo.GetItemByGameItemType(gameItemType,
                    SaleItemInfo.SaleAt.Shop | SaleItemInfo.SaleAt.PreGame | SaleItemInfo.SaleAt.InGame);
                int coinValue = saleItem.m_coin;

                var gameAnalyticsManager = this.FindObjectOfTypeInCache<Analytics.GameAnalyticsManager>();
                gameAnalyticsManager.UseProp(gameItemType.ToString(), 1, coinValue);
            }
        }
    }
}
