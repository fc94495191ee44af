/*
 * Shows the in-game sale entry for a booster type and charges for it: UpdateUI fills icons, texts
 * and the total price, and enables buying only when the coin balance covers it. A click consumes
 * that total and raises m_onBuyBoosterEvent with the unit count. Subscribers are dropped in Awake
 * and OnDisable, so they must be added again after each disable.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using SolneDex.Bubble.Data;

namespace SolneDex.Bubble.GameUI
{
    public class UIBuyBooster : MonoBehaviour
    {
        [SerializeField]
        private Image m_descPropImg;

        [SerializeField]
        private Image m_propImg;

        [SerializeField]
        private Button m_buyButton;

        [SerializeField]
        private TextMeshProUGUI m_descText;

        [SerializeField]
        private TextMeshProUGUI m_titleText;

        [SerializeField]
        private TextMeshProUGUI m_coinText;

        [SerializeField]
        private TextMeshProUGUI m_propCount;

        /// <summary>
        /// Price and count from the last successful UpdateUI; both are 0 before one, so a click
        /// then passes 0 to ConsumeItem and reports 0.
        /// </summary>
        private int _coinCount;
        private int _buyCount;

        // event
        public event Action<int> m_onBuyBoosterEvent;

        void Awake()
        {
            _buyCount = 0;
            _coinCount = 0;
            m_onBuyBoosterEvent = null;

            m_buyButton.onClick.AddListener(OnBuyPropClick);
        }

        void OnDisable()
        {
            m_onBuyBoosterEvent = null;
            _buyCount = 0;
            _coinCount = 0;
        }

        public void UpdateUI(GameItem.Type type)
        {
            var saleItem = ResourceManager.Instance.m_saleItemInfo.GetItemByGameItemType(type, Data.SaleItemInfo.SaleAt.InGame);
            if (saleItem == null)
            {
                Debug.LogError("UIMoreBubbles: Can't found Game Item type info ! type is " + GameItem.ToName(type));
                // A missing entry leaves the previous texts, price and button state unchanged.
                return;
            }

            m_descPropImg.overrideSprite = saleItem.m_icon;
            m_propImg.overrideSprite     = saleItem.m_icon;
            m_titleText.text             = saleItem.m_title;
            m_descText.text              = saleItem.m_desc;
            // Example: m_coin 50 and m_count 3 show 150, and the X3 label appears only because the
            // count exceeds 1.
            m_coinText.text              = (saleItem.m_coin * saleItem.m_count).ToString();
            m_propCount.text             = string.Format("X{0}", saleItem.m_count);
            m_propCount.gameObject.SetActive(saleItem.m_count > 1);

            _coinCount = saleItem.m_coin * saleItem.m_count;
            _buyCount = saleItem.m_count;

            var playerCoins = Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin);
            m_buyButton.interactable = playerCoins >= _coinCount;
        }

        private void OnBuyPropClick()
        {
            Player.Instance.m_inventory.ConsumeItem(GameItem.Type.Coin, _coinCount);

            if (m_onBuyBoosterEvent != null)
            {
                m_onBuyBoosterEvent(_buyCount);
            }
        }
    }
}
