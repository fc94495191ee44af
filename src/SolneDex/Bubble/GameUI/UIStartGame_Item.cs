/*
 * One item slot of the start popup, used both for buyable boosters and, as AwardProp, for reward
 * props revealed from the gift box. The active state of the selected image is the bought flag.
 * OnGetButtonClick toggles it, spending or refunding the PreGame sale price times its count, and
 * CancelObtainItem refunds a bought slot when the popup closes. UpdateUI redraws the icon, price
 * and button state.
 */
using DG.Tweening;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UIStartGame_Item : MonoBehaviour
    {
        /// <summary>
        /// AwardProp slots show only the icon. SaleProp slots also show the price and the get
        /// button.
        /// </summary>
        public enum PropType {
            AwardProp,
            SaleProp
        }

        public Image m_image;
        public TextMeshProUGUI m_coinCountText;
        public Button m_getButton;
        public Image m_selectedImg;
        public GameItem.Type m_itemType;
        public RectTransform m_rectTransform;
        public PropType m_propType;

        void Start()
        {
            m_getButton.onClick.AddListener(OnGetButtonClick);
        }

        /// <summary>
        /// Clears the type and selection and moves the slot back to its anchor, undoing any slide
        /// from the award reveal.
        /// </summary>
        public void Init()
        {
            m_itemType = GameItem.Type.None;
            

            if (m_selectedImg != null)
            {
                m_selectedImg.gameObject.SetActive(false);
            }
            
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            m_rectTransform.anchoredPosition = Vector2.zero;

             UpdateUI();
        }

        /// <summary>
        /// Refunds only when the slot is selected and its button is still interactable. A slot
        /// marked by the gift box has a locked button and was never paid for. The type is reset to
        /// None in every case.
        /// </summary>
        public void CancelObtainItem() {
            bool isBought = m_selectedImg.gameObject.activeSelf;
            SaleItemInfo.Item saleItem = ResourceManager.Instance.m_saleItemInfo.GetItemByGameItemType(m_itemType, SaleItemInfo.SaleAt.PreGame);

            if (saleItem == null)
            {
                Debug.LogErrorFormat("Can't get game item type info ,type name is {0}", m_itemType);
                return;
            }
            // For example, a unit price of 50 coins with a count of 2 costs 100.
            var cost = saleItem.m_coin * saleItem.m_count;
            if(isBought == true && m_getButton.interactable)
            {
                Player.Instance.m_inventory.AddItem(GameItem.Type.Coin, cost);
                m_selectedImg.gameObject.SetActive(false);  
            }
            m_itemType = GameItem.Type.None;
        }

        /// <summary>
        /// A second click on a bought slot refunds it. An unaffordable click changes nothing except
        /// playing the sound.
        /// </summary>
        private void OnGetButtonClick()
        {
            var saleItemInfoMgr = ResourceManager.Instance.m_saleItemInfo;
            bool isBought = m_selectedImg.gameObject.activeSelf;
            SaleItemInfo.Item saleItem = saleItemInfoMgr.GetItemByGameItemType(m_itemType, SaleItemInfo.SaleAt.PreGame);
            var cost = saleItem.m_coin * saleItem.m_count;
            if (isBought == true)
            {
                m_selectedImg.gameObject.SetActive(!isBought);
                Player.Instance.m_inventory.AddItem(GameItem.Type.Coin, cost);
            }
            else
            {
                if (cost <= Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin))
                {
                    m_selectedImg.gameObject.SetActive(!isBought);
                    Player.Instance.m_inventory.ConsumeItem(GameItem.Type.Coin, cost);
                }
            }

            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
        }

        public void SetItemType(GameItem.Type type)
        {
            m_itemType = type;
            UpdateUI();
        }

        public void UpdateUI()
        {
            // A selected slot keeps its last look, so coin refreshes leave a bought slot's button
            // enabled for a refund.
            if (m_selectedImg != null && m_selectedImg.gameObject.activeSelf == true)
            {
                return;
            }

            // An empty slot gets a disabled button, a hidden icon and a price of 0.
            if (m_itemType == GameItem.Type.None)
            {
                m_getButton.interactable = false;
                m_image.gameObject.SetActive(false);
                if (m_coinCountText != null)
                {
                    m_coinCountText.text = "0";
                }
                return;
            }

             var saleItemInfoMgr = ResourceManager.Instance.m_saleItemInfo;
            SaleItemInfo.Item saleItem = saleItemInfoMgr.GetItemByGameItemType(m_itemType, SaleItemInfo.SaleAt.PreGame);

            if (saleItem == null)
            {
                Debug.LogErrorFormat("Can't get game item type info ,type name is {0}", m_itemType);
                return;
            }
            Vector3 size = saleItem.m_icon.bounds.size * 100f;
            m_image.overrideSprite = saleItem.m_icon;

            m_image.gameObject.SetActive(true);
            if (m_propType == PropType.AwardProp)
            {
                return;
            }

            var cost = saleItem.m_coin * saleItem.m_count;
            m_coinCountText.text = cost.ToString();
            m_getButton.gameObject.SetActive(true);
            bool isBought = m_selectedImg.gameObject.activeSelf;
            // For example, with a cost of 100 and 80 coins the button is disabled. Spending on
            // another slot reruns this through the popup's coin-change handler.
            if (cost <= Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin) && !isBought)
            {
                m_getButton.interactable = true;
            }
            else
            {
                m_getButton.interactable = false;
            }           
        }
    }
}
