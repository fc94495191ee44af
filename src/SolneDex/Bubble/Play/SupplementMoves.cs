using SolneDex.Advertisement;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.GameUI;
using SolneDex.UI;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The "more shots" button by the turret, shown when few shots are left. A click offers the shots for coins
    /// (or for a watched video, when one is available); bought shots go into the shooter's queue.
    /// The turret passes it the pointer events over its area.
    /// </summary>
    public class SupplementMoves : MonoBehaviour
    {
        /// <summary>Shown while at most this many shots are left (and some are).</summary>
        [SerializeField]
        int m_showBelowCount = 5;

        /// <summary>The shots one purchase adds.</summary>
        [SerializeField]
        int m_addMovesCount = 10;

        const float PressedScale = 0.9f;

        bool m_isPressed;

        public void UpdateVisibleByCount(int count)
        {
            gameObject.SetActive(count > 0 && count <= m_showBelowCount);
        }

        public void OnPointerDown()
        {
            if (m_isPressed || !gameObject.activeInHierarchy)
            {
                return;
            }
            m_isPressed = true;
            transform.localScale *= PressedScale;
        }

        public void OnPointerUp()
        {
            if (!m_isPressed)
            {
                return;
            }
            m_isPressed = false;
            transform.localScale /= PressedScale;
        }

        public void OnPointerClick()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            UIPopup popup = Singleton<UIManager>.Instance.ShowPopup(UIPopupNameType.FreeVideoSupplement);
            UIFreeVideoPopup freeVideoPopup = popup != null ? popup.GetComponent<UIFreeVideoPopup>() : null;
            if (freeVideoPopup == null)
            {
                return;
            }
            freeVideoPopup.m_onButtonCoinClickEvent += OnBuyWithCoin;
            freeVideoPopup.m_onButtonFreeClickEvent += OnBuyWithVideo;
        }

        void OnBuyWithCoin()
        {
            Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.FreeVideoSupplement);
            SaleItemInfo.Item item = Singleton<ResourceManager>.Instance.m_saleItemInfo.GetItemByGameItemType(
                GameItem.Type.ReliveCoin, SaleItemInfo.SaleAt.InGame);
            Inventory inventory = Singleton<Player>.Instance.m_inventory;
            if (item == null || inventory.GetItemCount(GameItem.Type.Coin) < item.m_coin)
            {
                return;
            }
            inventory.ConsumeItem(GameItem.Type.Coin, item.m_coin);
            AddMoves();
        }

        void OnBuyWithVideo()
        {
            Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.FreeVideoSupplement);
            // the shots come only once a video was watched
            Singleton<AdvertisementManager>.Instance.PlayVideo(AddMoves);
        }

        void AddMoves()
        {
            GameLevel.Instance.m_gameContext.m_userReplenishmentCount++;
            this.FindObjectOfTypeInCache<BubbleShooterManager>().OnDropBubble(
                ReplenishmentReason.Replenishment, BubbleType.Type.RegularBubble, m_addMovesCount);
        }
    }
}
