/*
 * Drives a single dragon actor through a small state machine whose states are registered under the
 * State enum names. The game start event selects Unborn. SpawnDragon creates the dragon 0.5 units
 * outside the left or right edge of the game frame, and after FlyToNextBubble's delay FindBubble
 * sends it to the DragonShield bubble with the lowest hex Y, or selects Hide when none is left.
 * Reaching the bubble attaches the dragon to that bubble's shield graphic and selects Idle; a
 * forced shield destroy recycles the dragon and selects Unborn. m_curState is written after each
 * TriggerState call and blocks a second FlyToNextBubble while FindBubble is current.
 */
using Dest.Math;
using SolneDex.Bubble.Play.Event;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class DragonController : MonoBehaviour
    {

        public DragonActorEntity m_dragonEntity { get; protected set; }
        private FiniteStateMachine _fsm;

        enum State
        {
            Hide = 0,
            FindBubble = 1,
            Idle = 2,
            Unborn = 3,
        }


        /// <summary>
        /// Set after the state machine call, so it holds the state most recently passed to
        /// TriggerState.
        /// </summary>
        private State m_curState;
        private GamePlayScene _playScene;

        // Use this for initialization
        void Start()
        {
            _playScene = GamePlayScene.Instance;
            dragonPointList = null;
            SetupState();
            CurrentEventManager.Subscribe<OnGameExitEvent>(OnGameExit);
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
        }

        void OnDestroy()
        {
            CurrentEventManager.Unsubscribe<OnGameExitEvent>(OnGameExit);
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
        }

        private void OnGameStart(OnGameStartEvent e)
        {
            TriggerState(State.Unborn);
        }


        void OnGameExit(OnGameExitEvent e)
        {
            // On game exit a live dragon is recycled and the reference dropped, so the next game
            // can spawn a new one.
            if (m_dragonEntity != null)
            {
                m_dragonEntity.Recycle();
                m_dragonEntity = null;
            }
        }

        private void TriggerState(State state)
        {
            // The string must match the names registered in SetupState, which also come from
            // State.ToString().
            _fsm.TriggerState(state.ToString());
            m_curState = state;
        }

        private void SetupState()
        {
            _fsm = new FiniteStateMachine("Dragon", null);

            // Only Hide and FindBubble have enter actions; Idle and Unborn are empty states that
            // just record which stage the dragon is in.
            var st = _fsm.AddEmptyState(State.Hide.ToString());
            st.OnEnter = Hide_OnEnter;

            st = _fsm.AddEmptyState(State.FindBubble.ToString());
            st.OnEnter = FindBubble_OnEnter;

            st = _fsm.AddEmptyState(State.Idle.ToString());

            st = _fsm.AddEmptyState(State.Unborn.ToString());
        }

        #region dragon actor
        LinkedList<BubbleEntity> dragonPointList;

        private BubbleEntity GetNextBubble()
        {
            // Fetched from the bubble tracker only while the field is null; Start clears it, and
            // later calls reuse the fetched list.
            if (dragonPointList == null)
            {
                dragonPointList = _playScene.bubbleTracker.GetBubbleListByType(new BubbleTypeColor(BubbleType.Type.DragonShieldBubble, BubbleColor.Color.None));
            }

            if (dragonPointList == null || dragonPointList.Count == 0)
            {
                return null;
            }


            //need get new bubble
            return dragonPointList.OrderBy((e) => e.m_gridSpace.m_hexPoint.Y).First();

        }
        #endregion




        void FindBubble_OnEnter()
        {
            BubbleEntity nextBubble = GetNextBubble();
            if (nextBubble == null)
            {
                OnNoMoreBubble();
            }
            else
            {
                m_dragonEntity.FlyToBubble(nextBubble);
            }
        }
        BubbleEntity nextPoint;


        static Func<BubbleEntity, int> mv;

        void Hide_OnEnter()
        {
            m_dragonEntity.Hide();
            // The reference is cleared after Hide so that SpawnDragon's check for an existing
            // dragon passes again.
            m_dragonEntity = null;
        }

        #region dragon actor


        public void SpawnDragon()
        {
            // Only one dragon at a time; a second call logs an error and keeps the existing
            // dragon.
            if (m_dragonEntity != null)
            {
                Debug.LogError("Dragon has been created");
                return;
            }

            //spawn dragon
            float targetX = 0;

            // Rand decides the side; the dragon starts half a unit beyond the chosen frame edge.
            if (Rand.Instance.NextBool())
            {
                //spawn left
                targetX = _playScene.m_guiManager.m_gameFrame.xMin - 0.5f;
            }
            else
            {
                //spawn right
                targetX = _playScene.m_guiManager.m_gameFrame.xMax + 0.5f;
            }

            m_dragonEntity = CachedMonoBehavior<GameFactory>.Instance.CreateEntity<DragonActorEntity>(PrefabName.DragonActor);
            m_dragonEntity.Init(this);

            m_dragonEntity.transform.position = new Vector3(targetX, 3 + Rand.Instance.NextFloat(1f, 2f), 0);

            //start search new bubble
            FlyToNextBubble(0f);
        }

        void OnNoMoreBubble()
        {
            TriggerState(State.Hide);
        }

        internal void OnReachTargetBubble()
        {
            // The target bubble must have a DragonShield graphic; otherwise an error is logged and
            // the state is left unchanged.
            BubbleGraphic_DragonShield shieldGraphic = m_dragonEntity.m_targetBubble.m_bubbleGraphic as BubbleGraphic_DragonShield;
            if (shieldGraphic == null)
            {
                Debug.LogError("Target bubble is not dragon shield");
                return;
            }
            shieldGraphic.AddDragon(m_dragonEntity);
            TriggerState(State.Idle);
        }

        internal void FlyToNextBubble(float delay)
        {
            // Refuses to start another search while FindBubble is the recorded state.
            if (m_curState == State.FindBubble)
            {
                Debug.LogError("GotoNextPosition err");
                return;
            }
            GameEnv gameEnv = this.FindObjectOfTypeInCache<GameEnv>();

            // Moved to the scene's object root, keeping its world position, only when it has a
            // different parent.
            if (m_dragonEntity.m_cachedTr.parent != gameEnv.m_objectRootTr)
            {
                m_dragonEntity.m_cachedTr.SetParent(gameEnv.m_objectRootTr, true);
            }

            StartCoroutine(FindNextBubbleCoroutine(delay));
        }

        IEnumerator FindNextBubbleCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);

            TriggerState(State.FindBubble);
        }

        internal void OnShieldForceDestroy(BubbleEntity bubbleLogic)
        {
            Transform parentTr = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;
            // Detached to the object root with world position kept before it is recycled.
            m_dragonEntity.m_cachedTr.SetParent(parentTr, true);
            m_dragonEntity.Recycle();
            TriggerState(State.Unborn);
            // Cleared after returning to Unborn so a later SpawnDragon can create a new dragon.
            m_dragonEntity = null;
        }

        #endregion



    }
}
