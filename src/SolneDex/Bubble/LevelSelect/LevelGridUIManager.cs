/*
 * Runs the level-select screen around a paged level grid. Start points the canvas at the shared UI
 * camera, prepares the grid and wires level taps and the back button. SetupCoroutine hides the top
 * bar and starts loading the background image from streaming assets. ShowUICoroutine uses the last
 * game's result, read from scene settings or a PlayerPrefs key, to choose a level to unlock or
 * focus. It waits for the background, opens the screen with the grid for episode 1, then shows
 * item-unlock popups one at a time and can reopen the start popup. A level tap pushes a start-game
 * popup whose play button hands its settings to LevelGame.
 */
using System;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using SolneDex.UI;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Level;
using SolneDex.Bubble.GameUI;
using UnityEngine.UI;
using SolneDex.Advertisement;
using SolneDex.Bubble.DB;
using SolneDex.Analytics;

namespace SolneDex.Bubble.LevelSelect
{
    public class LevelGridUIManager : LevelSelectUI
    {
        public Canvas m_UICanvas;
        public SpriteRenderer m_backgroundSpriteRenderer;

        private UITopBar m_topBar;
        private LevelGame m_levelGame;

        public UISliderBarCtrl m_sliderBarCtrl;
        public LevelItemViewCtrl m_levelItemViewCtrl;

        public Button m_buttonBack;

        // Use this for initialization
        void Awake()
        {
            // Cached in Awake so later steps can read its m_sceneSetting and pass play requests on
            // to it.
            m_levelGame = this.FindObjectOfTypeInCache<LevelGame>();
        }

        // Use this for initialization
        void Start()
        {
            // Same camera that SetupBackground measures, so the background and the UI share one
            // view size.
            m_UICanvas.worldCamera = UIManager.Instance.m_UICamera;

            // Init deactivates the grid and resets its state, so it must run before any ShowUI
            // call from ShowUICoroutine.
            m_levelItemViewCtrl.Init();
            m_levelItemViewCtrl.m_onLevelItemClickEvent += OnLevelItemClick;

            m_buttonBack.onClick.AddListener(() =>
            {
                // The on-screen back button goes straight to the main menu, skipping the popup and
                // slider checks that the hardware back key goes through.
                this.FindObjectOfTypeInCache<SceneManager>().LoadScene(SceneInfo.Type.MainMenu, null, 0.25f);
            });
        }

        // Update is called once per frame
        void Update()
        {
            // Escape is also the key Unity reports for the Android back button.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                OnBackKeyPressed();
            }
        }

        void OnBackKeyPressed()
        {
            // Back handling has a fixed priority: an open UIManager popup consumes it first, then
            // an open slider is closed, and only then does the scene change.
            bool isHandled = UIManager.Instance.BackKeyPressed();
            if (isHandled)
                return;

            if (m_sliderBarCtrl != null && m_sliderBarCtrl.gameObject.activeInHierarchy && m_sliderBarCtrl.m_state == PanelState.Openned)
            {
                m_sliderBarCtrl.CloseSlider(true);
                return;
            }

            GoToMenuScene();
        }

        /// <summary>
        /// The delay is handed to the scene manager rather than waited for here, so the coroutine
        /// ends on its first step.
        /// </summary>
        IEnumerator ShowMenuScene(float delay)
        {
            CachedMonoBehavior<SceneManager>.Instance.LoadScene(SceneInfo.Type.MainMenu, null, delay);

            yield break;
        }

        public void GoToMenuScene()
        {
            SceneManager sceneManager = CachedMonoBehavior<SceneManager>.Instance;
            // Repeated back presses during a running transition are ignored, so LoadScene is
            // requested once per transition.
            if (sceneManager.IsInSceneTransition)
                return;

            StartCoroutine(ShowMenuScene(0.5f));
        }

        public bool IsBackgroundLoaded()
        {
            return m_backgroundSpriteRenderer.sprite != null;
        }

        /// <summary>
        /// Loads the background JPEG from streaming assets through WWW; on a null texture it logs
        /// and returns without setting a sprite. ShowUICoroutine polls for this sprite before it
        /// opens the screen.
        /// </summary>
        public IEnumerator LoadBackground()
        {
            string path = GameUtil.GetStreamAssetFullPath("LevelSelect", "Bg.jpg");
            using WWW www = new WWW(path);

            yield return www;

            Texture2D tex = www.texture;
            if (tex == null)
            {
                Debug.LogError("Load background fail");
                yield break;
            }
            // Pivot at the centre, so placing the object at x = 0, y = 0 centres the image on the
            // camera.
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

            m_backgroundSpriteRenderer.sprite = sprite;
            SetupBackground();
        }

        /// <summary>
        /// Scales the sprite to cover the whole camera view, cropping whichever axis overflows.
        /// With orthographicSize 5 and aspect 16/9, the view is 17.78 by 10 units. For a 20 by 10
        /// sprite, scaleX = 0.889 and scaleY = 1.0, so Max picks 1.0 and the extra width is
        /// cropped.
        /// </summary>
        void SetupBackground()
        {
            Sprite sprite = m_backgroundSpriteRenderer.sprite;
            Bounds bounds = sprite.bounds;

            float z = m_backgroundSpriteRenderer.gameObject.transform.localPosition.z;
            // Only x and y are reset; the existing z is kept so the background's depth against
            // other objects does not change.
            Vector3 spritePos = new Vector3(0f, 0f, z);
            Camera uiCamera = UIManager.Instance.m_UICamera;
            float screenWidth = uiCamera.orthographicSize * uiCamera.aspect * 2f;
            float scaleX = screenWidth / bounds.size.x;
            float scaleY = uiCamera.orthographicSize * 2f / bounds.size.y;
            // Max rather than Min, so no edge of the view is left uncovered, at the cost of
            // cropping.
            float scale = Mathf.Max(scaleX, scaleY);

            m_backgroundSpriteRenderer.gameObject.transform.localPosition = spritePos;
            m_backgroundSpriteRenderer.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
        }

        /// <summary>
        /// The background load is started but not awaited; this method finishes at once and leaves
        /// the waiting to ShowUICoroutine. It is also where m_topBar is assigned, which CloseUI and
        /// OpenScreenCoroutine rely on.
        /// </summary>
        public override IEnumerator SetupCoroutine()
        {
            m_topBar = this.FindObjectOfTypeInCache<UITopBar>();
            m_topBar.Hide(true);

            StartCoroutine(LoadBackground());
            yield break;
        }

        public override void OnLevelSceneQuit()
        {
        }

        void OnLevelItemClick(int levelName)
        {
            // Each tap pushes a new popup and subscribes to its play event, so the handler is
            // attached per popup instance.
            UIStartGamePopup uiStartGamePopup = UIManager.Instance.PushPopup(UIPopupNameType.StartGame).GetComponent<UIStartGamePopup>();
            uiStartGamePopup.Init(levelName);

            uiStartGamePopup.m_onPlayButtonClickEvent += OnStartGamePlayButtonClick;
        }

        void OnStartGamePlayButtonClick(UIStartGamePopup popup)
        {
            GamPlaySettings gamePlaySettings = popup.m_gamePlaySettings;

            // Boosters are collected from the popup before its settings are handed on to
            // LevelGame.
            popup.CollectPreGameBooster();

            m_levelGame.OnPlayerWantPlayLevelWithSettings(gamePlaySettings);
        }


        void OnEpisodeSelectionChanged(int episodeName)
        {
            m_topBar.SetWorldName(episodeName);
        }

        /// <summary>
        /// Finds the last played level from two sources. Scene settings win when the scene was
        /// entered from gameplay; there, a Win result sets isWin. Otherwise the PlayerPrefs key
        /// holds a won level. Returns false, with isWin forced false, when neither source gives a
        /// level other than -1. Example: back from losing level 12 gives true, isWin false and
        /// lastPlayLevel 12.
        /// </summary>
        bool GetLastPlayLevelStatus(out bool isWin, out int lastPlayLevel)
        {
            isWin = false;
            lastPlayLevel = -1;

            if (m_levelGame.m_sceneSetting != null && m_levelGame.m_sceneSetting.m_isFromGamePlay)
            {
                lastPlayLevel = m_levelGame.m_sceneSetting.m_levelName;
                if (m_levelGame.m_sceneSetting.m_resultType == GameResultType.Win)
                {
                    isWin = true;
                }
            }
            else
            {
                if (PlayerPrefs.HasKey("PlayWinLevelName"))
                {
                    lastPlayLevel = PlayerPrefs.GetInt("PlayWinLevelName", -1);
                    isWin = true;
                }
            }

            if (lastPlayLevel == -1)
            {
                isWin = false;
                return false;
            }

            return true;
        }

        void OpenScreenWithDelay(float delay)
        {
            StartCoroutine(OpenScreenCoroutine(delay));
        }

        /// <summary>
        /// Reveals the screen after the delay: shows the top bar, removes the loading overlay,
        /// starts the level music, and hides or shows the ad banner depending on no-ad mode.
        /// </summary>
        IEnumerator OpenScreenCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);

            m_topBar.Show(false);

            LoadingUIManager.Instance.RemoveLoadingUI(0f);
            AudioManager.Instance.PlayMusic(MusicType.Level);

            bool noAd = Player.Instance.IsNoAdMode();
            if (noAd)
            {
                AdvertisementManager.Instance.HideBanner();
            }
            else
            {
                AdvertisementManager.Instance.ShowBanner();
            }
        }

        public override IEnumerator ShowUICoroutine()
        {
            UITopBar topbar = this.FindObjectOfTypeInCache<UITopBar>();
            topbar.Hide(true);

            // Waits one frame after hiding the top bar before the level calculations run.
            yield return null;

            bool lastIsWin;
            int lastPlayLevel;
            bool hasLastPlay = GetLastPlayLevelStatus(out lastIsWin, out lastPlayLevel);

            LevelManager lm = LevelManager.Instance;

            // With no last play, the fallback is treated as a loss so nothing is unlocked. Focus
            // goes to level 1 in debug builds, otherwise to the manager's last unlocked level.
            if (!hasLastPlay)
            {
                hasLastPlay = true;
                lastIsWin = false;
                if (AppInfo.Instance.m_isDebug)
                {
                    lastPlayLevel = 1;
                }
                else
                {
                    lastPlayLevel = lm.m_lastUnlockLevelName;
                }
            }

            int focusedLevelName = -1;
            int levelToUnlock = -1;
            int episodeToUnlock = -1;

            // After a win the next level is clamped to the last level. Winning level 12 when level
            // 13 is locked sets levelToUnlock to 13, plus episodeToUnlock if its episode is locked
            // too. Winning the final level 40 clamps 41 back to 40, which is unlocked, so level 40
            // is only focused.
            if (lastIsWin)
            {
                //kiem tra xem next level co nam trong so level da unlock khong
                int nextLevelName = lastPlayLevel + 1;
                nextLevelName = Mathf.Clamp(nextLevelName, 0, lm.GetLastLevelName());

                LevelItemInfo nextLevelInfo = lm.GetLevelInfo(nextLevelName);
                if (nextLevelInfo != null && !nextLevelInfo.m_status.m_isUnlocked)
                {
                    levelToUnlock = nextLevelName;

                    EpisodeInfo episode = lm.GetEpisodeInfo(nextLevelInfo.m_definition.m_episodeName);
                    if (!episode.m_episodeStatus.m_isUnlock)
                    {
                        episodeToUnlock = nextLevelInfo.m_definition.m_episodeName;
                    }
                }
                else
                {
                    focusedLevelName = nextLevelName;
                }
            }
            else
            {
                if (m_levelGame.m_sceneSetting != null && m_levelGame.m_sceneSetting.m_isFromGamePlay)
                {
                    focusedLevelName = m_levelGame.m_sceneSetting.m_levelName;
                }
                else
                {
                    focusedLevelName = lastPlayLevel;
                }
            }

            // Show popup
            bool showFbLogin = false;

            // The stored win is cleared before it is acted on, so later entries that skip gameplay
            // do not process the same win again.
            PlayerPrefs.DeleteKey("PlayWinLevelName");

            if (levelToUnlock != -1)
            {
                if (episodeToUnlock != -1)
                {
                    EpisodeInfo episodeInfo = lm.GetEpisodeInfo(episodeToUnlock);
                    // Only episodes with no coin and no time cost are unlocked here; any other
                    // episode is logged and stays locked.
                    if (episodeInfo.m_episodeDefinition.m_coinToUnlock != 0 || episodeInfo.m_episodeDefinition.m_timeToUnlock != 0)
                    {
                        Debug.LogError("Not Support");
                    }
                    else
                    {
                        lm.UnLockEpisode(episodeToUnlock, 0f, 0);
                    }
                }

                LevelItemInfo lvlInfo = lm.GetLevelInfo(levelToUnlock);
                var episodeInfo2 = lm.GetEpisodeInfo(lvlInfo.m_definition.m_episodeName);
                // The level is unlocked only if its episode is unlocked by now, which covers both
                // an episode opened just above and one already open. Only then are the leaderboard
                // and analytics given the new maximum level.
                if (episodeInfo2.m_episodeStatus.m_isUnlock)
                {
                    lm.UnLockLevel(levelToUnlock, 0);

                    Leaderboard.LeaderboardsProxy.pushTotalLevel(levelToUnlock);

                    GameAnalyticsManager gameAnalyticsManager = GameAnalyticsManager.Instance;
                    gameAnalyticsManager.SetPlayerMaxLevel(levelToUnlock);
                }

                // Focus moves to the manager's last unlocked level, whether or not the unlock
                // above happened.
                focusedLevelName = lm.m_lastUnlockLevelName;
            }


            bool playFocusLevel = false;
            if (focusedLevelName != -1)
            {
                LevelItemInfo lvlInfo = lm.GetLevelInfo(focusedLevelName);

                // Focus resets to -1 unless both the level and its episode are unlocked, so the
                // grid never opens on a locked level.
                focusedLevelName = -1;

                if (lvlInfo != null && lvlInfo.m_status.m_isUnlocked)
                {
                    int episodeName = lvlInfo.m_definition.m_episodeName;
                    EpisodeInfo episodeInfo = lm.GetEpisodeInfo(episodeName);
                    if (episodeInfo.m_episodeStatus.m_isUnlock)
                    {
                        focusedLevelName = lvlInfo.m_levelName;

                        // Auto-play applies only to a level never won, reached from gameplay and
                        // not quit from the menu. Example: a first loss on level 7 reopens level
                        // 7's start popup once the screen is shown.
                        if (lvlInfo.m_status.m_winCount == 0 && m_levelGame.m_sceneSetting != null && m_levelGame.m_sceneSetting.m_isFromGamePlay && !m_levelGame.m_sceneSetting.m_isQuitFromMenu)
                        {
                            playFocusLevel = true;
                        }
                    }
                }
            }

            // Holds the screen closed until LoadBackground has set the sprite, so the UI never
            // appears over an empty background.
            while (m_backgroundSpriteRenderer.sprite == null)
            {
                yield return null;
            }

            OpenScreenWithDelay(0f);

            // The grid always opens on episode 1; a focus of -1 leaves its page position
            // unchanged.
            m_levelItemViewCtrl.ShowUI(1, focusedLevelName, true);

            yield return new WaitForSeconds(0.5f);

            if (showFbLogin)
            {
                UIPopup unlockEpisodePopup = UIManager.Instance.PushPopup(UIPopupNameType.FacebookLogin);

                while (unlockEpisodePopup.gameObject.activeSelf)
                {
                    yield return null;
                }
            }

            {
                // Items that GameItemUtil lists for the last unlocked level are unlocked one by
                // one. Each popup must close, meaning its object becomes inactive, before the next
                // one is pushed.
                var lockedItems = GameItemUtil.GetLockedItemListByLevel(LevelManager.Instance.m_lastUnlockLevelName);
                foreach (var item in lockedItems)
                {
                    Player.Instance.UnlockItem(item.m_name);

                    var popup = UIManager.Instance.PushPopup(UIPopupNameType.UnlockItem).GetComponent<UIUnlockItemPopup>();
                    popup.SetItemType(item.m_name);

                    while (popup.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                }
            }

            // The auto-play popup opens only after all item-unlock popups are closed, so it is not
            // stacked under them.
            if (playFocusLevel)
            {
                if (focusedLevelName != -1)
                {
                    OnLevelItemClick(focusedLevelName);
                }
            }
        }

        /// <summary>
        /// Hides only the top bar; m_topBar must already be set by SetupCoroutine.
        /// </summary>
        public override void CloseUI()
        {
            m_topBar.Hide(true);
        }
    }
}
