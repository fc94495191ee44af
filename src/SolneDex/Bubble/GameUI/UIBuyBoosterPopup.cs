/*
 * Sells one unit of a game item at its in-game coin price. Init stores the type, drops any earlier
 * buy listener and refreshes the description, icon, price and button. A click rechecks the
 * balance: when short it only refreshes, otherwise it spends the price, adds one item, raises
 * m_onBuyCompleteEvent and hides the popup through UIManager. The popup's in and out animation
 * starts show and hide the top bar.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using SolneDex.Bubble.Data;
using SolneDex.UI;
using SolneDex.UI.InOut;

namespace SolneDex.Bubble.GameUI
{
    public class UIBuyBoosterPopup : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_descText;

        [SerializeField]
        private Image m_image;

        [SerializeField]
        private Button m_buyButton;

        [SerializeField]
        private TextMeshProUGUI m_coinText;

        private UIPopup m_popup;

        public Action<UIBuyBoosterPopup> m_onBuyCompleteEvent;

        public GameItem.Type m_itemType { get; private set; }

        public bool m_isBuyComplete { get; private set; }

        void Awake()
        {
            m_popup = this.GetComponent<UIPopup>();
            // Requires a UIPopup on the same object when Awake runs.
            m_popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionStartEvent.AddListener(OnInAnimationInStart);

            m_popup.m_mainAnimation.GetAnimationSet(UIAnimationType.Out).m_onAnimtionStartEvent.AddListener(OnInAnimationOutStart);
        }

        void Start()
        {
            m_buyButton.onClick.AddListener(OnBuyButtonClick);
        }

        void OnBuyButtonClick()
        {
            var saleItem = ResourceManager.Instance.m_saleItemInfo.GetItemByGameItemType(m_itemType, Data.SaleItemInfo.SaleAt.InGame);
            var coinValue = saleItem.m_coin;
            // The balance may have changed since UpdateUI; example: price 40 and 30 coins lead
            // only to a refresh, which disables the button.
            if (coinValue > Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin))
            {
                this.UpdateUI();
            }
            else
            {
                Player.Instance.m_inventory.ConsumeItem(GameItem.Type.Coin, coinValue);
                Player.Instance.m_inventory.AddItem(m_itemType, 1);

                if (m_onBuyCompleteEvent != null)
                {
                    // The listener runs before the hide request is made.
                    m_onBuyCompleteEvent(this);
                }

                UIManager.Instance.HidePopup(this.GetComponent<UIPopup>());
            }
        }

        void OnHideByButton(UIButton button)
        {
            OnHideBySelf();
        }

        void OnHideBySelf()
        {
            m_onBuyCompleteEvent = null;
        }

        public void Init(GameItem.Type type)
        {
            m_itemType                  = type;
            // Listeners set before Init are cleared, so subscribe after calling it.
            m_onBuyCompleteEvent        = null;
            m_isBuyComplete             = false;
            
            this.UpdateUI();
        }

        void UpdateUI()
        {
            var saleItem = ResourceManager.Instance.m_saleItemInfo.GetItemByGameItemType(m_itemType, Data.SaleItemInfo.SaleAt.InGame);
            m_descText.text = saleItem.m_desc;
            m_image.sprite = saleItem.m_icon;
            var coinValue = saleItem.m_coin;
            m_coinText.text = coinValue.ToString();

            // The button is enabled when the price is at most the coin balance; an equal amount is
            // enough.
            m_buyButton.interactable = coinValue <= Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin);
        }

        void OnInAnimationInStart(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            this.FindObjectOfTypeInCache<UITopBar>().Show(instant);
        }

        void OnInAnimationOutStart(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            // Within a level scene the top bar stays shown when the popup closes.
            if(this.FindObjectOfTypeInCache<SceneManager>().m_currentScene.SceneType != SceneInfo.Type.Level)
            {
                var topBar =this.FindObjectOfTypeInCache<UITopBar>();
                topBar.Hide(instant);
            }
        }
    }
}
