/*
 * Shows the coin reward on a popup and hides the dev icon ad while a menu scene exists, then asks
 * the menu scene to show dev icon ads again once the popup's out animation completes.
 */
using UnityEngine;
using TMPro;
using SolneDex.Advertisement;
using SolneDex.UI;

namespace SolneDex.Bubble.GameUI
{
    public class HintRewardCoinPopup : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_rewardCoinsTxt;

        void Start()
        {
            UIPopup popup = this.GetComponent<UIPopup>();
            // Needs a UIPopup on the same object; the listener is added once, in Start.
            popup.m_mainAnimation.GetAnimationSet(UI.InOut.UIAnimationType.Out).m_onAnimtionCompleteEvent.AddListener(OnOutAnimationComplete);
        }

        public void UpdateUI(int coins)
        {
            if (MenuScene.Instance)
            {
                AdvertisementManager.Instance.HideDevIconAd();
            }

            m_rewardCoinsTxt.SetText(coins.ToString());
        }

        private void OnOutAnimationComplete(UI.InOut.UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            if(MenuScene.Instance)
            {
                MenuScene.Instance.UpdateDevIconAdsVisible(true);
            }
        }
    }
}
