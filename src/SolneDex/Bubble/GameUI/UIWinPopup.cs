/*
 * Fills the popup from the level's saved status, then reveals the stars once its in-animation has
 * finished. UpdateWith sets the texts, hides every star and starts a coroutine that waits for the
 * in-animation flag. The coroutine then shows the native ad if asked, turns the stars on one per
 * interval and raises m_onAllAnimCompleted. The UIPopup's in-animation completion sets that flag,
 * and its out-animation start hides the ad. Both public events are cleared on disable, so
 * listeners subscribe again for each showing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using SolneDex.UI;
using SolneDex.UI.InOut;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Level;
using SolneDex.Advertisement;

namespace SolneDex.Bubble.GameUI
{
    /// <summary>
    /// Level-complete popup: "LEVEL n", the score, best score and coin reward, then the stars won one
    /// by one. The next button closes it with the result; the native ad panel is filled in native mode.
    /// </summary>
    public class UIWinPopup : MonoBehaviour
    {
        [SerializeField]
        private Button m_buttonNext;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_levelNameText;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_scoreText;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_bestScoreText;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_coinRewardText;

        // one "star on" object a star, in order
        [SerializeField]
        private GameObject[] m_stars;

        [SerializeField]
        private float m_starInterval = 0.3f;

        // holds the AdContainer; shown only when a native ad goes with the popup
        [SerializeField]
        private GameObject m_nativeAdsPanel;

        private bool m_isNativeAdsMode = false;
        private bool m_isInAnimCompleted = false;
        private bool m_isNativeAdShown = false;

        public event Action m_onClosedWithResultEvent;
        public event Action m_onAllAnimCompleted;

        private void Awake()
        {
            // Needs a UIPopup on the same object; these hooks are added once in Awake, unlike the
            // public events, which are cleared on disable.
            UIPopup popup = this.GetComponent<UIPopup>();
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionCompleteEvent.AddListener(OnInAnimationComplete);
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.Out).m_onAnimtionStartEvent.AddListener(OnOutStartAnimation);
        }

        private void Start()
        {
            m_buttonNext.onClick.AddListener(OnButtonNextClick);
        }

        private void OnEnable()
        {
            // Cleared on each enable so that an in-animation finished in an earlier showing cannot
            // start the stars early.
            m_isInAnimCompleted = false;
        }

        private void OnDisable()
        {
            // Dropping the listeners keeps handlers from one showing from firing in the next.
            m_onClosedWithResultEvent = null;
            m_onAllAnimCompleted = null;
            HideNativeUI();
        }

        #region api
        public void UpdateWith(bool isNativeAds, int levelName, int coinReward)
        {
            m_isNativeAdsMode = isNativeAds;
            if (m_nativeAdsPanel != null)
            {
                m_nativeAdsPanel.SetActive(isNativeAds);
            }

            // The score and stars are read from the saved status, so the popup shows whatever was
            // last recorded for this level; only the coin reward is passed in.
            LevelItemStatus levelStatus = LevelManager.Instance.GetLevelStatus(levelName);
            m_levelNameText.text = string.Format("LEVEL {0}", levelName);
            m_scoreText.text = levelStatus.m_lastScore.ToString();
            if (m_bestScoreText != null)
            {
                m_bestScoreText.text = levelStatus.m_highestScore.ToString();
            }
            m_coinRewardText.text = coinReward.ToString();

            for (int i = 0; i < m_stars.Length; i++)
            {
                m_stars[i].SetActive(false);
            }

            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Game_Win);

            // Stops a reveal still running from an earlier call, so two coroutines do not turn on
            // stars together.
            StopAllCoroutines();
            StartCoroutine(ShowResultCoroutine(levelStatus.m_lastStars));
        }
        #endregion

        private IEnumerator ShowResultCoroutine(int starCount)
        {
            // Polls each frame; if the in-animation never completes, no stars appear and
            // m_onAllAnimCompleted is never raised.
            while (!m_isInAnimCompleted)
            {
                yield return null;
            }

            if (m_isNativeAdsMode)
            {
                ShowNativeUI();
            }

            // Clamped to the star objects present: 3 objects and 5 stars shows 3, while 0 stars
            // shows none and the event still fires.
            int shown = Mathf.Min(starCount, m_stars.Length);
            for (int i = 0; i < shown; i++)
            {
                // The wait comes before each star, so with 0.3 seconds the third star appears 0.9
                // seconds after the in-animation ends.
                yield return new WaitForSeconds(m_starInterval);
                m_stars[i].SetActive(true);
            }

            if (m_onAllAnimCompleted != null)
            {
                m_onAllAnimCompleted();
            }
        }

        private void OnButtonNextClick()
        {
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);

            if (m_onClosedWithResultEvent != null)
            {
                m_onClosedWithResultEvent();
            }
        }

        #region ui anim
        private void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            m_isInAnimCompleted = true;
        }

        private void OnOutStartAnimation(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            HideNativeUI();
        }

        private void ShowNativeUI()
        {
            var container = this.GetComponentInChildren<AdContainer>();
            if (container == null)
            {
                return;
            }
            Rect adRect;
            // The container's laid-out rectangle gives the ad's size and corner, truncated to
            // whole numbers.
            AdLayoutHelper.Layout(container.GetComponent<RectTransform>(), 1.47f, 150f, 5f, out adRect);
            AdvertisementManager.Instance.NativeAdShow(AdvertisementManager.NgsType.SUCCESS,
                (int)adRect.size.x,
                (int)adRect.size.y,
                (int)adRect.xMin,
                (int)adRect.yMin);
            // Recorded so that HideNativeUI calls the ad manager only when this popup showed an
            // ad.
            m_isNativeAdShown = true;
        }

        private void HideNativeUI()
        {
            if (!m_isNativeAdShown)
            {
                return;
            }
            // Cleared first, so the out-animation start and OnDisable, which both call this
            // method, hide the ad only once.
            m_isNativeAdShown = false;
            var adsMgr = AdvertisementManager.Instance;
            if (adsMgr != null)
            {
                adsMgr.NativeAdHide();
            }
        }
        #endregion
    }
}
