/*
 * Shows a free-video button, with its spin animation, when fewer than two videos were played
 * today, at least 300 seconds have passed since the last play and a video ad is available. While
 * hidden, Update polls those conditions every two unscaled seconds. A click hides the button,
 * resumes polling, counts the play, plays the video and stores the time; a completed video adds
 * 100 coins and shows the award popup. The daily count lives in GameDataManager, the last play
 * time as a string in PlayerPrefs.
 */
using System;
using SolneDex.Advertisement;
using SolneDex.Bubble.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UIFreeVideoAds : MonoBehaviour
    {
        [SerializeField]
        private Button m_freeVideoButton;

        [SerializeField]
        private SpinAnim m_spinAnim;

        private int m_lastPlayTimesOneDay;
        /// <summary>
        /// Unscaled seconds since the last poll.
        /// </summary>
        private float m_timeSpace;
        /// <summary>
        /// True while waiting to re-show the button; Update returns at once when false.
        /// </summary>
        private bool m_isChecking;

        private readonly string ONE_DAY_PLAY_COUNT  = "lastPlayVideoCountInOneDay";
        private readonly string LAST_PLAY_DATE_TIME = "lastPlayVideoDate";
        private readonly int FREE_BUTTON_INTERVAL   = 300;

        void Start()
        {
            InitUI();

            m_freeVideoButton.onClick.AddListener(OnFreeVideoButtonClicked);
        }

        void Update()
        {
            if (!m_isChecking)
            {
                return;
            }

            m_timeSpace += Time.unscaledDeltaTime;
            if (m_timeSpace > 2)
            {
                m_timeSpace = 0;
                UpdateFreeButton();
            }
        }

        private void InitUI()
        {
            var playCountInOneDay = GameDataManager.Instance.GetInt(ONE_DAY_PLAY_COUNT, 0);
            var lastPlayTime      = PlayerPrefs.GetString(LAST_PLAY_DATE_TIME, string.Empty);
            var curDateTime       = DateTime.Now;
            var lastDateTime      = curDateTime;
            // If nothing parses, TryParse sets lastDateTime to DateTime.MinValue, whose date is
            // not today, so the daily count resets to 0.
            DateTime.TryParse(lastPlayTime, out lastDateTime);
            if (lastDateTime.Date != curDateTime.Date)
            {
                playCountInOneDay = 0;
                GameDataManager.Instance.SetInt(ONE_DAY_PLAY_COUNT, 0);
            }
            m_lastPlayTimesOneDay = playCountInOneDay;
            // Example: last play 10:00:00 and now 10:04:00 give 240 seconds, below 300, so the
            // button hides and polling starts.
            var timeInterval      = (int)curDateTime.Subtract(lastDateTime).TotalSeconds;
            var hasVideo          = AdvertisementManager.Instance.IsVideoAdAvailable();
            // 2 is the daily limit; all three conditions must hold.
            var canShow           = playCountInOneDay < 2 && timeInterval >= FREE_BUTTON_INTERVAL && hasVideo;

            ShowFreeVideoBtn(canShow);
            if (!canShow)
            {
                CheckFreeVideoVisibility();
            }
        }

        private void CheckFreeVideoVisibility()
        {
            if (m_isChecking)
            {
                return;
            }
            m_isChecking = true;
        }
        
        private void ShowFreeVideoBtn(bool isShow)
        {
            m_freeVideoButton.gameObject.SetActive(isShow);
            if (m_spinAnim != null)
            {
                m_spinAnim.gameObject.SetActive(isShow);
            }
        }

        private void IncreasePlayCount()
        {
            var lastSavedDate = PlayerPrefs.GetString(LAST_PLAY_DATE_TIME, string.Empty);
            var curDate       = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            var lastDate      = curDate;
            DateTime.TryParse(lastSavedDate, out lastDate);

            // Both dates are cut to midnight so Compare tests only the calendar day.
            lastDate = new DateTime(lastDate.Year, lastDate.Month, lastDate.Day, 0, 0, 0);
            if (DateTime.Compare(curDate, lastDate) == 0)
            {
                m_lastPlayTimesOneDay++;
            }
            else
            {
                m_lastPlayTimesOneDay = 0;
            }
            GameDataManager.Instance.SetInt(ONE_DAY_PLAY_COUNT, m_lastPlayTimesOneDay);
        }

        private void UpdateFreeButton()
        {
            var hasVideo = AdvertisementManager.Instance.IsVideoAdAvailable();
            // With no ad the poll ends early and m_isChecking stays true, so checking goes on.
            if (!hasVideo)
            {
                return;
            }

            var lastPlayTime      = PlayerPrefs.GetString(LAST_PLAY_DATE_TIME, string.Empty);
            var timeLast          = DateTime.Now;
            DateTime.TryParse(lastPlayTime, out timeLast);
            var currentTime       = DateTime.Now;
            var timeInterval      = (int)currentTime.Subtract(timeLast).TotalSeconds;
            var playCountInOneDay = GameDataManager.Instance.GetInt(ONE_DAY_PLAY_COUNT, 0);
            if (timeInterval >= FREE_BUTTON_INTERVAL && playCountInOneDay < 2)
            {
                ShowFreeVideoBtn(true);
                // Polling stops once the button is back.
                m_isChecking = false;
            }
        }

        private void OnFreeVideoButtonClicked()
        {
            ShowFreeVideoBtn(false);
            CheckFreeVideoVisibility();
            // Runs before the new time is saved below, so IncreasePlayCount compares today with
            // the previous play's date.
            IncreasePlayCount();

            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            AdvertisementManager.Instance.PlayVideo(AdsVideoCompletedCb);
            PlayerPrefs.SetString(LAST_PLAY_DATE_TIME, DateTime.Now.ToString());
        }

        /// <summary>
        /// Coins are granted only from this completion callback passed to PlayVideo.
        /// </summary>
        private void AdsVideoCompletedCb()
        {
            Player.Instance.m_inventory.AddItem(GameItem.Type.Coin, 100);
            ShowAwardCoinDialog();
        }

        private void ShowAwardCoinDialog()
        {
            UI.UIManager.Instance.ShowPopup(UI.UIPopupNameType.HintAwardCoin);
        }
    }
}
