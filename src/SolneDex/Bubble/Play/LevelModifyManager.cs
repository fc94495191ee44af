/*
 * Runs level-modify actions in order and debounces two follow-up jobs: recomputing hanging bubbles
 * and starting a level scroll. PerformAction queues an action and drains the queue unless an
 * action is already running, so an action queued from inside another runs after it rather than
 * nested within it. Actions ask for follow-ups through RequestUpdateHangBubble and
 * RequestUpdateLevelScroll with a delay. UpdateHang and UpdateLevelScroll are meant to be called
 * once per frame so that those delays count down with Time.deltaTime. A hang update that reports a
 * change schedules a scroll itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class LevelModifyManager : MonoBehaviour
    {
        List<LevelModifyAction> actionList;

        GamePlayScene bubbleGame;

        /// <summary>
        /// Depth of the running action; a nonzero value means RunAction is already draining the
        /// queue.
        /// </summary>
        int actionNest;

        void Awake()
        {
            actionList = new List<LevelModifyAction>(8);
        }

        void Start()
        {
            bubbleGame = GamePlayScene.Instance;

            // -1 marks both timers as idle; any other value means a request is pending.
            updateLevelScrollRequestElapsedTimeSum = -1;
            updateHangRequestElapsedTimeSum = -1;

            actionNest = 0;
        }

        public int ActionCount => actionList.Count;

        public void PerformAction(LevelModifyAction action)
        {
            actionList.Add(action);

            // When this is called from inside a running action, the new action is only queued, and
            // the outer RunAction loop runs it once the current action returns.
            if (actionNest > 0)
                return;

            RunAction();
        }

        void RunAction()
        {
            while (actionList.Count > 0)
            {
                LevelModifyAction action = actionList[0];
                // The action is removed before it runs, so anything it queues is appended behind
                // the remaining actions.
                actionList.RemoveAt(0);

                actionNest++;

                action.bubbleGame = bubbleGame;
                action.levelModifyManager = this;

                // When Condition is false, no callback runs, not even OnComplete.
                if (action.Condition())
                {

                    action.OnStart();
                    action.DoAction();

                    if (action.IsSuccess)
                        action.OnSuccess();
                    else
                        action.OnFail();

                    action.OnComplete();
                }

                actionNest--;
            }
        }

        /// <summary>
        /// Hang timer state. Time counts down to the next run, NextTime holds what remains of the
        /// longest requested delay, and ElapsedTimeSum is -1 when idle or otherwise counts time
        /// since the request or the last run.
        /// </summary>
        float updateHangRequestElapsedTimeSum;
        float updateHangRequestTime;
        float updateHangRequestNextTime;

        float updateLevelScrollRequestElapsedTimeSum;
        float updateLevelScrollRequestTime;
        float updateLevelScrollRequestNextTime;

        /// <summary>
        /// Returns true while a hang request is still pending after this frame.
        /// </summary>
        bool DoHangRequest()
        {
            var dt = Time.deltaTime;

            if (updateHangRequestElapsedTimeSum != -1)
            {
                updateHangRequestNextTime -= dt;
                updateHangRequestTime -= dt;
                updateHangRequestElapsedTimeSum += dt;
                if (updateHangRequestTime <= 0)
                {
                    // After a run, what remains of the longest delay becomes the next wait. For
                    // example, requests of 0.5 and 1.0 give Time 0.5 and NextTime 1.0. At 0.5 s
                    // the update runs and Time becomes the remaining 0.5, so it runs again at 1.0
                    // s, after which nothing remains and the timer goes idle.
                    updateHangRequestTime = updateHangRequestNextTime;

                    if (updateHangRequestTime > 0)
                        updateHangRequestElapsedTimeSum = 0f;
                    else
                        updateHangRequestElapsedTimeSum = -1f;

                    // When the hang pass returns true and no scroll is pending, a scroll is
                    // scheduled after 0.1 s.
                    bool res = bubbleGame.m_bubbleFinder.UpdateHangBubble();
                    if (res && updateLevelScrollRequestElapsedTimeSum == -1f)
                        RequestUpdateLevelScroll(0.1f);

                    return updateHangRequestElapsedTimeSum != -1f;
                }

                // Still counting down, so the request stays pending.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same countdown scheme as DoHangRequest but ends in StartScroll instead of a
        /// hang pass, and returns true while a request stays pending.
        /// </summary>
        bool DoLevelScrollRequest()
        {
            var dt = Time.deltaTime;

            if (updateLevelScrollRequestElapsedTimeSum != -1)
            {
                updateLevelScrollRequestTime -= dt;
                updateLevelScrollRequestNextTime -= dt;
                updateLevelScrollRequestElapsedTimeSum += dt;
                if (updateLevelScrollRequestTime <= 0)
                {
                    updateLevelScrollRequestTime = updateLevelScrollRequestNextTime;

                    if (updateLevelScrollRequestTime > 0)
                        updateLevelScrollRequestElapsedTimeSum = 0f;
                    else
                        updateLevelScrollRequestElapsedTimeSum = -1f;

                    bubbleGame.m_levelScroll.StartScroll();
                    return updateLevelScrollRequestElapsedTimeSum != -1f;
                }

                return true;
            }

            return false;
        }

        public void UpdateHang()
        {
            DoHangRequest();
        }

        public void UpdateLevelScroll()
        {
            DoLevelScrollRequest();
        }

        /// <summary>
        /// The first request starts the timer at the given delay. Later requests move the next run
        /// earlier with the shorter delay and keep the final run at the larger of the new delay and
        /// what remains. For example, a pending 1.0 plus a new 0.3 runs at 0.3 and again when the
        /// 1.0 expires.
        /// </summary>
        public void RequestUpdateHangBubble(float delay)
        {
            if (updateHangRequestElapsedTimeSum == -1)
            {
                updateHangRequestElapsedTimeSum = 0f;
                updateHangRequestTime = delay;
                updateHangRequestNextTime = delay;
            }

            updateHangRequestTime = Mathf.Min(delay, updateHangRequestTime);
            updateHangRequestNextTime = Mathf.Max(delay, updateHangRequestNextTime);
        }

        public void RequestUpdateLevelScroll(float delay)
        {
            // Requests are dropped entirely when the scene settings say the level cannot scroll,
            // and this includes the scroll that DoHangRequest schedules.
            if (!CachedMonoBehavior<PlaySceneSettings>.Instance.IsLevelCanScroll)
                return;

            if (updateLevelScrollRequestElapsedTimeSum == -1)
            {
                updateLevelScrollRequestElapsedTimeSum = 0f;
                updateLevelScrollRequestTime = delay;
                updateLevelScrollRequestNextTime = delay;
            }
            updateLevelScrollRequestTime = Mathf.Min(delay, updateLevelScrollRequestTime);
            updateLevelScrollRequestNextTime = Mathf.Max(delay, updateLevelScrollRequestNextTime);
        }
    }
}
