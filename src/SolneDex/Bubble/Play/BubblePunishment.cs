/*
 * Shoots punishment bubbles up into the play area when the game context raises a punishment event.
 * Counts that arrive during an active run are added to the pending count. Otherwise a coroutine
 * blocks player shooting, waits, and fires one bubble per pending count from shuffled points along
 * the bottom edge, two shots at a time. Ammo comes from the shooter queue or, failing that, the
 * first slot. The run stops early once the game has a result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dest.Math;
using DG.Tweening;
using SolneDex.Bubble.Play.Logic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class BubblePunishment : MonoBehaviour
    {
        /// <summary>
        /// Pending shots. While it is above zero a coroutine is already running, so new counts are
        /// only added to it.
        /// </summary>
        public int m_curPunishmentCount { get; private set; }
        /// <summary>
        /// Built on the first run and reused; it holds 11 bottom-edge points.
        /// </summary>
        private List<Vector2> m_spawnPointList;
        
        void Start()
        {
            this.FindObjectOfTypeInCache< GameLevel >().m_gameContext.m_onBubblePunishmentEvent += OnBubblePunishment;
        }

        void OnBubblePunishment ( int count ) {
            // For example, with 3 shots pending and 2 more arriving, the running loop now fires 5.
            if ( m_curPunishmentCount > 0 ) {
                m_curPunishmentCount += count;
            }
            else {
                m_curPunishmentCount = count;
                StartCoroutine( LogicCoroutine() );
            }
        }

        private void InitSpawnPoints()
        {
            GameEnv gameEnv = this.FindObjectOfTypeInCache< GameEnv >();
            GameLevel gameLevel = this.FindObjectOfTypeInCache< GameLevel >();
            
            // Points sit on the bottom edge, one cell diameter apart and centered in each cell.
            // With radius 0.5 and min x of -3, x runs -2.5, -1.5 and so on up to 7.5.
            float y = gameLevel.m_playArea.min.y;
            m_spawnPointList = new List<Vector2>(11);
            for (int i = 0; i < 11; i++)
            {
                float x = i*gameLevel.m_bubbleCellRadius*2 + gameLevel.m_playArea.min.x+gameLevel.m_bubbleCellRadius;
                m_spawnPointList.Add(new Vector2(x,y));
            }
            
        }

        IEnumerator LogicCoroutine()
        {
            Vector2 direction = Vector2.up;
            
            var shootManager = this.FindObjectOfTypeInCache< BubbleShooterManager >();
            GameState gameState = this.FindObjectOfTypeInCache< GameState >();
            var shootLogic = this.FindObjectOfTypeInCache< LogicManager >().m_shootLogic;
            // Player shooting stays blocked for the whole run and is unblocked after the loop.
            shootLogic.Block ( Logic.ShootLogic.BlockReasonType.BubblePunishment );
            
            yield return new WaitForSeconds(0.5f);

            if (m_spawnPointList == null)
            {
                InitSpawnPoints();
            }

            // Shuffles a pooled copy rather than the cached list; the copy goes back to the pool
            // after the loop.
            List<Vector2> curSpawnPoint = ListPool<Vector2>.Get();
            curSpawnPoint.AddRange(m_spawnPointList);
            curSpawnPoint.Shuffle();

            int maxShootCount = 2;
            int curShootCount = 0;
            while (m_curPunishmentCount > 0)
            {
                // After two shots the run pauses half a second and reshuffles, so each pair uses
                // fresh points and the index never passes 1.
                if (curShootCount >= maxShootCount)
                {
                    curShootCount = 0;
                    yield return new WaitForSeconds ( 0.5f );  
                    curSpawnPoint.Shuffle();
                }
                // Any result ends the run at once and drops the remaining shots.
                if (gameState.m_resultType != GameResultType.None)
                {
                    //游戏已经失败或者胜利
                    m_curPunishmentCount = 0;
                    yield break;
                }
                // While the game is not running, it waits a frame and retries without using a
                // shot.
                if (gameState.m_state != GameState.State.Running)
                {
                    //游戏被暂停
                    yield return null;
                    continue;
                }
                BubbleEntity ammoBubble = shootManager.InstanceTopAmmoInQueue();
                // When the queue yields nothing, it falls back to the first slot and waits while
                // that slot is busy or empty.
                if(ammoBubble == null)
                {
                    BaseAmmoSlot slot = shootManager.GetBubbleAmmoSlot(BubbleSlotName.First);
                    if(slot.IsBusy || slot.m_bubble == null)
                    {
                        yield return null;
                        continue;
                    }
                    BubbleEntity bubble = slot.ConsumeAmmo();
                    // A non-regular bubble from the slot is destroyed without using a punishment
                    // count.
                    if(bubble.m_bubbleType != BubbleType.Type.RegularBubble)
                    {
                        //第一个底部的泡泡队列里只允许普通泡泡
                        bubble.DestroyBubble();
                        yield return null;
                        continue;
                    }
                    ammoBubble = bubble;
                }
                Vector3 position = curSpawnPoint[curShootCount];
                curShootCount++;
                position.z = 3f;
                ammoBubble.SetSpawnReason(BubbleSpawnSourceType.Punishment);
                shootManager.ShootBubble(ammoBubble, direction, 10, position,false);
                shootManager.UpdateQueueCountLabel();

                // The count drops only after a bubble has actually been shot.
                m_curPunishmentCount--;
                yield return new WaitForSeconds(0.1f);
            }
            ListPool<Vector2>.Release(curSpawnPoint);
            shootLogic.UnBlock( Logic.ShootLogic.BlockReasonType.BubblePunishment );
            yield break;
        }
    }
}
