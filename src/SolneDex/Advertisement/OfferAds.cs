/*
 * Shows or hides an offer button depending on whether AdvertisementManager reports an offer of
 * type ALL. It re-checks at Start, after each click and every m_intervalTime seconds in
 * FixedUpdate. A click asks the manager to show the offer, and the reward callback adds the coins
 * to the player's inventory and shows them in a HintAwardCoin popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Advertisement
{
    public class OfferAds : MonoBehaviour
    {
        [SerializeField]
        private Button m_button = null;

        private float m_currentTime = 0;
        [SerializeField]
        private float m_intervalTime = 2f;

        private void Start()
        {
            UpdateUI();

            m_button.onClick.AddListener(OfferAdClicked);
        }

        private void OfferAdClicked()
        {
            AdvertisementManager.Instance.ShowOffer(AdvertisementManager.OfferAdTaskType.ALL, OnOfferCoinRewarded);

            UpdateUI();
        }

        private void UpdateUI()
        {
            bool isHaveOffer = AdvertisementManager.Instance.HasOffer(AdvertisementManager.OfferAdTaskType.ALL);
            // Both the Button and its image are toggled, so without an offer the button is neither
            // clickable nor visible.
            m_button.enabled = isHaveOffer;
            m_button.image.enabled = isHaveOffer;
        }

        private void OnOfferCoinRewarded(int coins)
        {
            UI.UIPopup popup = UI.UIManager.Instance.GetFirstActivePopup();
            // The popup is reused only when the first active one is already HintAwardCoin;
            // otherwise a new one is opened.
            if (popup == null || popup.m_popupName != UI.UIPopupNameType.HintAwardCoin)
            {
                popup = UI.UIManager.Instance.ShowPopup(UI.UIPopupNameType.HintAwardCoin, false);
            }

            // With zero or negative coins the inventory is unchanged, but the popup is still
            // updated with that value.
            if (coins > 0)
            {
                Bubble.Player.Instance.m_inventory.AddItem(Bubble.GameItem.Type.Coin, coins);
            }

            Bubble.GameUI.HintRewardCoinPopup rewardCoinPopup = popup.GetComponent<Bubble.GameUI.HintRewardCoinPopup>();
            rewardCoinPopup.UpdateUI(coins);
        }

        private void FixedUpdate()
        {
            float deltaTime = Time.deltaTime;
            m_currentTime += deltaTime;

            if (m_currentTime >= m_intervalTime)
            {
                UpdateUI();

                // The counter resets to 0 rather than subtracting the interval, so any overshoot
                // past 2 s is dropped.
                m_currentTime = 0;
            }
        }
    }
}
