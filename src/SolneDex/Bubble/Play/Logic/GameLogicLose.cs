/*
 * Runs the lose phase of a level. It blocks shooting while active, waits for falling bubbles and
 * particles to clear, records the loss, and may offer one replenishment through a rate popup or a
 * free-video/coin popup. If a replenishment is taken, play resumes with extra bubbles. Otherwise
 * it reports the failure, updates the level status, shows ads and the lose popup, and either
 * restarts through the start-game popup or loads the level scene. Popup button delegates set flags
 * such as m_usedHasReplenishment and _retryLevel, which the coroutine then polls after each popup
 * closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolneDex.Bubble.Data;
using UnityEngine.EventSystems;
using SolneDex.Advertisement;
using SolneDex.Analytics;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Play.Event;
using SolneDex.Bubble.Level;
using SolneDex.Bubble.GameUI;
using SolneDex.UI;

namespace SolneDex.Bubble.Play.Logic
{
	public class GameLogicLose : BaseGameLogic
	{
		GamePlayScene playScene;
		bool _replenishmentDialogComplete;
		bool _retryLevel;
		bool _quitLevel;
		bool _freeVideoDialogOver;
		bool _freeVideoOk;
		/// <summary>
		/// Set only by the rate and free-video/coin delegates. LogicCoroutine reads it after the
		/// offer to decide whether to resume play instead of losing.
		/// </summary>
		bool m_usedHasReplenishment;

		public GameLogicLose()
		{

		}

		protected override void Start()
		{
			base.Start ();
			playScene = GamePlayScene.Instance;
		}

		protected override void OnStart()
		{
			_replenishmentDialogComplete = false;
			_retryLevel = false;
			_quitLevel = false;
			_freeVideoDialogOver = false;
			_freeVideoOk = false;
			m_usedHasReplenishment = false;

			// Blocks with the Lose reason; OnFinish unblocks the same reason, so the two calls
			// must stay paired.
			ShootLogic shootLogic = this.FindObjectOfTypeInCache<GameMode>().m_logicManager.m_shootLogic;
			shootLogic.Block(ShootLogic.BlockReasonType.Lose);

			base.OnStart();
		}

		protected override void OnFinish(bool m)
		{
			ShootLogic shootLogic = this.FindObjectOfTypeInCache<GameMode>().m_logicManager.m_shootLogic;
			shootLogic.UnBlock(ShootLogic.BlockReasonType.Lose);

			base.OnFinish(m);
		}

		/// <summary>
		/// Returns true only when m_args holds "from" equal to "menu". A non-string value becomes
		/// null through `as`, which gives false.
		/// </summary>
		bool IsFromMenu()
		{
			if(m_args != null)
			{
				string value = m_args["from"] as string;
				if(value != null && value == "menu"){
					return true;
				}
			}
			return false;
		}
			
		/// <summary>
		/// Shows the rate popup and yields each frame until it goes inactive. Only the rate button
		/// marks the replenishment as used, so closing the popup any other way leaves the level
		/// lost.
		/// </summary>
		IEnumerator ShowRateSupplementDialog()
		{
			Singleton<AdvertisementManager>.Instance.NativeAdHide();

			PlaySceneSettings playSceneSettings = this.FindObjectOfTypeInCache<PlaySceneSettings>();

			var popUpObj = Singleton<UIManager>.Instance.ShowPopup(UIPopupNameType.RateSupplement);
			UIRateSupplementPopup ratePopup = popUpObj.GetComponent<UIRateSupplementPopup>();
			ratePopup.m_onButtonRateClickEvent += delegate() {
				Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.RateSupplement);
				// record user rated
				Singleton<Player>.Instance.RecordUserRatedLevel(playSceneSettings.m_levelName);

				// Rating takes the player out of the app, so the next resume ad is switched off
				// before the rating is opened.
				Singleton<AdvertisementManager>.Instance.SetResumeAdOffNextTime();
				HtRating.ShowRating();
				m_usedHasReplenishment = true;
			};
			while (ratePopup.gameObject.activeSelf) {
				yield return null;
			}
		}

		/// <summary>
		/// Shows the free-video popup and waits for it to close. The free button marks the
		/// replenishment used as soon as the video starts (its completion callback is empty). The
		/// coin button does so only when a ReliveCoin sale item exists.
		/// </summary>
		IEnumerator ShowFreeVideoSupplementDialog()
		{
			bool ok = false;
			UIFreeVideoPopup freeVideoPopup = Singleton<UIManager>.Instance.ShowPopup(UIPopupNameType.FreeVideoSupplement).GetComponent<UIFreeVideoPopup>();
			freeVideoPopup.m_onButtonFreeClickEvent += delegate() {
				Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.FreeVideoSupplement);
				Singleton<AdvertisementManager>.Instance.PlayVideo(() => {});
				m_usedHasReplenishment = true;
				ok = true;
			};
			freeVideoPopup.m_onButtonCoinClickEvent += delegate() {
				Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.FreeVideoSupplement);
				// Consume Coin
				SaleItemInfo.Item item = Singleton<ResourceManager>.Instance.m_saleItemInfo.GetItemByGameItemType(
					GameItem.Type.ReliveCoin, SaleItemInfo.SaleAt.InGame);
				if(item != null){
					// Charges the ReliveCoin item's m_coin price from the Coin inventory.
					Singleton<Player>.Instance.m_inventory.ConsumeItem(GameItem.Type.Coin, item.m_coin);
					m_usedHasReplenishment = true;
					ok = true;
				}else{
					Debug.LogErrorFormat("Can't get game item type info ,type name is {0}", GameItem.Type.ReliveCoin);
					ok = false;
				}
			};
			while (freeVideoPopup.gameObject.activeSelf) {
				yield return null;
			}
			// The extra wait applies only when a button set ok.
			if(ok){
				while(!m_usedHasReplenishment){
					yield return null;
				}
			}
		}

		protected override IEnumerator LogicCoroutine ()
		{
			// Wait a frame for bubbles to fall down;
			yield return null;

			// Wait for hanged bubbles to fall down;
			Transform hangRootTr = playScene.m_gameEnv.m_hangRootTr;
			// Bubbles detached from the grid sit under the hang root until they finish falling, so
			// an empty root means the board has settled.
			while(hangRootTr.childCount > 0){
				yield return null;
			}

			// Wait for particle effect
			Transform particleRootTr = playScene.m_gameEnv.m_particleRootTr;
			while(particleRootTr.childCount > 0){
				yield return null;
			}
		
			AdvertisementManager adManager = Singleton<AdvertisementManager>.Instance;
			Player player = Singleton<Player>.Instance;

			// whether show replenishment dialog
			bool isFromMenu = IsFromMenu();
			Debug.Log("isFromMenu = " + isFromMenu);
			m_usedHasReplenishment = false;

			PlaySceneSettings playSceneSettings = this.FindObjectOfTypeInCache<PlaySceneSettings>();

			// Add combat History
			CombatHistory combatHistory = player.m_combatHistory;
			combatHistory.AddCombatInfo(
				playSceneSettings.m_levelName, 
				CombatHistory.ResultType.Lose, 
				(int)((Time.time - playScene.m_gameMode.m_startTime) * 1000));
			combatHistory.WriteToFile();

			bool adAvailable = adManager.IsVideoAdAvailable();
			bool has2Lose = player.m_combatHistory.HasContinueResult(CombatHistory.ResultType.Lose, 2, 
				CombatHistory.ResultType.Surrent);

			int maxCount = player.GetPlayFreeVideoMaxCountByRate();
			bool isRated = (player.GetUserRatedLevel() == 0) ? false : true;

			int playVideoCount = player.GetContinuePlayVideoCount();

			Debug.Log("userReplaenishCount =" + 
				m_gameLevel.m_gameContext.m_userReplenishmentCount +
				"video ad=" + adAvailable + " 2lose=" + has2Lose + 
				" isFromMenu=" + isFromMenu);

			// The offer needs four things: no replenishment yet in this game context, a video ad
			// ready, has2Lose true and a start not from the menu. The counter rises whichever
			// popup is shown, so the offer appears at most once per context.
			if (m_gameLevel.m_gameContext.m_userReplenishmentCount == 0 && adAvailable == true && 
				has2Lose == true && (! isFromMenu)) {
				// Example: with maxCount 3 and playVideoCount 3, the count resets to 0. An unrated
				// user then gets the rate popup, which leaves the count at 0. A rated user gets
				// the video popup and the count becomes 1.
				bool isOverCount = (playVideoCount >= maxCount);
				if(isOverCount){
					player.SetPlayVideoCount(0);
				}
				if(isOverCount && ! isRated){
					yield return StartCoroutine(ShowRateSupplementDialog());
				}else{
					yield return StartCoroutine(ShowFreeVideoSupplementDialog());
					player.IncreasePlayVideoCount();
				}
				m_gameLevel.m_gameContext.m_userReplenishmentCount = m_gameLevel.m_gameContext.m_userReplenishmentCount + 1;
			}

			if (m_usedHasReplenishment == true) {
				// Resumes play by dropping 10 regular bubbles into the shooter. The yield break
				// skips analytics, the level status update and the lose popup.
				playScene.bubbleShooter.OnDropBubble (ReplenishmentReason.Replenishment, BubbleType.Type.RegularBubble, 10);
				yield break;
			}
				
			GameAnalyticsManager analytics = CachedMonoBehavior<GameAnalyticsManager> .Instance;
			analytics.FailLevel (CachedMonoBehavior<PlaySceneSettings> .Instance.m_levelName);

			// Update level status
			LevelManager levelManager = Singleton<LevelManager>.Instance;
			GamePlayUIManager guiManager = this.FindObjectOfTypeInCache<GamePlayUIManager> ();
			// The stars reached on the progress bar and the current score are saved as the lost
			// result for this level.
			int stars = guiManager.m_uiProgressBar.GetNumStarReached ();
			int score = this.FindObjectOfTypeInCache<BubbleScoreManager>().m_score;
			levelManager.UpdateLevelStatus(playSceneSettings.m_levelName, GameResultType.Lost, score, stars);

			// Level Lost & Change status
			this.FindObjectOfTypeInCache<GameState> ().ChangeResultType (GameResultType.Lost);
			Singleton<AudioManager>.Instance.StopMusic();
			int lastUnlockedLevel = Singleton<LevelManager>.Instance.m_lastUnlockLevelName; 
			
			bool noAd = false;
			bool forcedNoAd = noAd;            
			bool isOverTimes = false;          
			bool isSimpleDialog = false;

			// noAd is false here, so this block always runs. It shows fail ad 0 and stores the
			// current play count under LastShowAdPlayCount.
			if (! noAd) { 
				bool has3Lose = player.m_combatHistory.HasContinueResult(CombatHistory.ResultType.Lose, 3, CombatHistory.ResultType.Surrent); 
				Debug.Log("has3Lose = " + has3Lose);
				
				int lastCounter = Singleton<GameDataManager>.Instance.GetInt(GameDataManager.Keys.LastShowAdPlayCount, 0);
				int curPlayCount = player.GetPlayCount();
				Debug.LogFormat ("last count={0}, cur count={1}", lastCounter, curPlayCount);
				
				Debug.Log("Show Ad");
				adManager.ShowGameAd(0, AdvertisementManager.NgsType.FAIL);
				
				Singleton<GameDataManager>.Instance.SetInt(GameDataManager.Keys.LastShowAdPlayCount, curPlayCount);
			}

			_quitLevel = false;
			_retryLevel = false;

			// Native Ad
			Camera camera = GamePlayScene.Instance.mainCamera;
			if (! forcedNoAd) {
				// isSimpleDialog is decided by the native-ad check and is passed on to the lose
				// popup layout.
				isSimpleDialog = adManager.NeedShowNativeAd(AdvertisementManager.NgsType.FAIL, isOverTimes);
			}
			
			bool isDoubleReward = playSceneSettings.HasPreGameBooster(GameItem.Type.DoubleCoins);
			// The fail reward comes from the score and whether a DoubleCoins pre-game booster was
			// used.
			int rewardCoins = DoubleCoinHelper.GetFailRewardCoins(score, isDoubleReward);

            MainCharacter character = this.FindObjectOfTypeInCache<MainCharacter>();
            if(character != null)
            {
                character.PlayFailAnim();
            }

            // Gives the character's fail animation time to play before the popup covers it.
            yield return new WaitForSeconds(1.1f);

            var popUpObj = Singleton<UIManager>.Instance.ShowPopup(UIPopupNameType.Lose);
            UILosePopup losePopup = popUpObj.GetComponent<UILosePopup>();
			// Only the retry button sets _retryLevel. Any other close leads to the level scene.
			losePopup.m_onButtonRetryClickEvent += delegate() {
				Singleton<UIManager>.Instance.HidePopup(UIPopupNameType.Lose);
				// Consume unused items
				Singleton<Player>.Instance.ConsumeUnusedGameItems();
				_retryLevel = true;
			};
			losePopup.UpdateWith(isSimpleDialog, 
				playSceneSettings.m_levelName, 
				rewardCoins);

			if (! noAd) { 
				// Fail ad 1 is shown half a second after the lose popup appears.
				yield return new WaitForSeconds(0.5f);
                adManager.ShowGameAd(1, AdvertisementManager.NgsType.FAIL);
			}

			while (losePopup.gameObject.activeSelf) {
				yield return null;
			}

			// A retry needs unlimited life or at least one health. Without either, or if the start
			// popup closes without Play, control falls through to the level scene.
			if (_retryLevel) {
				// Check health count
				if(player.m_playerUnlimitedLife.IsUnlimitedHealthMode || player.GetHealthCount() > 0){
					// Show restart
					UIPopup popupGO = Singleton<UIManager>.Instance.ShowPopup(UIPopupNameType.StartGame);
					UIStartGamePopup popup = popupGO.GetComponent<UIStartGamePopup>();
					popup.Init(playSceneSettings.m_levelName);
					
					while(popup.gameObject.activeSelf){
						yield return null;
					}
					
					// check dialog result
					if(popup.m_isPlayButtonClick == true){
						// The collected boosters are stored in the scene settings so that the
						// restarted game starts with them. One health is charged unless life is
						// unlimited.
						popup.CollectPreGameBooster();
						// record the game up for restart
						playSceneSettings.m_preGameBoosterList = popup.m_gamePlaySettings.m_preGameBooster;
						
						if(! player.m_playerUnlimitedLife.IsUnlimitedHealthMode){
							player.ConsumeHealth(1);
						}
						// Abandon remaining active bubbles
						playScene.m_gameMode.RestartGame();
						Singleton<AudioManager>.Instance.PlayMusic(MusicType.GamePlay);
						
						yield break;					
					}
				}	
			}

			// Go to level scene
			Singleton<LoadingUIManager>.Instance.ShowLoading(0.25f, false);
			// The loading screen is shown first, then a short wait runs before the teardown steps.
			yield return new WaitForSeconds(0.2f);
			
			// Wait for all the effect stop
			Transform effectRootTr = playScene.m_gameEnv.m_effectRootTr;
			// Scene teardown waits for every effect under the effect root to finish.
			while(effectRootTr.childCount > 0){
				yield return null;
			}

			// Post a game exited event.
			playScene.Publish(new OnGameExitEvent());

			// Destroy bubbles
			playScene.m_gameLevel.DestroyAllBubbles();

			// Tells the level scene that it was entered from gameplay with a Lost result, for
			// which level, and whether the player quit from the menu.
			LevelSceneSettings settings = new LevelSceneSettings();
			settings.m_isFromGamePlay = true;
			settings.m_resultType = GameResultType.Lost;
			settings.m_levelName = playSceneSettings.m_levelName;
			settings.m_isQuitFromMenu = isFromMenu;
			this.FindObjectOfTypeInCache<SceneManager>().LoadScene(SceneInfo.Type.Level, settings);
		}
	}
}
