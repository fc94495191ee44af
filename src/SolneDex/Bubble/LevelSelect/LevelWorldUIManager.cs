/*
 * Drives the level-select map screen: Awake moves its canvas under the shared UI container, map
 * clicks on levels open a start-game popup, and the back key closes UI, then the slider, and only
 * then leaves for the main menu. Start, then SetupCoroutine, must run before ShowUICoroutine,
 * which needs the icon pool and top bar they prepare. ShowUICoroutine reads the last played level
 * from scene settings or a saved key, places the character, scrolls to it, and after a win unlocks
 * and walks to the next level before possibly reopening the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameUI = SolneDex.Bubble.GameUI;
using Level = SolneDex.Bubble.Level;
using Map = SolneDex.Bubble.LevelSelect.Map;
using Data = SolneDex.Bubble.Data;

namespace SolneDex.Bubble.LevelSelect
{
    public class LevelWorldUIManager : LevelSelectUI
    {
        public RectTransform m_uiRootTransform;
        /// <summary>
        /// Its sprite is set only by LoadBackground; IsBackgroundLoaded tests for it.
        /// </summary>
        [SerializeField] private SpriteRenderer m_backgroundSpriteRenderer;

        private GameUI.UITopBar m_topBar;

        /// <summary>
        /// Start makes this canvas m_inputEnabler's target; ShowUICoroutine enables it at once and
        /// disables it 0.5 s later.
        /// </summary>
        [SerializeField]
        private GameObject m_canvasLockGameobject;
        [SerializeField]
        private GameObjectEnabler m_inputEnabler;
        private LevelGame m_levelGame;

        [SerializeField] private GameUI.UISliderBarCtrl m_sliderBarCtrl;

        private Map.MapEpisodeManager m_mapEpisodeManager;
        private MapCharacter m_mapCharacter;
        private MapScroller m_mapScroller;

        private void Awake()
        {
            // Done in Awake so the canvas is already under the UI container when Start and the
            // setup coroutines run.
            MoveCanvasUnderUI();

            m_levelGame = this.FindObjectOfTypeInCache<LevelGame>();
        }

        private void Start()
        {
            m_canvasLockGameobject.GetComponent<Canvas>().sortingLayerName = "UI";
            m_inputEnabler.m_targetGameObject = m_canvasLockGameobject;

            m_mapEpisodeManager = this.FindObjectOfTypeInCache<Map.MapEpisodeManager>();
            // The manager forwards only clicks on unlocked levels, each as a level number.
            m_mapEpisodeManager.m_onLevelItemClickEvent += OnLevelItemClick;
            m_mapCharacter = this.FindObjectOfTypeInCache<MapCharacter>();
            m_mapScroller = this.FindObjectOfTypeInCache<MapScroller>();
        }

        private void Update()
        {
            if ( Input.GetKeyUp( KeyCode.Escape ) )
            {
                OnBackKeyPressed();
            }
        }

        private void OnBackKeyPressed()
        {
            // Popups handled by the UI manager get the back key first, then an open slider; only
            // an unhandled press leaves the scene.
            bool isHandled = UI.UIManager.Instance.BackKeyPressed();

            if ( isHandled )
                return;

            if ( m_sliderBarCtrl != null &&
                 m_sliderBarCtrl.gameObject.activeInHierarchy &&
                 m_sliderBarCtrl.m_state == PanelState.Openned )
            {
                m_sliderBarCtrl.CloseSlider( true );
                return;
            }

            GoToMenuScene();
        }

        IEnumerator ShowMenuScene( float delay )
        {
            // The delay goes to the scene manager; this coroutine itself never waits.
            SceneManager.Instance.LoadScene( SceneInfo.Type.MainMenu, null, delay );
            yield break;
        }

        public void GoToMenuScene()
        {
            var sceneMgr = SceneManager.Instance;
            // Repeat presses during a running transition are ignored, so the load is not started
            // twice.
            if ( sceneMgr.IsInSceneTransition )
                return;

            StartCoroutine( ShowMenuScene( 0.5f ) );
        }

        public bool IsBackgroundLoaded()
        {
            return m_backgroundSpriteRenderer.sprite != null;
        }

        public IEnumerator LoadBackground()
        {
            string path = GameUtil.GetStreamAssetFullPath( "LevelScene", "Bg.jpg" );

            using WWW www = new WWW( path );
            // Suspends until the download completes; the using declaration disposes the request
            // when the coroutine ends.
            yield return www;

            Texture2D tex = www.texture;
            // On failure the sprite stays null, so IsBackgroundLoaded keeps returning false.
            if ( tex == null )
            {
                Debug.LogError( "Load background fail" );
                yield break;
            }

            // Centre pivot lets SetupBackground scale the sprite evenly around the origin.
            Sprite sprite = Sprite.Create( tex, new Rect( 0,0,tex.width,tex.height ), new Vector2( 0.5f, 0.5f ) );
            m_backgroundSpriteRenderer.sprite = sprite;

            SetupBackground();
        }

        void SetupBackground()
        {
            var bgSprite = m_backgroundSpriteRenderer.sprite;
            var bounds = bgSprite.bounds;

            var zPos = m_backgroundSpriteRenderer.gameObject.transform.localPosition.z;
            Vector3 newPos = new Vector3(0, 0, zPos);
            var uiCamera = UI.UIManager.Instance.m_UICamera;
            // Orthographic size is half the view height, so width is that times aspect times two.
            float screenWidth = uiCamera.orthographicSize * uiCamera.aspect * 2;

            float scaleWidthToFit = screenWidth / bounds.size.x;
            float scaleHeightToFit = uiCamera.orthographicSize * 2 / bounds.size.y;

            // Max gives cover scaling. Example: size 5 and aspect 0.5625 give a 5.625 x 10 view; a
            // 10.24 x 7.68 sprite gets max(0.549, 1.302) = 1.302, filling the height and
            // overflowing the width.
            float scaleToFit = Mathf.Max( scaleWidthToFit, scaleHeightToFit );

            m_backgroundSpriteRenderer.gameObject.transform.localPosition = newPos;
            m_backgroundSpriteRenderer.gameObject.transform.localScale = new Vector3( scaleToFit, scaleToFit, 1 );
                       
        }

        void MoveCanvasUnderUI()
        {
            // Removed before reparenting; the root then stretches over the container through full
            // anchors and zero size delta.
            var scaler = m_uiRootTransform.GetComponent<UnityEngine.UI.CanvasScaler>();
            Destroy( scaler );
            // false keeps local values rather than world position; the lines below then reset
            // them.
            m_uiRootTransform.SetParent( UI.UIManager.Instance.m_UIContainerTr, false );
            m_uiRootTransform.anchorMin = Vector2.zero;
            m_uiRootTransform.anchorMax = Vector2.one;
            m_uiRootTransform.anchoredPosition = Vector2.zero;
            m_uiRootTransform.sizeDelta = Vector2.zero;
            m_uiRootTransform.localScale = Vector3.one;
            // As first sibling it renders before, and so behind, the container's other children.
            m_uiRootTransform.SetAsFirstSibling();
        }

        public override IEnumerator SetupCoroutine()
        {
            m_topBar = this.FindObjectOfTypeInCache<GameUI.UITopBar>();
            // The top bar stays hidden until OpenScreenCoroutine shows it.
            m_topBar.Hide( true );
            // Must precede CreateUIForAllLevel, since it creates the icon pool and links level
            // data to the map items.
            m_mapEpisodeManager.SetupLevel();

            yield break;
        }


        public override void OnLevelSceneQuit()
        {
            // The root now lives under the shared UI container, outside this object, so it is
            // destroyed explicitly on leaving.
            Destroy( m_uiRootTransform.gameObject );
        }

        void OnLevelItemClick(int levelName)
        {
            GameUI.UIStartGamePopup popup = UI.UIManager.Instance.PushPopup( UI.UIPopupNameType.StartGame ).GetComponent<GameUI.UIStartGamePopup>();
            popup.Init(levelName);
            popup.m_onPlayButtonClickEvent += OnStartGamePlayButtonClick;
        }

        void OnStartGamePlayButtonClick(GameUI.UIStartGamePopup popup)
        {
            GamPlaySettings sceneSetting = popup.m_gamePlaySettings;
            popup.CollectPreGameBooster();

            m_levelGame.OnPlayerWantPlayLevelWithSettings( sceneSetting );
        }

        void OnEpisodeSelectionChanged( int episodeName )
        {
            m_topBar.SetWorldName( episodeName );
        }

        /// <summary>
        /// Returns true with a level when one is known: settings from a gameplay return win over
        /// the saved "PlayWinLevelName" key, which always counts as a win. With neither, the level
        /// stays -1 and the result is false with isWin reset.
        /// </summary>
        bool GetLastPlayLevelStatus(out bool isWin, out int lastPlayLevel)
        {
            isWin = false;
            lastPlayLevel = -1;

            if ( m_levelGame.m_sceneSetting != null && m_levelGame.m_sceneSetting.m_isFromGamePlay )
            {
                lastPlayLevel = m_levelGame.m_sceneSetting.m_levelName;

                if ( m_levelGame.m_sceneSetting.m_resultType == GameResultType.Win )
                    isWin = true;

            }
            else if ( PlayerPrefs.HasKey( "PlayWinLevelName" ) )
            {
                lastPlayLevel = PlayerPrefs.GetInt( "PlayWinLevelName", -1 );
                isWin = true;
            }

            if(lastPlayLevel == -1)
            {
                isWin = false;
                return false;
            }

            return true;
        }

        void OpenScreenWithDelay(float delay)
        {
            StartCoroutine( OpenScreenCoroutine( delay ) );
        }

        IEnumerator OpenScreenCoroutine( float delay )
        {
            yield return new WaitForSeconds( delay );
            m_topBar.Show( false );

            Singleton<LoadingUIManager>.Instance.RemoveLoadingUI( 0f );

            Audio.AudioManager.Instance.PlayMusic( Audio.MusicType.Level );
        }

        public void FocusLevelNameInMap( int levelName )
        {
            Level.LevelManager levelMgr = Level.LevelManager.Instance;

            // Clamped into 1..last level so GetMapLevelItem receives a level that exists.
            levelName = Mathf.Clamp( levelName, 1, levelMgr.GetLastLevelName() );
            Map.MapLevelItem mapLevel = m_mapEpisodeManager.GetMapLevelItem( levelName );

            Vector3 mapLevelWorldPos = mapLevel.m_cacheTr.position;
            
            // Expressed in MapContent local space so its y is in the same units as m_mapHeight.
            Vector3 mapLevelinContentPos = m_mapScroller.m_mapContent.m_cacheTr.InverseTransformPoint( mapLevelWorldPos );

            // Example: local y 20, view height 9, map height 100 give (20 - 3) / 100 = 0.17, which
            // is then clamped to 0..1.
            float normalizeY =
                ( mapLevelinContentPos.y - m_mapScroller.m_viewBounds.size.y / 3f ) /
                m_mapScroller.m_mapContent.m_mapHeight;

            normalizeY = Mathf.Clamp01( normalizeY );
            m_mapScroller.verticalNormalizedPosition = normalizeY;
        }

        public override IEnumerator ShowUICoroutine()
        {
            m_inputEnabler.EnableWithDelay( 0 );
            GameUI.UITopBar topbar = this.FindObjectOfTypeInCache<GameUI.UITopBar>();            
            topbar.Hide(true);

            yield return null;

            bool lastIsWin = false;
            int lastPlayLevel = -1;

            bool hasLastPlay = GetLastPlayLevelStatus( out lastIsWin, out lastPlayLevel );

            

            Level.LevelManager lm = Level.LevelManager.Instance;

            //if we can't get the hasLastPlay, we will mainpulate the lastUnlockLevel play        
            if(!hasLastPlay)
            {
                lastPlayLevel = lm.m_lastUnlockLevelName;
                lastIsWin = false;
                hasLastPlay = true;
            }
            

            // The character is placed instantly and the map scrolled to the last played level
            // before any unlock animation.
            m_mapCharacter.SpawnCharacterAt( lastPlayLevel );
            FocusLevelNameInMap( lastPlayLevel );
            this.FindObjectOfTypeInCache<MapTriggerManager>().m_enableTrigger = true;

            int focusedLevelName = -1;
            int levelToUnlock = -1;
            int episodeToUnlock = -1;

            // After a win, the next level is queued for unlock if locked, otherwise just focused.
            // Example: level 12 won and level 13 locked gives levelToUnlock 13, plus its episode
            // if that is still locked.
            if (hasLastPlay && lastIsWin)
            {
                int nextLevelAfterLastPlay = lastPlayLevel + 1;
                // On the last level the clamp returns that same level, which is already unlocked,
                // so it becomes the focus.
                nextLevelAfterLastPlay = Mathf.Clamp( nextLevelAfterLastPlay, 0, lm.GetLastLevelName() );
                Level.LevelItemInfo nextLevelInfo = lm.GetLevelInfo( nextLevelAfterLastPlay );

                if(nextLevelInfo != null && !nextLevelInfo.m_status.m_isUnlocked)
                {
                    levelToUnlock = nextLevelAfterLastPlay;
                    Level.EpisodeInfo episodeInfo = lm.GetEpisodeInfo( nextLevelInfo.m_definition.m_episodeName );
                    if(!episodeInfo.m_episodeStatus.m_isUnlock)
                    {
                        episodeToUnlock = nextLevelInfo.m_definition.m_episodeName;
                    }
                }
                else
                {
                    focusedLevelName = nextLevelAfterLastPlay;
                }
            }
            else if(m_levelGame.m_sceneSetting != null && m_levelGame.m_sceneSetting.m_isFromGamePlay)
            {
                focusedLevelName = m_levelGame.m_sceneSetting.m_levelName;
            }
            else
            {
                focusedLevelName = lm.m_lastUnlockLevelName;
            }

            bool showFbLogin = false;
            
            
            // Relies on the pool created by SetupLevel in SetupCoroutine.
            m_mapEpisodeManager.CreateUIForAllLevel();
            OpenScreenWithDelay( 0 );
            // The input lock is released after 0.5 s, the same time the coroutine waits below.
            m_inputEnabler.DisableWithDelay( 0.5f );
            yield return new WaitForSeconds( 0.5f );

            

            // Removed once read, so a later visit does not replay the same win.
            PlayerPrefs.DeleteKey( "PlayWinLevelName" );

            if(levelToUnlock != -1)
            {
                //unlock episode
                if (episodeToUnlock != -1)
                {
                    Level.EpisodeInfo episodeInfo = lm.GetEpisodeInfo(episodeToUnlock);

                    // Only free episodes are unlocked here; any coin or time cost skips the
                    // unlock.
                    if (episodeInfo.m_episodeDefinition.m_coinToUnlock != 0 ||
                        episodeInfo.m_episodeDefinition.m_timeToUnlock != 0)
                    {
                        Debug.LogError( "Not Support" );
                    }
                    else
                    {
                        lm.UnLockEpisode( episodeToUnlock , 0f);
                    }
                }

                Level.LevelItemInfo levelInfo = lm.GetLevelInfo(levelToUnlock);
                Level.EpisodeInfo levelEpisodeInfo = lm.GetEpisodeInfo(levelInfo.m_definition.m_episodeName);
                // Checked after the episode step: the level unlocks only if its episode is
                // unlocked by now.
                if (levelEpisodeInfo.m_episodeStatus.m_isUnlock)
                {
                    lm.UnLockLevel(levelToUnlock);

                    Leaderboard.LeaderboardsProxy.pushTotalLevel(levelToUnlock);
                    Analytics.GameAnalyticsManager analyticsManager = Analytics.GameAnalyticsManager.Instance;
                    analyticsManager.SetPlayerMaxLevel(levelToUnlock);

                    m_mapCharacter.MoveCharacterToLevel( levelToUnlock, false );

                    // Waits for the tween's OnComplete to clear m_isMoving before refreshing the
                    // level's icon.
                    while(m_mapCharacter.m_isMoving)
                    {
                        yield return null;
                    }
                  
                    m_mapEpisodeManager.UpdateUIForLevel( levelToUnlock );
                }


                // Focus moves to the newest unlocked level, whether or not the unlock above
                // happened.
                focusedLevelName = lm.m_lastUnlockLevelName;

            }


            bool playFocusLevel = false;

            if(focusedLevelName != -1 )
            {


                Level.LevelItemInfo levelInfo = lm.GetLevelInfo( focusedLevelName );
                // Reset so the focus survives only if both the level and its episode are unlocked.
                focusedLevelName = -1;
                if ( levelInfo != null && levelInfo.m_status.m_isUnlocked)
                {
                    int episodeName = levelInfo.m_definition.m_episodeName;
                    Level.EpisodeInfo episodeInfo = lm.GetEpisodeInfo(episodeName);
                    if (episodeInfo.m_episodeStatus.m_isUnlock)
                    {
                        focusedLevelName = levelInfo.m_levelName;
                        // The popup reopens on its own only for a never-won level after returning
                        // from gameplay without quitting from the menu.
                        if(levelInfo.m_status.m_winCount == 0 && m_levelGame.m_sceneSetting != null && m_levelGame.m_sceneSetting.m_isFromGamePlay
                            && !m_levelGame.m_sceneSetting.m_isQuitFromMenu)
                        {
                            playFocusLevel = true;
                        }
                    }
                }

            }

            if(showFbLogin)
            {
                UI.UIPopup popup = UI.UIManager.Instance.PushPopup(UI.UIPopupNameType.FacebookLogin);
                while(popup.gameObject.activeSelf)
                {
                    yield return null;
                }
            }

            

            {
                // Every item returned for the last unlocked level is unlocked on the player, on
                // each pass through this screen.
                var lockedItems = GameItemUtil.GetLockedItemListByLevel( Level.LevelManager.Instance.m_lastUnlockLevelName );
                foreach ( var itemDef in lockedItems )
                {
                    Player.Instance.UnlockItem( itemDef.m_name );
                }
            }

            // Runs last, after the unlock animation and item unlocks, so the popup opens on the
            // final map state.
            if(playFocusLevel && focusedLevelName != -1)
            {
                OnLevelItemClick( focusedLevelName );
            }

            
            
        }

        public override void CloseUI()
        {
            m_topBar.Hide( true );
        }
    }

}
