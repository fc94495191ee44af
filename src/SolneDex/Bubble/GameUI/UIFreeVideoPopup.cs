/*
 * Offers a free video or a coin payment under a countdown of m_delayTime seconds, drawn on a
 * progress bar; when it runs out on unscaled time the FreeVideoSupplement popup is hidden. Each
 * enable restarts the countdown, shows the free button only when a video ad is available, and
 * disables the coin button, then, if an in-game ReliveCoin sale entry exists, enables and shows it
 * only when affordable. Either button stops the countdown, plays a click sound and raises its
 * event; both events are cleared on disable.
 */
using System;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.Widget;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UIFreeVideoPopup : MonoBehaviour
    {
        [SerializeField]
        private Button m_buttonFree;

        [SerializeField]
        private Button m_buttonCoin;

        [SerializeField]
        private TMPro.TextMeshProUGUI   m_coinText;
        private float m_totalTime;
        private bool  m_isCountingDown;

        // event
        public event Action m_onButtonFreeClickEvent;
        public event Action m_onButtonCoinClickEvent;

        [SerializeField]
        private int m_delayTime = 10;
        public UINormalProgressBar m_processBar;

        void Start()
        {
            m_buttonFree.onClick.AddListener(OnButtonFreeClick);
            m_buttonCoin.onClick.AddListener(OnButtonCoinClick);

            m_processBar.setupMax(m_delayTime);
            // On the first enable OnEnable runs before Start, so Init runs twice; setupMax is set
            // only here, once.
            this.Init();
        }

        void OnEnable()
        {
            this.Init();
        }

        private void Init()
        {
            m_totalTime         = m_delayTime;
            m_isCountingDown   = true;

            m_buttonCoin.interactable = false;

            var itemList = ResourceManager.Instance.m_saleItemInfo;
            if (itemList != null)
            {
                var itemInfo = itemList.GetItemByGameItemType(GameItem.Type.ReliveCoin, Data.SaleItemInfo.SaleAt.InGame);

                if (itemInfo != null)
                {
                    var playerCoin      = Player.Instance.m_inventory.GetItemCount(GameItem.Type.Coin);
                    // Example: 120 coins and a price of 100 leave 20, enabling and showing the
                    // button; 80 coins leave -20 and hide it.
                    var coinRemaining   = playerCoin - itemInfo.m_coin;

                    m_buttonCoin.interactable = coinRemaining >= 0;
                    m_buttonCoin.gameObject.SetActive(m_buttonCoin.interactable);
                    m_coinText.SetText(itemInfo.m_coin.ToString());
                }
            }

            var hasVideo = Advertisement.AdvertisementManager.Instance.IsVideoAdAvailable();
            m_buttonFree.gameObject.SetActive(hasVideo);
        }

        void OnButtonCoinClick()
        {
            // Stopping the countdown keeps the popup from hiding itself after a choice.
            m_isCountingDown   = false;
            m_totalTime         = m_delayTime;

            AudioManager.Instance.PlaySound(Audio.SfxSoundType.Sfx_Generic_Button_1);
            if (m_onButtonCoinClickEvent != null)
            {
                m_onButtonCoinClickEvent();
            }
        }

        void OnButtonFreeClick()
        {
            m_isCountingDown   = false;
            m_totalTime         = m_delayTime;

            AudioManager.Instance.PlaySound(Audio.SfxSoundType.Sfx_Generic_Button_1);
            if (m_onButtonFreeClickEvent != null)
            {
                m_onButtonFreeClickEvent();
            }
        }

        void Update()
        {
            if (!m_isCountingDown)
                return;

            m_totalTime -= Time.unscaledDeltaTime;
            // The cast truncates, so 9.7 seconds shows 9; negatives clamp to 0.
            m_processBar.ProgressValue = Mathf.Max((int)m_totalTime, 0);
            if (m_totalTime <= 0)
            {
                m_isCountingDown = false;
                m_totalTime = m_delayTime;
                UI.UIManager.Instance.HidePopup(UI.UIPopupNameType.FreeVideoSupplement);
            }
        }

        void OnDisable()
        {
            // Owners must subscribe again after each showing.
            m_onButtonFreeClickEvent = null;
            m_onButtonCoinClickEvent = null;
        }
    }
}
