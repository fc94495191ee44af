/*
 * Gameplay scene that exposes the gameplay subsystems through a static Instance set in Awake. Some
 * come from serialized fields, and others are looked up through CachedMonoBehavior or the cached
 * find on each access. Awake also fetches GameState and moves it to Initialize. Once the kernel is
 * loaded, the scene subscribes to game loaded, start and exit events, and OnDestroy unsubscribes
 * from them; a game start records level entry and bumps the play count. Setup moves the scene to
 * the origin and starts the game mode, and unload consumes unused items and destroys the recycle
 * pools.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SolneDex.Leaderboard;
using SolneDex.Analytics;
using SolneDex.Bubble.Level;

namespace SolneDex.Bubble.Play
{
    public class GamePlayScene : BaseScene
    {
        public static GamePlayScene Instance
        {
            get;
            private set;
        }

        public override SceneInfo.Type SceneType
        {
            get { return SceneInfo.Type.GamePlay; }
        }

        /// <summary>
        /// Resolved through CachedMonoBehavior on every access instead of being stored; the same
        /// holds for the bubble manager, UI manager, factory and environment.
        /// </summary>
        internal GameLevel m_gameLevel
        {
            get
            {
                return CachedMonoBehavior<GameLevel>.Instance;
            }
        }

        public BubbleManager m_bubbleManager
        {
            get
            {
                return CachedMonoBehavior<BubbleManager>.Instance;
            }
        }

        public GamePlayUIManager m_guiManager
        {
            get
            {
                return CachedMonoBehavior<GamePlayUIManager>.Instance;  
            }
        }

        [SerializeField]
        BubbleFinder _bubbleFinder;
        internal BubbleFinder m_bubbleFinder
        {
            get { return _bubbleFinder; }
        }

        [SerializeField]
        LevelScroll _levelScroll;
        public LevelScroll m_levelScroll
        {
            get { return _levelScroll; }
        }

        public GameFactory m_prefabFactory
        {
            get
            {
                return CachedMonoBehavior<GameFactory>.Instance;
            }
        }

        [SerializeField]
        EnvColliderManager _envCollider;

        public EnvColliderManager envCollider { get { return _envCollider; } }

        public GameEnv m_gameEnv
        {
            get
            {
                return CachedMonoBehavior<GameEnv>.Instance;
            }
        }

        [SerializeField]
        BubbleShooterManager _bubbleShooter;

        public BubbleShooterManager bubbleShooter { get { return _bubbleShooter; } }

        [SerializeField]
        Camera _mainCamera;

        public Camera mainCamera { get { return _mainCamera; } }

        /// <summary>
        /// Looked up through FindObjectOfTypeInCache on every get.
        /// </summary>
        public GameMode m_gameMode
        {
            get
            {
                return this.FindObjectOfTypeInCache<GameMode>();
            }
        }

        /// <summary>
        /// Assigned only in CreateGameState; the protected setter leaves room for subclasses.
        /// </summary>
        public GameState m_gameState
        {
            get;
            protected set;
        }

        [SerializeField]
        BubbleTracker _bubbleTracker;
        public BubbleTracker bubbleTracker { get { return _bubbleTracker; } }

        [SerializeField]
        BubbleFountain _bubbleFountain;
        public BubbleFountain bubbleFountain { get { return this._bubbleFountain;}}

        [SerializeField]
        ComboTracker _comboTracker;
        public ComboTracker comboTracker { get { return _comboTracker; } }
        
        [SerializeField]
        private BubbleScoreManager _scoreManager;

        public BubbleScoreManager scoreManager { get { return _scoreManager; } }

        [SerializeField]
        GameObject _canvasRoot;

        public GameObject canvasRoot { get { return _canvasRoot; } }

        [SerializeField]
        GamePlayBackground _background;

        public GamePlayBackground background { get { return _background; } }

        public int defaultLevelIndexForTest = 1;

        void Awake()
        {
            Instance = this;
            CreateGameState();
        }

        /// <summary>
        /// The Unsubscribe calls in OnDestroy pass the same method groups on the same instance,
        /// which compare equal as delegates, so these handlers are the ones removed.
        /// </summary>
        public override void OnKernelLoaded()
        {
            base.OnKernelLoaded();
            CurrentEventManager.Subscribe<SolneDex.Bubble.Play.Event.OnGameLoadedEvent>(this.OnGameLoaded);
            CurrentEventManager.Subscribe<SolneDex.Bubble.Play.Event.OnGameStartEvent>(this.OnGameStart);
            CurrentEventManager.Subscribe<SolneDex.Bubble.Play.Event.OnGameExitEvent>(this.OnGameExit);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            CurrentEventManager.Unsubscribe<SolneDex.Bubble.Play.Event.OnGameLoadedEvent>(this.OnGameLoaded);
            CurrentEventManager.Unsubscribe<SolneDex.Bubble.Play.Event.OnGameStartEvent>(this.OnGameStart);
            CurrentEventManager.Unsubscribe<SolneDex.Bubble.Play.Event.OnGameExitEvent>(this.OnGameExit);
        }

        /// <summary>
        /// Runs in Awake, before Start begins waiting for the kernel, so the state is already
        /// Initialize by the time any kernel event arrives.
        /// </summary>
        void CreateGameState()
        {
            m_gameState = CachedMonoBehavior<GameState>.Instance;
            m_gameState.ChangeState(GameState.State.Initialize);
        }

        private void OnGameLoaded(SolneDex.Bubble.Play.Event.OnGameLoadedEvent e)
        {
        }

        private void OnGameStart(SolneDex.Bubble.Play.Event.OnGameStartEvent e)
        {
            // The level name comes from the cached PlaySceneSettings, not from the settings passed
            // to SetupSceneAsync.
            Singleton<GameAnalyticsManager>.Instance.EntryLevel(CachedMonoBehavior<PlaySceneSettings>.Instance.m_levelName);

            Singleton<Player>.Instance.IncreasePlayCount();
        }

        void OnGameExit(SolneDex.Bubble.Play.Event.OnGameExitEvent e)
        {
        }

        /// <summary>
        /// Returns right after StartGame, without waiting for the game to start.
        /// </summary>
        public override IEnumerator SetupSceneAsync(SceneSettings settings)
        {
            //设置场景位置
            this.transform.localPosition = Vector3.zero;
            m_gameMode.StartGame();
            yield break;
        }

        /// <summary>
        /// Does not call base, so the loading UI is not removed by this method; only the banner is
        /// updated.
        /// </summary>
        internal override void OnSceneReady()
        {
            bool isNoAd = Singleton<Player>.Instance.IsNoAdMode();
            if(isNoAd )
            {
                Singleton<SolneDex.Advertisement.AdvertisementManager>.Instance.HideBanner();
            }
            else
            {
                Singleton<SolneDex.Advertisement.AdvertisementManager>.Instance.ShowBanner();
            }
        }

        public override IEnumerator UnLoadSceneAsync()
        {
            //remove boosters
            Singleton<Player>.Instance.ConsumeUnusedGameItems();
            GameUtil.DestroyAllRecycleGameObjectPool();
            yield break;
        }
    }
}
