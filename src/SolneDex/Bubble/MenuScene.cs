/*
 * Main menu scene. Awake publishes Instance and wires the dev button according to isUseDevBtn, and
 * once the kernel is loaded the UI content is revealed after 0.5 s. Setup hides the top bar, loads
 * a background image from streaming assets and scales it to cover the camera view, then enables
 * the camera and starts music. When the scene is ready, it shows the dev icon ad and a banner that
 * depends on no-ad mode. Play starts loading the Level scene unless a transition is already in
 * progress, and leaving the scene hides the icon ad.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SolneDex.Advertisement;
using System.IO;
using SolneDex.Analytics;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.GameUI;
using SolneDex.Leaderboard;
using SolneDex.Bubble.Level;
using SolneDex.SeqAction;

namespace SolneDex.Bubble
{
    public class MenuScene : BaseScene
    {
        public static MenuScene Instance;

        [SerializeField]
        private Text m_version;

        [SerializeField]
        Button m_devButton;

        [SerializeField]
        Camera _mainCamera;

        [SerializeField]
        GameObject _uiContentGO;

        public Camera mainCamera { get { return _mainCamera; } }

        [SerializeField]
        SpriteRenderer backgroundSprite;

        [SerializeField]
        bool isUseDevBtn = true;

        /// <summary>
        /// With isUseDevBtn false, no click listener is added, and both the button component and
        /// its Image are disabled.
        /// </summary>
        void Awake()
        {
            Instance = this;
            if (isUseDevBtn)
            {
                m_devButton.onClick.AddListener(OnDevIconClk);
            }
            m_devButton.enabled = isUseDevBtn;
            m_devButton.GetComponent<Image>().enabled = isUseDevBtn;
        }

        /// <summary>
        /// Shows the icon ad with fixed position and size values rather than values derived from
        /// the button.
        /// </summary>
        void OnDevIconClk()
        {
            Singleton<AdvertisementManager>.Instance.ShowDevIconAd(0, 0, 96, 96);
        }

        /// <summary>
        /// Polls the WWW each frame until it finishes. It then builds a sprite covering the whole
        /// texture with a centered pivot and lets SetupBackground fit it to the camera.
        /// </summary>
        IEnumerator LoadBackground()
        {
            string path = GetBackgroundTexturePath("menu_scene.jpg");
            WWW www = new  WWW(path);
            
            while (!www.isDone)
            {
                yield return null;
            }
            // after download completed
            Texture2D tex = www.texture;
            
            Sprite sprite = Sprite.Create(tex,new Rect(0, 0, tex.width, tex.height),new Vector2(0.5f,0.5f));
            
            backgroundSprite.sprite = sprite; 
            SetupBackground();
            Debug.Log("Menu Scene, LoadBackground================>waiting start ");

        }

        string GetBackgroundTexturePath(string fileName)
        {
            string path = Path.Combine(Application.streamingAssetsPath,"MainMenu");
            path = Path.Combine(path,fileName);
            if (Application.platform != RuntimePlatform.Android)
            {
                path = "file://" + path;
            }
            return path;
        }

        /// <summary>
        /// The UI content object stays inactive until 0.5 s after the kernel has loaded.
        /// </summary>
        IEnumerator _OpenScene()
        {
            yield return new WaitForSeconds(0.5f);
            _uiContentGO.SetActive(true);
        }

        public override void OnKernelLoaded()
        {
            StartCoroutine(this._OpenScene());
        }

        public override SceneInfo.Type SceneType
        {
            get { return SceneInfo.Type.MainMenu; }
        }

        /// <summary>
        /// The delay goes to SceneManager.LoadScene; this coroutine itself does not wait.
        /// </summary>
        IEnumerator ShowLevelScene(float delay)
        {
            CachedMonoBehavior<SceneManager>.Instance.LoadScene(SceneInfo.Type.Level, null, delay);
            yield break;
        }

        /// <summary>
        /// The button sound plays even when a tap is ignored during a transition.
        /// </summary>
        public void OnPlayBtnClicked()
        {
            CachedMonoBehavior<AudioManager>.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            SceneManager sceneManager  = CachedMonoBehavior<SceneManager>.Instance;
            if (sceneManager.IsInSceneTransition)
            {
                // 多次点击是 返回
                return;
            }
            //隐藏广告
            UpdateDevIconAdsVisible(false);
            StartCoroutine(ShowLevelScene(0.5f));
           
        }

        // user dev ads
        public void UpdateDevIconAdsVisible(bool show = true)
        {
            if(!show)
            {
                Singleton<AdvertisementManager>.Instance.HideDevIconAd();
                m_devButton.gameObject.SetActive(false);
                return;
            }

            // get rect
            bool isAdLoad = Singleton<AdvertisementManager>.Instance.HaveIconAd();
            Debug.Log("UpdateDevIconAdsVisible:====>" + isAdLoad +" isUseDevBtn ="+this.isUseDevBtn);
            if (isUseDevBtn)
            {
                m_devButton.gameObject.SetActive(isAdLoad);
                return;
            }
            if (!isAdLoad)
            {
                return;
            }
            Canvas rootCanvas = GameUtil.GetRootCanvas(m_devButton.GetComponent<RectTransform>());
            Camera cameraRef = rootCanvas.worldCamera;
            Rect screenRect = GameUtil.GetScreenRect(m_devButton.GetComponent<RectTransform>(), cameraRef);
            Vector2 screenPos = screenRect.center;
            float editorScale = m_devButton.transform.localScale.y;
            float height = screenRect.height * editorScale;
            float width = height;
            Singleton<AdvertisementManager>.Instance.ShowDevIconAd(screenPos.x,screenPos.y,width, height);
        }

        public override IEnumerator SetupSceneAsync(SceneSettings settings)
        {
            Debug.Log("Menu Scene, Setup Scene");
            UITopBar topBar = this.FindObjectOfTypeInCache<UITopBar>();
            topBar.Hide(true);
            // The background is loaded and fitted before the camera is enabled.
            yield return StartCoroutine(LoadBackground());
            _mainCamera.enabled = true;
            CachedMonoBehavior<AudioManager>.Instance.PlayMusic(MusicType.Level);
            // A last unlocked level of 1 or less reports a player max level of 0 to analytics.
            if (Singleton<LevelManager>.Instance.m_lastUnlockLevelName <= 1)
            {
                Singleton<GameAnalyticsManager>.Instance.SetPlayerMaxLevel(0);
            }
        }

        /// <summary>
        /// Despite its name, this hides the version text's object.
        /// </summary>
        private void ShowVersion()
        {
            this.m_version.transform.gameObject.SetActive(false);
        }

        public void OnRateClicked()
        {
            Singleton<AudioManager>.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);

            Singleton<Player>.Instance.RecordUserRatedLevel(6);

            //避免评分完毕后弹出广告
            Singleton<AdvertisementManager>.Instance.SetResumeAdOffNextTime();
            HtRating.ShowRating();
        }

        public void OnLeaderboardClicked()
        {
            CachedMonoBehavior<AudioManager>.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);
            Singleton<AdvertisementManager>.Instance.SetResumeAdOffNextTime();
            LeaderboardsProxy.showLeaderboardsRequested();
        }

        /// <summary>
        /// Makes sure the icon ad and button are hidden before the scene is left.
        /// </summary>
        public override IEnumerator UnLoadSceneAsync()
        {
            //影藏广告
            UpdateDevIconAdsVisible(false);
            yield break;
        }

        /// <summary>
        /// The base call removes the loading UI first, then the icon ad, task reward, one-time
        /// entry event and banner are handled.
        /// </summary>
        internal override void OnSceneReady()
        {
            base.OnSceneReady();

            UpdateDevIconAdsVisible(true);

            Singleton<AdvertisementManager>.Instance.ExeActiveTaskReward();

            // event menu scene load
            Singleton<AdvertisementManager>.Instance.SendOnceEvent(SolneDex.Bubble.DB.AdjustEventInfo.Instance.m_android_Event_Entry_Menu_Scene);

            bool isNoAd = Singleton<Player>.Instance.IsNoAdMode();
            if (isNoAd)
            {
                Singleton<AdvertisementManager>.Instance.HideBanner();
            }
            else
            {
                Singleton<AdvertisementManager>.Instance.ShowBanner();
            }
        }

        /// <summary>
        /// Cover-fit. The larger of the two axis scales is used, so the sprite fills the view and
        /// overflows on one axis. For example, with orthographic size 5 and aspect 0.5625, the view
        /// is 10 by 5.625. An 8 by 12 sprite then gives scaleX 0.703 and scaleY 0.833; 0.833 is
        /// used, which yields 6.67 by 10. The sprite is centered at x and y 0 and keeps its own z.
        /// </summary>
        private void SetupBackground()
        {
            var render = backgroundSprite;
            var bounds = render.sprite.bounds;

            var z = this.backgroundSprite.gameObject.transform.localPosition.z;
            var center = new Vector3(0, 0, z);

            var cameraRef = _mainCamera;
            float screenHeight = cameraRef.orthographicSize * 2;
            float screenWidth = screenHeight * cameraRef.aspect;
            float scaleX = screenWidth / bounds.size.x;
            float scaleY = screenHeight / bounds.size.y;
            
            float scale = Mathf.Max(scaleX,scaleY);
            
            backgroundSprite.gameObject.transform.localPosition = center;
            backgroundSprite.gameObject.transform.localScale = new Vector3(scale, scale,1);
        }
    }
}
