/*
 * Runs a level's opening sequence before control passes to the player. The background is dimmed
 * and list pools are warmed. The level scrolls into place with collisions off, and the bubble
 * collector is moved forward during the scroll and then restored. The coroutine then shows the
 * one-time task hint and tutorial popups, plays award effects for Award10/Award8 boosters and
 * applies the aiming-line booster. Finally it re-enables collisions, spawns gadgets, booster bars
 * and, in HitGameMode, the dragon, and fades the dim plane out. ShowToturialCoroutine reports
 * completion through m_toturialShowCompleted, which LogicCoroutine polls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.DB;
using SolneDex.UI;

namespace SolneDex.Bubble.Play.Logic
{
	public class GameLogicStart : BaseGameLogic
	{	
		// Controller
		GamePlayScene m_playScene;
		GameMode m_gameMode;
		AlphaPlane m_alphaPlane;
		/// <summary>
		/// Reset to false before ShowToturialCoroutine starts and set true at its end.
		/// LogicCoroutine waits on it.
		/// </summary>
		bool m_toturialShowCompleted;

		public GameLogicStart()
		{
		}

		protected override void OnStart()
		{
			base.OnStart();
			m_playScene = GamePlayScene.Instance;
			m_gameMode = CachedMonoBehavior<GameMode>.Instance;
		}

		/// <summary>
		/// Spawns an award effect under the effect root at (0,4,0) that travels to the shooter's
		/// first slot carrying count. The coroutine waits until the effect raises OnCompleteEvent.
		/// </summary>
		IEnumerator AwardCoroutine(int count)
		{
			Award10BubbleVisualEffect effect = CachedMonoBehavior<GameFactory>.Instance.CreateEntity<Award10BubbleVisualEffect>(PrefabName.VisualEffect_Award10);
			effect.transform.SetParent(m_playScene.m_gameEnv.m_effectRootTr, false);
			effect.transform.localPosition = Vector3.zero;
			effect.m_spawnPosition = new Vector3(0f, 4, 0f);
			effect.m_destinationPosition = m_playScene.bubbleShooter.GetFirstSlotPosition();
			effect.m_awardCount = count;
			bool isFinished = false;
			effect.OnCompleteEvent += delegate () {
				isFinished = true;
			};
			effect.TriggerEffect();
			while(!isFinished){
				yield return null;
			}
		}

		/// <summary>
		/// Uses the level's tutorial popup when one exists. Otherwise an AimingLine pre-game
		/// booster selects Toturial3. A type is shown only once per player and is marked shown as
		/// it opens. The completion flag is always set, so the caller's wait ends even when nothing
		/// is shown.
		/// </summary>
		IEnumerator ShowToturialCoroutine()
		{
			UIPopupNameType type = UIPopupNameType.Other;
			PlaySceneSettings playSettings = this.FindObjectOfTypeInCache<PlaySceneSettings>();
			int levelName = playSettings.m_levelName;
			UIPopupNameType tutorialType = ToturialLevelInfo.Instance.GetToturialPopupTypeByLevel(levelName);
			
			if (tutorialType != UIPopupNameType.Other) {
				type = tutorialType;
			} else {
				List<SaleItemInfo.Item> typeList = this.FindObjectOfTypeInCache<PlaySceneSettings>().m_preGameBoosterList;
				foreach (var gameItem in typeList) {
					if (gameItem.m_name == GameItem.Type.AimingLine) {
						type = UIPopupNameType.Toturial3;
						break;
					}
				}
			}
			
			if(type != UIPopupNameType.Other && 
			   ! Singleton<Player>.Instance.ToturialTypeShowed(type)){
				UIPopup popup = Singleton<UIManager>.Instance.ShowPopup(type);
				Singleton<Player>.Instance.MarkToturialTypeShowed(type);
				
				while(popup.gameObject.activeSelf){
					yield return null;
				}
			}
			
			m_toturialShowCompleted = true;
		}

		/// <summary>
		/// Turns on the background dim and fades in an alpha plane over one second. The plane is
		/// parented to the object root with its world position kept, then its z is forced to 1. The
		/// plane is stored in m_alphaPlane so LogicCoroutine can fade it out at the end.
		/// </summary>
		IEnumerator ShowFullScreenDim()
		{
			GamePlayScene playScene = GamePlayScene.Instance;
			Transform roleTr = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;

			GameEvent.GameBackgroundDim(true);
			
			AlphaPlane fsPlane = playScene.m_prefabFactory.CreateEntity<AlphaPlane>(PrefabName.AlphaPlane);
			Vector3 position = fsPlane.transform.position;
			fsPlane.transform.SetParent(roleTr, true);
			fsPlane.Init(this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera);
			fsPlane.transform.position = new Vector3(position.x, position.y , 1f);
			fsPlane.PlayShowAnim(1f);

			m_alphaPlane = fsPlane;
			yield break;
		}

		protected override IEnumerator LogicCoroutine ()
		{
			PlaySceneSettings playSettings = this.FindObjectOfTypeInCache<PlaySceneSettings>();
			this.FindObjectOfTypeInCache<GamePlayUIManager>().m_topBar.m_levelName.text = "Level " + playSettings.m_levelName;

			this.FindObjectOfTypeInCache<GamePlayUIManager>().HideBottomInventory();
			// The dim coroutine ends without yielding, so it has finished and m_alphaPlane is set
			// by the time StartCoroutine returns.
			StartCoroutine(ShowFullScreenDim());

			BaseBubbleCollectorManager bubbleCollector = this.FindObjectOfTypeInCache<BaseBubbleCollectorManager> ();
			// The collector is pushed to z -20 while the level scrolls. The saved z is put back
			// once scrolling stops.
			float bubbleCollectorZ = bubbleCollector.transform.localPosition.z;
			GameUtil.SetLocalZ(bubbleCollector.transform, -20f);
		
			// 1. Pre-create list and then destroy them.
			CacheList();

			// Init boosterBar
			BoosterBarManager boosterBarManager = this.FindObjectOfTypeInCache<BoosterBarManager>();
			if(boosterBarManager != null){
				boosterBarManager.InitAllBoosterBar();
			}
			
			// Scroll level, disable env collision
			m_playScene.m_gameEnv.EnableCollision = false;
			m_playScene.m_levelScroll.ScrollLevelOnGameStart(1f);

			// A positive bottom delta hides the collector during the scroll. A delta of 5 or less
			// (for example 3) shows the inventory right away with the quick flag. A larger delta
			// (for example 8) shows it only after scrolling ends.
			float delta = m_playScene.m_levelScroll.GetCurBottomDelta();
			if(delta > 0)
			{
				bubbleCollector.Hide(true);
			}

			bool showBottomInventoryQuickly = delta <= 5f;

			if (showBottomInventoryQuickly) {
				this.FindObjectOfTypeInCache<GamePlayUIManager>().ShowBottomInventory(true);
			} 

			while(m_playScene.m_levelScroll.m_isScrolling){
				yield return null;
			}

			if (! showBottomInventoryQuickly) {
				this.FindObjectOfTypeInCache<GamePlayUIManager>().ShowBottomInventory();
			}
			GameUtil.SetLocalZ(bubbleCollector.transform, bubbleCollectorZ);
			bubbleCollector.Show(false);
			yield return new WaitForSeconds(0.5f);
			
			// Show task dialog
			bool isFirst = Singleton<Player>.Instance.IsFirstShowTask();
			if(isFirst){
				UIPopup popup = Singleton<UIManager>.Instance.ShowPopup(UIPopupNameType.TaskHint);
				
				while(popup.gameObject.activeSelf){
					yield return null;
				}

			}
			
			// toturial hints
			m_toturialShowCompleted = false;
			StartCoroutine (ShowToturialCoroutine ());
			while (! m_toturialShowCompleted) {
				yield return null;
			}

			// Show Game
			m_playScene.bubbleShooter.ShowShooter();
			
			// Check awards
			while(playSettings.HasPreGameBooster(GameItem.Type.Award10)){
				// The booster is removed before the award plays, so the loop ends. For example, 2
				// Award10 boosters give a single award of 20.
				int count = playSettings.GetTypeCount(GameItem.Type.Award10);
				playSettings.RemovePreGameBooster(GameItem.Type.Award10);
				yield return StartCoroutine(AwardCoroutine(10 * count));
			}
			
			while(playSettings.HasPreGameBooster(GameItem.Type.Award8)){
				int count = playSettings.GetTypeCount(GameItem.Type.Award8);
				playSettings.RemovePreGameBooster(GameItem.Type.Award8);
				yield return StartCoroutine(AwardCoroutine(8 * count));
			}
			
			// Check Aiming boosters
			this.FindObjectOfTypeInCache<ShooterIndicator>().m_longerIndicator = playSettings.HasPreGameBooster(GameItem.Type.AimingLine) ? true : false;
			playSettings.RemovePreGameBooster(GameItem.Type.AimingLine);
			
			// Enable env
			m_playScene.m_gameEnv.EnableCollision = true;
			// Collision is switched back on in both the environment and the env collider after the
			// intro, having been off during the scroll.
			m_playScene.envCollider.enableCollision = true;

			// Two gadgets are spawned at the start of play.
			GameEvent.SpawnGadget();
			GameEvent.SpawnGadget();

			// Check boosterbar
			if(boosterBarManager != null){
				boosterBarManager.ShowAllBoosterBar();
			}
			
			// Check dragon
			if(m_gameMode is HitGameMode){
				HitGameMode hitMode = m_gameMode as HitGameMode;
				hitMode.m_dragonController.SpawnDragon();
			}
			// Hide dim plane

			if (m_alphaPlane != null) {
				m_alphaPlane.PlayHideAnim(1);
			}
			BaseTutorial tutorial = TutorialManager.Instance.GetTutorialForLevel(playSettings.m_levelName);
			if (tutorial != null) { tutorial.ShowTutorial(); }
		}

		/// <summary>
		/// Takes 3 BubbleEntity lists, 3 GridSpaceDef lists and 2 BubbleHitResult lists from
		/// ListPool and then releases them. Every list of a kind is taken before any is released,
		/// so the pool must supply that many lists at once before play begins.
		/// </summary>
		void CacheList()
		{			
			List<object> tmpList = new List<object>();
			
			int listCount = 3;
			for(int i = 0; i < listCount; ++ i){
				tmpList.Add(ListPool<BubbleEntity>.Get());
			}
			for(int i =0 ; i < tmpList.Count; ++ i){
				List<BubbleEntity> list = tmpList[i] as List<BubbleEntity>;
				ListPool<BubbleEntity>.Release(list);
			}
			tmpList.Clear();
			
			
			for(int i = 0; i < listCount; ++ i){
				tmpList.Add(ListPool<GridSpaceDef>.Get());
			}
			for(int i =0 ; i < tmpList.Count; ++ i){
				List<GridSpaceDef> list = tmpList[i] as List<GridSpaceDef>;
				ListPool<GridSpaceDef>.Release(list);
			}
			tmpList.Clear();
			
			
			int hitResultListCount = 2;
			for(int i = 0; i < hitResultListCount; ++ i){
				tmpList.Add(ListPool<BubbleHitResult>.Get());
			}
			for(int i =0 ; i < tmpList.Count; ++ i){
				List<BubbleHitResult> list = tmpList[i] as List<BubbleHitResult>;
				ListPool<BubbleHitResult>.Release(list);
			}
			tmpList.Clear();
			
		}
	}
}
