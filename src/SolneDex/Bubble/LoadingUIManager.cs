/*
 * Shows and removes a single loading overlay, created from a Resources prefab under the UI root
 * and faded through its CanvasGroup. It also coordinates the overlay with the main logo, the ad
 * banner and the native ad. The overlay is found by its "LoadingUI" tag, so a second one is never
 * created while one exists. m_isInDestroy blocks both showing and removing while a fade-out runs.
 * Outside no-ad mode, ShowLoading lays out a native ad for the main page, and RemoveLoadingUI
 * hides it and shows the banner when the fade ends.
 */
using DG.Tweening;
using SolneDex.Advertisement;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble
{
    public class LoadingUIManager : Singleton<LoadingUIManager>
    {

        /// <summary>
        /// True from the start of a fade-out until its completion callback has destroyed the
        /// overlay.
        /// </summary>
        bool m_isInDestroy;

        [SerializeField]
        GameObject m_UIRoot;
        [SerializeField]
        Camera m_uiCamera;

        GameObject m_loadingPrefab;

        MainLogoUI m_mainLogoUI;

        /// <summary>
        /// Records whether SetupNativeUI showed a native ad, so RemoveLoadingUI knows to hide it.
        /// </summary>
        bool _haveNativeAd = false;
        Vector2 m_nativeTopInScreen;

        private void Awake()
        {
            m_loadingPrefab = Resources.Load<GameObject>("PrefabRoot/LoadingUI");
            m_isInDestroy = false;

            m_mainLogoUI = this.FindObjectOfTypeInCache<MainLogoUI>();
        }
        public bool IsShowLoadingUI()
        {
            // An overlay that is fading out counts as not shown.
            return !m_isInDestroy && GameObject.FindGameObjectWithTag("LoadingUI") != null;
        }
        public void ShowLoading(float fadeInDuration = 0.25f, bool logo = false)
        {
            // Nothing is shown while the logo is up; with logo true, the logo is shown instead of
            // the overlay.
            if (m_mainLogoUI.IsShow())
            {
                return;
            }

            if (logo)
            {
                m_mainLogoUI.ShowLogo();
                return;
            }

            GameObject loadingUI = GameObject.FindGameObjectWithTag("LoadingUI");
            if (loadingUI != null)
            {
                return;
            }

            if (m_isInDestroy)
            {
                Debug.LogError("Loading UI is in destroy");
                return;
            }

            loadingUI = Instantiate(m_loadingPrefab);
            loadingUI.transform.SetParent(m_UIRoot.transform, false);

            CanvasGroup group = loadingUI.GetComponent<CanvasGroup>();
            // The overlay starts transparent and fades to opaque over fadeInDuration.
            group.alpha = 0;

            group.DOFade(1f, fadeInDuration).SetEase(Ease.InOutSine);

            Player player = Singleton<Player>.Instance;

            // Then only show native
            if (player != null && (player.IsNoAdMode() == false))
            {
                AdvertisementManager.NgsType currentNgsPage = AdvertisementManager.NgsType.MAIN;  // only show native while loading on the main screen
                Debug.LogWarning("show loading ui current page name is " + currentNgsPage);

                SetupNativeUI(currentNgsPage);
            }
        }


        void OnFinishDestroyLoadingUI()
        {
        }

        public void RemoveLoadingUI(float fadeoutSpeed = 0.5f)
        {
            // do not care what happen with logo
            CachedMonoBehavior<MainLogoUI>.Instance.HideLogo();
            var loadingUI = GameObject.FindGameObjectWithTag("LoadingUI");
            if (loadingUI == null)
            {
                return;
            }


            if (m_isInDestroy)
            {
                Debug.LogError("Loading UI is in destroy");
                return;
            }


            AdvertisementManager adManager = Singleton<AdvertisementManager>.Instance;

            if (_haveNativeAd)
            {
                adManager.NativeAdHide();
                _haveNativeAd = false;
            }

            CanvasGroup group = loadingUI.GetComponent<CanvasGroup>();

            m_isInDestroy = true;
            // The flag is set before the tween, so calls made during the fade return early. The
            // callback clears it after destroying the overlay.
            group.DOFade(0, fadeoutSpeed).OnComplete(()=>
            {
                if (!Singleton<Player>.Instance.IsNoAdMode())
                {
                    Singleton<AdvertisementManager>.Instance.ShowBanner();
                }
                Destroy(loadingUI);
                m_isInDestroy = false;
            });
        }

        public void OnDrawGizmos()
        {
        }

        void SetupNativeUI(AdvertisementManager.NgsType page)
        {
            AdvertisementManager adManager = Singleton<AdvertisementManager>.Instance;


            // Availability is read before any current native ad is hidden. The banner goes with
            // the native ad only when the ad manager says so, and is shown alone when no native ad
            // is loaded.
            bool haveCurrentPageNative = adManager.GetNativeLoaded(page);
            bool isWithBanner = adManager.GetNativeWithBanner();

            adManager.NativeAdHide();

            if (haveCurrentPageNative)
            {
                if (isWithBanner)
                {
                    adManager.ShowBanner();
                }
                else
                {
                    adManager.HideBanner();
                }

                RectTransform rectAdContainer = m_UIRoot.GetComponentInChildren<AdContainer>().GetComponent<RectTransform>();
                Rect rectAdPosition;

                /* show native fill all frane */
                AdLayoutHelper.Layout(rectAdContainer, 1.47f, 150, 5f, out rectAdPosition);

                Singleton<AdvertisementManager>.Instance.NativeAdShow(page, (int)rectAdPosition.size.x, (int)rectAdPosition.size.y, (int)rectAdPosition.xMin, (int)rectAdPosition.yMin);
            }

            else
            {

                adManager.ShowBanner();
            }

            _haveNativeAd = haveCurrentPageNative;
        }


    }

}
