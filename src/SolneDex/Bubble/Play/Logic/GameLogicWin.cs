/*
 * Runs the win sequence as a coroutine once the logic base starts it. OnStart blocks shooting for
 * the Win reason. LogicCoroutine then lets in-flight bubbles land, drops every remaining bubble
 * under a lightning effect, and polls the effect, hang and particle roots until they have no
 * children, with an optional fountain in between. After that it records the result, triggers ads,
 * pays coins and shows the win popup. The popup's close handler sets _nextLevel, and the coroutine
 * polls it before publishing the exit event and loading the level scene.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SolneDex.Bubble.Level;
using SolneDex.Advertisement;

using SolneDex.Bubble.Play.Event;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.GameUI;

using SolneDex.UI;
using SolneDex.Analytics;

namespace SolneDex.Bubble.Play.Logic
{
	public class GameLogicWin : BaseGameLogic
	{
        private GamePlayScene m_playScene;

        /// <summary>
        /// Shared between the popup close handler and LogicCoroutine; it is reset to false before
        /// the popup is shown and set true only by closing the popup.
        /// </summary>
        private bool _nextLevel = false;

		public GameLogicWin()
		{
		}

        protected override void Start()
        {
            base.Start();

            m_playScene = GamePlayScene.Instance;
        }

        private void DropAllBubble()
        {
            LinkedList<BubbleEntity> bubbleArray = m_playScene.m_gameLevel.m_bubbleLists;
            // With no bubbles, returns before the lightning effect is created.
            if (bubbleArray.Count == 0)
            {
                return;
            }

            List<BubbleEntity> tmpList = ListPool<BubbleEntity>.Get();

            // create electronic effect from ceiling
            LightningVisualEffect effect = m_playScene.m_prefabFactory.CreateEntity<LightningVisualEffect>(PrefabName.VisualEffect_Lightning);
            effect.transform.SetParent(m_playScene.m_gameEnv.m_effectRootTr, false);
            effect.transform.localPosition = Vector3.zero;

            // The lightning originates at x = 0, at the world height of the roof bubbles.
            Vector3 originPos = new Vector3(0, m_playScene.m_gameLevel.RoofBubbleHeightWorld, 0);

            effect.m_originatorPosition = originPos;
            effect.TriggerEffect();
            // Nodes are copied into the pooled list first, so the OnBubbleHang loop walks a
            // snapshot that stays unchanged if the linked list is modified meanwhile.
            LinkedListNode<BubbleEntity> bubbleNode = bubbleArray.First;
            while (bubbleNode != null)
            {
                LinkedListNode<BubbleEntity> tempBubbleNode = bubbleNode;
                bubbleNode = bubbleNode.Next;

                tmpList.Add(tempBubbleNode.Value);
            }

            foreach (BubbleEntity bubble in tmpList)
            {
                // Bubbles already dropping are not hung again.
                if (bubble.m_isDropping)
                {
                    continue;
                }

                bubble.OnBubbleHang();
            }

            // The pooled list goes back to ListPool after use and must not be kept.
            ListPool<BubbleEntity>.Release(tmpList);
        }
        #region Main Logic

        protected override void OnStart()
        {
            base.OnStart();

            // block shooting
            GameMode gameMode = this.FindObjectOfTypeInCache<GameMode>();
            // Set before the coroutine runs so that no new shot starts during the win sequence;
            // nothing in this class clears the Win bit.
            gameMode.m_logicManager.m_shootLogic.Block(ShootLogic.BlockReasonType.Win);
        }


        // handle win result
        protected override IEnumerator LogicCoroutine()
        {
            // delay
            yield return null;
            GameMode gameMode = this.FindObjectOfTypeInCache<GameMode>();
            GameEnv gameEnv = this.FindObjectOfTypeInCache<GameEnv>();

            // hit all bubble
            gameMode.FinishAllShootingBubble();

            // wait the last bubble been hit into level.
            while (m_playScene.m_gameLevel.m_gameContext.m_shootingBubbleList.Count > 0)
            {
                yield return null;
            }

            // drop all bubble
            DropAllBubble();

			var bucketCollector = this.FindObjectOfTypeInCache<BaseBubbleCollectorManager> () as BucketCollectorManager;
			if (bucketCollector != null) {
				// The cast yields null for other collector managers, and those skip the indicator.
				bucketCollector.ShowScoreIndicator (5, immediately: true);
			}

            // wait for effect root has no effect node.
            yield return new WaitForSeconds(0.5f);
            // The lightning effect was parented to this root, so after the half-second delay this
            // loop waits until it and any other effects have removed themselves.
            Transform effectRootTr = gameEnv.m_effectRootTr;
            while (effectRootTr.childCount > 0)
            {
                yield return null;
            }

            // fountain on
            if (m_playScene.bubbleShooter.GetBubbleQueueCount() > 0)
            {
                yield return new WaitForSeconds(0.5f);
                BubbleShooterManager bubbleAmmoManager = CachedMonoBehavior<BubbleShooterManager>.Instance;
                // Ammo probabilities are reset from the used colors before the fountain starts,
                // and the fountain runs only while the shooter still has queued bubbles.
                bubbleAmmoManager.ResetAmmoProbabilityFromUsedColor();
                BubbleFountain bubbleFountain = m_playScene.bubbleFountain;
                bubbleFountain.StartFountain();

                // wait for fountain end
                yield return null;
                // IsRunning is first checked one frame after StartFountain.
                while (bubbleFountain.IsRunning)
                {
                    yield return null;
                }
            }


            // wait for hang effects end
            while (gameEnv.m_hangRootTr.childCount > 0)
            {
                yield return null;
            }

            // wait for explode boom ends
			Transform particleRootTr = m_playScene.m_gameEnv.m_particleRootTr;
			while (particleRootTr.childCount > 0) {
				yield return null;
			}
            // update game data
            LevelManager levelManager = Singleton<LevelManager>.Instance;
            PlaySceneSettings settings = this.FindObjectOfTypeInCache<PlaySceneSettings>();
            Player player = Singleton<Player>.Instance;
            CombatHistory combatHistory = player.m_combatHistory;
            // curLevel is the last unlocked level, read before UpdateLevelStatus runs below; it is
            // this value, not the played level, that gets stored and sent.
            int curLevel = levelManager.m_lastUnlockLevelName;

            // The marker is written only when the won level is at or beyond the last unlocked one
            // and play began from the level scene.
            if (settings.m_levelName >= levelManager.m_lastUnlockLevelName && settings.m_isFromLevelScene)
            {
                PlayerPrefs.SetInt("PlayWinLevelName", curLevel);
            }

            AdvertisementManager.Instance.SendSpecialLevelEvent(curLevel);
            // Duration is recorded in milliseconds: 83.25 seconds since m_startTime gives 83250.
            combatHistory.AddCombatInfo(settings.m_levelName, CombatHistory.ResultType.Victory, (int)((Time.time - m_playScene.m_gameMode.m_startTime) * 1000));
            combatHistory.WriteToFile();

            bool needShowRatePopup = player.IsNeedShowRatePopupLevel(settings.m_levelName);

            bool noAd = false;
            bool forcedNoAd = noAd;
            bool isOverTimes = false;
            bool isSimpleDialog = false;
            AdvertisementManager adManager = AdvertisementManager.Instance;
            if (!noAd)
            {
                bool has3Win = player.m_combatHistory.
                    HasContinueResult(CombatHistory.ResultType.Victory, 
                                      3,
                                      CombatHistory.ResultType.Surrent);
                Debug.Log("has3Win = " + has3Win);
                int lastShowAdPlayerCount = GameDataManager.Instance.GetInt(GameDataManager.Keys.LastShowAdPlayCount, 0);
                int curPlayCount = player.GetPlayCount();
                Debug.LogFormat("last count={0}, cur count={1}", lastShowAdPlayerCount, curPlayCount);
                Debug.Log("Show Ad");
                int pos = 0;

                adManager.ShowGameAd(pos, AdvertisementManager.NgsType.SUCCESS);
                // Stores the current play count as the count at which an ad was last shown.
                GameDataManager.Instance.SetInt(GameDataManager.Keys.LastShowAdPlayCount, curPlayCount);
            }

            Camera camera = GamePlayScene.Instance.mainCamera;
            if (!forcedNoAd)
            {
                // The native-ad answer becomes isSimpleDialog, which is handed to the win popup.
                isSimpleDialog = adManager.NeedShowNativeAd(AdvertisementManager.NgsType.SUCCESS, isOverTimes);
            }

            bool isDoubleReward = settings.HasPreGameBooster(GameItem.Type.DoubleCoins);
            int stars = m_playScene.m_guiManager.m_uiProgressBar.GetNumStarReached();
            Inventory inventory = player.m_inventory;
            int score = this.FindObjectOfTypeInCache<BubbleScoreManager>().m_score;
            // Coins depend on the level, the score, the stars reached on the progress bar and
            // whether the DoubleCoins pre-game booster was chosen.
            int rewardCoins = DoubleCoinHelper.GetWinRewardCoins(settings.m_levelName, score, stars, isDoubleReward);

            levelManager.UpdateLevelStatus(settings.m_levelName, GameResultType.Win, score, stars);
            // Inventory and analytics are touched only when the reward is positive.
            if (rewardCoins > 0)
            {
                inventory.AddItem(GameItem.Type.Coin, rewardCoins);
                GameAnalyticsManager analyticsManager = CachedMonoBehavior<GameAnalyticsManager>.Instance;
                analyticsManager.ExtraBonus(GameItem.Type.Coin.ToString(), rewardCoins, 1, 5);
            }

            // show win popup
            _nextLevel = false;

            UIWinPopup winPopup = UIManager.Instance.ShowPopup(UIPopupNameType.Win).GetComponent<UIWinPopup>();
            // Closing the popup is the only thing that sets _nextLevel, so without this handler
            // the wait loop below never ends.
            winPopup.m_onClosedWithResultEvent += () =>
            {
                UIManager.Instance.HidePopup(UIPopupNameType.Win);
                _nextLevel = true;
            };
            winPopup.m_onAllAnimCompleted += () =>
            {
                // The rate popup appears only for levels the player reports as needing it, and
                // only after all win popup animations finish.
                if (needShowRatePopup)
                {
                    UIRatePopup ratePopup = UIManager.Instance.ShowPopup(UIPopupNameType.HaveFun).GetComponent<UIRatePopup>();
                    ratePopup.m_onButtonFreeClickEvent += () =>
                    {
                        UIManager.Instance.HidePopup(UIPopupNameType.HaveFun);
                        Singleton<Player>.Instance.RecordUserRatedLevel(settings.m_levelName);
                        adManager.SetResumeAdOffNextTime();
                        HtRating.ShowRating();
                    };
                }
            };

            winPopup.UpdateWith(isSimpleDialog, settings.m_levelName, rewardCoins);


            if (!noAd)
            {
                yield return new WaitForSeconds(0.5f);
                // A second ad, at position 1, follows half a second after the popup is shown.
                adManager.ShowGameAd(1, AdvertisementManager.NgsType.SUCCESS);
            }

            // stop music            
            AudioManager.Instance.StopMusic();

            player.RestoreHealth(1);

            // wait for next level
            while (!_nextLevel)
            {
                yield return null;
            }

            // The loading screen is shown and given half a second before the exit event is
            // published and the bubbles are destroyed.
            Singleton<LoadingUIManager>.Instance.ShowLoading(0.25f, false);
            yield return new WaitForSeconds(0.5f);


            m_playScene.Publish(new OnGameExitEvent());

            m_playScene.m_gameLevel.DestroyAllBubbles();

            GameAnalyticsManager analytics = Singleton<GameAnalyticsManager>.Instance;
            analytics.PassLevel(settings.m_levelName);

            // load level scene
            LevelSceneSettings levelSceneSettings = new LevelSceneSettings();
            // These settings tell the level scene that it is returning from a won play of this
            // level.
            levelSceneSettings.m_isFromGamePlay = true;
            levelSceneSettings.m_resultType = GameResultType.Win;
            levelSceneSettings.m_levelName = settings.m_levelName;

            CachedMonoBehavior<SceneManager>.Instance.LoadScene(SceneInfo.Type.Level, levelSceneSettings);            
        }

        #endregion
    }
}
