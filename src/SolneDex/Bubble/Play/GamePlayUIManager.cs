/*
 * Runs the play scene's UI and camera framing. Init caches the cameras and scene managers and must
 * run before anything reads them, and each game start resets the top bar's score and progress
 * meter from the level definition. StartLayout sizes the orthographic game camera and game frame,
 * waits a frame for the canvas to rebuild, then lays out bucket, shooter, play area, gadget region
 * and star target before publishing a finish event. Autorotation is locked when a rotation starts
 * a layout and restored when the pass ends. The pause button and Escape key open the pause popup
 * with its ads, whose quit and retry handlers end or restart the level.
 */
using DG.Tweening;
using SolneDex;
using SolneDex.Advertisement;
using SolneDex.Analytics;
using SolneDex.Bubble;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.Event;
using SolneDex.Bubble.Play.Logic;
using SolneDex.Bubble.Widget;
using SolneDex.UI;
using SolneDex.UI.InOut;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Now this class manage game play UI. It include set up UI camera, layout of the play scene, handle 
    /// 3 parameter meter {target , score, count}
    /// </summary>
    public sealed class GamePlayUIManager : MonoBehaviour
    {
        /// <summary>
        /// True when the screen was last seen as portrait; a square screen counts as portrait
        /// because only width greater than height means landscape.
        /// </summary>
        private bool m_lastOrientationPort = false;
        /// <summary>
        /// Set once in Start; decides whether the end of a layout pass lets the landscape
        /// autorotations back on.
        /// </summary>
        private bool hasLandOrientation = false;

        public Rect m_gameFrame { get; private set; }
        public bool m_isLayouting { get; private set; }

        // This is for new top bar
        public UIInGameTopBar m_topBar
        {
            get { return _topBar; }
        }

        public UIScore m_uiScore
        {
            get { return m_topBar.m_labelScore; }
        }

        public UIProgressBar m_uiProgressBar
        {
            get { return m_topBar.m_progressBar; }
        }

        public UIGameTarget m_uiTarget
        {
            get { return m_topBar.m_UItarget; }
        }

        public int m_bubbleCountDefault { get; private set; }
        public Vector3 m_targetPosition { get; private set; }

        public UIInOutAnimation m_bottomInventoryAnimation;
        [SerializeField]
        private UIInGameTopBar _topBar;

        private float m_designAspect;
        /// <summary>
        /// Both bounds equal 0.5625, so InitGameCamera's clamp always yields a design aspect of
        /// 0.5625 whatever the camera's real aspect.
        /// </summary>
        readonly float m_maxAspect = 0.5625f;
        readonly float m_minAspect = 0.5625f;

        public float topBarHeight = 0.2f;
        public float bottomBarHeight = 0.3f;

        private int m_pauseAdsCount = 0;
        private Coroutine m_coroutine;
        #region need layout method
        void Start()
        {
            // Landscape is allowed later only if a landscape autorotation is enabled and the
            // device has an accelerometer to rotate with.
            if (Screen.autorotateToLandscapeLeft == true || Screen.autorotateToLandscapeRight == true)
            {
                if (SystemInfo.supportsAccelerometer == true)
                {
                    hasLandOrientation = true;
                }
                else
                {
                    hasLandOrientation = false;
                }
            }
            else
            {
                hasLandOrientation = false;
            }
            if (Screen.width > Screen.height)
            {
                m_lastOrientationPort = false;
            }
            else
            {
                m_lastOrientationPort = true;
            }

            // Both handlers are removed in OnDestroy; Init must already have run, because
            // OnGameStart reads the cached tracker and top bar.
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
            GameEvent.m_onTurretQueueCountChangeEvent += OnTurretQueueCountChange;
        }

        void OnDestroy()
        {
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
            GameEvent.m_onTurretQueueCountChangeEvent -= OnTurretQueueCountChange;
        }

        private void OnGameStart(OnGameStartEvent e)
        {
            m_uiProgressBar.ResetProgress();

            m_uiScore.SetScore(0, true);
            m_bubbleCountDefault = m_bubbleTracker.m_stockBubbleCount;
            SetScoreTarget();
        }

        public void HideBottomInventory()
        {
            m_bottomInventoryAnimation.gameObject.SetActive(false);
        }

        public void ShowBottomInventory(bool instant = false)
        {
            m_bottomInventoryAnimation.gameObject.SetActive(true);
            m_bottomInventoryAnimation.PlayAnimation(UIAnimationType.In, instant);

        }

        private void SetScoreTarget()
        {
            PlaySceneSettings data = this.FindObjectOfTypeInCache<PlaySceneSettings>();
            m_uiProgressBar.m_maxValue = data.levelDefinition.queue;
            // Thresholds come from starLevel entries 2 down to 0, and all three stars start lit
            // and reached; OnProgressStarChange then toggles each image as the bar reports a state
            // change.
            m_uiProgressBar.SetStarValue(2, data.levelDefinition.starLevel[2]);
            m_uiProgressBar.SetStarValue(1, data.levelDefinition.starLevel[1]);
            m_uiProgressBar.SetStarValue(0, data.levelDefinition.starLevel[0]);
            m_uiProgressBar.starsList[0].SetStarImageOn(true);
            m_uiProgressBar.starsList[0].SetReached(true);
            m_uiProgressBar.starsList[1].SetStarImageOn(true);
            m_uiProgressBar.starsList[1].SetReached(true);
            m_uiProgressBar.starsList[2].SetStarImageOn(true);
            m_uiProgressBar.starsList[2].SetReached(true);
            // Removing before adding keeps a single handler even though this runs on every game
            // start.
            m_uiProgressBar.OnStarStateChangedEvent -= OnProgressStarChange;
            m_uiProgressBar.OnStarStateChangedEvent += OnProgressStarChange;
            m_uiProgressBar.RequestUpdate();
        }

        void OnProgressStarChange(StarProgressBarStar star, bool state)
        {
            star.SetStarImageOn(state);
        }


        #endregion

        #region start layout
        /// <summary>
        /// Polls once per frame forever, so a rotation is noticed within a frame of Screen.width
        /// and Screen.height swapping.
        /// </summary>
        IEnumerator _CheckScreenRotation()
        {
            while (true)
            {
                yield return null;
                DetectScreenOrientation();
            }
        }

        private void DetectScreenOrientation()
        {
            bool portOrientation;
            if (Screen.width > Screen.height)
            {
                portOrientation = false;
            }
            else
            {
                portOrientation = true;
            }

            if (portOrientation != m_lastOrientationPort)
            {
                // The new orientation is recorded first so the next poll does not relayout again;
                // autorotation is then locked so the device cannot rotate mid-layout, and
                // _startLayout unlocks it at the end.
                m_lastOrientationPort = portOrientation;
                StartLayout();

                // Finish layout and disable screen rotations.
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToLandscapeRight = false;
            }
        }

        public void StartLayout()
        {
            // One layout pass at a time: a request while m_isLayouting is set is logged and
            // dropped, not queued.
            if (m_isLayouting)
            {
                Debug.LogError("layout is running");
                return;
            }
            DebugUtils.Log("start layout");
            m_isLayouting = true;
            StartCoroutine(_startLayout());
        }

        void LayoutBackground()
        {

            // Reads m_gameCameraRect, so InitGameCamera must have run earlier in the same pass.
            CurrentEventManager.Publish(new OnSetupGamePlayBackgroundEvent()
            {
                region = m_gameCameraRect
            });
        }

        void LayoutGadgetRegion()
        {
            CurrentEventManager.Publish(new OnSetupGadageRegionEvent());
        }

        void RebuildUiCanvas()
        {
            LayoutRebuilder.MarkLayoutForRebuild(m_uiCanvas.GetComponent<RectTransform>());

        }

        void LayoutBucket()
        {
            // Try to layout bucket;
            BaseBubbleCollectorManager manager = this.FindObjectOfTypeInCache<BaseBubbleCollectorManager>();
            if (manager != null)
            {
                manager.LayoutCollector();
            }
        }

        void LayoutShooter()
        {
            m_shooterManager.DoLayout();
        }

        void UpdatePlayArea()
        {
            // A positive play-area width is taken as already set, so the area is computed on the
            // first layout only and later rotations keep it.
            if (m_gameLevel.m_playArea.width > 0) // only update once
                return;

            Rect area = new Rect();
            BubbleShooterManager shooterManager = this.m_shooterManager;
            // The area runs from the top of the turret's world bounds to the frame's top across
            // the frame's full width; with the default frame that is x from -3.0375 to 3.0375 and
            // a top of 5.2.
            area.yMin = shooterManager.m_bubbleTurret.GetWorldBounds().max.y;
            area.yMax = m_gameFrame.yMax;

            float worldWidth = m_gameFrame.width;
            area.xMin = m_gameFrame.center.x - worldWidth / 2f;
            area.xMax = m_gameFrame.center.x + worldWidth / 2f;

            m_gameLevel.UpdatePlayArea(ref area);
        }

        void UpdateOrthoCameraBounds()
        {
            // Visible world rectangle from half-height and aspect: size 5.4 with aspect 0.5625
            // gives 6.075 by 10.8, cornered at (-3.0375, -5.4) when the camera sits at the origin.
            float cameraHeight = m_gameCamera.orthographicSize * 2;
            float cameraWidth = cameraHeight * m_gameCamera.aspect;

            Rect bounds = new Rect(
                new Vector2(-cameraWidth / 2f, -cameraHeight / 2f) + new Vector2(m_gameCamera.transform.position.x, m_gameCamera.transform.position.y),
                new Vector2(cameraWidth, cameraHeight)
                );

            m_gameCameraRect = bounds;
        }

        public Rect m_gameCameraRect { get; private set; }

        void InitGameCamera()
        {
            float cameraAspect = m_gameCamera.aspect;
            m_designAspect = Mathf.Clamp(cameraAspect, m_minAspect, m_maxAspect);

            float screenAspect = (float)Screen.width / (float)Screen.height;
            // Portrait and square screens (aspect 1 or less) show the full 10.8-unit design
            // height; wider screens show 10.8 minus topBarHeight.
            bool orthoExpanding = screenAspect <= 1f;

            float topBarWorldHeight = 10.8f - topBarHeight;
            // Frame width is 10.8 times the design aspect, which is 6.075 since the clamp is
            // pinned to 0.5625.
            float width = 10.8f * m_designAspect;


            float cameraZ = m_gameCamera.transform.localPosition.z;
            m_gameCamera.transform.localPosition = new Vector3(0, 0, cameraZ);

            // size of camera
            if (orthoExpanding) // Portrait mode keep full play ground
            {
                m_gameCamera.orthographicSize = 10.8f / 2f;     // Height : Default = 10.8 (9/16)
            }
            else
            {
                m_gameCamera.orthographicSize = topBarWorldHeight / 2f;
            }

            // The frame starts at the bottom of the design height and stops topBarHeight short of
            // its top: with the default 0.2 it is (-3.0375, -5.4) sized 6.075 by 10.6.
            m_gameFrame = new Rect(-width / 2, -(10.8f / 2f), width, 10.8f - topBarHeight);

            UpdateOrthoCameraBounds();
        }

        void SetupTargetPosition()
        {
            // Moves the UI target marker into game-world space through viewport coordinates, which
            // both cameras share, then sets z to 0.
            Vector3 targetPosition = m_uiTarget.GetTargetPosition();

            targetPosition = m_uiCamera.WorldToViewportPoint(targetPosition);
            m_targetPosition = m_gameCamera.ViewportToWorldPoint(targetPosition);
            m_targetPosition = new Vector3(m_targetPosition.x, m_targetPosition.y, 0);

        }

        IEnumerator _startLayout()
        {
            InitGameCamera();

            LayoutBackground();
            RebuildUiCanvas();

            // Waits one frame so the canvas layout marked in RebuildUiCanvas is rebuilt before the
            // steps below read UI positions such as the star target.
            yield return null;

            // LayoutShooter runs before UpdatePlayArea, which measures the area from the turret's
            // world bounds.
            LayoutBucket();
            LayoutShooter();
            UpdatePlayArea();
            LayoutGadgetRegion();
            SetupTargetPosition();

            m_isLayouting = false;
            // Only doing this when all layout done;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            if (hasLandOrientation)
            {
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
            }
            // Autorotation returns only after every layout step, pairing with the lock set when a
            // rotation started this pass; landscape returns only if Start allowed it.
            Screen.orientation = ScreenOrientation.AutoRotation;
            // Counts finished passes; OnDrawGizmos draws the game frame only once this is above
            // zero.
            m_layoutCount++;
            CurrentEventManager.Publish(new OnSceneLayoutFinishEvent());
            DebugUtils.Log("layout Finish");

            this.FindObjectOfTypeInCache<UITopBar>().SetWorldName(this.FindObjectOfTypeInCache<PlaySceneSettings>().levelDefinition.m_episodeName);
        }

        public int m_layoutCount { get; private set; }


        public Camera m_uiCamera { get; private set; }
        public Canvas m_uiCanvas
        {
            get { return _canvas; }
        }

        public Camera m_gameCamera { get; private set; }
        [SerializeField]
        private Canvas _canvas;

        [SerializeField]
        private VfxGetStar m_getStarEffectPrefab;

        #endregion

        void OnDrawGizmos()
        {
            if (m_layoutCount <= 0)
                return;
            Gizmos.color = Color.black;
            GameUtil.DrawGizmosRect(m_gameFrame);
        }

        private void OnScoreChanged(int score)
        {
            m_uiScore.SetScore(score, true);
        }

        private void OnTurretQueueCountChange(int queueCount)
        {
            // Hack: if already win, skip this since all bubble will 
            // remove instantly.

            if (this.FindObjectOfTypeInCache<GameState>().m_resultType == GameResultType.Win)
                return;

            // The bar tracks the turret queue count directly, against the level queue size set as
            // its maximum in SetScoreTarget.
            m_uiProgressBar.ProgressValue = queueCount;
        }

        public BubbleScoreManager m_scoreManager { get; private set; }
        public GameLevel m_gameLevel { get; private set; }
        public BubbleTracker m_bubbleTracker { get; private set; }
        public BubbleShooterManager m_shooterManager { get; private set; }
        public GameFactory m_bubbleFactory { get; private set; }
        public GameEnv m_gameEnv { get; private set; }


        /// <summary>
        /// Must run before StartLayout or the first game start: it stores both cameras, points the
        /// canvas at the UI camera, caches the managers that layout and the handlers read, and
        /// hides the shared top bar.
        /// </summary>
        public void Init(Camera uiCamera, Camera gameCamera)
        {
            m_uiCamera = uiCamera;
            m_gameCamera = gameCamera;
            m_uiCanvas.worldCamera = m_uiCamera;

            m_scoreManager = this.FindObjectOfTypeInCache<BubbleScoreManager>();
            m_shooterManager = this.FindObjectOfTypeInCache<BubbleShooterManager>();
            m_bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();
            m_gameEnv = this.FindObjectOfTypeInCache<GameEnv>();
            m_gameLevel = this.FindObjectOfTypeInCache<GameLevel>();
            m_bubbleTracker = this.FindObjectOfTypeInCache<BubbleTracker>();

            m_scoreManager.m_onScoreChangedEvent += OnScoreChanged;

            m_topBar.m_pauseButton.onClick.AddListener(OnPauseButtonClick);

            this.FindObjectOfTypeInCache<UITopBar>().Hide(true);
        }

        #region logic
        /// <summary>
        /// Stores the popup's chosen boosters in the scene settings before RestartGame, and takes
        /// one life unless unlimited-life mode is on.
        /// </summary>
        private void OnStartGameClick(UIStartGamePopup popup)
        {
            popup.CollectPreGameBooster();

            PlaySceneSettings settings = this.FindObjectOfTypeInCache<PlaySceneSettings>();
            settings.m_preGameBoosterList = popup.m_gamePlaySettings.m_preGameBooster;

            AdvertisementManager.Instance.HideBanner();
            if (!Player.Instance.m_playerUnlimitedLife.IsUnlimitedHealthMode)
                Player.Instance.ConsumeHealth(1);

            GamePlayScene.Instance.m_gameMode.RestartGame();

            AudioManager.Instance.PlayMusic(MusicType.GamePlay);
        }

        private void OnQuitButtonClick()
        {
            UIManager.Instance.HidePopup(UIPopupNameType.Paused);
            this.FindObjectOfTypeInCache<GameMode>().OnPlayerWantQuit();
        }

        private void OnReplayButtonClick()
        {
            // Leaving through retry uses up unused items and reports a level failure before any
            // restart is offered.
            Player.Instance.ConsumeUnusedGameItems();
            UIManager.Instance.HidePopup(UIPopupNameType.Paused);

            GameAnalyticsManager gam = GameAnalyticsManager.Instance;
            gam.FailLevel(PlaySceneSettings.Instance.m_levelName);

            int shootTime = m_gameLevel.m_gameContext.m_shootHistory.Count;

            // A new attempt is offered only with unlimited lives or at least one life left;
            // otherwise nothing follows closing the pause popup.
            if (Player.Instance.m_playerUnlimitedLife.IsUnlimitedHealthMode || Player.Instance.GetHealthCount() > 0)
            {
                PlaySceneSettings settings = this.FindObjectOfTypeInCache<PlaySceneSettings>();
                UIStartGamePopup popup = UIManager.Instance.ShowPopup(UIPopupNameType.StartGame).GetComponent<UIStartGamePopup>();
                popup.Init(settings.m_levelName);
                popup.m_onPlayButtonClickEvent += this.OnStartGameClick;
            }
        }

        private void OnPauseButtonClick()
        {
            LogicManager logicManager = this.FindObjectOfTypeInCache<LogicManager>();
            // Pausing is ignored while game logic runs, which also covers the back key since it
            // routes here.
            if (logicManager.IsLogicRunning)
            {
                return;
            }

            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);

            bool noAds = Player.Instance.IsNoAdMode();

            bool needNativeAd = false;
            bool showedInterstitialAds = false;
            if (!noAds)
            {
                AdvertisementManager.Instance.ShowGameAd(AdvertisementManager.GameInterstitialAds.Paused, AdvertisementManager.NgsType.PAUSE);
                showedInterstitialAds = true;
            }

            UIPausedPopup popup = UIManager.Instance.ShowPopup(UIPopupNameType.Paused).GetComponent<UIPausedPopup>();

            bool showNative = (!noAds && AdvertisementManager.Instance.NeedShowNativeAd(AdvertisementManager.NgsType.PAUSE, needNativeAd));

            popup.m_onQuitClickEvent += this.OnQuitButtonClick;
            popup.m_onButtonRetryClickEvent += this.OnReplayButtonClick;
            popup.UpdateWith(PlaySceneSettings.Instance.m_levelName, showNative);
            if (showedInterstitialAds)
            {
                // Stopping a pending delayed ad first leaves at most one waiting when pause opens
                // twice in quick succession.
                if (m_coroutine != null)
                {
                    StopCoroutine(m_coroutine);
                    m_coroutine = null;
                }
                m_coroutine = StartCoroutine(DelayShowAfterAd());
            }
        }

        private IEnumerator DelayShowAfterAd()
        {
            // The second interstitial fires half a second after the pause popup opened, on the
            // PausedDelayed placement.
            yield return new WaitForSeconds(0.5f);
            AdvertisementManager.Instance.ShowGameAd(AdvertisementManager.GameInterstitialAds.PausedDelayed, AdvertisementManager.NgsType.PAUSE);
        }


        #endregion

        void Update()
        {
            // In Unity, Escape also reports the Android back button.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                this.OnBackKeyPressed();
            }
        }

        private void OnBackKeyPressed()
        {
            UIPopup activePopup = UIManager.Instance.GetFirstActivePopup();
            // Any open popup, the pause popup included, stops the back key from opening another
            // pause.
            if (activePopup != null)
                return;
            this.OnPauseButtonClick();
        }
    }
}
