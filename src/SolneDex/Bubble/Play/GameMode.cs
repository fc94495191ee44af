/*
 * Runs one bubble-shooter play session. Awake and Start collect the scene's level, state, logic,
 * UI and visibility components, subscribe to game events and block play until loading is done.
 * Coroutines run the start and restart sequences: load the level, publish the lifecycle events,
 * run GameLogicStart, wait for it to end, then lift the handler and shoot blocks. While the state
 * is Running and no result is set, each Update refreshes bubble visibility and, if no block reason
 * is set, runs every child GameHandler in order. Attached player bubbles are queued in the game
 * context for those handlers. Running out of ammo starts a guard that can declare a loss after one
 * idle second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SolneDex.Advertisement;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Level;
using SolneDex.Bubble.Play.Event;
using SolneDex.Bubble.Play.Handler;
using SolneDex.Bubble.Play.Logic;
using UnityEngine;

namespace SolneDex.Bubble.Play {
	// 消消樂遊戲主流程
	public abstract class GameMode : MonoBehaviour {
		public static GameMode Instance { get { return CachedMonoBehavior<GameMode>.Instance; } }

		public abstract GameModeType m_modeType { get; }

		public GamePlayUIManager m_guiManager { get; private set; }

		public LogicManager m_logicManager { get; private set; }

		public BaseGameTarget			m_gameTarget { get; protected set; }

		public LevelScroll m_levelScroll { get; private set; }

		public GameEnv m_gameEnv { get; private set; }

		public float m_startTime { get; protected set; }

		public int m_playerReviveCount { get; protected set; }

		protected GamePlayScene m_playScene;

		protected GameLevel m_gameLevel;

		protected GameState m_gameState;

		public GameFactory m_bubbleFactory { get; protected set; }

		public GridSpaceVisibilityManager m_gridSpaceUIVisibilityManager { get; private set; }

		/// <summary>
		/// Set by SetGameAboutToHasGameResult and cleared on each game start; while true, the ammo
		/// guard exits early instead of declaring a loss.
		/// </summary>
		public bool m_isAboutToHasGameResult { get; protected set; }

		public ComboTracker m_comboTracker { get; private set; }

		/// <summary>
		/// Counts menu openings and selects which pause ads show. It is reset to 0 once it exceeds
		/// 2, so it cycles 0, 1, 2, 3.
		/// </summary>
		private int m_quiteCount = 0;
		private bool m_showNativeAd = false;
		private bool m_isShowNativeAd = false;

		/// <summary>
		/// Reasons combine with bitwise OR, and Loop calls HandleGame only when every bit is clear.
		/// For example, GameIsStarting | GameIsRestarting is 6, and unblocking GameIsStarting
		/// leaves 4, which still blocks.
		/// </summary>
		[Flags]
		public enum BlockHandlerReasonType {
			None = 0,

			Any                    = 1 << 0,
			GameIsStarting         = 1 << 1,
			GameIsRestarting       = 1 << 2,
		}

		public static event Action<GameItem.Type> m_onPlayerStartPlay = null;

		/// <summary>
		/// Raises the static m_onPlayerStartPlay event when it has subscribers. Being static, the
		/// event does not depend on any GameMode instance.
		/// </summary>
		public static void OnGameItemUnlocked(GameItem.Type itemType) {
			if (m_onPlayerStartPlay != null) { m_onPlayerStartPlay(itemType); }
		}

		public BlockHandlerReasonType						m_blockHandlerReasonType { get; private set; }

		private SolneDex.Bubble.Play.Handler.GameHandler[] m_gameHandler;

		/// <summary>
		/// These three are fetched in Awake, so they are set before any Start runs; the other
		/// references wait until Start.
		/// </summary>
		protected virtual void Awake() {
			m_bubbleFactory = CachedMonoBehavior<GameFactory>.Instance;
			m_gridSpaceUIVisibilityManager = CachedMonoBehavior<GridSpaceVisibilityManager>.Instance;
			m_comboTracker = CachedMonoBehavior<ComboTracker>.Instance;
		}

		protected virtual void Start() {
			m_playScene = CachedMonoBehavior<GamePlayScene>.Instance;
			m_gameLevel = CachedMonoBehavior<GameLevel>.Instance;
			m_gameState = CachedMonoBehavior<GameState>.Instance;
			m_logicManager = CachedMonoBehavior<LogicManager>.Instance;
			m_guiManager = CachedMonoBehavior<GamePlayUIManager>.Instance;

			// SubscribePost registers OnGameStart for the OnGameStartEvent that both the start and
			// restart sequences publish. OnDestroy removes the event-manager and GameEvent
			// subscriptions made here.
			CurrentEventManager.SubscribePost<OnGameStartEvent>(OnGameStart);
			CurrentEventManager.Subscribe<OnMenuBtnAnimEvent>(OnMenuBtnAnim);
			GameEvent.m_onPlayerBubbleMatchWithResultEvent += OnPlayerBubbleMatchResult;
			GameEvent.m_onPlayerBubbleAttachedEvent += OnPlayerBubbleAttached;
			CurrentEventManager.Subscribe<OnLevelLoadedEvent>(OnLevelLoaded);
			CurrentEventManager.Subscribe<OnBeforeLoadLevelDataEvent>(OnBeforeLoadLevelData);

			m_levelScroll = this.FindObjectOfTypeInCache<LevelScroll>();
			m_levelScroll.m_onScrollStateChangeOnWelcome += OnLevelScrollStateChangeOnWelcome;
			m_gameEnv = this.FindObjectOfTypeInCache<GameEnv>();

			// Requires a GameObject tagged "Handlers". The order of its child GameHandler
			// components is the order HandleGame runs them.
			m_gameHandler = GameObject.FindGameObjectWithTag("Handlers").GetComponentsInChildren<GameHandler>();

			// The base CreateGameTarget does nothing, so a subclass must assign m_gameTarget here,
			// because the next line subscribes to it.
			CreateGameTarget();
			m_gameTarget.m_onTargetCompleteEvent += OnTargetComplete;

			// LevelLoad完成後就會UnBlock
			BlockHandler(BlockHandlerReasonType.GameIsStarting);

			// Game初始化時, 等未載入完成前不給玩家操作
			m_logicManager.m_shootLogic.Block(ShootLogic.BlockReasonType.GameInit);

		}

		protected virtual void OnDestroy() {
			CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
			CurrentEventManager.Unsubscribe<OnMenuBtnAnimEvent>(OnMenuBtnAnim);
			GameEvent.m_onPlayerBubbleMatchWithResultEvent -= OnPlayerBubbleMatchResult;
			GameEvent.m_onPlayerBubbleAttachedEvent -= OnPlayerBubbleAttached;
			CurrentEventManager.Unsubscribe<OnLevelLoadedEvent>(OnLevelLoaded);
			CurrentEventManager.Unsubscribe<OnBeforeLoadLevelDataEvent>(OnBeforeLoadLevelData);
		}

		/// <summary>
		/// Resets the per-attempt counters, the result, the combo tracking and the shoot history on
		/// both the first start and a restart.
		/// </summary>
		protected virtual void OnGameStart(OnGameStartEvent e) {
			m_startTime = Time.time;
			m_playerReviveCount = 0;
			m_gameState.ChangeResultType(GameResultType.None);

			m_comboTracker.Init();

			m_gameLevel.m_gameContext.m_shootHistory.Clear();
			m_gameLevel.m_gameContext.m_userReplenishmentCount = 0;
			m_isAboutToHasGameResult = false;
		}

		public void SetGameAboutToHasGameResult() {
			m_isAboutToHasGameResult = true;
		}

		/// <summary>
		/// While the welcome scroll runs, bubbles are visible inside the game camera rect;
		/// afterwards only the level's play area is used.
		/// </summary>
		private void OnLevelScrollStateChangeOnWelcome(bool isStart) {
			if (isStart) {

				// 設定可顯示的球的範圍
				m_gridSpaceUIVisibilityManager.m_visibleRect = this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCameraRect;
			} else
				m_gridSpaceUIVisibilityManager.m_visibleRect = m_gameLevel.m_playArea;

		}

		protected virtual void OnLevelLoaded(OnLevelLoadedEvent e) { }

		protected virtual void OnBeforeLoadLevelData(OnBeforeLoadLevelDataEvent e) { }


		protected virtual void CreateGameTarget() { }

		/// <summary>
		/// Trace of m_quiteCount over three menu openings. First open: the count is 0, no ad shows,
		/// and the count becomes 1. Second open: 1 becomes 2. Third open: at animation start the
		/// count is 2, so ad slot 0 shows and the count becomes 3; at animation end, still open
		/// with the count at 3, slot 1 shows. Fourth open: the count exceeds 2, so it resets to 0.
		/// </summary>
		private void OnMenuBtnAnim(OnMenuBtnAnimEvent e) {
			bool show = e.isOpened;
			bool isEnter = e.isAnimStart;
			if (isEnter && show) {
				if (m_quiteCount > 2) {
					m_quiteCount = 0;
				}
			}
			var player = Singleton<Player>.Instance;
			var unlockedLevelName = Singleton<LevelManager>.Instance.m_lastUnlockLevelName;
			AdvertisementManager ad = Singleton<AdvertisementManager>.Instance;
			// Ads apply only to players without the no-ads flag whose last unlocked level is
			// beyond m_noAdsLevel.
			bool conAds = !player.m_isNoneAdsPlayer && unlockedLevelName > player.m_noAdsLevel ;
			if (conAds) {
				if (show) {
					bool isShowNativeUI = false;
					if ((m_quiteCount == 2 && isEnter) || (m_quiteCount == 3 && !isEnter)) {
						if (isEnter) {
							ad.ShowGameAd (0, AdvertisementManager.NgsType.PAUSE);
						} else {
							ad.ShowGameAd (1, AdvertisementManager.NgsType.PAUSE);
						}
						ad.HideBanner ();
						// At an interstitial point the native UI also requires GetNativeWithNgs.
						// Otherwise the native UI shows whenever the pause native ad is loaded.
						isShowNativeUI = (ad.GetNativeWithNgs () && ad.GetNativeLoaded(AdvertisementManager.NgsType.PAUSE));
					} else {
						isShowNativeUI = ad.GetNativeLoaded(AdvertisementManager.NgsType.PAUSE);
					}
					if (isShowNativeUI) {
						SetupNativeUI ();
						m_isShowNativeAd = true;
					}
				} else {
					// On close, the native ad is hidden only if this handler showed it.
					if (m_isShowNativeAd) {
						ad.NativeAdHide();
						m_isShowNativeAd = false;
					}
				}
			}
			if (isEnter && show) {
				++m_quiteCount;
			}
		}

		private void SetupNativeUI() {
		}
		/// <summary>
		/// Ignored while a logic is running or a result already exists; otherwise the game is given
		/// up as a loss tagged "from"="menu".
		/// </summary>
		public void OnPlayerWantQuit() {
			if (m_logicManager.IsLogicRunning || m_gameState.m_resultType != GameResultType.None) {
				return;
			}

			// 按下X差不多就是認輸 前往backToLevel場景
			m_logicManager.RunLogic<GameLogicLose>(
				new Hashtable { { "from", "menu" } }
			);
		}

		/// <summary>
		/// Spawns a point force under the object root at the attached bubble's position. It is
		/// aimed along the ammo's velocity direction, with radius 1.5, strength 5 and duration 0.2.
		/// </summary>
		protected virtual void OnApplyForceToLevel(BubbleEntity bubble, Vector2 velocity) {
			PointForceEntity pf = m_bubbleFactory.m_pointForcePrefab.SpawnEntity<PointForceEntity>();
			pf.transform.SetParent(m_gameEnv.m_objectRootTr, false);
			pf.transform.position = bubble.m_bubbleGraphic.m_cachedTr.position;
			pf.SetAngleClamp(velocity.normalized, 0f, 1f);
			pf.SetRadius(1.5f);
			pf.ApplyForce(5f, 0.2f);
		}

		protected virtual void OnTargetComplete() {
			m_gameState.ChangeResultType(GameResultType.Win);
			m_logicManager.RunLogic<GameLogicWin>();
		}

		public virtual void OnOutOfBubbleAmmo() {
			// 槍裡面空了
			// 如果還有在飛的球, 就不要做出任何事
			StartCheckBubbleAmmoCount();
		}

		/// <summary>
		/// The CheckingLose shoot block also marks a running guard, so a second out-of-ammo call
		/// while a guard runs does nothing.
		/// </summary>
		protected virtual void StartCheckBubbleAmmoCount() {
			if (m_logicManager.m_shootLogic.HasBlock(ShootLogic.BlockReasonType.CheckingLose)) {
				return;
			}
			StartCoroutine(CheckBubbleAmmoEmptyGuard());
		}

		/// <summary>
		/// The timer starts at 1 and counts down only while no bubble is flying, the effect root
		/// has no children and no target is in progress; any of these resets it to 1. For example,
		/// a bubble landing at 0.4 s restarts the full second. A refilled queue or a pending result
		/// ends the wait early. The loss is declared only if neither of those happened and the
		/// target was not acquired. Shooting is unblocked in every case.
		/// </summary>
		protected virtual IEnumerator CheckBubbleAmmoEmptyGuard() {
			bool forceQuit = false;
			m_logicManager.m_shootLogic.Block(ShootLogic.BlockReasonType.CheckingLose);
			// 會有可能的問題點是, 再加入bubble的時候的時間差未知, 目前訂1秒
			{
				float checkTime = 1f;
				while (checkTime > 0f) {
					if (m_playScene.bubbleShooter.GetBubbleQueueCount() > 0 || m_isAboutToHasGameResult) {
						// 待發射數量不為0, 強制離開
						forceQuit = true;
						break;
					}

					if (m_gameLevel.m_gameContext.m_shootingBubbleList.Count > 0
						|| m_playScene.m_gameEnv.m_effectRootTr.childCount > 0
						|| m_gameTarget.m_targetIsOnGoingNum > 0) {
						// 有球特效都還在飛時, 無限檢查
						checkTime = 1f;
					} else {
						checkTime -= Time.deltaTime;
					}
					yield return null;
				}
			}

			if (forceQuit || m_gameTarget.m_isTargetAcquired) {
				// 再這秒內插入新的球, 則回到其他地方繼續玩
			} else {
				// 挑戰 Lose
				m_logicManager.RunLogic<GameLogicLose>();
			}

			m_logicManager.m_shootLogic.UnBlock(ShootLogic.BlockReasonType.CheckingLose);

		}

		/// <summary>
		/// Returns true if any result's bubble is a small bomb, bomb, Award3 or light bubble; the
		/// whole list is scanned without stopping early.
		/// </summary>
		private bool IsTriggerEffectOnMatch(List<BubbleHitResult> results) {
			bool isTriggerEffect = false;
			for (int i = 0, n = results.Count; i < n; ++i) {
				BubbleHitResult result = results[i];
				switch (result.bubble.m_bubbleType) {
				case BubbleType.Type.SmallBombBubble:
				case BubbleType.Type.BombBubble:
				case BubbleType.Type.Award3Bubble:
				case BubbleType.Type.LightBubble:
					isTriggerEffect = true;
					break;

				default: break;

				}
			}
			return isTriggerEffect;
		}

		private void OnPlayerBubbleMatchResult(BubbleEntity bubble, PlayerBubbleMatchResult result) {

			if (result == PlayerBubbleMatchResult.TriggerEffect) {
				return; // 由於在m_playerBubbleTriggerEffectList沒有人監聽此事件, 故略過
			}
			bool isMatch = result == PlayerBubbleMatchResult.Match;
			if (isMatch) {
				// A match spawns the gadget at the bubble's root position.
				GameEvent.SpawnGadget(bubble.GetRootTransform().position, false);
			} else {
				GameEvent.DespawnGadget();
				GameEvent.DespawnGadget();
			}

		}

		/// <summary>
		/// Bubble physics ticks only while the game is running, the level is not scrolling and no
		/// result is set, so bubbles freeze during scrolls and after the game ends.
		/// </summary>
		protected virtual void FixedUpdate() {
			if (m_gameState.m_state == GameState.State.Running && m_levelScroll.m_state == LevelScroll.State.Normal && m_gameState.m_resultType == GameResultType.None) {
				m_playScene.m_bubbleManager.TickBubbleFixedUpdate(Time.fixedDeltaTime);
			}
		}

		private void OnPlayerBubbleAttached(BubbleEntity bubble) {

			// A bubble that is not attached and visible is never queued; finishing the attach
			// clears m_isAttachingPlayerBubble so its attach state does not stay pending.
			if (!bubble.IsAttachedAndVisible) {
				Debug.LogError("Error");
				// 應對 Race condition, 加速 m_isAttachingPlayerBubble 變成 false
				if (bubble.m_isAttachingPlayerBubble) {
					bubble.OnPlayerBubbleAttachFinish();
				}
				return;
			}

			OnApplyForceToLevel(bubble, bubble.m_fromBubbleAmmo.m_bubbleGraphic.m_movement.m_velocity);
			// Punishment bubbles still push the level but skip the handlers.
			if (bubble.m_fromBubbleAmmo.m_spawnSource == BubbleSpawnSourceType.Punishment) {
				// 不需加入買泡泡面相
				if (bubble.m_isAttachingPlayerBubble) {
					bubble.OnPlayerBubbleAttachFinish();
				}
				return;
			}
			TriggerPlayerBubbleAttached(bubble);
		}

		protected virtual void Update() {
			Loop();
		}
		/// <summary>
		/// Visibility keeps updating while the handlers are blocked during starting or restarting.
		/// </summary>
		private void Loop() {

			// 遊戲運作中
			if (m_gameState.m_state != GameState.State.Running) return;

			// 遊戲還沒結束
			if (m_gameState.m_resultType == GameResultType.None) {
				// 更新 bubble 可視性 (從attachableGridSpace開始擴散)
				m_gridSpaceUIVisibilityManager.UpdateVisibility();

				if (m_blockHandlerReasonType == BlockHandlerReasonType.None) {
					HandleGame();
				}


			}
		}

		public void HandleGame() {
			// m_isProcessing blocks re-entry while the handlers run, and
			// TriggerPlayerBubbleAttached refuses to enqueue while it is set.
			if (m_gameLevel.m_gameContext.m_isProcessing) {
				Debug.LogError("Cannot nest handle game");
				return;
			}
			// 開始處理, 禁止再次進入函式
			m_gameLevel.m_gameContext.m_isProcessing = true;

			for (int i = 0, n = m_gameHandler.Length; i < n; ++i) {
				var handler = m_gameHandler[i];
				handler.Handle();
			}

			m_gameLevel.m_gameContext.m_isProcessing = false;

		}

		public void TriggerPlayerBubbleAttached(BubbleEntity bubble) {
			if (m_gameLevel.m_gameContext.m_isProcessing) {
				Debug.LogError("Cannot add player bubble while processing");
				return;
			}
			m_gameLevel.m_gameContext.m_playerBubbleQueue.Enqueue(bubble);
		}

		public void OnShootBubble(BubbleEntity bubble, Vector2 dir, float magnitude) {
			// The shooting list holds the bubbles in flight until OnShootBubbleFinish; the ammo
			// guard keeps waiting while it is non-empty.
			m_gameLevel.m_gameContext.m_shootHistory.Add(bubble.m_typeColor);
			m_gameLevel.m_gameContext.m_shootingBubbleList.Add(bubble);
		}

		public void OnShootBubbleFinish(BubbleEntity bubble) {
			m_gameLevel.m_gameContext.m_shootingBubbleList.Remove(bubble);
		}

		public BlockHandlerReasonType BlockHandler(BlockHandlerReasonType type) {
			m_blockHandlerReasonType |= type;
			return m_blockHandlerReasonType;
		}

		public BlockHandlerReasonType UnBlockHandler(BlockHandlerReasonType type) {
			m_blockHandlerReasonType &= (~type);
			return m_blockHandlerReasonType;
		}

		#region Flow Strategy
		public void StartGame() {
			StartCoroutine(StartGameCoroutine());
		}
		/// <summary>
		/// This order matters. The layout must finish before any event is published, and the pools
		/// are built from the loaded level before the game-start event. The GameIsStarting and
		/// GameInit blocks set in Start are lifted only after GameLogicStart has finished.
		/// </summary>
		private IEnumerator StartGameCoroutine() {
			m_guiManager.StartLayout();
			yield return null;
			while (m_guiManager.m_isLayouting) {
				yield return null;
			}

			// 從其他場景進入到GamePlay
			CurrentEventManager.Publish<OnGameEnterEvent>();

			// 載入關卡前
			CurrentEventManager.Publish<OnBeforeLoadLevelDataEvent>(
				new OnBeforeLoadLevelDataEvent() { levelDefinition = CachedMonoBehavior<PlaySceneSettings>.Instance.levelDefinition }
			);

			// 開始載入關卡
			m_gameLevel.LoadLevel();
			while (!m_gameLevel.m_isLevelLoaded) {
				yield return null;
			}

			// Level已載入
			CurrentEventManager.Publish<OnLevelLoadedEvent>();

			// 核發所需BubblePool
			CachedMonoBehavior<GameFactory>.Instance.CreateDefaultPoolFromLevel();

			// 只要沒有做logic.Start的做法都是Game Start
			CurrentEventManager.Publish<OnGameStartEvent>();
			m_gameState.ChangeState(GameState.State.Running);
			// Forces a collection after loading, before play begins.
			GC.Collect();

			yield return null;

			// **這樣就開始由底下logic流程開始遊戲**

			m_logicManager.RunLogic<GameLogicStart>();
			yield return null;

			// BGM開始
			Singleton<AudioManager>.Instance.PlayMusic(MusicType.GamePlay);
			yield return new WaitForSeconds(0.1f);
			Singleton<LoadingUIManager>.Instance.RemoveLoadingUI(0.5f);

			// 這裡就是進入遊戲之前的流程

			// 等到開始玩留程結束才關閉控制面板阻擋
			while (m_logicManager.IsLogicRunning) {
				yield return null;
			}
			UnBlockHandler(BlockHandlerReasonType.GameIsStarting);
			m_logicManager.m_shootLogic.UnBlock(ShootLogic.BlockReasonType.GameInit);
		}
		#endregion

		#region Restart Strategy
		public void RestartGame() {
			StartCoroutine(RestartCoroutine());
		}
		/// <summary>
		/// Uses its own block reasons, GameIsRestarting and GameRestart, so it does not clear the
		/// startup blocks. Unlike the first start, it does not publish the enter event, rebuild the
		/// pools or restart the music; the reload and restart flags tell subscribers this is a
		/// repeat.
		/// </summary>
		private IEnumerator RestartCoroutine() {
			if (!m_gameState.m_isPlayingState) {
				Debug.LogError("Cannot restart game from other state than playing");
				yield break;
			}

			BlockHandler(BlockHandlerReasonType.GameIsRestarting);
			m_logicManager.m_shootLogic.Block(ShootLogic.BlockReasonType.GameRestart);

			m_gameLevel.DestroyAllBubbles();
			// 開始載入關卡
			m_gameLevel.LoadLevel();
			while (!m_gameLevel.m_isLevelLoaded) {
				yield return null;
			}

			// 再次載入關卡
			CurrentEventManager.Publish<OnLevelLoadedEvent>(
				new OnLevelLoadedEvent() { m_isReload = true }
			);

			// 關卡再啟動
			CurrentEventManager.Publish<OnGameStartEvent>(
				new OnGameStartEvent() { isRestart = true }
			);
			m_gameState.ChangeState(GameState.State.Running);

			// 通知整個開始流程
			m_logicManager.RunLogic<GameLogicStart>();

			yield return null;

			// 重啟流程
			while (m_logicManager.IsLogicRunning) {
				yield return null;
			}
			UnBlockHandler(BlockHandlerReasonType.GameIsRestarting);
			m_logicManager.m_shootLogic.UnBlock(ShootLogic.BlockReasonType.GameRestart);
		}
		#endregion

		/// <summary>
		/// 砲彈倒數階段, 直接終結掉準備發射的泡泡
		/// 注意: 只能結束掉飛行中的星星, 準備發射星星就直接的發射不算掉
		/// </summary>
		public void FinishAllShootingBubble() {
			// The bubbles are copied into a pooled list first, so the loop stays valid even if
			// CancelShoot changes the shooting list.
			if (m_gameLevel.m_gameContext.m_shootingBubbleList.Count > 0) {
				List<BubbleEntity> list = ListPool<BubbleEntity>.Get();
				list.AddRange(m_gameLevel.m_gameContext.m_shootingBubbleList);
				foreach (BubbleEntity be in list) {
					// 炸到一半就回來掉落的泡泡會直接死掉
					be.CancelShoot();
				}
				ListPool<BubbleEntity>.Release(list);
			}
		}
	}

}
